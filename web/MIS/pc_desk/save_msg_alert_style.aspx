<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_pc_desk_save_msg_alert_style" %>
