<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_ywt_android_other_out_material_stock_order_iframe" %>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server"><asp:Label ID="Label1" runat="server"></asp:Label></form>
</body>
</html>
