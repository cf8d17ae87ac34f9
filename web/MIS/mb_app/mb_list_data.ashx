<%@ WebHandler Language="C#" Class="mb_list_data" %>
