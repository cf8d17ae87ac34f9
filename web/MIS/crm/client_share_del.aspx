<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_crm_client_share_del" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="text" id="return_time" runat="server" />
<textarea id="client_code" runat="server"></textarea>
<input type="button" id="submit_button" runat="server" />
</form>
</body>
</html>
