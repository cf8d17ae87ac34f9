<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_pc_desk_save_chat_msg" %>
