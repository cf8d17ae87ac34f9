<%@ WebHandler Language="C#" Class="email_content_show" %>
