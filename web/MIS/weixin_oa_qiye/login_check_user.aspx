<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_login_check_user" %>
<!DOCTYPE html>
<html>
<head>
    <title></title>
</head>
<body>
    <form id="form1" name="form1" method="post" action="<%: form_url %>" style="display:none;">
        <input type="text" id="state" name="state" value="<%: state %>" />
        <input type="password" id="info_pw" name="info_pw" value="<%: info_pw %>" />
        <input type="text" id="openid" name="openid" value="<%: openid %>" />
        <input type="text" id="curpg" name="curpg" value="<%: curpg %>" />
        <input type="text" id="check" name="check" value="<%: check %>" />
        <input type="password" id="allaroundcode" name="allaroundcode" value="<%: allaroundcode %>" />
    </form>
    <% if (allowEnter == 1) { %>
        <% if (needchange_pwd == "1") { %>
    <script type="text/javascript">
        window.location = '/mis/mb_app/change_pwd.asp';
    </script>
        <% } else { %>
    <script type="text/javascript">
        window.location = '<%= HttpUtility.JavaScriptStringEncode(oa_url) %>/mis/weixin_oa/index_newmsg.aspx';
    </script>
        <% } %>
    <% } %>
</body>
</html>
