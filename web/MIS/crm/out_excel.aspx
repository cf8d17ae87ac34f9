<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="out_excel.aspx.cs" Inherits="MIS_crm_out_excel" %>

<html>
<head>
<meta http-equiv="content-type" content="application/ms-excel; charset=gb2312"/>
<title>点晴MIS系统</title>
</head>
<body>
<form id="form1" runat="server">
<textarea id="textarea_content" name="textarea_content" rows="0" cols="0" style="display:none;" runat="server"></textarea>
<asp:Label ID="label_yyxx_day_content" runat="server" Text=""></asp:Label>
</form>
</body>
</html>
