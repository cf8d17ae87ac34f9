<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_new_email_list" %>
