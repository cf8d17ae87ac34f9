<%@ WebHandler Language="C#" Class="server_link_check" %>
