<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>登录</title>
    <script type="text/javascript" src="js/dingtalk-jsapi-3.2.9.min.js"></script>
</head>
<body>
        <form id="form1" name="form1" method="post" action="client_login_check_company.aspx" onsubmit="return login_check_company();">
            <input type="hidden" id="userid" name="userid" value="<%: Request.QueryString["now_dd_userid"] %>" />
            <input type="hidden" id="state" name="state" value="<%: Request.QueryString["state"] %>" />
            <div>用户名：<input type="text" id="username" name="username" maxlength="25" /></div>
            <div>密码：<input type="password" id="password" name="password" maxlength="25" /></div>
            <div>识别码：<input type="text" id="allaroundcode" name="allaroundcode" /></div>
            <input type="submit" value="登录" />
        </form>
<script type="text/javascript">
<% if ((Request.QueryString["now_dd_userid"] ?? "") == "") { DDCommon dc = new DDCommon(); %>
    dd.ready(function () {
        dd.runtime.permission.requestAuthCode({
            corpId: "<%= HttpUtility.JavaScriptStringEncode(dc.CorpId) %>",
            onSuccess: function (result) {
                var xhr = new XMLHttpRequest();
                xhr.open("GET", "/client_login/userid_info_ajax.ashx?access_token=<%= HttpUtility.UrlEncode(dc.GetDDAccessToken()) %>&code=" + encodeURIComponent(result.code), true);
                xhr.onload = function () { document.form1.userid.value = xhr.responseText; };
                xhr.send();
            },
            onFail: function (err) { alert(JSON.stringify(err)); }
        });
    });
<% } %>
    function login_check_company() {
        var f = document.form1, data = [];
        for (var i = 0; i < f.elements.length; i++) {
            if (f.elements[i].name) data.push(f.elements[i].name + "=" + encodeURIComponent(f.elements[i].value));
        }
        var xhr = new XMLHttpRequest();
        xhr.open("POST", "client_login_check_company.aspx", true);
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
