<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="crm_client_trace_add.aspx.cs" Inherits="MIS_mb_app_crm_client_trace_add" %>
<!DOCTYPE html>
<html>
<head>
    <title></title>
</head>
<body>
        <form id="form1" name="form1" method="post" runat="server">
            <input type="hidden" id="phone_sn" name="phone_sn" value=" " runat="server" />
            <input type="hidden" id="username" name="username" value=" " runat="server" />
            <input type="hidden" id="post_url" name="post_url" value=" " runat="server" />
            <input type="hidden" id="login_type" name="login_type" value=" " runat="server" />
            <input type="hidden" id="all_file_id" value="" />
            <input type="hidden" id="all_check_box_id" value="" />
        </form>
</body>
</html>
