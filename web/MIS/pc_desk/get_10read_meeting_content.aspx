<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="get_10read_meeting_content.aspx.cs" Inherits="MIS_pc_desk_get_10read_meeting_content" %>
