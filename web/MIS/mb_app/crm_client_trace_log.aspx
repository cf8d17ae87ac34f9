<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_crm_client_trace_log" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="text" id="searchname" runat="server" />
<input type="text" id="rusername" runat="server" />
<input type="hidden" id="lookfor" runat="server" />
<input type="hidden" id="phone_sn" runat="server" />
<input type="hidden" id="username" runat="server" />
<input type="hidden" id="login_type" runat="server" />
<input type="hidden" id="post_url" runat="server" />
</form>
</body>
</html>
