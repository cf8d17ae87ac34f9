<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_comment.aspx.cs" Inherits="MIS_app_msg_notice_comment" %>
