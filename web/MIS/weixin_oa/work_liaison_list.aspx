<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_list.aspx.cs" Inherits="MIS_weixin_oa_work_liaison_list" %>
<%=select_typename%>
<%=append_page_id%>
