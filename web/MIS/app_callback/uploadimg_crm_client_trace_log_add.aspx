<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_uploadimg_crm_client_trace_log_add" %>
