<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_show.aspx.cs" Inherits="MIS_weixin_oa_work_liaison_show" %>
<%=title%>
<%=type_name%>
<%=user_name%> <%=senduserdept%> <%=input_time%>
<%=sendto_zs_name%>
<%=sendto_cs_name%>
<%=String.Format("{0:yyyy-MM-dd}", feedback_time)%>
<%=content%>
<%=audit_types_name%>
<%=audit_html%>
<%=reply_html%>
<% if (isMyHandler) { %><a href="work_liaison_detail_reply.aspx?id=<%=id%>">回复</a><% } %>
