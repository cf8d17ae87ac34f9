<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_crm_client_trace_feedback_info.aspx.cs"  Inherits="MIS_app_callback_get_crm_client_trace_feedback_info" %>
