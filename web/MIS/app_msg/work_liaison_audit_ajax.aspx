<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_audit_ajax.aspx.cs" Inherits="MIS_app_msg_work_liaison_audit_ajax" %>
