<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_list_more.aspx.cs" Inherits="MIS_app_callback_work_liaison_list_more" %>
