/*
 * Loads the data for a work-log reply view into protected string fields. Page_Load first runs
 * checkCookie and stops if the session has expired. Otherwise it calls get_user_info before
 * get_notice_list, because the log template lookup there uses the signed-in user's position code.
 * get_notice_list reads the target person's name, two setting rows that decide the show flags, the
 * day's log entry and the next day's plan. Missing setting rows are inserted with defaults. Every
 * query is built by string concatenation, with checked_sql doubling single quotes in the values it
 * inserts.
 */
using System;
using System.Web.Caching;
using System.Data;
using DbConnNameSpace;

public partial class MIS_weixin_oa_work_log_reply : System.Web.UI.Page
{
    /// <summary>
    /// Profile and content fields start empty and keep that value when the matching query returns
    /// no row.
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
    protected string showlog_flag = "";
    protected string showplan_flag = "";
    protected string showaudit_flag = "";
    protected string company_domain = "";
    protected string log_id = "";
    protected string task_id = "";
    protected string log_content = "";
    protected string show_log_title = "";
    protected string plan_id = "";
    protected string plan_content = "";
    protected string show_plan_title = "";
    protected string lgstatus = "";
    protected string target_name = "";
    protected string target = "";
    protected string receiver = "";
    protected string share_flag = "";

    /// <summary>
    /// Starts at 1; Page_Load sets it to 0 when the login check fails.
    /// </summary>
    protected int checkresult = 1;

    protected void Page_Load(object sender, EventArgs e)
    {
        checkresult = checkCookie();
        if (checkresult == 0)
        {
            return;
        }

        get_user_info(username);
        get_notice_list();
    }

    /// <summary>
    /// Returns 0 and writes an alert-and-redirect script to the re-login page when
    /// wx_GetUserEfficacy reports a non-zero status, otherwise 1. username is read from the cookie
    /// before the check, so it is set even on failure.
    /// </summary>
    private int checkCookie()
    {
        int checkstatus = 1;

        UserEfficacyNameSpace.UserEfficacy UserEfficacy = new UserEfficacyNameSpace.UserEfficacy();
        int isExpires = UserEfficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        DDCommon DDCommon = new DDCommon();
        string reLoginIndex = DDCommon.getReLoginIndex();

        if (isExpires != 0)
        {
            checkstatus = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reLoginIndex + "'</script>");
        }

        return checkstatus;
    }

    void get_notice_list()
    {
        target = Request["target"];
        // Appending "CS" makes the test true for both null and empty values, so a missing target
        // parameter falls back to the signed-in user.
        if (target + "CS" == "CS")
        {
            target = username;
        }

        get_target_info(target);

        share_flag = Request["share_flag"];
        receiver = Request["receiver"];

        recdate = Request["recdate"];
        // An absent date defaults to today in yyyy-MM-dd form; a present but unparseable one makes
        // Convert.ToDateTime throw further down.
        if (recdate + "CS" == "CS")
        {
            recdate = DateTime.Now.ToString("yyyy-MM-dd");
        }
        // Defaults used when the N100027 setting row is missing; in that case the row is inserted
        // with the same values so later loads read it.
        string log_upd_day = "0";
        string log_rpt_hour = "7";
        string strSql = "SELECT T_value,N_value FROM all_personal_value WHERE info_code='N100027'";

        DbConn Conn = new DbConn();
        DataSet dataSet1 = Conn.GetDataSet(strSql, "dt");
        DataTable dataTable1 = dataSet1.Tables["dt"];
        if (dataTable1 != null & dataTable1.Rows.Count > 0)
        {
            log_upd_day = dataTable1.Rows[0]["T_value"].ToString();
            log_rpt_hour = dataTable1.Rows[0]["N_value"].ToString();
        }
        else
        {
            Conn.ExecSQL("insert into all_personal_value (info_code,username,T_value,N_value) values ('N100027','jalnevik','0',7)");
        }

        string plan_upd_day = "7";
        string plan_rpt_hour = "7";
        strSql = "SELECT T_value,N_value FROM all_personal_value WHERE info_code='N100028'";
        DataSet dataSet2 = Conn.GetDataSet(strSql, "dt1");
        DataTable dataTable2 = dataSet2.Tables["dt1"];
        if (dataTable2 != null & dataTable2.Rows.Count > 0)
        {
            plan_upd_day = dataTable2.Rows[0]["T_value"].ToString();
            plan_rpt_hour = dataTable2.Rows[0]["N_value"].ToString();
        }
        else
        {
            Conn.ExecSQL("insert into all_personal_value (info_code,username,T_value,N_value) values ('N100028','jalnevik','7',7)");
        }

        // TimeSpan.Days truncates toward zero. With recdate of yesterday and the clock at 10:00,
        // log_day is 1 and plan_day is 0 (10 hours); with recdate of today, both are 0 (plan_day
        // from minus 14 hours).
        DateTime log_date = Convert.ToDateTime(recdate);
        DateTime plan_date = log_date.AddDays(1);
        int log_day = (DateTime.Now - log_date).Days;
        int plan_day = (DateTime.Now - plan_date).Days;
        // The log section is shown for days 0 up to one less than the N_value of the N100028 row;
        // with the default 7, a record from 6 days back is shown and one from 7 days back is not.
        if (log_day >= 0 && log_day < Convert.ToInt32(plan_rpt_hour))
        {
            showlog_flag = "1";
        }
        // The plan section is shown whenever plan_day is 0 or less, which covers today and
        // yesterday; older dates qualify only when the N100027 T_value is exactly "1" and plan_day
        // is under that row's N_value.
        if (plan_day <= 0 || (log_upd_day + "CS" == "1CS" && plan_day < Convert.ToInt32(log_rpt_hour)))
        {
            showplan_flag = "1";
        }
        // Uses the N100028 T_value as the day window for the audit section; the default 7 gives
        // the same range as the log section.
        if (log_day >= 0 && log_day < int.Parse(plan_upd_day))
        {
            showaudit_flag = "1";
        }

        // Matches the day's entry owned and supervised by the target, dated and completed on
        // recdate, with the fixed 7:00 to 18:30 times; only the first row is used.
        strSql = "select * from workrep where username='" + checked_sql(target) + "' and superior='" + checked_sql(target) + "' and datediff(day,recdate,'" + checked_sql(recdate)
            + "')=0 and datediff(day,complete_date,'" + checked_sql(recdate) + "')=0 and start_time='7:00' and complete_time='18:30'";
        DataSet dataSet3 = Conn.GetDataSet(strSql, "dt3");
        DataTable dataTable3 = dataSet3.Tables["dt3"];
        if (dataTable3 != null && dataTable3.Rows.Count > 0)
        {
            log_id = dataTable3.Rows[0]["id"].ToString();
            task_id = dataTable3.Rows[0]["task_id"].ToString();
            log_content = dataTable3.Rows[0]["remark"].ToString();
            // checked3 turns an empty remark into "&nbsp;", which the replacements reduce to a
            // single space; &lt and &gt sequences become angle brackets.
            log_content = checked3(log_content).Replace("&lt", "<").Replace("&gt", ">").Replace("&nbsp;", " ");
            show_log_title = dataTable3.Rows[0]["title"].ToString();
        }
        else
        {
            // With no log entry, the content is prefilled from the day report template of the
            // signed-in user's position, not the target's, so get_user_info must have run first.
            strSql = "select * from mis_position where position_all_code ='" + checked_sql(user_position_all_code) + "'";
            DataSet dataSet4 = Conn.GetDataSet(strSql, "dt4");
            DataTable dataTable4 = dataSet4.Tables["dt4"];
            if(dataTable4 != null && dataTable4.Rows.Count > 0)
            {
                log_content = dataTable4.Rows[0]["day_report_module"].ToString();
            }
        }

        // The plan is looked up as a feedback row whose feedback_dept column holds the day after
        // recdate as yyyy-MM-dd text.
        strSql = "select * from inf_feedback where sort='工作日志计划' and feedback_user='" + checked_sql(target) + "' and feedback_dept='" 
            +plan_date.ToString("yyyy-MM-dd")+"'";
        DataSet dataSet5 = Conn.GetDataSet(strSql, "dt5");
        DataTable dataTable5 = dataSet5.Tables["dt5"];
        if (dataTable5 != null && dataTable5.Rows.Count > 0)
        {
            plan_id = dataTable5.Rows[0]["id"].ToString();
            plan_content = dataTable5.Rows[0]["remark"].ToString();
            plan_content = checked3(plan_content).Replace("&lt", "<").Replace("&gt", ">").Replace("&nbsp;", " ");
            show_plan_title = dataTable5.Rows[0]["sort_billno"].ToString();
        }

    }

    /// <summary>
    /// Maps null or empty input to "&amp;nbsp;" and returns anything else unchanged.
    /// </summary>
    string checked3(string str)
    {
        string return_string = str;

        if (return_string + "CS" == "CS")
        {
            return_string = "&nbsp;";
        }

        return return_string;
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; null becomes an
    /// empty string through the concatenation.
    /// </summary>
    string checked_sql(string str)
    {
        return (str + "").Replace("'", "''");
    }

    /// <summary>
    /// Fills the signed-in user's profile fields from the first matching row; an empty assistant
    /// position code is replaced with a fixed literal, so it is never empty afterwards.
    /// </summary>
    void get_user_info(string str1)
    {
        string strSql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + checked_sql(str1) + "'";
        DbConn Conn = new DbConn();
        DataSet dataSet = Conn.GetDataSet(strSql, "menuTable");
        DataTable dataTable = dataSet.Tables["menuTable"];

        if (dataTable != null && dataTable.Rows.Count > 0)
        {
            user_id = dataTable.Rows[0]["ID"].ToString();
            user_name = dataTable.Rows[0]["name"].ToString();
            user_dept = dataTable.Rows[0]["userdept"].ToString();
            user_position_all_code = dataTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dataTable.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dataTable.Rows[0]["userlevel"].ToString();
        }

    }

    /// <summary>
    /// Runs the same profile query for the target but keeps only the display name.
    /// </summary>
    void get_target_info(string str1)
    {
        string strSql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + checked_sql(str1) + "'";
        DbConn Conn = new DbConn();
        DataSet dataSet = Conn.GetDataSet(strSql, "menuTable");
        DataTable dataTable = dataSet.Tables["menuTable"];

        if (dataTable != null && dataTable.Rows.Count > 0)
        {
            target_name = dataTable.Rows[0]["name"].ToString();
        }
    }

}
