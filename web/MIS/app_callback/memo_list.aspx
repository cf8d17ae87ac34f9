<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="memo_list.aspx.cs" Inherits="MIS_app_callback_memo_list" %>
