<%@ WebHandler Language="C#" Class="remove" %>
