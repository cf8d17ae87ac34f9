<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_uploadimg_chat_sendinfo" %>
