<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_file_mgn_show_content" %>
