<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_chat_dept_online_user_count" %>
