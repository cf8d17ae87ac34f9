<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_del_app_history_list" %>
