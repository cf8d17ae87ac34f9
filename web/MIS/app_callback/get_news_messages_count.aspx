<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_news_messages_count.aspx.cs" Inherits="MIS_app_callback_get_news_messages_count" %>
