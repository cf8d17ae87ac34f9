<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_save_crm_client_trace_add" %>
