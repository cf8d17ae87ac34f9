<%@ Page Language="C#" AutoEventWireup="true" Debug="false"  EnableEventValidation="false" inherits="MIS_hr_emp_work_arrange_print" %>
<%@ Import Namespace="System.Linq" %>
<% 
    Response.Write("<html><head>");
    Response.Write("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
    Response.Write("<title>排班通知</title><link href=\"/css/style_print.css\" type=\"text/css\" rel=\"stylesheet\"/><style>.etc{float:left;text-align:left;}.tb-div-height{height:30px;line-height:30px;margin-left:16px;}.tb-div-border{border-bottom:1px dotted;}</style></head>");
    Response.Write("<body><table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" width=\"590\" align=\"center\">\r\n");
    Response.Write("    <tr>\r\n");
    Response.Write("        <td style=\"text-align:center;width:592px;height:90px;\">\r\n");
    if (printall + "CS" != "yesCS")
    {
        Response.Write("            <span style=\"font-size:16pt;\">" + Server.HtmlEncode(user_dept) + "排班通知</span>   \r\n");
    }
    else
    {
        Response.Write("            <span style=\"font-size:16pt;\">排班通知</span>   \r\n");
    }
    
    Response.Write("        </td>\r\n");
    Response.Write("    </tr>\r\n");
    Response.Write("    <tr>\r\n");
    Response.Write("        <td style=\"text-align:center\">\r\n");
    Response.Write("        <p style=\"display:block;width:590px;margin:16px auto auto auto;border-top:2px solid red;line-height:2px;\">&nbsp;</p>\r\n");
    Response.Write("        </td>\r\n");
    Response.Write("    </tr>\r\n");

    //生成表
    if (day_count > 0)
    {
        int j=0;
        int k=0;
        for (int i = 0; i < day_count; i++)
        {
            j++;
            DateTime checkdate = hire_date_start.AddDays(i);

            string dbtime_period1 = "";
            string dbtime_period2 = "";
            string dbtime_period3 = "";

            string dbname = "";

            string dbsql999 = "";

            slcoption = "";

            string sqlst = "select * from hr_class_arrange where check_date='" + checkdate.ToString("yyyy-MM-dd") + "'";
            ds = connf.GetDataSet(sqlst, "dt");
            dt = ds.Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {
                k = 1;
                Response.Write("\r\n");
                Response.Write("\r\n");
                Response.Write("    <tr id=\"" + checkdate.ToString("yyyyMMdd") + "\">\r\n");
                Response.Write("        <td style=\"text-align:center\">\r\n");
                Response.Write("        <div style=\"display:inline-block;margin-top:20px;width:590px;text-align:left;\">\r\n");
                Response.Write("            <div style=\"font-weight:bold;\">" + checkdate.Year + "年" + checkdate.Month + "月" + checkdate.Day + "日" + "</div>\r\n");
                Response.Write("            <div id=\"" + "divcontent" + checkdate.ToString("yyyyMMdd")+ "\">\r\n");
                Response.Write("            \r\n    ");
                //增加值班组信息
                for (int ii = 0; ii < dt.Rows.Count; ii++)
                {
                    dbname = "";
                    //班次名称
                    dbsql999 = dt.Rows[ii]["check_typename"].ToString();
                    slcoption = slcoption + "," + dt.Rows[ii]["check_typename"].ToString();

                    //1、班次时间段
                    dbtime_period1 = "";
                    string start_time_h1 = dt.Rows[ii]["start_time_h1"].ToString();
                    string start_time_m1 = dt.Rows[ii]["start_time_m1"].ToString();
                    string end_time_h1 = dt.Rows[ii]["end_time_h1"].ToString();
                    string end_time_m1 = dt.Rows[ii]["end_time_m1"].ToString();

                    string dbtime11 = "";
                    dbtime11 = slchtml(start_time_h1, start_time_m1, end_time_h1, end_time_m1);
                    dbtime_period1 = slchtml(start_time_h1, start_time_m1, end_time_h1, end_time_m1);

                    dbtime_period2 = "";
                    string start_time_h2 = dt.Rows[ii]["start_time_h2"].ToString();
                    string start_time_m2 = dt.Rows[ii]["start_time_m2"].ToString();
                    string end_time_h2 = dt.Rows[ii]["end_time_h2"].ToString();
                    string end_time_m2 = dt.Rows[ii]["end_time_m2"].ToString();
                    string dbtime21 = "";
                    dbtime21 = slchtml(start_time_h2, start_time_m2, end_time_h2, end_time_m2);
                    dbtime_period2 = slchtml(start_time_h2, start_time_m2, end_time_h2, end_time_m2);
                    
                    
                    dbtime_period3 = "";
                    string start_time_h3 = dt.Rows[ii]["start_time_h3"].ToString();
                    string start_time_m3 = dt.Rows[ii]["start_time_m3"].ToString();
                    string end_time_h3 = dt.Rows[ii]["end_time_h3"].ToString();
                    string end_time_m3 = dt.Rows[ii]["end_time_m3"].ToString();
                    string dbtime31 = "";
                    dbtime31 = slchtml(start_time_h3, start_time_m3, end_time_h3, end_time_m3);
                    dbtime_period3 = slchtml(start_time_h3, start_time_m3, end_time_h3, end_time_m3);

                    //2、部门限制
                    string dept_like = "";
                    string dept_like_name = "";
                    dept_like = dt.Rows[ii]["dept_like"].ToString();
                    dept_like_name = dt.Rows[ii]["dept_like_name"].ToString();

                    string dept_only = "";
                    string dept_only_name = "";
                    dept_only = dt.Rows[ii]["dept_only"].ToString();
                    dept_only_name = dt.Rows[ii]["dept_only_name"].ToString();

                    string position = "";
                    string position_name = "";
                    position = dt.Rows[ii]["position"].ToString();
                    position_name = dt.Rows[ii]["position_name"].ToString();

                    //3、人员名单
                    string worker_username = "";
                    string worker_name = "";
                    worker_username = dt.Rows[ii]["worker_username"].ToString();
                    worker_name = dt.Rows[ii]["worker_name"].ToString();

                    //4、例外名单
                    string nowork_username = "";
                    string nowork_name = "";
                    nowork_username = dt.Rows[ii]["nowork_username"].ToString();
                    nowork_name = dt.Rows[ii]["nowork_name"].ToString();

                    //排班时间，只需要第一次查询
                    if (ii == 0)
                    {
                        get_workerlist(checkdate);
                    } 
                    
                    //根据条件调取人员名单
                    get_dept_user(dept_only, position, worker_username, workerlist, noworklist);
                    
                    //去掉重复人员
                    if (dept_user.Count > 0)
                    {
                        dept_user = dept_user.Distinct().ToList();//到时调用姓名
                    }
                    //将用户名转为姓名放到队列
                    if (dept_user.Count > 0)
                    {
                        get_dept_user_name(dept_user);
                    }
                    //得到值班人员姓名
                    if (dept_user_name.Count > 0)
                    {
                        dbname = String.Join("、", dept_user_name.ToArray());//姓名拼接
                    }
                    
                    //是否“休息”
                    string rest = dt.Rows[ii]["rest"].ToString();
                    string txt_rest = "";
                    if (rest + "CS" == "1CS")
                    {
                        txt_rest = "休息";
                    }

                    string dbsql = "";
                    string time_period = "";
                    if (dbtime11 != "")
                    {
                        time_period = time_period + " " + dbtime11;
                    }
                    if (dbtime21 != "")
                    {
                        time_period = time_period + " " + dbtime21;
                    }
                    if (dbtime31 != "")
                    {
                        time_period = time_period + " " + dbtime31;
                    }
                    if (txt_rest != "")
                    {
                        time_period = txt_rest;
                    }
                    if (Common.Left(time_period, 1) == " ")
                    {
                        //去掉首位“空格”
                        time_period = Common.Right(time_period, time_period.Length - 1);
                    }
                    if (time_period != "")
                    {
                        time_period = "（" + time_period + "）";
                    }
                    if (dbname != "")
                    {
                        dbsql = "<div style=\"line-height:140%;margin-top:8px;font-size:16px;\"><span style=\"font-weight:bold;\">" + Server.HtmlEncode(dbsql999) + "</span>" + Server.HtmlEncode(time_period) + ":<br>" + Server.HtmlEncode(dbname) + "</div>";
                    }
                    Response.Write(dbsql);
                }
                Response.Write("\r\n            </div>\r\n");
                Response.Write("    <script type=\"text/javascript\">\r\n");
                Response.Write("        if (document.getElementById('divcontent" + checkdate.ToString("yyyyMMdd") + "').innerHTML.trim() == \"\") {\r\n");
                Response.Write("            document.getElementById('" + checkdate.ToString("yyyyMMdd") + "').style.display = 'none';\r\n");
                Response.Write("        }\r\n");
                Response.Write("    </script>\r\n");
                Response.Write("        </div>\r\n");
                Response.Write("        </td>\r\n");
                Response.Write("    </tr>\r\n");
                Response.Write("\r\n");
                Response.Write("   ");

            }

        }
        if (k == 1)
        {
            Response.Write("<tr><td><div style=\"display:block;margin:20px auto;width:590px;text-align:left;\"><div style=\"line-height:140%;margin-top:16px;font-size:16px;text-align:right;\">" + nowdate.Year + "年" + nowdate.Month + "月" + nowdate.Day + "日<br>" + Server.HtmlEncode(user_dept) + "</div></div></td></tr>");
        }

    }

    Response.Write("\r\n        </table>\r\n");
    Response.Write("\r\n");
    Response.Write("</body>\r\n");
%>
<script type="text/javascript">
    window.onload = function () {
        try { window.top.close_loading(); } catch (err) { }
        window.print(); 
    };
</script>
</html>
