<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_onlineuser_favorites_user" %>
