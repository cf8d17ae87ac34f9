<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_get_app_file_edit_info" %>
