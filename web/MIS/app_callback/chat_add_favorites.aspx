<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="chat_add_favorites.aspx.cs" Inherits="MIS_app_callback_chat_add_favorites" %>
