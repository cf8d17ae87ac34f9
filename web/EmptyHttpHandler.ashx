<%@ WebHandler Language="C#" Class="EmptyHttpHandler" %>
