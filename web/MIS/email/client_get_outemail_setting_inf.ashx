<%@ WebHandler Language="C#" Class="client_get_outemail_setting_inf" %>
