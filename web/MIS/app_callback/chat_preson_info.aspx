<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_chat_preson_info" %>
