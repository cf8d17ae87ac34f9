<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="mydesk_notice_list.aspx.cs" Inherits="MIS_app_callback_mydesk_notice_list" %>
