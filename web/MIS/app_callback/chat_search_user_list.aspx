<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_chat_search_user_list" %>
