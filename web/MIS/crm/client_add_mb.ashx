<%@ WebHandler Language="C#" Class="client_add_mb" %>
