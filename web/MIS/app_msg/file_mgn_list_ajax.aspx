<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="file_mgn_list_ajax.aspx.cs" Inherits="MIS_app_msg_file_mgn_list_ajax" %>
