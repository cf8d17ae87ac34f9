<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_more_ajax_show_list" %>
