<%@ WebHandler Language="C#" Class="update_page_download" %>
