<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_mydesk_module_info.aspx.cs" Inherits="MIS_app_callback_get_mydesk_module_info" %>
