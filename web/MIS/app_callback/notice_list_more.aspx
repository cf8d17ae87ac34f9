<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_list_more.aspx.cs" Inherits="MIS_app_callback_notice_list_more" %>
