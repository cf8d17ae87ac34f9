<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_chat_delete_favorites" %>
