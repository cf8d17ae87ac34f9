<%@ WebHandler Language="C#" Class="getprinttasklist.getPrinterInfo" %>
