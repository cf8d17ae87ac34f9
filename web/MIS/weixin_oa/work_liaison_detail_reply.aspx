<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_detail_reply.aspx.cs" Inherits="MIS_weixin_oa_work_liaison_detail_reply" %>
<%=title%>
<%=type_name%>
