<%@ WebHandler Language="C#" Class="verify_code_service_ajax" %>
