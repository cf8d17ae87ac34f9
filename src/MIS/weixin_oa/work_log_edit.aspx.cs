/*
 * Prepares the data for a page where a signed-in user edits one day's work log and the following
 * day's plan. Page_Load first checks the session in one of two ways, chosen by whether one cookie
 * is set. If the check fails, it writes an alert script and ends the response. If it passes, it
 * loads the user's profile by username, and get_notice_list reads the requested date and two
 * configuration rows to decide whether the log and plan can be edited. It then fills the protected
 * fields with any saved log and plan, or with templates and per-user titles, and the page markup
 * reads those fields.
 */
using System;
using System.Data;

public partial class MIS_weixin_oa_work_log_edit : System.Web.UI.Page
{
    #region 全局变量
    // 用户登录信息
    protected string user_id = "";
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string time_stamp = "";

    // 页面参数
    protected string recdate = "";
    protected string showlog_flag = "";
    protected string showplan_flag = "";
    protected string company_domain = "";

    // 发送的日志基本信息
    protected string log_id = "";
    protected string task_id = "";
    protected string log_content = "";
    protected string show_log_title = "";
    protected string plan_id = "";
    protected string plan_content = "";
    protected string show_plan_title = "";
    protected string lgstatus = "";
    protected string parentpage = "";          //记录之前的页面，用于返回
    protected string auto_save_log = "0";       //log自动保存一份邮件稿件
    protected string auto_save_plan = "0";      //plan自动保存一份邮件稿件
    #endregion

    /// <summary>
    /// Holds 1 when the session check passed and 0 when it failed; Page_Load sets it from whichever
    /// check it runs.
    /// </summary>
    protected int checkresult = 1;//是否成功校验
    #region 页面处理
    protected void Page_Load(object sender, EventArgs e)
    {
        // If the oabusyappverifycode cookie is present, the app-side check runs; otherwise the
        // other check runs, and on failure it also sends the browser to a relogin address.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            this.checkresult = this.checkXxtCookie();
        }
        else {
            this.checkresult = this.checkCookie();
        }
        if (this.checkresult == 1)
        {
            this.get_user_info(username);
            get_notice_list();
        }
        else {
            // Ending the response here means no profile or log data is loaded after the alert
            // script has been written.
            Response.End();
        }
    }

    /// <summary>
    /// Returns 1 only when AppXxt_GetUserEfficacy reports 0; otherwise it writes an alert and
    /// returns 0. The username is read from the cookie whatever the outcome.
    /// </summary>
    private int checkXxtCookie() {
        int checkresult = 1;
        UserEfficacyNameSpace.UserEfficacy efficacy = new UserEfficacyNameSpace.UserEfficacy();
        int efficacyIndex = efficacy.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        if (efficacyIndex != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return checkresult;
    }

    /// <summary>
    /// Works like checkXxtCookie but uses wx_GetUserEfficacy, and its failure script also navigates
    /// to the address returned by getReLoginIndex.
    /// </summary>
    private int checkCookie() {
        int checkresult = 1;
        UserEfficacyNameSpace.UserEfficacy efficacy = new UserEfficacyNameSpace.UserEfficacy();
        int efficacyIndex = efficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        DDCommon dd = new DDCommon();
        string reloginurl = dd.getReLoginIndex();
        if (efficacyIndex != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='"+reloginurl+"'</script>");
        }
        return checkresult;
    }

    // 取得用户基本信息
    private void get_user_info(string str1)
    {
        // Only the first matching row is used; if there is none, every user field stays an empty
        // string.
        string sqlstr = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + sql_escape(str1) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataSet ds = db.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];

        if ((dt != null) && (dt.Rows.Count > 0))
        {
            this.user_id = dt.Rows[0]["ID"].ToString();
            this.user_name = dt.Rows[0]["name"].ToString();
            this.user_dept = dt.Rows[0]["userdept"].ToString();
            this.user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            this.user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assistant position code is replaced with a fixed non-empty value.
            if (user_assist_position_all_code == "")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            this.user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }

    // 取出日志和计划列表
    private void get_notice_list()
    {
        // Missing parameters become ""; an empty recdate then defaults to today in yyyy-MM-dd
        // form.
        recdate = Request["recdate"] ?? "";
        parentpage = Request["parentpage"] ?? "";

        if (recdate == "")
        {
            recdate = System.DateTime.Now.ToString("yyyy-MM-dd");
        }

        // 检查用户的权限个性化配置
        string a="0";//工作日志下级审批总开关
        // a (switch, default "0") and b (days, default 7) are overridden by the N100027 row. If
        // that row is missing, it is inserted with the same defaults so later loads find it.
        string b = "7";
        string sql = "SELECT T_value,N_value FROM all_personal_value WHERE info_code='N100027'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        System.Data.DataSet ds = db.GetDataSet(sql, "dt");
        System.Data.DataTable dt = ds.Tables["dt"];
        if ((dt != null)&&(dt.Rows.Count>0))
        {
            a = dt.Rows[0]["T_value"].ToString();
            b = dt.Rows[0]["N_value"].ToString();
        }
        else { 
            //初始化一条数据
            db.ExecSQL("insert into all_personal_value (info_code,username,T_value,N_value) values ('N100027','jalnevik','0',7)");
        }

        // c is the number of days a log stays editable, default 7, read from the N_value of the
        // N100028 row, which is inserted if missing.
        string c = "7";
        sql = "SELECT T_value,N_value FROM all_personal_value WHERE info_code='N100028'";
        System.Data.DataSet ds1 = db.GetDataSet(sql, "dt1");
        System.Data.DataTable dt1 = ds1.Tables["dt1"];
        if ((dt1 != null) && (dt1.Rows.Count > 0))
        {
            string d = dt1.Rows[0]["T_value"].ToString();
            c = dt1.Rows[0]["N_value"].ToString();
        }
        else
        {
            //初始化一条数据
            db.ExecSQL("insert into all_personal_value (info_code,username,T_value,N_value) values ('N100028','jalnevik','7',7)");
        }

        // 根据天数判断当前用户的哪些天数可以编辑或查看
        DateTime curday = Convert.ToDateTime(recdate);
        // TimeSpan.Days truncates toward zero, so run_days counts whole days from recdate's
        // midnight to now and run_days1 counts from the next midnight. Example: recdate is
        // yesterday and now is 10:00, so run_days = 1 and run_days1 = 0.
        DateTime tomorrow = curday.AddDays(1);
        int run_days = 0;
        int run_days1 = 0;
        TimeSpan ts1 = System.DateTime.Now - curday;
        run_days = ts1.Days;
        TimeSpan ts2 = System.DateTime.Now - tomorrow;
        run_days1 = ts2.Days;
        // 根据编辑权限，显示的相应的列表
        if (run_days >= 0 && (run_days < Convert.ToInt32(c)))
        {
            // With c = 7, recdates from today (run_days 0) back to six days earlier (run_days 6)
            // make the log editable.
            showlog_flag = "1";
        }
        // 计划只能在前一天编辑
        if (run_days1 <= 0 || (a == "1" && run_days1 < Convert.ToInt32(b)))
        {
            // The plan is editable when run_days1 <= 0, which covers a recdate of yesterday or
            // later. An older date needs the switch a == "1" and run_days1 below b; for example, a
            // recdate two days back gives run_days1 = 1, which passes when b = 7.
            showplan_flag = "1";
        }

        // 获得已发送的日志信息
        sql = "select * from workrep where username='" + sql_escape(username) +
             "' and superior='" + sql_escape(username) + "' and datediff(day,recdate,'" + sql_escape(recdate) + "')=0" +
             " and datediff(day,complete_date,'" + sql_escape(recdate) + "')=0 and start_time='7:00' and complete_time='18:30'";
        // A saved log must have the user as both author and superior, recdate and complete_date on
        // the chosen day, and the fixed 7:00–18:30 times; the first match supplies the id, task
        // id, content and title.
        System.Data.DataSet ds3 = db.GetDataSet(sql, "dt3");
        System.Data.DataTable dt3 = ds3.Tables["dt3"];
        if (dt3 != null && dt3.Rows.Count > 0)
        {
            this.log_id = dt3.Rows[0]["id"].ToString();
            this.task_id = dt3.Rows[0]["task_id"].ToString();
            this.log_content = dt3.Rows[0]["remark"].ToString();
            // An empty remark becomes "&nbsp;" in checked3 and is then turned into a single space
            // here, so an empty saved log leaves log_content non-empty.
            this.log_content = checked3(this.log_content).Replace("&lt", "<").Replace("&gt", ">").Replace("&nbsp;", " ");
            this.show_log_title = dt3.Rows[0]["title"].ToString();
        }
        else
        {
            //日志模版写这里
            string sql_position = "select * from mis_position where position_all_code ='" + sql_escape(user_position_all_code) + "'";
            // With no saved log, the content starts from the day_report_module of the user's
            // position row, or stays empty if there is no such row.
            System.Data.DataSet ds_position = db.GetDataSet(sql_position, "dt4");
            System.Data.DataTable dt_position = ds_position.Tables["dt4"];
            if ((dt_position != null) && (dt_position.Rows.Count > 0))
            {
                this.log_content = dt_position.Rows[0]["day_report_module"].ToString();
            }
        }

        // 获得已发送的计划信息
        sql = "select * from inf_feedback where sort='工作日志计划' and feedback_user='" + sql_escape(username) +
            "' and datediff(day,feedback_dept,'" + tomorrow.ToString("yyyy-MM-dd") + "')=0";
        // The plan is the one for the day after recdate, matched by comparing feedback_dept with
        // tomorrow; the first row supplies the id, content and title.
        System.Data.DataSet ds5 = db.GetDataSet(sql, "dt5");
        System.Data.DataTable dt5 = ds5.Tables["dt5"];
        if (dt5 != null && dt5.Rows.Count > 0)
        {
            this.plan_id = dt5.Rows[0]["id"].ToString();
            this.plan_content = dt5.Rows[0]["remark"].ToString();
            this.plan_content = checked3(this.plan_content).Replace("&lt", "<").Replace("&gt", ">").Replace("&nbsp;", " ");
            this.show_plan_title = dt5.Rows[0]["sort_billno"].ToString();
        }

        // 不是编辑原有日志是，自动保存一份邮件稿件
        if (this.log_content == "")
        {
            // This is set only when neither a saved log nor a position template gave content. It
            // is checked before the custom template below, so the flag stays "yes" even if that
            // template later fills log_content.
            this.auto_save_log = "yes";
        }

        //个性化标题，crmer可以自定义工作日志标题，获取自定义设置
        sql = "select * from all_personal_value where info_code='M100362' and username='" + sql_escape(username) + "'";
        System.Data.DataSet dsx = db.GetDataSet(sql, "dt6");
        System.Data.DataTable dtx = dsx.Tables["dt6"];
        if ((dtx != null) && (dtx.Rows.Count > 0))
        {
            // The M100362 row gives a custom title (T_value) and template (M_value). Both apply
            // only when the title is non-empty, and each fills its field only if the field is
            // still empty, so a saved log's title and content take priority.
            string logtitlexml = dtx.Rows[0]["T_value"].ToString();
            string logtemplatexml = dtx.Rows[0]["M_value"].ToString();
            if (logtitlexml != "")
            {
                if (this.show_log_title == "")
                {
                    show_log_title = logtitlexml;
                }
                if (this.log_content == "")
                {
                    this.log_content = logtemplatexml;
                }
            }
        }
        if (this.plan_content == "")
        {
            // As with the log, this flag is decided before the custom plan template can fill
            // plan_content.
            this.auto_save_plan = "yes";
        }

        //个性化标题，crmer可以自定义工作计划标题，获取自定义设置
        sql = "select * from all_personal_value where info_code='M100363' and username='" + sql_escape(username) + "'";
        System.Data.DataSet dsp = db.GetDataSet(sql, "dt7");
        System.Data.DataTable dtp = dsp.Tables["dt7"];
        if ((dtp != null) && (dtp.Rows.Count > 0))
        {
            // Mirrors the log customisation, using the M100363 row for the plan title and
            // template.
            string plantitlexml = dtp.Rows[0]["T_value"].ToString();
            string plantemplatexml = dtp.Rows[0]["M_value"].ToString();
            if (plantitlexml != "")
            {
                if (this.show_plan_title == "")
                {
                    show_plan_title = plantitlexml;
                }
                if (this.plan_content == "")
                {
                    this.plan_content = plantemplatexml;
                }
            }
        }
    }

    /// <summary>
    /// Maps "" to "&amp;nbsp;" and returns any other string unchanged.
    /// </summary>
    private string checked3(string str)
    {
        string str1 = str;

        if (str1 == "")
        {
            str1 = "&nbsp;";
        }

        return str1;
    }

    // SQL字符串转义
    private string sql_escape(string str)
    {
        // Doubles each single quote so the value can sit inside a quoted SQL literal (a'b becomes
        // a''b); null is returned as is.
        if (str == null)
        {
            return str;
        }
        return str.Replace("'", "''");
    }
    #endregion
}
