<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_show_content.aspx.cs" Inherits="MIS_app_msg_notice_show_content" %>
<input type="hidden" id="user_username" runat="server" value="" />
<input type="hidden" id="check_result" runat="server" value="" />
<%=print_body%>
<%=commentdiv%>
<%=confirmbtn%>
