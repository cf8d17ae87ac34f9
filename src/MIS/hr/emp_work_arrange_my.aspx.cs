/*
 * Code-behind for a page that lets the signed-in user view their own work schedule over a date
 * range. Page_Load runs the user check, then loads the user's record from the username cookie. It
 * then sets read-only or disabled markers from two permission codes and a print flag, and builds
 * the skin and header markup. Last, it settles the date range, which defaults to the current
 * month. The helper methods are called from the page markup while it renders. They share the tdi
 * counter, so the numbers they hand out follow rendering order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class MIS_hr_emp_work_arrange_my : Page
{
    protected int popedom100185;
    protected int popedom102478;
    protected string index_top_content = "";
    protected string cssFile = "";
    protected string search_term_up_content = "";
    protected string search_term_down_content = "";
    protected string search_result_up_content = "";
    protected string search_result_down_content = "";

    protected DateTime hire_date_start;	//入职起始时间
    protected DateTime hire_date_end;	//入职截止时间

    protected int day_count;
    protected int tdi;
    protected int show_saveinfo;
    protected string slcoption = "";

    protected DataSet ds;
    protected DataTable dt;
    protected DataTable dt_getcount;
    protected string readonlystr = "";
    protected string disabledstr = "";
    protected string printflag = "";
    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
    protected DateTime nowdate = DateTime.Now;

    /// <summary>
    /// Must run after the field initializers, because get_user_info reads oabusyusername, which is
    /// filled from the cookie when the page object is built.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy userefficacy = new UserEfficacyNameSpace.UserEfficacy();
        userefficacy.GetUserEfficacy();

        get_user_info(oabusyusername);

        popedom100185 = new UserPopedomNameSpace.UserPopedom().Get_userpopedom("00.100185");
        popedom102478 = new UserPopedomNameSpace.UserPopedom().Get_userpopedom("02.102478");

        printflag = Request["printflag"];

        // && binds tighter than ||, so fields lock when the user has neither permission, or
        // whenever printflag is "yes".
        if (popedom100185 <= 0 && popedom102478 <= 0 || printflag == "yes")
        {
            readonlystr = " readonly";
            disabledstr = " disabled";
        }

        BackgroundUINameSpace.BackgroundUI biu = new BackgroundUINameSpace.BackgroundUI();
        cssFile = biu.SkinFile();

        index_top_content = biu.Index_top("查询我的排班", "当前位置：业务管理&nbsp;->&nbsp;考勤查询&nbsp;->&nbsp;查询我的排班", "42", "100003", "");
        //搜索条件栏
        search_term_up_content = biu.Search_term_up("邮件列表");
        search_term_down_content = biu.Search_term_down();
        //搜索结果栏
        search_result_up_content = biu.Search_result_up("查询结果", "");
        search_result_down_content = biu.Search_result_down();

        hire_date_start = FirstDayOfMonth(nowdate);
        hire_date_end = LastDayOfMonth(nowdate);
        string s_hire_date_start = Request["hire_date_start"];
        // Appending "CS" makes null and "" compare alike, so a missing or empty parameter keeps
        // the month default; unparsable text makes Convert.ToDateTime throw.
        if (s_hire_date_start + "CS" != "CS")
        {
            hire_date_start = Convert.ToDateTime(s_hire_date_start);
        }

        string s_hire_date_end = Request["hire_date_end"];
        if (s_hire_date_end + "CS" != "CS")
        {
            hire_date_end = Convert.ToDateTime(s_hire_date_end);
        }

        // Adding one day makes the count inclusive: a start on day 1 and an end on day 31 of the
        // same month give 31.
        day_count = (hire_date_end.AddDays(1) - hire_date_start).Days;
        if (day_count > 365)
        {
            Common.HtmEnd("请将时间范围限制在365天内。");
        }
    }

    //计算当月第一天
    private DateTime FirstDayOfMonth(DateTime datetime)
    {
        // Keeps the time of day: day 15 gives AddDays(-14), which lands on day 1 at the same clock
        // time.
        return datetime.AddDays(1 - datetime.Day);
    }

    //计算当月最后一天
    private DateTime LastDayOfMonth(DateTime datetime)
    {
        // Goes to day 1, adds a month, then steps back a day, so it returns the true last day for
        // 28-, 30- and 31-day months alike.
        return datetime.AddDays(1 - datetime.Day).AddMonths(1).AddDays(-1);
    }

    //保证空能输出出来
    protected string keepformat1(string str)
    {
        // Null and "" both become &nbsp; so empty table cells still render.
        if (str + "CS" == "CS")
        {
            str = "&nbsp;";
        }
        return str;
    }

    protected string selected(string str1, string str2)
    {
        string select = "";
        // Appending "CS" to both sides makes null match "", as well as equal strings.
        if (str1 + "CS" == str2 + "CS")
        {
            select = " selected";
        }
        return select;
    }

    protected string slchtml(string sh, string sm, string eh, string em)
    {
        string stime = "";
        string etime = "";
        string timestr = "";
        // Counts every call, even one that returns "", which keeps the numbers from newid in step
        // with rendering.
        tdi += 1;
        if (sh + "CS" != "CS" && sm + "CS" != "CS")
        {
            stime = sh + ":" + sm;
        }
        if (eh + "CS" != "CS" && em + "CS" != "CS")
        {
            etime = eh + ":" + em;
        }
        // Returns "" unless all four parts are non-empty; "08","30","17","00" gives "08:30～17:00".
        if (stime + "CS" != "CS" && etime + "CS" != "CS")
        {
            timestr = stime + "～" + etime;
        }

        return timestr;
    }

    protected string newid()
    {
        tdi += 1;
        return tdi.ToString();
    }

    protected string inputhtml(int borderBtmFlag, string dbval)
    {
        // Called only to advance tdi; the id it returns is not used here.
        newid();
        string border = "";
        if (borderBtmFlag == 1) border = " tb-div-border";
        // dbval goes into the div unchanged; a borderBtmFlag of 1 adds the bottom-border class.
        return "<div class=\"etc tb-div-height" + border + "\">" + dbval + "</div>";
    }

    protected string divhtml(string dbval)
    {
        return dbval;
    }

    protected int check_appear_count(string oldstr, string findstr)
    {
        string check_appear_count_str = oldstr;
        string flch = findstr;
        int appear_count = 0;
        int wz = 0;
        // Advancing by Length-1 (at least 1) lets matches overlap: "aa" in "aaa" is found at 0 and
        // 1, giving 2. An empty findstr matches at every position, giving Length+1.
        while (wz <= check_appear_count_str.Length && (wz = check_appear_count_str.IndexOf(flch, wz)) != -1)
        {
            appear_count += 1;
            wz = wz + Math.Max(flch.Length - 1, 1);
        }
        return appear_count;
    }

    #region *获取用户基础信息
    /// <summary>
    /// Empty when the cookie is missing, so get_user_info then looks up an empty username.
    /// </summary>
    protected string oabusyusername = System.Web.HttpContext.Current.Request.Cookies["oabusyusername"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_check_regular = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_dept_inner_id = "";
    protected string user_position_inner_id = "";
    protected string user_level = "";
    protected string user_dept_all_code = "";
    protected string user_post_name = "";
    void get_user_info(string str1)
    {
        // Doubles single quotes before the name is inlined into both queries.
        string safe_username = (str1 ?? "").Replace("'", "''");
        string get_userinf_sql = "select ID,name,userdept,dept_all_code,dept_inner_id,position_all_code,position_inner_id,assist_position_all_code,post_name,userlevel from userinf_view where username='" + safe_username + "'";
        DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
        DataSet user_info_ds = connf.GetDataSet(get_userinf_sql, "menuTable");
        DataTable user_info_dt = user_info_ds.Tables["menuTable"];
        // If no row comes back, every user_* field keeps its "" default.
        if (user_info_dt != null && user_info_dt.Rows.Count > 0)
        {
            user_id = user_info_dt.Rows[0]["ID"].ToString();
            user_name = user_info_dt.Rows[0]["name"].ToString();
            user_dept = user_info_dt.Rows[0]["userdept"].ToString();
            user_dept_all_code = user_info_dt.Rows[0]["dept_all_code"].ToString();
            user_dept_inner_id = user_info_dt.Rows[0]["dept_inner_id"].ToString();
            user_position_all_code = user_info_dt.Rows[0]["position_all_code"].ToString();
            user_position_inner_id = user_info_dt.Rows[0]["position_inner_id"].ToString();
            user_post_name = user_info_dt.Rows[0]["post_name"].ToString();
            user_assist_position_all_code = user_info_dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code is swapped for a fixed non-empty string.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = user_info_dt.Rows[0]["userlevel"].ToString();
        }

        // check_regular is read from the userinf table rather than the view, so it takes a second
        // query.
        string get_check_rugular_sql = "select check_regular from userinf where username='" + safe_username + "'";
        DataTable check_rugular_dt = connf.GetDataSet(get_check_rugular_sql, "check_regular").Tables["check_regular"];
        if (check_rugular_dt != null && check_rugular_dt.Rows.Count > 0)
        {
            user_check_regular = check_rugular_dt.Rows[0]["check_regular"].ToString();
        }
    }
    #endregion
}
