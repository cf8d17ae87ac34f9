<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_chat_online_user_count" %>
