<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="emp_work_arrange_verify.aspx.cs" Inherits="MIS_hr_emp_work_arrange_verify" %>
<!DOCTYPE html>
<html>
<head>
    <title></title>
</head>
<body>
    <form method="post">
        <input type="text" name="sd" value="<%=HttpUtility.HtmlAttributeEncode(sd) %>" /><input type="text" name="ed" value="<%=HttpUtility.HtmlAttributeEncode(ed) %>" />
        <input type="text" name="fn" value="<%=HttpUtility.HtmlAttributeEncode(fn) %>" />
        <input type="text" name="vd" value="<%=HttpUtility.HtmlAttributeEncode(verify_date) %>" />
        <input type="text" name="nm" value="<%=HttpUtility.HtmlAttributeEncode(verify) %>" />
        <input type="text" name="send" value="yes" />
    </form>
<% if (verify + "CS" == "yesCS" || verify + "CS" == "ynmCS") { %>
    <script type="text/javascript">
        var verify_date = "<%=HttpUtility.JavaScriptStringEncode(verify_date) %>";
    </script>
<% } %>
<%
    if (send + "CS" == "yesCS")
    {
        string msg = "";
        string allow = "0";
        if (user_over1_list.Count > 0)
        {
            string[] users = user_over1_list.ToArray();
            msg = msg + "<br>【人员】多次出现：" + string.Join("、", users);
        }
        if (pscode_over1_list.Count > 0)
        {
            string[] positions = pscode_over1_list.ToArray();
            msg = msg + "<br>【岗位】多次出现：" + string.Join("、", positions);
        }
        if (deptonly_over1_list.Count > 0)
        {
            string[] deptonly = deptonly_over1_list.ToArray();
            msg = msg + "<br>【仅本部门】多次出现：" + string.Join("、", deptonly);
        }
        if (deptlike_over1_list.Count > 0)
        {
            string[] deptlike = deptlike_over1_list.ToArray();
            msg = msg + "<br>【本部门及下属部门】多次出现：" + string.Join("、", deptlike);
        }
        if (msg + "CS" != "CS")
        {
            msg = "<font style='font-weight:bold;color:red;'>校验未通过</font><br />" + msg;
        }
        else
        {
            msg = "<br /><br /><br /><br /><br /><p style='font-weight:bold;color:green;text-align:center;'>校验已通过！</p>";
            allow = "1";
        }
%>
<script type="text/javascript">
    var allow_send = "<%=allow %>";
    var fn = "<%=HttpUtility.JavaScriptStringEncode(fn) %>";
    var sd = "<%=HttpUtility.JavaScriptStringEncode(sd) %>";
    var ed = "<%=HttpUtility.JavaScriptStringEncode(ed) %>";
    var vd = "<%=HttpUtility.JavaScriptStringEncode(vd) %>";
    var nm = "<%=HttpUtility.JavaScriptStringEncode(nm) %>";
    window.parent.close_diloging();
    window.parent.document.getElementById("verify_result").innerHTML = "<%=HttpUtility.JavaScriptStringEncode(msg) %>";
    if (allow_send + "CS" == "1CS") {
        if (nm + "CS" == "ynmCS") { window.parent.show_verify_result("380", "230", "<%=allow %>"); }
        else {
            window.parent.fill_form(fn, vd, sd, ed);
        }
    } else {
        window.parent.show_verify_result("380", "230", "<%=allow %>");
    }
</script>    
<% } %>
</body>
</html>
