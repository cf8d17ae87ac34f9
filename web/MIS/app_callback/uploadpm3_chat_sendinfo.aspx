<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_uploadpm3_chat_sendinfo" %>
