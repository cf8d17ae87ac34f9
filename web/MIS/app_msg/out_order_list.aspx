<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_out_order_list" %>
