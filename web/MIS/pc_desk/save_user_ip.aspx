<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="save_user_ip.aspx.cs" Inherits="MIS_pc_desk_save_user_ip" %>
