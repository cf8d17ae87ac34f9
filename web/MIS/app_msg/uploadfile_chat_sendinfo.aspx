<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="uploadfile_chat_sendinfo.aspx.cs" Inherits="MIS_app_msg_uploadfile_chat_sendinfo" %>
