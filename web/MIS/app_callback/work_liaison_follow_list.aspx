<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WorkLiaison_follow_list.aspx.cs" Inherits="MIS_app_callback_work_liaison_follow_list" %>
