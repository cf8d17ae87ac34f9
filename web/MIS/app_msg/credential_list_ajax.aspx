<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="credential_list_ajax.aspx.cs" Inherits="MIS_app_msg_credential_list_ajax" %>
