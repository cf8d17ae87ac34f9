<%@ WebHandler Language="C#" Class="upload" %>
