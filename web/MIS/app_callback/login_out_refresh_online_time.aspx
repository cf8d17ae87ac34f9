<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_login_out_refresh_online_time" %>
