<%@ WebHandler Language="C#" Class="email_sendmsg" %>
