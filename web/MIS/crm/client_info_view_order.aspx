<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="client_info_view_order.aspx.cs" Inherits="MIS_crm_client_info_view_order" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server"><title>点晴CRM子系统</title></head>
<body>
<div style="padding:50px;font-weight:bold;">此页面已作废</div>
</body>
</html>
