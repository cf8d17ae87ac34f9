<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_get_crm_client_trace_log_more" %>
