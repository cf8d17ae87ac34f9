<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_qiye_login_client" %>
<!DOCTYPE html>
<html>
<head>
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>登录</title>
</head>
<body>
        <form id="form1" name="form1" method="post" action="login_check_company.aspx" onsubmit="return login_check_company();">
            <input type="hidden" id="openid" name="openid" value="<%: openid %>" />
            <input type="hidden" id="state" name="state" value="<%: state %>" />
            <div>用户名：<input type="text" id="username" name="username" maxlength="25" /></div>
            <div>密码：<input type="password" id="password" name="password" maxlength="25" /></div>
            <div>识别码：<input type="text" id="allaroundcode" name="allaroundcode" /></div>
            <input type="submit" value="登录" />
        </form>
<script type="text/javascript">
    function login_check_company() {
        var f = document.form1, data = [];
        for (var i = 0; i < f.elements.length; i++) {
            if (f.elements[i].name) data.push(f.elements[i].name + "=" + encodeURIComponent(f.elements[i].value));
        }
        var xhr = new XMLHttpRequest();
        xhr.open("POST", "login_check_company.aspx", true);
        xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        xhr.onload = function () {
            if (xhr.responseText.indexOf("pass{CS}") == 0) {
                var t = document.createElement("textarea");
                t.innerHTML = decodeURIComponent(xhr.responseText.substring(8));
                window.location = t.value;
            } else {
                alert(xhr.responseText);
            }
        };
        xhr.send(data.join("&"));
        return false;
    }
</script>
</body>
</html>
