<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_qiye_weixin_redirect" %>
<html>
<body>
<form id="form1" runat="server"></form>
<% if (global_url != "") { %><script type="text/javascript">window.location.href = '<%=global_url %>';</script><% } %>
</body>
</html>
