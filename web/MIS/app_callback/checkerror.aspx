<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="checkerror.aspx.cs" Inherits="MIS_app_callback_checkerror" %>

<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=gb2312" />
<meta http-equiv="expires" content="no-cache"/>
<title>点晴MIS系统</title>
</head>
<body>
    <form id="form1" runat="server">
    <div>
    
    </div>
    </form>
</body>
</html>
