<%@ Page Language="C#" AutoEventWireup="true" CodeFile="credential_list_ajax.aspx.cs" Inherits="MIS_app_msg_credential_list_ajax" %>
