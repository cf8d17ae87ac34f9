<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_unread_notice_num.aspx.cs" Inherits="MIS_pc_desk_get_unread_notice_num" %>
