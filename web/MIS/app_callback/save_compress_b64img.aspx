<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_save_compress_b64img" %>
