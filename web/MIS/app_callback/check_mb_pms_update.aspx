<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_check_mb_pms_update" %>
