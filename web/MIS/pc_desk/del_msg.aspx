<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_pc_desk_del_msg" %>
