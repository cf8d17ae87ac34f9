<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_crm_client_trace_plan_add_info" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="cId" runat="server" />
<input type="text" id="client_flow_id" runat="server" />
<input type="text" id="client_name" runat="server" />
<input type="text" id="rUser" runat="server" />
<input type="hidden" id="rUsername" runat="server" />
<input type="hidden" id="contact_count" runat="server" />
<input type="hidden" id="rtype_count" runat="server" />
<select id="rKind" runat="server"></select>
</form>
</body>
</html>
