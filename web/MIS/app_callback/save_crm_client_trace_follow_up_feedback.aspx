<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_save_crm_client_trace_follow_up_feedback" %>
