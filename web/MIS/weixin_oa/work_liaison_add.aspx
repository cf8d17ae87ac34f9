<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_add.aspx.cs" Inherits="MIS_weixin_oa_work_liaison_add" %>
<select id="type_name" runat="server"></select>
<%=work_liaison_id%>
