/*
 * Renders one person's daily work log for a chosen day and the plan for the following day, and
 * sets flags that decide which parts the page markup shows, all through protected string fields.
 * Page_Load picks one of two login checks, depending on whether the app verification cookie is
 * set, and both checks fill username. On success, get_user_info loads the viewer's profile first,
 * because get_notice_list falls back to the viewer's position template when no log exists.
 * get_notice_list then resolves the target, checks permission, reads two edit-window settings
 * rows, computes the flags and queries the log and plan tables.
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

public partial class MIS_weixin_oa_work_log_reply : System.Web.UI.Page
{
    /// <summary>
    /// Filled during Page_Load and read by the markup; an empty string means nothing was found.
    /// </summary>
    protected string user_id = "", username = "", user_name = "", user_dept = "", user_position_all_code = "", user_assist_position_all_code = "", user_level = "", time_stamp = "", recdate = "";
    protected string showlog_flag = "", showplan_flag = "", showaudit_flag = "", company_domain = "";
    protected string log_id = "", task_id = "", log_content = "", show_log_title = "";
    protected string plan_id = "", plan_content = "", show_plan_title = "";
    protected string lgstatus = "", target_name = "", target = "", receiver = "", share_flag = "";
    /// <summary>
    /// 1 means the login check passed; both check methods return 0 on failure.
    /// </summary>
    protected int checkresult = 1;
    protected void Page_Load(object sender, EventArgs e)
    {
        // A non-empty app cookie selects the app check; otherwise the weixin check runs.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            checkresult = checkXxtCookie();
        }
        else
        {
            checkresult = checkCookie();
        }
        if (checkresult == 1)
        {
            get_user_info(username);
            get_notice_list();

        }
        else
        {
            // Ends the response after the failed check's alert script, so no log data is rendered.
            Response.End();
        }
    }
    private int checkXxtCookie()
    {
        int ss = 1;
        // A result of 0 means the session is valid; any other value counts as expired. username is
        // read whatever the result.
        int result = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        if (result != 0)
        {
            ss = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return ss;
    }
    private int checkCookie()
    {
        int ss = 1;
        int result = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        DDCommon dd = new DDCommon();
        // The re-login address is used only in the failure script, which alerts and then
        // redirects.
        string relogurl = dd.getReLoginIndex();
        if (result != 0)
        {
            ss = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + relogurl + "'</script>");
        }
        return ss;
    }
    //获取工作日志
    //获取工作计划
    //显示页面内容
    private void get_notice_list()
    {
        // A missing or empty target means the viewer is looking at their own log.
        target = Request["target"] ?? "";//被查看人
        if (target == "")//查看自己
        {
            target = username;
        }
        get_target_info(target);
        //只有下属、向本人分享日志或指派本人关注的员工，才能查看其日志
        if (target != username && new UserPopedomNameSpace.UserPopedom().Get_worklog_popedom(username, target) < 1)
        {
            // Reached only for another person's log with a permission value below 1; the response
            // ends before any log query runs.
            Response.Write("<script>alert('无权查看该员工的工作日志。');</script>");
            Response.End();
        }
        share_flag = Request["share_flag"] ?? "";


        // Passed through unchanged for the markup.
        receiver = Request["receiver"] ?? "";//接收人:点开时候入参就用被查看人。否则拼接的地址会带上登录人接收人信息


        recdate = Request["recdate"] ?? "";
        if (recdate == "")
        {
            // Defaults to today in yyyy-MM-dd form so Convert.ToDateTime below can parse it.
            recdate = DateTime.Now.ToString("yyyy-MM-dd");
        }



        //判断什么时候编辑

        string log_can_edit_day = "0";
        // Defaults used when the N100027 row is missing; a row with the same values is inserted so
        // later loads find it. T_value acts as a "1" switch and N_value as a day count for the
        // plan window.
        string plan_can_edit_day = "7";
        string log_plan_sql = "SELECT T_value,N_value FROM all_personal_value WHERE info_code='N100027'";//日志编辑控制参数

        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet ds2 = dbconn.GetDataSet(log_plan_sql, "dt");
        DataTable dt2 = ds2.Tables["dt"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            log_can_edit_day = dt2.Rows[0]["T_value"].ToString();
            plan_can_edit_day = dt2.Rows[0]["N_value"].ToString();
        }
        else
        {
            dbconn.ExecSQL("insert into all_personal_value (info_code,username,T_value,N_value) values ('N100027','jalnevik','0',7)");
        }

        // N100028 defaults, seeded the same way: N_value limits the log flag and T_value limits
        // the audit flag.
        string view_audit_log_can_edit_day = "7";
        string view_audit_plan_can_edit_day = "7";
        string log_audit_sql = "SELECT T_value,N_value FROM all_personal_value WHERE info_code='N100028'";//日志编辑控制参数
        DataSet ds2_1 = dbconn.GetDataSet(log_audit_sql, "dt1");
        DataTable dt2_1 = ds2_1.Tables["dt1"];
        if (dt2_1 != null && dt2_1.Rows.Count > 0)
        {
            view_audit_log_can_edit_day = dt2_1.Rows[0]["T_value"].ToString();
            view_audit_plan_can_edit_day = dt2_1.Rows[0]["N_value"].ToString();
        }
        else
        {
            dbconn.ExecSQL("insert into all_personal_value (info_code,username,T_value,N_value) values ('N100028','jalnevik','7',7)");
        }
        //属于日任务的日志+下一天计划是否可编辑

        DateTime before_view_day = Convert.ToDateTime(recdate);
        DateTime after_view_day = Convert.ToDateTime(recdate).AddDays(1);
        // .Days truncates to whole days. Example: recdate two days ago, now mid-afternoon gives
        // before_diff_day 2 and after_diff_day 1; a future recdate gives negative values.
        int before_diff_day = (DateTime.Now - before_view_day).Days;
        int after_diff_day = (DateTime.Now - after_view_day).Days;


        // With the default 7, days 0 through 6 back (today included) set the log flag; future
        // dates fail the >= 0 test.
        if (before_diff_day >= 0 && before_diff_day < Convert.ToInt32(view_audit_plan_can_edit_day))
        {
            showlog_flag = "1";
        }
        // The plan is shown when the following day has not yet passed by a full day, as when
        // recdate is today or yesterday. Older dates qualify only when the N100027 switch is "1"
        // and the gap is within its day count; with the default "0", a recdate two days back is
        // not shown.
        if ((after_diff_day <= 0 || (log_can_edit_day == "1"
            && after_diff_day < Convert.ToInt32(plan_can_edit_day))))
        {
            showplan_flag = "1";
        }
        // Same window shape as the log flag, but bounded by the N100028 T_value.
        if (before_diff_day >= 0 && before_diff_day < Int32.Parse(view_audit_log_can_edit_day))
        {
            showaudit_flag = "1";
        }


        //工作日志

        string safe_target = target.Replace("'", "''");
        // Single quotes are doubled so the values sit inside the SQL string literals.
        string safe_recdate = recdate.Replace("'", "''");
        // Matches a row whose username and superior are both the target, with recdate and
        // complete_date on the chosen day and the fixed 7:00–18:30 times; only the first row is
        // used.
        string log_sql = "select * from workrep where username='" + safe_target + "' and superior='" + safe_target + "' and datediff(day,recdate,'" + safe_recdate + "')=0 and datediff(day,complete_date,'" + safe_recdate + "')=0 and start_time='7:00' and complete_time='18:30'";
        DataSet worklog_sqlds = dbconn.GetDataSet(log_sql, "dt3");
        DataTable worklog_dt = worklog_sqlds.Tables["dt3"];
        if (worklog_dt != null && worklog_dt.Rows.Count > 0)
        {
            log_id = worklog_dt.Rows[0]["id"].ToString();
            task_id = worklog_dt.Rows[0]["task_id"].ToString();
            log_content = worklog_dt.Rows[0]["remark"].ToString();
            // An empty remark becomes &nbsp; in checked3, and the Replace chain then turns it back
            // into a space.
            log_content = checked3(log_content).Replace("&lt", "<").Replace("&gt", ">").Replace("&nbsp;", " ");
            show_log_title = worklog_dt.Rows[0]["title"].ToString();
        }
        else
        {
            //加载岗位定义的工作内容模板
            string position_sql = "select * from mis_position where position_all_code ='" + user_position_all_code.Replace("'", "''") + "'";
            DataSet position_ds = dbconn.GetDataSet(position_sql, "dt4");
            DataTable position_dt = position_ds.Tables["dt4"];
            if (position_dt != null && position_dt.Rows.Count > 0)
            {
                log_content = position_dt.Rows[0]["day_report_module"].ToString();
            }
        }
        //工作计划
        string plan1_sql = "select * from inf_feedback where sort='工作日志计划' and feedback_user='" + safe_target + "' and feedback_dept='" + after_view_day.ToString("yyyy-MM-dd") + "'";
        DataSet plan_ds = dbconn.GetDataSet(plan1_sql, "dt5");
        DataTable plan_dt = plan_ds.Tables["dt5"];
        if (plan_dt != null && plan_dt.Rows.Count > 0)
        {
            plan_id = plan_dt.Rows[0]["id"].ToString();
            plan_content = plan_dt.Rows[0]["remark"].ToString();
            plan_content = checked3(plan_content).Replace("&lt", "<").Replace("&gt", ">").Replace("&nbsp;", " ");
            show_plan_title = plan_dt.Rows[0]["sort_billno"].ToString();
        }

    }
    /// <summary>
    /// Returns "&amp;nbsp;" for an empty string and returns any other input, including null,
    /// unchanged.
    /// </summary>
    private string checked3(string str)
    {
        string strt = str;
        if (strt == "")
        {
            strt = "&nbsp;";
        }
        return strt;
    }
    private void get_user_info(string str1)
    {
        // Loads the viewer's profile; if no row is found, every field stays empty.
        string sqlText = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";

        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet ds = dbconn.GetDataSet(sqlText, "menuTable");
        DataTable dt0 = ds.Tables["menuTable"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            user_id = dt0.Rows[0]["ID"].ToString();
            user_name = dt0.Rows[0]["name"].ToString();
            user_dept = dt0.Rows[0]["userdept"].ToString();
            user_position_all_code = dt0.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt0.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code == "")
            {
                // An empty assist position code is replaced with a fixed literal so the field is
                // never empty.
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt0.Rows[0]["userlevel"].ToString();

        }

    }
    private void get_target_info(string str1)
    {
        // Only the target's display name is taken; if no row is found, target_name stays empty and
        // nothing else changes.
        string sqlText = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";

        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet ds = dbconn.GetDataSet(sqlText, "menuTable");
        DataTable dt0 = ds.Tables["menuTable"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            target_name = dt0.Rows[0]["name"].ToString();
        }
    }
}
