<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_update_N100136" %>
