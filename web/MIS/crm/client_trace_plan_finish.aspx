<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_crm_client_trace_plan_finish" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="text" id="client_flow_id" runat="server" />
<input type="hidden" id="cId" runat="server" />
<input type="text" id="client_name" runat="server" />
<input type="text" id="follow_up_time" runat="server" />
<select id="rKind" runat="server"></select>
<input type="text" id="rUser" runat="server" />
<input type="hidden" id="rUsername" runat="server" />
<asp:Label ID="rDone" runat="server" />
<input type="text" id="contact_name_list" runat="server" />
<input type="hidden" id="contact_flow_id_list" runat="server" />
<asp:Label ID="rContent" runat="server" />
<input type="hidden" id="rContent_old" runat="server" />
<input type="hidden" id="checked_rtype_list" runat="server" />
<input type="hidden" id="rtype_count" runat="server" />
<input type="hidden" id="contact_code" runat="server" />
<input type="button" id="finish_button" runat="server" />
<input type="button" id="delete_button" runat="server" />
</form>
</body>
</html>
