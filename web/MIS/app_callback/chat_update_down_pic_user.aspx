<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_chat_update_down_pic_user" %>
