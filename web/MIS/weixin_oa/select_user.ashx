<%@ WebHandler Language="C#" Class="select_user" %>
