<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_crm_frist_area_list_choose.aspx.cs" Inherits="MIS_app_callback_get_crm_frist_area_list_choose" %>
