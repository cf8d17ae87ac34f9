/*
 * Code-behind for a page that shows and prints employee work arrangements. Page_Load checks the
 * request token and loads the viewer's profile from the username cookie. It then reads three
 * permission codes, switches the form to read-only or disabled when needed, and settles the date
 * range, which defaults to the current month and may not exceed 365 days. The markup helpers
 * return HTML fragments and advance the shared tdi counter. get_workerlist fills the exclusion
 * lists that get_dept_user takes as parameters; get_dept_user then collects usernames and filters
 * them by the viewer's department rights; get_dept_user_name turns those usernames into display
 * names.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_hr_emp_work_arrange_print : System.Web.UI.Page
{
    protected string oabusyusername = System.Web.HttpContext.Current.Request.Cookies["oabusyusername"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string user_dept_all_code = "";
    protected string user_post_name = "";
    protected string index_top_content = "";
    protected string search_term_up_content = "";
    protected string search_term_down_content = "";
    protected string search_result_up_content = "";
    protected string search_result_down_content = "";
    protected int popedom100185 = 0;//“其他考勤设置”权限
    protected int popedom102478 = 0;//“排班编辑”权限
    protected int popedom102479 = 0;//“打印考勤安排”权限
    protected string slcoption = "";
    protected string readonlystr = "";
    protected string disabledstr = "";
    protected string printflag = "";
    /// <summary>
    /// Each list is built with a full-width comma before every entry, so it starts with a
    /// separator.
    /// </summary>
    protected string workerlist = "";
    protected string noworklist = "";
    protected string printall = "";
    /// <summary>
    /// A single connection object shared by all the lookup helpers except get_user_info.
    /// </summary>
    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
    protected DateTime hire_date_start;
    protected DateTime hire_date_end;
    protected int day_count = 0;
    protected DateTime nowdate = System.DateTime.Now;
    /// <summary>
    /// Incremented by slchtml, newid and inputhtml, so each call in one request moves to the next
    /// number.
    /// </summary>
    protected int tdi = 0;
    protected int show_saveinfo = 0;
    protected DataSet ds = new DataSet();
    protected DataTable dt = new DataTable();
    protected DataTable dt_getcount = new DataTable();
    /// <summary>
    /// get_dept_user rebuilds both lists. dept_user_name is cleared only there, so calling
    /// get_dept_user_name again without it appends duplicate names.
    /// </summary>
    protected List<string> dept_user = new List<string>();
    protected List<string> dept_user_name = new List<string>();
    protected void Page_Load(object sender, EventArgs e)
    {
        //验证token是否合法
        UserEfficacyNameSpace.UserEfficacy userefficacyn = new UserEfficacyNameSpace.UserEfficacy();
        // Runs before anything reads user data or permissions.
        userefficacyn.GetUserEfficacy();
        get_user_info(oabusyusername);
        //判断是否有权限
        popedom100185 = new UserPopedomNameSpace.UserPopedom().Get_userpopedom("00.100185");
        popedom102478 = new UserPopedomNameSpace.UserPopedom().Get_userpopedom("02.102478");
        popedom102479 = new UserPopedomNameSpace.UserPopedom().Get_userpopedom("02.102479");
        printflag = Request["printflag"];
        printall = Request["printall"];

        // Inputs are locked when the viewer has neither the settings right nor the edit right, or
        // when the page is in print mode.
        if ((popedom100185 <= 0 && popedom102478 <= 0) || (printflag == "yes"))
        {
            readonlystr = " readonly";
            disabledstr = " disabled";
        }

        hire_date_start = FirstDayOfMonth(nowdate);
        hire_date_end = LastDayOfMonth(nowdate);
        string hire_date_start_s = Request["hire_date_start"];
        // Adding "CS" makes null and empty both compare equal to "CS", so only a non-empty value
        // is parsed. Convert.ToDateTime throws on text it cannot parse.
        if (hire_date_start_s + "CS" != "CS")
        {
            hire_date_start = System.Convert.ToDateTime(hire_date_start_s);
        }
        string hire_date_end_s = Request["hire_date_end"];
        if (hire_date_end_s + "CS" != "CS")
        {
            hire_date_end = System.Convert.ToDateTime(hire_date_end_s);
        }

        // Inclusive count: from the 1st to the 31st of a 31-day month, end+1 minus start gives 31.
        // A start after the end gives zero or a negative number, which passes the check below.
        day_count = (hire_date_end.AddDays(1) - hire_date_start).Days;

        //限制时间搜索范围
        if (day_count > 365)
        {
            // Any range longer than 365 days is handed to Common.HtmEnd with this message.
            Common.HtmEnd("请将时间范围限制在365天内。");
        }

    }

    //根据当前时间获取当月第一天的时间
    private DateTime FirstDayOfMonth(DateTime datetime)
    {
        // On day 15 this adds -14 days, giving day 1; the time of day is kept.
        return datetime.AddDays(1 - datetime.Day);
    }

    //根据当前时间获取当月最后一天的时间
    private DateTime LastDayOfMonth(DateTime datetime)
    {
        DateTime firstDay = datetime.AddDays(1 - datetime.Day);
        // First day, plus one month, minus one day. In a leap-year February that goes Feb 1 → Mar
        // 1 → Feb 29.
        return firstDay.AddMonths(1).AddDays(-1);
    }

    protected string keepformat1(string str)
    {
        //不让其有空格
        if (str + "CS" == "CS")
        {
            // A null or empty value becomes &nbsp; so the cell still renders.
            str = "&nbsp;";
        }
        return str;
    }

    protected string selected(string str1, string str2)
    {
        string str_return = "";
        // The "CS" suffix makes null and empty count as equal.
        if (str1 + "CS" == str2 + "CS")
        {
            str_return = " selected";
        }
        return str_return;
    }

    /// <summary>
    /// Gives a result only when all four parts are present: "08","30","17","00" gives
    /// "08:30～17:00". Any empty part gives "". The call also advances tdi.
    /// </summary>
    protected string slchtml(string sh, string sm, string eh, string em)
    {
        //时分拼起来时间段
        string time1 = "";
        string time2 = "";
        string time3 = "";

        tdi++;

        if (sh + "CS" != "CS" && sm + "CS" != "CS")
        {
            time1 = sh + ":" + sm;
        }
        if (eh + "CS" != "CS" && em + "CS" != "CS")
        {
            time2 = eh + ":" + em;
        }
        if (time1 + "CS" != "CS" && time2 + "CS" != "CS")
        {
            time3 = time1 + "～" + time2;
        }
        return time3;
    }

    protected string newid()
    {
        tdi++;
        return tdi.ToString();
    }

    protected string inputhtml(int borderBtmFlag, string dbval)
    {
        // The new id is discarded; the div it returns carries no id attribute.
        newid();//加id是为了记录焦点
        string td_width = "";
        if (borderBtmFlag == 1)
        {
            td_width = " tb-div-border";
        }
        return "<div class=\"etc tb-div-height" + td_width + "\">" + dbval + "</div>";
    }

    /// <summary>
    /// Returns the value unchanged.
    /// </summary>
    protected string divhtml(string dbval)
    {
        return dbval;
    }

    private int check_appear_count(string oldstr, string findstr)
    {
        //检查被查找的字符串在母字符串中出现的次数

        string instr = oldstr;
        string str = findstr;
        int i = 0;
        int j = 0;
        // After each hit the search moves on by the match length minus one, so neighbouring
        // entries that share a separator both count. For example, "，a，" in "，a，a，" is found at 0,
        // the search resumes at 2, it is found again, and the count is 2.
        while (i <= instr.Length && (i = instr.IndexOf(str, i)) != -1)
        {
            j++;
            i = i + Math.Max(str.Length - 1, 1);
        }
        return j;
    }

    private string sqlsafe(string str)
    {
        //SQL字符串中的单引号转义
        return (str ?? "").Replace("'", "''");
    }

    private void get_user_info(string str1)
    {
        //得到当前用户的信息
        string sqlst = "select ID,name,userdept,dept_all_code,position_all_code,assist_position_all_code,post_name,userlevel from userinf_view where username='" + sqlsafe(str1) + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sqlst, "menuTable");
        DataTable dt = ds.Tables["menuTable"];

        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_dept_all_code = dt.Rows[0]["dept_all_code"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_post_name = dt.Rows[0]["post_name"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assistant position code is replaced with a fixed non-empty string.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }

    protected void get_workerlist(DateTime dbtime)
    {
        //获取值班人和通知不值班人员用户名，用于排除这些人
        workerlist = "";
        noworklist = "";
        // The date is formatted as yyyy-MM-dd. Two rows "u1" and "u2" give workerlist "，u1，u2".
        string sqlst = "select worker_username,nowork_username from hr_class_arrange where check_date='" + dbtime.ToString("yyyy-MM-dd") + "'";
        DataTable dt = connf.GetDataSet(sqlst, "dtd").Tables["dtd"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                workerlist = workerlist + "，" + dt.Rows[i]["worker_username"].ToString();
                noworklist = noworklist + "，" + dt.Rows[i]["nowork_username"].ToString();
            }
        }
    }

    protected void get_dept_user(string deptonly,string position,string worker,string workerlist,string noworklist)
    {
        //根据指定的部门、职位和人员查询用户，将结果存入队列
        //参数1为指定部门，参数2为指定职位，参数3为指定人员，参数4用于排除此用户，参数5用于排除此用户
        string[] dbarr;
        string sqlst;
        DataTable dt;
        int i;
        string dbusername;

        dept_user = new List<string>();
        dept_user_name = new List<string>();
        // The lists are split on full-width commas. Wrapping both sides in commas forces a
        // whole-name match, so "，a，" does not match inside "，ab，". A user who matches several
        // departments or positions is added once per match.
        if (deptonly != "")
        {
            dbarr = deptonly.Split('，');
            for (i = 0; i < dbarr.Length; i++)//有多个部门
            {
                sqlst = "select username from userinf_view where dept_inner_id='" + sqlsafe(dbarr[i]) + "'";//根据指定部门查询人员名单
                dt = connf.GetDataSet(sqlst, "dtd").Tables["dtd"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        dbusername = dt.Rows[j]["username"].ToString();
                        if (check_appear_count("，" + workerlist + "，", "，" + dbusername + "，") < 1 && check_appear_count("，" + noworklist + "，", "，" + dbusername + "，") < 1)
                        {
                            //加入队列
                            dept_user.Add(dbusername);
                        }
                    }
                }
            }
        }
        if (position != "")
        {
            dbarr = position.Split('，');
            for (i = 0; i < dbarr.Length; i++)//有多个职位
            {
                sqlst = "select username from userinf_view where position_inner_id='" + sqlsafe(dbarr[i]) + "'";//根据指定职位查询人员名单
                dt = connf.GetDataSet(sqlst, "dtd").Tables["dtd"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        dbusername = dt.Rows[j]["username"].ToString();
                        if (check_appear_count("，" + workerlist + "，", "，" + dbusername + "，") < 1 && check_appear_count("，" + noworklist + "，", "，" + dbusername + "，") < 1)
                        {
                            //加入队列
                            dept_user.Add(dbusername);
                        }
                    }
                }
            }
        }

        // A named worker is added whenever the username exists, even if it appears in the
        // exclusion lists.
        if (worker != "")
        {
            dbarr = worker.Split('，');
            for (i = 0; i < dbarr.Length; i++)//有多个人员
            {
                sqlst = "select username from userinf where username='" + sqlsafe(dbarr[i]) + "'";//根据指定人员查询用户名
                dt = connf.GetDataSet(sqlst, "dtd").Tables["dtd"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    dbusername = dt.Rows[0]["username"].ToString();
                    //此人不检查条件
                    dept_user.Add(dbusername);
                }
            }
        }
        //最后删去不符合限制的用户名

        if (popedom102479 > 0 || popedom100185 > 0)
        {
            // Viewers with the print right or the settings right skip the department filter only
            // when printall is "yes". All other viewers are always filtered.
            if (printall + "CS" != "yesCS")
            {
                search_mydept_worker();
            }
        }
        else
        {
            search_mydept_worker();
        }
    }

    private void search_mydept_worker()
    {
        //只保留有权限部门的成员
        string[] dept_user_arr = dept_user.ToArray();
        dept_user = new List<string>();
        for (int i = 0; i < dept_user_arr.Length; i++)
        {
            // The right side takes Y_InterID without its first three characters, so "abc0102"
            // joins on dept_all_code "0102". A matching row with popedom = 1 keeps the user: for admin any row, for
            // others one granted to the viewer or to the viewer's main or assistant position.
            string sqlst = "select userinf.name from userinf LEFT OUTER JOIN popedom_user ON userinf.dept_all_code = RIGHT(popedom_user.Y_InterID, LEN(popedom_user.Y_InterID) - 3) where popedom_user.popedom = 1 and userinf.username='" + sqlsafe(dept_user_arr[i]) + "' and (@username='admin' or exists (select me.id from userinf me where me.username=@username and (popedom_user.username=me.username or (popedom_user.position_inner_id<>'' and popedom_user.position_inner_id in (me.position_inner_id, me.assist_position_inner_id)))))";
            // @username is bound to the cookie username.
            DataTable dt = connf.GetDataSet(sqlst, "dtd", new string[,] { { "username", oabusyusername } }).Tables["dtd"];
            if (dt != null && dt.Rows.Count > 0)
            {
                dept_user.Add(dept_user_arr[i]);
            }
        }
    }


    protected void get_dept_user_name(List<string> str)
    {
        //将用户名转为姓名放到队列
        string[] dbarr = str.ToArray();
        for (int i = 0; i < dbarr.Length; i++)//有多个人员
        {
            string sqlst = "select name from userinf where username='" + sqlsafe(dbarr[i]) + "'";//根据用户名查询姓名
            DataTable dt = connf.GetDataSet(sqlst, "dtd").Tables["dtd"];
            if (dt != null && dt.Rows.Count > 0)
            {
                string dbusername = dt.Rows[0]["name"].ToString();
                //加入队列
                dept_user_name.Add(dbusername);
            }
        }
    }

}
