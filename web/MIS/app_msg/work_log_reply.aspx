<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_log_reply.aspx.cs" Inherits="MIS_app_msg_work_log_reply" %>
