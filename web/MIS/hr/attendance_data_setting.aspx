<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_hr_attendance_data_setting" %>
<html xmlns="http://www.w3.org/1999/xhtml">
<head>
    <title>录入人员设置</title>
    <link href="../../oa/default.css" rel="stylesheet" type="text/css" />
</head>
<body topmargin="0" leftmargin="0" marginheight="0" marginwidth="0" class="bodycolor">
<%=index_top_content%>
<%=search_result_up_content%>
    <form id="form1" method="post" action="attendance_data_setting.aspx">
    <table border="0" cellpadding="0" cellspacing="0" style="border-collapse: collapse;" width="100%" class="tablecolor">
        <tr style="font-weight:bold;background-color:#cdcdcd;">
            <td>部门</td>
            <td>录入人（用户名，以“，”分隔）</td>
            <td>录入人姓名</td>
            <td>补录人（用户名，以“，”分隔）</td>
            <td>补录人姓名</td>
        </tr>
        <%for (int i = 0; i < dt.Rows.Count; i++) {%>
        <tr class="contenttr">
            <td style="padding-left:<%=dt.Rows[i]["dept_level"]%>em;"><%=Server.HtmlEncode(dt.Rows[i]["dept_short_name"].ToString())%><input type="hidden" name="dept_innerid" value="<%=Server.HtmlEncode(dt.Rows[i]["inner_id"].ToString())%>" /></td>
            <td><input type="text" name="hidden_alloweditor" value="<%=Server.HtmlEncode(dt.Rows[i]["T_value"].ToString())%>" style="width:95%;" /></td>
            <td><input type="text" name="alloweditor" value="<%=Server.HtmlEncode(dt.Rows[i]["M_value"].ToString())%>" style="width:95%;" /></td>
            <td><input type="text" name="hidden_alloweditor_add" value="<%=Server.HtmlEncode(dt.Rows[i]["blusname"].ToString())%>" style="width:95%;" /></td>
            <td><input type="text" name="alloweditor_add" value="<%=Server.HtmlEncode(dt.Rows[i]["blname"].ToString())%>" style="width:95%;" /></td>
        </tr>
        <%} %>
    </table>
    <input type="hidden" name="saveflag" value="yes" />
    <div style="text-align:center;margin:8px;"><input type="submit" value="保存" class="button_40px" /></div>
    </form>
<%=search_result_down_content%>
</body>
</html>
