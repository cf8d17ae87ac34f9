<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="news_ajax_show_list.aspx.cs" Inherits="MIS_app_msg_news_ajax_show_list" %>
