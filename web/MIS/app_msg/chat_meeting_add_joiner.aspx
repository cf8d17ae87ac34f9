<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_chat_meeting_add_joiner" %>
