<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_attachment_page" %>
