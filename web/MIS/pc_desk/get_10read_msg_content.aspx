<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_pc_desk_get_10read_msg_content" %>
