<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_crm_client_trace_follow_up_feedback_add" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="username" runat="server" />
<input type="hidden" id="post_url" runat="server" />
<input type="hidden" id="phone_sn" runat="server" />
<input type="hidden" id="login_type" runat="server" />
<input type="hidden" id="edit_popedom" value="<%= edit_popedom %>" />
</form>
</body>
</html>
