<%@ WebHandler Language="C#" Class="getPrinterInfo" %>
