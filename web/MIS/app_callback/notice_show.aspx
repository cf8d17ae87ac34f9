<%@ Page Language="C#" AutoEventWireup="true" CodeFile="notice_show.aspx.cs" Inherits="MIS_app_callback_notice_show" %>
