<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_Quavovex_login_client" %>
<!DOCTYPE html>
<html>
<head>
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>登录</title>
</head>
<body>
        <form id="form1" name="form1" method="post" runat="server">
            <div>用户名：<input type="text" id="username" name="username" maxlength="25" /></div>
            <div>密码：<input type="password" id="password" name="password" maxlength="25" /></div>
            <div>识别码：<input type="text" id="allaroundcode" name="allaroundcode" /></div>
            <input type="submit" value="登录" />
        </form>
</body>
</html>
