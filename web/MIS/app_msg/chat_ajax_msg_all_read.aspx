<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_chat_ajax_msg_all_read" %>
