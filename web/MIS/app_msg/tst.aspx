<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="tst.aspx.cs" Inherits="MIS_app_msg_tst" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
    <div>
        <%= fm(str1) + "<br>" %>
        <%
            string num = "00533.8560";
            Response.Write(num.PadLeft(2, '0') + "<br>");
            Response.Write(System.Convert.ToDouble(num).ToString(".##") + "<br>");
        %>
    </div>
    </form>
</body>
</html>
