<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_chat_search_user_list" %>
