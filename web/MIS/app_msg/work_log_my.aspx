<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_work_log_my" %>
