<%@ WebHandler Language="C#" Class="email_del" %>
