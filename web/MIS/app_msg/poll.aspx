<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_poll" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>点晴MIS系统</title>
</head>
<body>
    <form id="form1" runat="server">
    <div>
    本页面为系统预置轮询页面。
    </div>
    </form>
</body>
</html>
