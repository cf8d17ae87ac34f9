<%@ Page Language="C#" AutoEventWireup="true" CodeFile="memo_list.aspx.cs" Inherits="MIS_app_callback_memo_list" %>
