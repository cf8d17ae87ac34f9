<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_crm_iframe_client_info_add_property_right" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">

</form>
</body>
</html>
