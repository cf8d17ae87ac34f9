<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_preson_info_qq_save" %>
