<%@ Import NameSpace="System.Data" %>
<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="emp_work_arrange_my.aspx.cs" Inherits="MIS_hr_emp_work_arrange_my" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=gb2312">
<title>员工排班管理</title>
<%=BackgroundUINameSpace.BackgroundUI.skin_file_response%>
</head>
<body>
<%=index_top_content%>
<%=search_result_up_content%>
<form name="frm1" method="post" action="emp_work_arrange_my.aspx">
<table width="100%" border="0" cellspacing="0" cellpadding="0">
    <tr>
        <td height="35" class="td-btn-pd">排班日期：<input type="text" name="hire_date_start" value="<%=hire_date_start.ToString("yyyy-MM-dd")%>" size="12" class="input"/> 至 <input type="text" name="hire_date_end" value="<%=hire_date_end.ToString("yyyy-MM-dd")%>" size="12" class="input"/> <input type="submit" value="查询" class="button"/></td>
    </tr>
</table>
</form>
<table width="100%" border="0" cellspacing="1" cellpadding="0" class="tb-line">
            <tr>
                <td width="10%" height="30" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">排班日期</td>
                <td width="10%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">班次</td>
                <td width="15%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">上班时段</td>
                <td width="15%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">工作上班时段</td>
                <td width="15%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">工作下班时段</td>
                <td width="15%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">适用部门</td>
                <td width="10%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">专用岗位</td>
                <td width="10%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">专用员工</td>
                <td width="10%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">排除员工</td>
                <td width="5%" align="center" class="td-btn-pd td-hover" style="color:#cc0000;">是否休息</td>
            </tr>
    <%
        if (day_count > 0)
        {
            int search_result_num = 0;
            for (int di = 0; di < day_count; di++)
            {
                DateTime thedate = hire_date_start.AddDays(di);
                string check_typename = "";
                string slch1 = "";
                string slch2 = "";
                string slch3 = "";
                string dept_only = "";
                string position = "";
                string worker_name = "";
                string nowork_name = "";
                string radios = "";
                string rest_disabled = " disabled";
                slcoption = "";

                if (user_check_regular + "CS" == "1CS")            //新排班
                {
                    //查询当日是否有排班，如果有，显示排班安排
                    string get_attendance_end_time_sql = "select * from hr_class_arrange where check_date='" + thedate.ToString("yyyy-MM-dd") + "' and ('，'+dept_only+'，' like '%，" + user_dept_inner_id.Replace("'", "''") + "，%' or '，'+position+'，' like '%，" + user_position_inner_id.Replace("'", "''") + "，%' or '，'+worker_username+'，' like '%，" + (oabusyusername ?? "").Replace("'", "''") + "，%' or '，'+nowork_username+'，' like '%，" + (oabusyusername ?? "").Replace("'", "''") + "，%')";
                    ds = connf.GetDataSet(get_attendance_end_time_sql, "dt");
                    dt = ds.Tables["dt"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        search_result_num += 1;

                        for (int f = 0; f < dt.Rows.Count; f++)
                        {
                            check_typename = dt.Rows[f]["check_typename"].ToString();
                            slcoption += "," + dt.Rows[f]["check_typename"].ToString();

                            string start_time_h1 = dt.Rows[f]["start_time_h1"].ToString();
                            string start_time_m1 = dt.Rows[f]["start_time_m1"].ToString();
                            string end_time_h1 = dt.Rows[f]["end_time_h1"].ToString();
                            string end_time_m1 = dt.Rows[f]["end_time_m1"].ToString();
                            slch1 = "<div class=\"etc tb-div-height\">" + slchtml(start_time_h1, start_time_m1, end_time_h1, end_time_m1) + "</div>";
                            string start_time_h2 = dt.Rows[f]["start_time_h2"].ToString();
                            string start_time_m2 = dt.Rows[f]["start_time_m2"].ToString();
                            string end_time_h2 = dt.Rows[f]["end_time_h2"].ToString();
                            string end_time_m2 = dt.Rows[f]["end_time_m2"].ToString();
                            slch2 = "<div class=\"etc tb-div-height\">" + slchtml(start_time_h2, start_time_m2, end_time_h2, end_time_m2) + "</div>";
                            string start_time_h3 = dt.Rows[f]["start_time_h3"].ToString();
                            string start_time_m3 = dt.Rows[f]["start_time_m3"].ToString();
                            string end_time_h3 = dt.Rows[f]["end_time_h3"].ToString();
                            string end_time_m3 = dt.Rows[f]["end_time_m3"].ToString();
                            slch3 = "<div class=\"etc tb-div-height\">" + slchtml(start_time_h3, start_time_m3, end_time_h3, end_time_m3) + "</div>";

                            dept_only = dt.Rows[f]["dept_only_name"].ToString();
                            if (check_appear_count("，" + dt.Rows[f]["dept_only"].ToString() + "，", "，" + user_dept_inner_id + "，") > 0)
                            {
                                dept_only = user_dept;
                            }
                            position = dt.Rows[f]["position_name"].ToString();
                            if (check_appear_count("，" + dt.Rows[f]["position"].ToString() + "，", "，" + user_position_inner_id + "，") > 0)
                            {
                                position = user_post_name;
                            }
                            worker_name = dt.Rows[f]["worker_name"].ToString();
                            if (check_appear_count("，" + dt.Rows[f]["worker_username"].ToString() + "，", "，" + oabusyusername + "，") > 0)
                            {
                                worker_name = user_name;
                            }
                            nowork_name = dt.Rows[f]["nowork_name"].ToString();
                            if (check_appear_count("，" + dt.Rows[f]["nowork_username"].ToString() + "，", "，" + oabusyusername + "，") > 0)
                            {
                                nowork_name = user_name;
                            }
                            string checkflag = "";
                            string rest = "0";
                            if (dt.Rows[f]["rest"].ToString() + "CS" == "1CS")
                            {
                                checkflag = "checked";
                                rest = "1";
                            }
                            radios = "<div class=\"etc tb-div-height\"><input type=\"checkbox\" name=\"rest" + thedate.ToString("yyyyMMdd") + "\" value=\"" + rest + "\" " + checkflag + " " + rest_disabled + "></div>";

                            if (nowork_name != "")
                            {
                                worker_name = "";
                                position = "";
                                dept_only = "";
                            }
                            else if (worker_name != "")
                            {
                                position = "";
                                dept_only = "";
                            }
                            else if (position != "")
                            {
                                dept_only = "";
                            }
                            %>
    <tr height="30" id="<%=thedate.ToString("yyyyMMdd")%>" >
            <td align="center" class="td-btn-pd">
                <%=thedate.ToString("yyyy-MM-dd") %>
            </td>
            <td align="center"><%=check_typename%></td>
            <td align="center"><%=slch1%></td>
            <td align="center"><%=slch2%></td>
            <td align="center"><%=slch3%></td>
            <td align="center"><%=dept_only%></td>
            <td align="center"><%=position%></td>
            <td align="center"><%=worker_name%></td>
            <td align="center"><%=nowork_name%></td>
            <td align="center"><%=radios%></td>
            
    </tr> 
                        <%}
                    }
                }
                else if (user_check_regular + "CS" == "2CS")//普通排班
                {
                    //查询当日是否有排班，如果有，显示排班安排
                    string get_attendance_end_time_sql = "select * from all_personal_value LEFT OUTER JOIN hr_attendance_time_setting ON all_personal_value.T_value = hr_attendance_time_setting.attendance_name where N_value='" + thedate.Year.ToString() + "' and M_value like '%" + thedate.ToString("MMdd") + "%' and info_code='M100266'";
                    ds = connf.GetDataSet(get_attendance_end_time_sql, "dt");
                    dt = ds.Tables["dt"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        search_result_num += 1;
                        string attendance_begin_time_h_1 = dt.Rows[0]["attendance_begin_time_h_1"].ToString();
                        string attendance_begin_time_m_1 = dt.Rows[0]["attendance_begin_time_m_1"].ToString();
                        string attendance_end_time_h_1 = dt.Rows[0]["attendance_end_time_h_1"].ToString();
                        string attendance_end_time_m_1 = dt.Rows[0]["attendance_end_time_m_1"].ToString();
                        slch1 = "<div class=\"etc tb-div-height\">" + slchtml(attendance_begin_time_h_1, attendance_begin_time_m_1, attendance_end_time_h_1, attendance_end_time_m_1) + "</div>";
                        string attendance_begin_time_h_2 = dt.Rows[0]["attendance_begin_time_h_2"].ToString();
                        string attendance_begin_time_m_2 = dt.Rows[0]["attendance_begin_time_m_2"].ToString();
                        string attendance_end_time_h_2 = dt.Rows[0]["attendance_end_time_h_2"].ToString();
                        string attendance_end_time_m_2 = dt.Rows[0]["attendance_end_time_m_2"].ToString();
                        slch2 = "<div class=\"etc tb-div-height\">" + slchtml(attendance_begin_time_h_2, attendance_begin_time_m_2, attendance_end_time_h_2, attendance_end_time_m_2) + "</div>";
                        string attendance_begin_time_h_3 = dt.Rows[0]["attendance_begin_time_h_3"].ToString();
                        string attendance_begin_time_m_3 = dt.Rows[0]["attendance_begin_time_m_3"].ToString();
                        string attendance_end_time_h_3 = dt.Rows[0]["attendance_end_time_h_3"].ToString();
                        string attendance_end_time_m_3 = dt.Rows[0]["attendance_end_time_m_3"].ToString();
                        slch3 = "<div class=\"etc tb-div-height\">" + slchtml(attendance_begin_time_h_3, attendance_begin_time_m_3, attendance_end_time_h_3, attendance_end_time_m_3) + "</div>";

                        dept_only = "";
                        position = "";
                        worker_name = "";
                        nowork_name = "";
                        %>
    <tr height="30" >
            <td align="center" class="td-btn-pd">
                <%=thedate.ToString("yyyy-MM-dd") %>
            </td>
            <td align="center"><%=dt.Rows[0]["T_value"].ToString()%></td>
            <td align="center"><%=slch1%></td>
            <td align="center"><%=slch2%></td>
            <td align="center"><%=slch3%></td>
            <td align="center"><%=dept_only%></td>
            <td align="center"><%=position%></td>
            <td align="center"><%=worker_name%></td>
            <td align="center"><%=nowork_name%></td>
            <td align="center"><input type="checkbox" name="cbxdisable" disabled/></td>
            
    </tr> 
                    <%}
                }
            }
            if (search_result_num < 1)
            {%>
    <tr height="30">
            <td align="center" colspan="10"><span style="color:Red;font-weight:bold;">未找到您的排班信息，建议联系排班负责人确认情况。</span></td>
    </tr>         
            <%}
        }%>
</table>
<div style="height:4px;">&nbsp;</div>
<%=search_result_down_content%>
<br />
</body>
<script type="text/javascript">
    window.onload = function () { try { window.top.close_loading(); } catch (err) { } };
</script>
</html>
