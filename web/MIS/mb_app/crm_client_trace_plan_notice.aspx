<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_crm_client_trace_plan_notice" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="hidden" id="rDone" runat="server" />
<div id="content_list" runat="server"></div>
</form>
</body>
</html>
