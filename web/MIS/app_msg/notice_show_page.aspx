<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_show_page.aspx.cs" Inherits="MIS_app_msg_notice_show_page" %>
