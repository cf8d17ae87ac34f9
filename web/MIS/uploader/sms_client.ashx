<%@ WebHandler Language="C#" Class="sms_client" %>
