<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_memo_show" %>
