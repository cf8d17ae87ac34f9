<%@ WebHandler Language="C#" Class="login_exit" %>
