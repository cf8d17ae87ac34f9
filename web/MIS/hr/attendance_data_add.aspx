<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_hr_attendance_data_add" %>
<html xmlns="http://www.w3.org/1999/xhtml">
<head>
    <title><%=tb_title%></title>
    <link href="../../oa/default.css" rel="stylesheet" type="text/css" />
</head>
<body topmargin="0" leftmargin="0" marginheight="0" marginwidth="0" class="bodycolor">
<%=index_top_content%>
<%=search_term_up_content%>
    <form id="form1" method="get" target="att_frame" action="<%=ldpt + "CS" == "yesCS" ? "attendance_data_look.aspx" : "attendance_data_input.aspx"%>">
        日期：<input type="text" name="att_date" value="<%=nowdate.ToString("yyyy-MM-dd")%>" style="width:90px;" />
        <%if (moreflag + "CS" == "yesCS") {%>至<input type="text" name="att_date_end" value="<%=nowdate.AddDays(30).ToString("yyyy-MM-dd")%>" style="width:90px;" /><%}%>
        &nbsp;部门代码：<input type="text" name="dept_all_code" value="<%=Server.HtmlEncode(user_dept_all_code)%>" style="width:120px;" />
        &nbsp;含下级<input type="checkbox" name="showsub" value="yes" />
        &nbsp;<input type="submit" value="确定" class="button_40px" />
    </form>
<%=search_term_down_content%>
<%=search_result_up_content%>
    <iframe name="att_frame" id="att_frame" src="about:blank" frameborder="0" style="width:100%;height:480px;"></iframe>
<%=search_result_down_content%>
</body>
</html>
