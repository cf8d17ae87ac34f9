<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_crm_client_trace_log_add" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form2" runat="server">
<input type="hidden" id="c_flow_id" runat="server" />
<input type="hidden" id="cid" runat="server" />
<input type="hidden" id="all_check_box_id" runat="server" />
<input type="hidden" id="phone_sn" runat="server" />
<input type="hidden" id="username" runat="server" />
<input type="hidden" id="login_type" runat="server" />
<input type="hidden" id="post_url" runat="server" />
</form>
</body>
</html>
