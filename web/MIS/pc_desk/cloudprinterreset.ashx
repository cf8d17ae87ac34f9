<%@ WebHandler Language="C#" Class="cloudPrinterReset" %>
