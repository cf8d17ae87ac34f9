<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_save_uploadfile" %>
