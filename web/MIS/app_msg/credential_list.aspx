<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="credential_list.aspx.cs" Inherits="MIS_app_msg_credential_list" %>
