<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_meeting_list" %>
