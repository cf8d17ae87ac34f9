<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_hr_attendance_data_input" %>
<html xmlns="http://www.w3.org/1999/xhtml">
<head>
    <title>考勤信息录入</title>
    <link href="../../oa/default.css" rel="stylesheet" type="text/css" />
</head>
<body topmargin="0" leftmargin="0" marginheight="0" marginwidth="0" class="bodycolor">
    <form id="form1" method="post" action="attendance_data_input.aspx">
    <div style="height:25px;line-height:25px;font-weight:bold;background:#cdcdcd;color:#003046;">
        &nbsp;&nbsp;录入日期：<%=Server.HtmlEncode(att_date)%>&nbsp;&nbsp;人数统计：<%=dt.Rows.Count %>&nbsp;&nbsp;<input type="submit" value="保存" class="button_40px" />
    </div>
    <table border="0" cellpadding="0" cellspacing="0" style="border-collapse: collapse;" width="100%" class="tablecolor">
        <tr style="font-weight:bold;background-color:#cdcdcd;">
            <td>部门</td>
            <td>姓名</td>
            <td>班次</td>
            <td>在岗状态</td>
            <td>备注</td>
        </tr>
        <%
        string[] status_names = { "在岗", "请假", "出差", "外出", "旷工", "待班" };
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string att_status = dt.Rows[i]["att_status"].ToString();
        %>
        <tr class="contenttr">
            <td><%=Server.HtmlEncode(dt.Rows[i]["dept_short_name"].ToString())%></td>
            <td><%=Server.HtmlEncode(dt.Rows[i]["name"].ToString())%><input type="hidden" name="att_user" value="<%=Server.HtmlEncode(dt.Rows[i]["username"].ToString())%>" /></td>
            <td><%=Server.HtmlEncode(dt.Rows[i]["attendance_name"].ToString())%></td>
            <td><select name="att_status"><%for (int j = 0; j < status_names.Length; j++) {%><option value="<%=j%>" <%=att_status == j.ToString() ? "selected" : ""%>><%=status_names[j]%></option><%}%></select></td>
            <td><input type="text" name="remark" value="<%=Server.HtmlEncode(dt.Rows[i]["remark"].ToString())%>" style="width:95%;" /></td>
        </tr>
        <%} %>
    </table>
    <input type="hidden" name="saveflag" value="yes" />
    <input type="hidden" name="showsub" value="<%=Server.HtmlEncode(showsub)%>" />
    <input type="hidden" name="att_date_form" value="<%=Server.HtmlEncode(att_date)%>" />
    <input type="hidden" name="dept_all_code" value="<%=Server.HtmlEncode(dept_all_code)%>" />
    </form>
</body>
</html>
