<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_detail_audit.aspx.cs" Inherits="MIS_weixin_oa_work_liaison_detail_audit" %>
<%=title%>
<%=type_name%>
<%=audit_types_name%>
<%=rs2content%>
