<%@ Page Language="C#" AutoEventWireup="true" CodeFile="get_10read_meeting_content.aspx.cs" Inherits="MIS_pc_desk_get_10read_meeting_content" %>
