<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="weixin_share_iframe.aspx.cs" Inherits="MIS_weixin_oa_weixin_share_iframe" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
    <div>
        at:<%=AccessToken %><br>
        pm:<%=HttpUtility.HtmlEncode(param) %><br /> 
        ul:<%=HttpUtility.HtmlEncode(curUrl) %><br />
        jt:<%=jsapi_ticket %><br />
        ap:<%=AppID %><br />
        tp:<%=timestamp %><br />
        sg:<%=signature %><br />
    </div>
    </form>
</body>
<% if (code + "CS" != "CS") { %>
<script type="text/javascript">
    var appid="<%=AppID %>";
    var timestamp="<%=timestamp %>";
    var noncestr="<%=noncestr %>";
    var signature = "<%=signature %>";
    var share_link = "<%=HttpUtility.JavaScriptStringEncode(share_link) %>";
</script>
<% } %>
</html>
