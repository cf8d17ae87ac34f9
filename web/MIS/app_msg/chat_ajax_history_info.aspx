<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="chat_ajax_history_info.aspx.cs" Inherits="MIS_app_msg_chat_ajax_history_info" %>
