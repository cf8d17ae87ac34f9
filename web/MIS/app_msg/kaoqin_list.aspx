<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_kaoqin_list" %>
<input type="hidden" id="padding_top" runat="server" />
<script type="text/javascript">var checkresult = <%=checkresult%>;</script>
