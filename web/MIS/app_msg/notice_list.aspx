<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_list.aspx.cs" Inherits="MIS_app_msg_notice_list" %>
