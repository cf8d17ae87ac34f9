<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="error_redirect.aspx.cs" Inherits="MIS_app_msg_error_redirect" %>
