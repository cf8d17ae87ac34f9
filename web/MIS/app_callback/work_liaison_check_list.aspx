<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_check_list.aspx.cs" Inherits="MIS_app_callback_work_liaison_check_list" %>
