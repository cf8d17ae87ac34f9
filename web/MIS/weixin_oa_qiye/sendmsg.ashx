<%@ WebHandler Language="C#" Class="sendmsg" %>
