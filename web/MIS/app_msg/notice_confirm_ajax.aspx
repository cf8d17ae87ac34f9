<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_confirm_ajax.aspx.cs" Inherits="MIS_app_msg_notice_confirm_ajax" %>
