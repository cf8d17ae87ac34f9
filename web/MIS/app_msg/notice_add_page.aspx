<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_add_page.aspx.cs" Inherits="MIS_app_msg_notice_add_page" %>
