<%@ WebHandler Language="C#" Class="getUserVerify" %>
