<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_crm_rresult.aspx.cs" Inherits="MIS_app_callback_get_crm_rresult" %>
