<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_check_url_stauts" %>
