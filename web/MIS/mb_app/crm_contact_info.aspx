<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_crm_contact_info" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="phone_sn" runat="server" />
<input type="hidden" id="username" runat="server" />
<input type="hidden" id="client_contact_id" runat="server" />
</form>
</body>
</html>
