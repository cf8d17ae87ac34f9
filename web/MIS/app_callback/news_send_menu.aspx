<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="news_send_menu.aspx.cs" Inherits="MIS_app_callback_news_send_menu" %>
