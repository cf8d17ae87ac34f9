<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_getui_send" %>
