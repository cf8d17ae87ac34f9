<%@ WebHandler Language="C#" Class="getIPSource" %>
