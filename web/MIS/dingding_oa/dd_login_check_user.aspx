<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_dingding_oa_dd_login_check_user" %>
<!DOCTYPE html>
<html>
<head>
    <title></title>
</head>
<body>
    <form id="form1" name="form1" method="post" style="display:none;">
        <input type="text" id="username" name="username" maxlength="25" value="<%: info_us %>" autocomplete="new-password"/>
        <input type="password" id="password" name="password" maxlength="25" value="<%: info_pw %>" autocomplete="new-password"/>
        <input type="text" id="openid" name="openid" value="<%: openid %>" autocomplete="new-password"/>
        <input type="text" id="state" name="state" value="<%: state %>" autocomplete="new-password"/> 
        <input type="text" id="curpg" name="curpg" value="<%: curpg %>" autocomplete="new-password"/>
        <input type="password" id="allaroundcode" name="allaroundcode" value="<%: allaroundcode %>" autocomplete="new-password"/>
        <input type="text" id="oa_url" name="oa_url" value="" autocomplete="new-password"/>
        <input type="text" id="sendinfo" name="sendinfo" value="yes"/>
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
    <% if (login_check_result == 1 || login_check_result == 2) Response.Write("<script>window.location='" + HttpUtility.JavaScriptStringEncode(oa_url) + "/mis/dingding_oa/client_login.aspx?state=jalnevik_login&relogin=yes&clinf=yes&now_dd_userid=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(openid)) + "'</script>"); %>
</body>
</html>
