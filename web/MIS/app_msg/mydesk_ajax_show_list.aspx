<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_mydesk_ajax_show_list" %>
