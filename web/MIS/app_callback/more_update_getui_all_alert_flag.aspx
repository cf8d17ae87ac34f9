<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_more_update_getui_all_alert_flag" %>
