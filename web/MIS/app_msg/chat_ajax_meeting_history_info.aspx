<%@ Page Language="c#" CodeBehind="chat_ajax_meeting_history_info.aspx.cs" Inherits="MIS_app_msg_chat_ajax_meeting_history_info" %>
