<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_email_ajax_show_list" %>
