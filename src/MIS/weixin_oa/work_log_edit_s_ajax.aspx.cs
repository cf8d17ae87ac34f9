/*
 * Handles an AJAX post from the mobile work-log editor. After the login cookie check, it either
 * saves a draft of the day's log or of tomorrow's plan, or it saves the finished log and plan and
 * notifies the users who follow this user. Page_Load picks the path from the save_tmp parameter.
 * The draft path writes one row per user in all_personal_value. The full save first loads the
 * user's name, department and the mail domain into page fields, which get_notice_list then uses to
 * write workrep, inf_feedback and workrep_for_day rows and to build email, WeChat and app
 * messages. It answers with a small array whose save_success is 1 or 0.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DbConnNameSpace;
using AllAroundinfoNameSpace;

public partial class MIS_weixin_oa_work_log_edit_s_ajax : System.Web.UI.Page
{

    /// <summary>
    /// Page-level state filled by the login check, get_user_info, get_company_domain and the
    /// request reading in the save methods; ASP.NET creates a new page instance per request, so
    /// none of it carries over between requests.
    /// </summary>
    protected string user_id = "";
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string time_stamp = "";
    protected string recdate = "";
    protected string company_domain = "";
    protected string log_id = "";
    protected string task_id = "";
    protected string log_content = "";
    protected string log_title = "";
    protected string plan_id = "";
    protected string plan_content = "";
    protected string plan_title = "";
    /// <summary>
    /// 1 means the login check passed and 0 that it failed; Page_Load reads it to choose between
    /// processing the request and ending the response.
    /// </summary>
    protected int checkresult = 1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A non-empty app verify cookie selects the app-side check, otherwise the WeChat check
        // runs; both also set username from the cookie, which every later query relies on.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            //校验熊新通的登录
            checkresult = checkXxtCookie();
        }
        else
        {
            //校验微信的登录
            checkresult = checkCookie(); //验证cookie
        }

        if (checkresult == 1)
        {
            // The pattern x + "CS" != "CS" is how this file tests for a non-empty string.
            string save_tmp = Request["save_tmp"] ?? "";

            // A non-empty save_tmp means a draft autosave: "log" stores the log draft and then
            // reaches the end of Page_Load with no output, "plan" stores the plan draft and
            // returns, and any other value does nothing.
            if ((save_tmp + "CS" != "CS"))
            {
                //保存临时日志内容
                if ((save_tmp + "CS" == "logCS"))
                {
                    save_tmp_log_content();
                }

                //保存临时计划内容
                if ((save_tmp + "CS" == "planCS"))
                {
                    save_tmp_plan_content();
                    return;
                }
            }
            else
            {
                //获取用户信息
                get_user_info(username);
                // Both lookups must run before get_notice_list, because the messages use user_name
                // and user_dept and recipient addresses are built as username@company_domain.
                get_company_domain();

                //保存数据
                get_notice_list();
                return;
            }
        }
        else
        {
            // On a failed check the alert script already written is the whole response.
            Response.End();
        }
    }

    //校验熊新通的登录
    private int checkXxtCookie()
    {
        // Returns 1 when the verifier reports 0; otherwise it writes an expiry alert and returns
        // 0. username is read from the cookie in either case.
        int flag = 1;
        UserEfficacyNameSpace.UserEfficacy u = new UserEfficacyNameSpace.UserEfficacy();
        int check_result_value = u.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        if (check_result_value != 0)
        {
            flag = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return flag;
    }

    //校验cookie
    private int checkCookie()
    {
        int flag = 1;

        UserEfficacyNameSpace.UserEfficacy u = new UserEfficacyNameSpace.UserEfficacy();
        int check_result_value = u.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        // Page the user is sent back to after an expired WeChat login; unlike the app check, the
        // alert here also redirects there.
        string loginIndex = new DDCommon().getReLoginIndex();

        if (check_result_value != 0)
        {
            flag = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + loginIndex + "'</script>");
        }
        return flag;
    }

    //保存临时日志内容
    private void save_tmp_log_content()
    {
        // The log draft is kept per user as one all_personal_value row with info_code M100362,
        // title in T_value and content in M_value. Values arrive URL-encoded and may carry HTML
        // entities, so they are URL-decoded first and then HTML-decoded.
        log_content = Request["logcontent"] ?? "";
        log_title = Request["logtitle"] ?? "";

        if ((log_title + "CS" != "CS"))
        {
            log_title = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(log_title));
            // Quotes are doubled here, so these values are placed into the SQL literal as they
            // are; passing them through sql_str as well would double them twice.
            log_title = log_title.Replace("'", "''");
        }

        if ((log_content + "CS" != "CS"))
        {
            log_content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(log_content));
            log_content = log_content.Replace("'", "''");
        }

        // The first statement makes sure the row exists and the second overwrites it, so repeated
        // autosaves keep a single draft row per user; get_notice_list blanks it after a full save.
        string SQL = "if not exists (select id from all_personal_value where info_code='M100362' and username='" + sql_str(username) + "') insert into all_personal_value(info_code,username)values('M100362','" + sql_str(username) + "'); "; 
        DbConn Conn = new DbConn();

        Conn.ExecSQL(SQL);

        string SQL2 = "update all_personal_value set T_value='" + log_title + "',M_value='" + log_content + "' where info_code='M100362' and username='" + sql_str(username) + "'";
        Conn.ExecSQL(SQL2);
    }

    //保存临时计划内容
    private void save_tmp_plan_content()
    {
        // Same draft scheme as the log, under info_code M100363; Page_Load returns right after
        // this, so the full save never runs for a plan autosave.
        plan_title = Request["plantitle"] ?? "";
        plan_content = Request["plancontent"] ?? "";

        if ((plan_title + "CS" != "CS"))
        {
            plan_title = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(plan_title));
            plan_title = plan_title.Replace("'", "''");
        }

        if ((plan_content + "CS" != "CS"))
        {
            plan_content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(plan_content));
            plan_content = plan_content.Replace("'", "''");
        }

        string SQL = "if not exists (select id from all_personal_value where info_code='M100363' and username='" + sql_str(username) + "') insert into all_personal_value(info_code,username)values('M100363','" + sql_str(username) + "'); ";
        DbConn Conn = new DbConn();

        Conn.ExecSQL(SQL);

        string SQL2 = "update all_personal_value set T_value='" + plan_title + "',M_value='" + plan_content + "' where info_code='M100363' and username='" + sql_str(username) + "'";
        Conn.ExecSQL(SQL2);
    }

    private void get_notice_list()
    {
        // Collects the log, the plan and the ids from the request; an empty log_id means a new log
        // and an empty plan_id a new plan row.
        log_content = Request["logcontent"] ?? "";
        log_title = Request["logtitle"] ?? "";

        plan_title = Request["plantitle"] ?? "";
        plan_content = Request["plancontent"] ?? "";

        recdate = Request["recdate"] ?? "";
        log_id = Request["log_id"] ?? "";
        task_id = Request["task_id"] ?? "";
        plan_id = Request["plan_id"] ?? "";
        plan_title = Request["plantitle"] ?? "";
        string noemail_send = Request["noemail_send"] ?? "";

        // recdate is the date the log is for and goes into SQL and the messages, so a value that
        // is not a date ends the request here with save_success 0.
        if(!Common.IsDate(recdate))
        {
            Response.Write("[{err:\"参数遗失，请重新进入\",save_success:\"0\"}]");
            Response.End();
        }

        // Only the log content is quote-doubled at this point and is therefore embedded raw below;
        // the title and plan fields are escaped through sql_str where they are used.
        if ((log_content + "CS" != "CS"))
        {
            log_content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(log_content));
            log_content = clear_http(log_content);
            log_content = log_content.Replace("'", "''");
        }

        if ((log_title + "CS" != "CS"))
        {
            log_title = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(log_title));
        }

        if ((plan_title + "CS" != "CS"))
        {
            plan_title = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(plan_title));
        }

        if ((plan_content + "CS" != "CS"))
        {
            plan_content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(plan_content));
            plan_content = clear_http(plan_content);
        }

        string SQL = "";
        DbConn Conn = new DbConn();
        //获取任务编号
        if ((log_id + "CS" == "CS"))
        {
            SQL = "SELECT top 1 workrep.task_id FROM workrep ORDER BY workrep.task_id DESC";
            DataSet dt_1 = Conn.GetDataSet(SQL, "dt");
            DataTable tb_1 = dt_1.Tables["dt"];
            if ((tb_1 != null && tb_1.Rows.Count > 0))
            {

                task_id = tb_1.Rows[0]["task_id"].ToString();
            }
            else
            {
                task_id = "T20130101001";
            }

            string month = DateTime.Now.Month.ToString().PadLeft(2, '0');
            string day = DateTime.Now.Day.ToString().PadLeft(2, '0');

            int seq_no = 0;
            // Characters 7 and 8 of the latest id hold its day. If they equal today's day, the
            // digits from index 9 on are parsed and incremented, e.g. suffix 007 gives 8, which
            // the final line pads to 008; otherwise the sequence starts again at 001.
            if (task_id.Substring(7, 2) == day)
            {
                seq_no = Convert.ToInt32(Right(task_id, task_id.Length - 9));
                seq_no += 1;
                if (seq_no < 10)
                {
                    seq_no = Convert.ToInt32("00" + seq_no.ToString());
                }
                else if (seq_no < 100)
                {
                    seq_no = Convert.ToInt32("0" + seq_no.ToString());
                }
            }
            else
            {
                seq_no = 1;
            }

            task_id = "T" + DateTime.Now.Year + month + day + seq_no.ToString().PadLeft(3, '0');
        }

        //将做工作日志写入数据库
        if ((log_id + "CS" == "CS"))
        {
            // For a new log the author is also written as superior, the complete and start times
            // are fixed at 18:30 and 7:00, and the flags mark it readable, not deleted and
            // finished; the update branch overwrites the same columns of the row whose id is
            // log_id.
            SQL = "insert into workrep(" +
                "username,recdate,title,remark,superior,complete_date,complete_time,task_id,start_time,feedback_time,readable,delflag,allowseemen,finished)" +
                "values('" + sql_str(username) + "','" + recdate + "','" + sql_str(log_title) + "','" + log_content + "','" + sql_str(username) + "'," +
                "'" + recdate + "','18:30','" + sql_str(task_id) + "','7:00','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',1,1,'4','yes')";
            Conn.ExecSQL(SQL);
        }
        else
        {
            SQL = "update workrep set username='" + sql_str(username) + "',recdate='" + recdate + "',title='" + sql_str(log_title) + "',remark='" + log_content + "'," +
                "superior='" + sql_str(username) + "',complete_date='" + recdate + "',complete_time='18:30',task_id='" + sql_str(task_id) + "',start_time='7:00'," +
                "feedback_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',readable=1,delflag=1,allowseemen='4',finished='yes' where id='" + sql_str(log_id) + "'";
            Conn.ExecSQL(SQL);
        }




        // Delete-then-insert keeps one 汇报 row with report_for 0 per user per day, holding the
        // latest log title.
        Conn.ExecSQL("delete from workrep_for_day where username='" + sql_str(username) + "' and datediff(day,recdate,'" + recdate + "')=0 and report_for=0 and action='汇报'");
        Conn.ExecSQL("insert into workrep_for_day (recdate,username,report_for,action,action_content) values ('" + recdate + "','" + sql_str(username) + "',0,'汇报','" + sql_str(log_title) + "')");




        // After the save both drafts of this user are blanked, so they read as empty afterwards.
        Conn.ExecSQL("update all_personal_value set T_value='',M_value='' where info_code='M100362' and username='" + sql_str(username) + "';" +
        "update all_personal_value set T_value='',M_value='' where info_code='M100363' and username='" + sql_str(username) + "'");

        //计划处理
        DateTime plan_day = Convert.ToDateTime(recdate).AddDays(1);
        // The plan is for the day after recdate; that date is stored in the feedback_dept column
        // of inf_feedback and as the recdate of the 计划 row in workrep_for_day.
        string plan_date = plan_day.ToString("yyyy-MM-dd");
        string plan_str = "";
        string plan_content_str = "";

        // With no plan title nothing is saved for the plan, and the messages mention only the log.
        if ((plan_title + "CS" != "CS"))
        {
            if ((plan_id + "CS" == "CS"))
            {
                SQL = "insert into inf_feedback(sort,feedback_user,feedback_dept,sort_billno,remark,feedback_time)values('工作日志计划','" + sql_str(username) + "','" + plan_date + "','" + sql_str(plan_title) + "','" + sql_str(plan_content) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
            }
            else
            {
                SQL = "update inf_feedback set sort='工作日志计划',feedback_user='" + sql_str(username) + "',feedback_dept='" + plan_date + "',sort_billno='" + sql_str(plan_title) + "',remark='" + sql_str(plan_content) + "' where id='" + sql_str(plan_id) + "'";
            }

            Conn.ExecSQL(SQL);

            // Same delete-then-insert as for the report row, keeping one 计划 row per user for the
            // plan day.
            Conn.ExecSQL("delete from workrep_for_day where username='" + sql_str(username) + "' and datediff(day,recdate,'" + plan_date + "')=0 and report_for=0 and action='计划'");
            Conn.ExecSQL("insert into workrep_for_day (recdate,username,report_for,action,action_content) values ('" + plan_date + "','" + sql_str(username) + "',0,'计划','" + sql_str(plan_title) + "')");


            // These two strings extend the email subject and body only when a plan was given.
            plan_str = "和明日计划";
            plan_content_str = "明日计划内容如下<br><br>简述：" + HttpUtility.HtmlEncode(plan_title) + "<br>详情：" + plan_content + "<br><br>";
        }

        string email_str = "";
        string usernames = "";
        // Followers are the owners of T100025 rows whose T_value contains this username wrapped in
        // commas, so a match needs the list to have a comma on both sides of the name.
        SQL = "select * from all_personal_value where info_code='T100025' and T_value like '%," + sql_str(username) + ",%'";
        DataSet dt_no = Conn.GetDataSet(SQL, "dt1");
        DataTable tb_no = dt_no.Tables["dt1"];
        if ((tb_no != null && tb_no.Rows.Count > 0))
        {
            for (int i = 0; i < tb_no.Rows.Count; i++)
            {
                string content_str = "";
                // Each follower has one 已提交 row with report_for 1 per day, listing submitter
                // names, each followed by 、.
                SQL = "select top 1 * from workrep_for_day where username='" + sql_str(tb_no.Rows[i]["username"].ToString()) + "' and datediff(day,recdate,'" + recdate + "')=0 and report_for=1 and action='已提交'";

                DataSet dt_01 = Conn.GetDataSet(SQL, "dt2");
                DataTable tb_01 = dt_01.Tables["dt2"];

                if ((tb_01 != null && tb_01.Rows.Count > 0))
                {
                    // The current name is removed and appended again, so it appears once and last:
                    // with user A, the list A、B、 becomes B、A、.
                    content_str = tb_01.Rows[0]["action_content"].ToString().Replace(user_name + "、", "") + user_name + "、";
                    Conn.ExecSQL("update workrep_for_day set action_content='" + sql_str(content_str) + "' where username='" + sql_str(tb_no.Rows[i]["username"].ToString()) + "' and datediff(day,recdate,'" + recdate + "')=0 and report_for=1 and action='已提交'");
                }
                else
                {
                    Conn.ExecSQL("insert into workrep_for_day (recdate,username,report_for,action,action_content) values ('" + recdate + "','" + sql_str(tb_no.Rows[i]["username"].ToString()) + "',1,'已提交','" + sql_str(user_name) + "、')");
                }

                // Both lists are built with a leading comma, which is stripped before use; each
                // address is username@company_domain.
                email_str = email_str + "," + tb_no.Rows[i]["username"].ToString() + "@" + company_domain;
                usernames = usernames + "," + tb_no.Rows[i]["username"].ToString();
            }

            if ((Left(usernames, 1) == ","))
            {
                usernames = Right(usernames, usernames.Length - 1);
            }
        }




        // noemail_send=yes skips email, WeChat and app notices altogether; the data is already
        // saved and success is still reported.
        if ((noemail_send + "CS" != "yesCS"))
        {
            if ((email_str + "CS" != "CS"))
            {
                if ((Left(email_str, 1) == ","))
                {
                    email_str = Right(email_str, email_str.Length - 1);
                }
                if ((Right(email_str, 1) == ","))
                {
                    email_str = Left(email_str, email_str.Length - 1);
                }

                //过滤邮件接收人
                if ((email_str + "CS" != "CS"))
                {
                    // Drops recipients whose T100020 setting lists day_work_report; see
                    // ClearUserEmail.
                    email_str = ClearUserEmail(email_str, "day_work_report");
                }

                // The mail link first tries the app page and falls back to the PC page;
                // noticeprogram follows recdate= and so carries the date plus the type, xs and
                // target parameters.
                string noticeprogram = recdate + "&type=0&xs=1&target=" + username;
                string strlink_1 = "try{openWithArgs('/mis/app_msg/work_log_my.aspx','work_log_my','recdate=" + noticeprogram + "');}catch(e){open_pc_web('/mis/day_work_report/displaysubworkrec.asp?username=1&recdate=" + noticeprogram + "',this.id);}";

                string Subjects = user_dept + user_name + "提交了 " + recdate + "的工作日志" + plan_str + "，请查看！";
                // The titles are HTML-encoded, while log_content and plan_content are inserted as
                // the editor's HTML.
                string Contents = user_dept + user_name + "”" + "于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 提交了" + recdate + "的工作日志" + plan_str + "，内容如下：<br><br>简述：" + HttpUtility.HtmlEncode(log_title) + "<br>详情：" + log_content + "<br><br>" + plan_content_str + "如需批示，请点击此处：<a href=\"javascript:void(0);\" id=\"" + DateTime.Now.ToString("yyyyMMddhhMMss") + "work_log_sub\" onclick=\"" + strlink_1 + "\" style=\"text-decoration:none;\">批示</a>。<br><br><br><P align=right>示例MIS系统管理员<br>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><P align=center><font color=red><b>本邮件为示例MIS管理信息系统自动生成，请勿回复</b></font></P>";
                Send_in_mailNamespace.Send_in_mail sendmail = new Send_in_mailNamespace.Send_in_mail();
                sendmail.Send_mail(email_str, Subjects, Contents);

                //微信推送
                new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("work_log$@$" + Subjects, usernames);
            }


            //是否开启移动消息推送
            if (getN100270() == 0)
            {
                //获取是否开启消息推送设置
                AllAroundinfo AllAroundinfo_obj = new AllAroundinfo();
                string sendvalue = AllAroundinfo_obj.Get_allaroundinfo(100241, 2);

                // App push runs only when N100270 is 0, setting 100241 is 1 and at least one
                // follower was found.
                if (sendvalue + "CS" == "1CS" && usernames + "CS" != "CS")
                {
                    if ((usernames + "CS" != "CS"))
                    {
                        // Removes users whose T100101 setting lists day_work_report, then
                        // duplicates are dropped so each user gets one push.
                        usernames = ClearAppUser(usernames, "day_work_report");
                    }

                    usernames = string.Join(",", (usernames).Split(',').Distinct().ToArray());

                    string msgcon = user_name + "提交了 " + recdate + " 的工作日志" + plan_str;
                    Send_getuiNamespace.Send_getui send_getui_obj = new Send_getuiNamespace.Send_getui();
                    send_getui_obj.send_notice(usernames, msgcon);
                }
            }
        }
        // Written at the end of every completed save, including when notices were skipped.
        Response.Write("[{save_success:\"1\"}]");
    }

    //是否开启移动消息推送
    private int getN100270()
    {
        // Reads N_value of the first N100270 row. If no such row exists, one is created with 0 and
        // 0 is returned, so the push path is open by default. A non-integer value makes int.Parse
        // throw.
        int returnvalue = 0;
        string SQL = "SELECT N_value FROM all_personal_value where info_code='N100270'";
        DbConn Conn = new DbConn();
        DataTable tb = Conn.GetDataSet(SQL, "dt").Tables["dt"];
        if (tb != null && tb.Rows.Count > 0)
        {
            returnvalue = int.Parse(tb.Rows[0]["N_value"].ToString());
        }
        else
        {
            SQL = "insert into all_personal_value (info_code,N_value,D_value,username) values ('N100270',0,getdate(),'jalnevik')";
            Conn.ExecSQL(SQL);
        }
        return returnvalue;
    }

    private string clear_http(string content)
    {
        if (content + "CS" == "CS")
        {
            content = "";
        }
        else
        {
            content = content.Replace("http://" + Request.ServerVariables["http_host"], "");
            content = content.Replace("/mis/simple_editor/emot/", "/mis_bak/simple_editor/emot/");
            content = content.Replace("/mis/simple_editor/", "");
            content = content.Replace("/mis_bak/simple_editor/emot/", "/mis/simple_editor/emot/");
        }
        return content;
    }


    //过滤主送人和邮件接收人
    private string ClearUserEmail(string useremails_value, string mould_name)
    {
        string company_maildomain = company_domain;
        string users_value = "";

        if ((useremails_value + "CS" != "CS") && (mould_name + "CS" != "CS"))
        {
            // The address list is wrapped in commas so each entry can be matched as ,address, and
            // the usernames become an OR chain. With domain d, a@d,b@d gives username='a' or
            // username='b'; if b is returned, ,a@d,b@d, becomes ,a@d, and then a@d.
            string user_mailstr = "," + useremails_value + ",";
            users_value = sql_str(useremails_value.Replace("@" + company_maildomain, "")).Replace(",", "' or username='");
            DbConn Conn = new DbConn();
            string SQL = "select username from all_personal_value where info_code='T100020' and T_value like '%" + mould_name + "%' and (username='" + users_value + "')";

            DataSet dt11 = Conn.GetDataSet(SQL, "dt3");
            DataTable tb11 = dt11.Tables["dt3"];
            if ((tb11 != null && tb11.Rows.Count > 0))
            {
                for (int i = 0; i < tb11.Rows.Count; i++)
                {
                    user_mailstr = user_mailstr.Replace("," + tb11.Rows[i]["username"].ToString() + "@" + company_maildomain + ",", ",");
                }
            }


            if ((Left(user_mailstr, 1) == ","))
            {
                user_mailstr = Right(user_mailstr, user_mailstr.Length - 1);
            }

            if ((Right(user_mailstr, 1) == ","))
            {
                user_mailstr = Left(user_mailstr, user_mailstr.Length - 1);
            }

            return user_mailstr;
        }
        else
        {
            // An empty list or mould name returns the input unchanged.
            return useremails_value;
        }
    }

    //过滤移动消息接收人
    private string ClearAppUser(string usernames_value, string mould_name)
    {
        string user_mailstr = "";
        string users_value = "";

        // Same filtering on plain usernames against T100101 settings; if every user is removed, or
        // the input is empty, the result is an empty string.
        if ((usernames_value + "CS" != "CS") && (mould_name + "CS" != "CS"))
        {
            user_mailstr = "," + usernames_value + ",";
            users_value = sql_str(usernames_value).Replace(",", "' or username='");
            DbConn Conn = new DbConn();
            string SQL = "select username from all_personal_value where info_code='T100101' and T_value like '%" + mould_name + "%' and (username='" + users_value + "')";

            DataSet dt11 = Conn.GetDataSet(SQL, "datatb");
            DataTable tb11 = dt11.Tables["datatb"];
            if ((tb11 != null && tb11.Rows.Count > 0))
            {
                for (int i = 0; i < tb11.Rows.Count; i++)
                {
                    user_mailstr = user_mailstr.Replace("," + tb11.Rows[i]["username"].ToString() + ",", ",");
                }
            }


            if (user_mailstr + "CS" != "CS" && (Left(user_mailstr, 1) == ","))
            {
                user_mailstr = Right(user_mailstr, user_mailstr.Length - 1);
            }

            if (user_mailstr + "CS" != "CS" && (Right(user_mailstr, 1) == ","))
            {
                user_mailstr = Left(user_mailstr, user_mailstr.Length - 1);
            }
        }

        return user_mailstr;
    }

    /// <summary>
    /// Returns "" for an empty string, else the first length characters; length must not exceed the
    /// string's length or Substring throws.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Returns "" for an empty string, else the last length characters, with the same length limit
    /// as Left.
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a single-quoted SQL literal; null becomes an
    /// empty string.
    /// </summary>
    private string sql_str(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Loads name, department, position codes and level from the first row for the given username;
    /// with no match the fields stay empty and the messages show an empty name. An empty assist
    /// position code is replaced by a fixed non-empty value.
    /// </summary>
    private void get_user_info(string str1)
    {
        string get_user_info_SQL = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + sql_str(str1) + "'";
        DbConn DbConn_Obj = new DbConn();
        DataSet get_user_info_dt = DbConn_Obj.GetDataSet(get_user_info_SQL, "menuTable");


        DataTable get_user_info_dt_tb = get_user_info_dt.Tables["menuTable"];
        if ((get_user_info_dt_tb != null && get_user_info_dt_tb.Rows.Count > 0))
        {
            user_id = get_user_info_dt_tb.Rows[0]["ID"].ToString();
            user_name = get_user_info_dt_tb.Rows[0]["name"].ToString();
            user_dept = get_user_info_dt_tb.Rows[0]["userdept"].ToString();
            user_position_all_code = get_user_info_dt_tb.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = get_user_info_dt_tb.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = get_user_info_dt_tb.Rows[0]["userlevel"].ToString();
        }
    }

    /// <summary>
    /// Takes the first row of hm_domains as the mail domain; with no rows company_domain stays
    /// empty and addresses end in a bare @.
    /// </summary>
    private void get_company_domain()
    {
        DbConn DbConn_Obj = new DbConn();
        string get_user_info_SQL = "SELECT domainname FROM hm_domains";
        DataSet get_user_info_dt = DbConn_Obj.GetDataSet(get_user_info_SQL, "dt2");


        DataTable get_user_info_dt_tb = get_user_info_dt.Tables["dt2"];
        if ((get_user_info_dt_tb != null && get_user_info_dt_tb.Rows.Count > 0))
        {
            company_domain = get_user_info_dt_tb.Rows[0]["domainname"].ToString();
        }
    }
}
