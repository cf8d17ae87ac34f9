<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_chat_ajax_uploading_mp3" %>
