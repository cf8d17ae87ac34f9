<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_pc_desk_get_user_passord" %>
