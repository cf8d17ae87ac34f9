<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_QuavovexWeixinRedirectUrlGo" %>
<html>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
