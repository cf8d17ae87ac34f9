<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_show.aspx.cs" Inherits="MIS_app_callback_notice_show" %>
