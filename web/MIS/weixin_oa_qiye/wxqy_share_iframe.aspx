<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="wxqy_share_iframe.aspx.cs" Inherits="MIS_weixin_oa_qiye_wxqy_share_iframe" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
    <div>
        ul:<%=HttpUtility.HtmlEncode(curUrl) %><br />
        tp:<%=timestamp %><br />
        sg:<%=signature %><br />
    </div>
    </form>
</body>
<script type="text/javascript">
    var CorpId="<%=CorpId%>";
    var timestamp="<%=timestamp%>";
    var nonceStr="<%=noncestr%>";
    var signature = "<%=signature%>";
    var share_link = "<%=HttpUtility.JavaScriptStringEncode(share_link)%>";
    window.parent.weixin_qiye_setconfig(CorpId,timestamp,nonceStr,signature)
</script> 
</html>
