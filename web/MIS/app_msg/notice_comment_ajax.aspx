<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_comment_ajax.aspx.cs" Inherits="MIS_app_msg_notice_comment_ajax" %>
