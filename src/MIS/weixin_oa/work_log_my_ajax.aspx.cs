/*
 * Serves an AJAX request that renders one month of a person's daily work-log and plan entries as
 * an HTML fragment written straight to the response. Page_Load first runs one of two cookie
 * checks, which also fill the username field; on success get_user_info loads the caller's profile
 * and get_result builds the output. get_result resolves the target user and month and checks
 * permission when the target is someone else. It then either lists only rows matching a content
 * search or walks every day of the month, querying workrep and inf_feedback once per day. Each
 * day's text is cleaned by keepformat1, entity replacement, deal_html and deal_audit_time, and the
 * markup is accumulated in page_content.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Net.Mime;
using System.Data.SqlClient;
using DbConnNameSpace;

public class MIS_weixin_oa_work_log_my_ajax : System.Web.UI.Page
{
    /// <summary>
    /// Login name of the caller, set by whichever cookie check runs; get_result compares it with
    /// target to choose edit or audit links, and deal_html uses it to suppress reply links to
    /// oneself.
    /// </summary>
    protected string username = "";
    protected string all_popedom = "";
    protected string page_content = "";
    protected string time_stamp = "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string jsonstr = "";
    protected string select_typename = "";
    protected string img_collection = "";
    protected string search_date = "";
    protected string viewdate = "";
    protected string target_name = "";
    /// <summary>
    /// Login name whose log is being shown; taken from the request and defaulting to username when
    /// empty.
    /// </summary>
    protected string target = "";

    /// <summary>
    /// Result of the cookie check: 1 means verified, 0 means the check failed and has already
    /// written an alert script.
    /// </summary>
    protected int checkresult = 1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A non-empty app verification cookie selects the app-side check; otherwise the OA session
        // check runs, and the two report expiry with different alerts.
        if (Common.GetCookie("oabusyappverifycode") != "")
        { 
        	checkresult=checkXxtCookie();	//验证信息通的cookie的验证方式
        }
        else
        {
        	checkresult=checkCookie();	//验证OA的cookie
        }

        // Both checks return 1 only when their efficacy call returned 0, so any nonzero status
        // lands in the else branch.
        if (checkresult == 1) //通过cookie效验
        {
            get_user_info(username);
            get_result();
        }
        else
        {
            // Ends the response so only the alert or redirect script written by the failed check
            // reaches the client.
            Response.End();
        }
    }
    
	//信息通的cookie的验证方式
	private int checkXxtCookie()
	{
		// Starts as valid; any nonzero status from AppXxt_GetUserEfficacy flips it to 0.
		int checkResult=1;
		//验证信息通的认证有效性
		UserEfficacyNameSpace.UserEfficacy userEfficacy = new UserEfficacyNameSpace.UserEfficacy();
		int value=userEfficacy.AppXxt_GetUserEfficacy();
		// The username is read from the cookie whether or not verification succeeds.
		username = Common.GetCookie("oabusyusername");
		if(value!=0)
		{
			checkResult=0;
			Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
		}
		return checkResult;
	}

	//OA的cookie的验证方式
	private int checkCookie()
	{
		int checkResult=1;
		username = Common.GetCookie("oabusyusername");
		UserEfficacyNameSpace.UserEfficacy userEfficacy = new UserEfficacyNameSpace.UserEfficacy();
		int value=userEfficacy.wx_GetUserEfficacy();
		if(value!=0)
		{
			checkResult=0;
			string open_id = Common.GetCookie("oabusywxopenid");
			// Appending "CS" and comparing with "CS" tests for an empty value; a null string also
			// concatenates to "CS", so this is true for null or "".
			if (open_id+"CS"=="CS")
			{
                // Falls back to the openid query parameter when the cookie carries none, so the
                // login redirect can still pass an id.
                open_id = Request["openid"]??"";
			}
			// On expiry the script alerts, then sends the browser to the login page with the open
			// id URL-encoded into the query string.
			Response.Write("<script>alert('账号验证信息已过期，请重新登录验证。');window.location='http://www.oa-portal.example/mis/weixin_oa/login_client.aspx?clinf=yes&curpg=index_mydesk&now_openid="+HttpUtility.UrlEncode(open_id)+"'</script>");
		}
		return checkResult;
	}

    private void get_result()
    {
        // viewdate, when given, both chooses the month shown and marks the day to scroll to in the
        // month listing.
        viewdate = Request["viewdate"]??"";
        target = Request["target"]??"";
        // An empty target means the caller is viewing their own log.
        if (target+"CS" == "CS")
        {
            target = username;
        }
        get_target_info(target);
        //只有下属、向本人分享日志或指派本人关注的员工，才能查看其日志
        if (target != username && new UserPopedomNameSpace.UserPopedom().Get_worklog_popedom(username, target) < 1)
        {
            Response.Write("<script>alert('无权查看该员工的工作日志。');</script>");
            Response.End();
        }
        string search_log_content = Request["search_log_content"]??"";
        if (search_log_content+"CS" != "CS")
        {
            // The search text is URL-decoded and then HTML-decoded, so entity-encoded input
            // reaches the LIKE filter as plain characters.
            search_log_content = HttpUtility.UrlDecode(search_log_content);
            search_log_content = HttpUtility.HtmlDecode(search_log_content);
        }
        string work_log_month = Request["work_log_month"]??"";
        DateTime work_log_month_datetime;	
        if (work_log_month+"CS" != "CS")
        {
            work_log_month = HttpUtility.UrlDecode(work_log_month);
            work_log_month = HttpUtility.HtmlDecode(work_log_month);
            // An unparsable month value makes Convert.ToDateTime throw, which ends the request
            // with an error instead of a page.
            work_log_month_datetime = Convert.ToDateTime(work_log_month);
        }
        else
        {
            work_log_month_datetime = DateTime.Now;
        }
        int now_month = work_log_month_datetime.Month;
        int now_year = work_log_month_datetime.Year;
        // viewdate takes precedence over work_log_month for the year and month; with neither, the
        // current month is used.
        if (viewdate+"CS" != "CS")
        {
            DateTime view_date_datetime = Convert.ToDateTime(viewdate);
            now_month = view_date_datetime.Month;
            now_year = view_date_datetime.Year;
        }

        DateTime nowTime = DateTime.Now;
        search_date = now_year.ToString() + "-" + now_month.ToString().PadLeft(2, '0');
        string[] weekdays = new string[] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
        // Builds the first day as "yyyy-MM-01" so the month length can be derived from it.
        string strFirstDay = now_year.ToString() + "-" + now_month.ToString().PadLeft(2, '0') + "-" + "01";  //当月第一天
        DateTime dtFirstDay = Convert.ToDateTime(strFirstDay);
        nowTime = Convert.ToDateTime(dtFirstDay); //当月任意一天
        DateTime endDateTime = nowTime.AddMonths(1).AddDays(-1);
        int monthDays = (endDateTime - dtFirstDay).Days+1;
        int day_cnt = 0;
        // One connection object is reused for every query made while building the page.
        DbConn myconn = new DbConn();
        string sqlstr = "";
        if (search_log_content+"CS" != "CS")
        {
            string strLastDay = now_year.ToString() + "-" + now_month.ToString().PadLeft(2, '0');  //当月年月
            // Search mode: one query fetches the month's rows for the target whose username and
            // superior both equal the target, with the fixed 7:00 to 18:30 times and a remark
            // containing the search text; recdate is compared strictly against strings built from
            // the year, month and monthDays.
            sqlstr = "select * from workrep where username='" + sql_str(target) + "' and superior='" + sql_str(target) + "' and recdate>'" + strLastDay + "-1' and recdate<'" + strLastDay + "-" + monthDays + "'" + " and start_time='7:00' and complete_time='18:30' and remark like '%" + sql_str(search_log_content) + "%'";
            DataSet ds = myconn.GetDataSet(sqlstr, "dt0");
            DataTable dt = ds.Tables["dt0"];
            if (dt != null && dt.Rows.Count > 0)
            {
                // Each matched row becomes one table, in whatever order the database returns them,
                // since the query has no ORDER BY.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    day_cnt = day_cnt + 1;
                    string rep_recdate = dt.Rows[i]["recdate"].ToString();
                    DateTime dtOne = Convert.ToDateTime(rep_recdate);
                    // Whole days between now and the entry date; negative for future dates.
                    int dayGapFromNow = (DateTime.Now - dtOne).Days;
                    string this_work_rep_upfile = "";
                    string this_work_rep_remark = "";
                    string this_work_rep_title = "";
                    string background_color = "#d81e06";

                    int show_flag = 1;
                    int show_flag_audit = 0;
                    // Re-reads the day's row by requiring recdate and complete_date to fall on the
                    // same day as dtOne; dtOne is concatenated with its default culture-dependent
                    // string form.
                    sqlstr = "select * from workrep where username='" + sql_str(target) + "' and superior='" + sql_str(target) + "' and datediff(day,recdate,'" + dtOne + "')=0 and datediff(day,complete_date,'" + dtOne + "')=0 and start_time='7:00' and complete_time='18:30'";
                    // Inside the search branch this test is always true, so the remark filter is
                    // always appended here.
                    if (search_log_content+"CS" != "CS")
                    {
                        sqlstr = sqlstr + " and remark like '%" + sql_str(search_log_content) + "%'";
                    }
                    DataSet ds1 = myconn.GetDataSet(sqlstr, "dt");
                    DataTable dt1 = ds1.Tables["dt"];
                    if (dt1 != null && dt1.Rows.Count > 0)
                    {
                        // upfile holds audit remarks; a non-blank value marks the day as audited
                        // and sets the orange marker below.
                        this_work_rep_upfile = dt1.Rows[0]["upfile"].ToString().Trim();
                        if (this_work_rep_upfile.Trim()+"CS" != "CS")
                        {
                            show_flag_audit = 1;
                            this_work_rep_upfile = deal_html(this_work_rep_upfile, rep_recdate);
                        }

                        this_work_rep_remark = dt1.Rows[0]["remark"].ToString();
                        this_work_rep_remark = keepformat1(this_work_rep_remark).Replace("&amp;", "&");
                        this_work_rep_remark = this_work_rep_remark.Replace("&lt", "<").Replace("&gt", ">");
                        this_work_rep_remark = this_work_rep_remark.Replace("&quot;", "\"");
                        this_work_rep_remark = this_work_rep_remark.Replace("&nbsp;", " ");
                        if (this_work_rep_remark.Trim()+"CS" != "CS")
                        {
                            this_work_rep_remark = deal_html(this_work_rep_remark, rep_recdate);
                        }
                        this_work_rep_title = dt1.Rows[0]["title"].ToString(); //当日填报数据
                        show_flag = 1;

                    }
                    else
                    {
                        if (dayGapFromNow < 0 || dayGapFromNow >= 7)
                        {
                            this_work_rep_remark = "";
                        }
                        // Days without a log row show a grey placeholder title and clear show_flag
                        // so the border colour falls back.
                        this_work_rep_title = "<span style=\"color:#D3D3D3;\">未录入日志简述</span>";
                        show_flag = 0;
                    }

                    string this_plan_remark = "";
                    string this_plan_sort_billno = "";
                    int show_flag_plan = 0;
                    // Plans live in inf_feedback under the sort value for work-log plans, keyed by
                    // user and by the date stored in feedback_dept as yyyy-MM-dd.
                    sqlstr = "select * from inf_feedback where sort='工作日志计划' and feedback_user='" + sql_str(target) + "' and feedback_dept='" + dtOne.ToString("yyyy-MM-dd") + "'";
                    DataSet ds2 = myconn.GetDataSet(sqlstr, "dt1");
                    DataTable dt2 = ds2.Tables["dt1"];//新增计划数据 
                    if (dt2 != null && dt2.Rows.Count > 0)
                    {
                        this_plan_remark = dt2.Rows[0]["remark"].ToString();
                        this_plan_remark = keepformat1(this_plan_remark).Replace("&amp;", "&").Replace("&lt", "<").Replace("&gt", ">").Replace("&quot;", "\"").Replace("&nbsp;", " ");
                        // The plan title and show_flag_plan are set only when the plan text is
                        // non-blank; a row with blank text leaves the title empty rather than
                        // showing the placeholder.
                        if (this_plan_remark.Trim() + "CS" != "CS")
                        {
                            this_plan_remark = deal_html(this_plan_remark, rep_recdate);
                            this_plan_sort_billno = dt2.Rows[0]["sort_billno"].ToString();
                            show_flag_plan = 1;
                        }
                    }
                    else
                    {
                        this_plan_sort_billno = "<span style=\"color:#D3D3D3;\">未录入计划简述</span>";
                        show_flag_plan = 0;
                    }
                    
                    // Marker colour priority: audited is orange, otherwise any log or plan is
                    // teal, otherwise silver; the flags are compared as strings, so 1 becomes
                    // "1CS" and matches.
                    if (show_flag_audit + "CS" == "1" + "CS")
                    {
                        background_color = "orange";
                    }
                    else
                    {
                        if (show_flag + "CS" == "1" + "CS" || show_flag_plan + "CS" == "1" + "CS")
                        {
                            background_color = "#01A495";
                        }
                        else
                        {
                            background_color = "silver";
                        }
                    }
                    // DayOfWeek formatted with "d" gives its numeric value 0 to 6, with Sunday as
                    // 0, matching the order of the weekdays array.
                    string day_of_week = weekdays[Convert.ToInt32(dtOne.DayOfWeek.ToString("d"))].ToString();
                    string scroll_to_here_id = "";
                    nowTime = DateTime.Now;
                    // Today's row gets the scroll anchor, a bold red "today" label in place of the
                    // weekday, and a red border overriding the colour chosen above.
                    if(nowTime.ToString("yyyy-MM-dd") == dtOne.ToString("yyyy-MM-dd"))
                    {
                        scroll_to_here_id = "id=\"scroll_to_here\"";
                        day_of_week = "<span style=\"color:#d81e06;font-size:1.4rem;font-weight:bold;\">今 天</span>";
                        background_color = "#d81e06";
                    }	
					// Clicking a title calls the client-side edit_log for one's own log or
					// audit_log for someone else's, passing the row's recdate string.
					string menu_id_str = "edit_log";
					if (target != username)
					{
						menu_id_str="audit_log"	;
					}		
                    // Search rows are emitted without the grey background that the month listing
                    // uses.
                    page_content = page_content + "<table "+scroll_to_here_id+" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"border-collapse: collapse;table-layout:fixed;border-bottom:1px solid #d7d7d7;word-wrap:break-word;word-break:break-all;\" width=\"100%\"><tr style=\"height:4.8em;\">";
                    page_content = page_content + "<td style=\"line-height:110%;width:18%;vertical-align:top;\">";
                    page_content = page_content + "<div style=\"margin-left:10%;margin-top:0.9em;border-right:0.18em solid " + background_color + ";height:3em;overflow:hidden;\">";
                    page_content = page_content + "<div style=\"margin-top:0.2em;line-height:140%;\">";
                    page_content = page_content + "<span style=\"font-weight:bold;font-size:1.04em\">" + dtOne.Month.ToString().PadLeft(2, '0') + "-" + dtOne.Day.ToString().PadLeft(2, '0') + "</span>" + "<br />";
                    page_content = page_content + "<span style=\"color:#707072;font-size:0.7em;margin-left:0.4em;\">" + day_of_week + "</span>";
                    page_content = page_content + "</div></div></td>";
                    page_content = page_content + "<td style=\"width:80%;padding-top:0.6em;padding-bottom:0.6em;line-height:130%\">";
                    page_content = page_content + "<div style=\"margin-left:0.8em;color:#3D4245;\">";
                    page_content = page_content + "<div><div>";
                    page_content = page_content + "<div style=\"font-size:1em;font-weight:bold\" class=\"show_plan_title\" onclick=\"" + menu_id_str + "('" + rep_recdate + "')\">" + this_plan_sort_billno + "</div>";
                    page_content = page_content + "<div style=\"overflow-x:auto\"><span class=\"plan_content\" style=\"font-size:0.9em;\">" + this_plan_remark + "</span></div>";
                    page_content = page_content + "<div style=\"height:0.2em;\">&nbsp;</div>";
                    page_content = page_content + "<div onclick=\"" + menu_id_str + "('" + rep_recdate + "')\"><span style=\"font-size:1em;font-weight:bold\" class=\"show_log_title\">" + this_work_rep_title + "</span></div></div>";
                    
                    page_content = page_content + "<div style=\"overflow-x:auto\"><span class=\"log_content\" style=\"font-size:0.9em;\">" + this_work_rep_remark + "</span></div>";
                    page_content = page_content + "</div>";
                    // The audit text has already passed through deal_html when non-blank;
                    // deal_audit_time then rewrites its timestamps as relative times.
                    page_content = page_content + "<div class=\"audit_content\" style=\"margin-top:0.4em;font-size:0.9em;color:darkorange;\">" + deal_audit_time(this_work_rep_upfile) + "</div>";
                    // Hidden flag div, always emitted with 0, alongside each day's content.
                    page_content = page_content + "<div class=\"showdivflag\" style=\"display:none;\">0</div>";
                    page_content = page_content + "</div></td>";
                    page_content = page_content + "<td style=\"width:2%\">&nbsp;</td></tr></table>";
                }
            }
        }
        else  //未搜索时按天列出当月
        {
            // Month listing: one table per calendar day from day 1 to monthDays, whether or not
            // any data exists.
            for (int i = 0; i < monthDays; i++)
            {
                day_cnt = day_cnt + 1;
                // Builds the date as yyyy-MM-dd from the counter, for example day_cnt 5 in month 3
                // gives "yyyy-03-05".
                string rep_recdate = now_year.ToString() + "-" + now_month.ToString().PadLeft(2, '0') + "-" + day_cnt.ToString().PadLeft(2, '0');

                DateTime dtOne = Convert.ToDateTime(rep_recdate);
                int dayGapFromNow = (DateTime.Now - dtOne).Days;
                string this_work_rep_upfile = "";
                string this_work_rep_remark = "";
                string this_work_rep_title = "";
                string background_color = "#d81e06";

                int show_flag = 1;
                int show_flag_audit = 0;
                sqlstr = "select * from workrep where username='" + sql_str(target) + "' and superior='" + sql_str(target) + "' and datediff(day,recdate,'" + dtOne + "')=0 and datediff(day,complete_date,'" + dtOne + "')=0" + " and start_time='7:00' and complete_time='18:30'";
                // In this branch the search text is always empty, so the remark filter is never
                // added.
                if (search_log_content+"CS" != "CS")
                {
                    sqlstr = sqlstr + " and remark like '%" + sql_str(search_log_content) + "%'";
                }
                DataSet ds1 = myconn.GetDataSet(sqlstr, "dt");
                DataTable dt1 = ds1.Tables["dt"];
                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    this_work_rep_upfile = dt1.Rows[0]["upfile"].ToString().Trim();
                    if (this_work_rep_upfile.Trim()+"CS" != "CS")
                    {
                        show_flag_audit = 1;
                        this_work_rep_upfile = deal_html(this_work_rep_upfile, rep_recdate);
                    }

                    this_work_rep_remark = dt1.Rows[0]["remark"].ToString();
                    this_work_rep_remark = keepformat1(this_work_rep_remark).Replace("&amp;", "&");
                    this_work_rep_remark = this_work_rep_remark.Replace("&lt", "<").Replace("&gt", ">");
                    this_work_rep_remark = this_work_rep_remark.Replace("&quot;", "\"");
                    this_work_rep_remark = this_work_rep_remark.Replace("&nbsp;", " ");
                    if (this_work_rep_remark.Trim()+"CS" != "CS")
                    {
                        this_work_rep_remark = deal_html(this_work_rep_remark, rep_recdate);
                    }
                    this_work_rep_title = dt1.Rows[0]["title"].ToString(); //当日填报数据
                    show_flag = 1;

                }
                else
                {
                    if (dayGapFromNow < 0 || dayGapFromNow >= 7)
                    {
                        this_work_rep_remark = "";
                    }
                    this_work_rep_title = "<span style=\"color:#D3D3D3;\">未录入日志简述</span>";
                    show_flag = 0;
                }
                string this_plan_remark = "";
                string this_plan_sort_billno = "";
                int show_flag_plan = 0;
                sqlstr = "select * from inf_feedback where sort='工作日志计划' and feedback_user='" + sql_str(target) + "' and feedback_dept='" + dtOne.ToString("yyyy-MM-dd") + "'";
                DataSet ds2 = myconn.GetDataSet(sqlstr, "dt1");
                DataTable dt2 = ds2.Tables["dt1"];//新增计划数据 
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    this_plan_remark = dt2.Rows[0]["remark"].ToString();
                    this_plan_remark = keepformat1(this_plan_remark).Replace("&amp;", "&").Replace("&lt", "<").Replace("&gt", ">").Replace("&quot;", "\"").Replace("&nbsp;", " ");
                    if (this_plan_remark.Trim() + "CS" != "CS")
                    {
                        this_plan_remark = deal_html(this_plan_remark, rep_recdate);
                        this_plan_sort_billno = dt2.Rows[0]["sort_billno"].ToString();
                        show_flag_plan = 1;
                    }
                }
                else
                {
                    this_plan_sort_billno = "<span style=\"color:#D3D3D3;\">未录入计划简述</span>";
                    show_flag_plan = 0;
                }

                if (show_flag_audit + "CS" == "1" + "CS")
                {
                    background_color = "orange";
                }
                else
                {
                    if (show_flag + "CS" == "1" + "CS" || show_flag_plan + "CS" == "1" + "CS")
                    {
                        background_color = "#01A495";
                    }
                    else
                    {
                        background_color = "silver";
                    }
                }

                string day_of_week = weekdays[Convert.ToInt32(dtOne.DayOfWeek.ToString("d"))].ToString();
                string scroll_to_here_id = "";
                nowTime = DateTime.Now;
                // Unlike search mode, today only gets the scroll anchor here; the weekday label
                // and border colour are left as computed.
                if(nowTime.ToString("yyyy-MM-dd") == dtOne.ToString("yyyy-MM-dd"))
                {
                    scroll_to_here_id = "id=\"scroll_to_here\"";
                }
                // A requested viewdate on this day also gets the scroll anchor, so a page opened
                // for a given date scrolls to it.
                if(viewdate+"CS" != "CS")
                {
                    DateTime viewDateTime = Convert.ToDateTime(viewdate);
                    if(viewDateTime.ToString("yyyy-MM-dd") == dtOne.ToString("yyyy-MM-dd"))
                    {
                        scroll_to_here_id = "id=\"scroll_to_here\"";
                    }
                }

				string menu_id_str = "edit_log";
				if (target != username)
				{
					menu_id_str="audit_log"	;
				}

                page_content = page_content + "<table " + scroll_to_here_id + " border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"border-collapse: collapse;table-layout:fixed;background-color:#f4f4f4;border-bottom:1px solid #d7d7d7;word-wrap:break-word;word-break:break-all;\" width=\"100%\"><tr style=\"height:4.8em;\">";
                page_content = page_content + "<td style=\"line-height:110%;width:18%;vertical-align:top;\">";
                page_content = page_content + "<div style=\"margin-left:10%;margin-top:0.9em;border-right:0.18em solid " + background_color + ";height:3em;overflow:hidden;\">";
                page_content = page_content + "<div style=\"margin-top:0.2em;line-height:140%;\">";
                // The date label is built from now_month and day_cnt rather than from dtOne; both
                // give the same day.
                page_content = page_content + "<span style=\"font-weight:bold;font-size:1.04em\">" + now_month.ToString().PadLeft(2, '0') + "-" + day_cnt.ToString().PadLeft(2, '0') + "</span>" + "<br />";
                page_content = page_content + "<span style=\"color:#707072;font-size:0.7em;margin-left:0.4em;\">" + day_of_week + "</span>";
                page_content = page_content + "</div></div></td>";

                page_content = page_content + "<td style=\"width:80%;padding-top:0.6em;padding-bottom:0.6em;line-height:130%\">";
                page_content = page_content + "<div style=\"margin-left:0.8em;color:#3D4245;\">";
                page_content = page_content + "<div><div >";
                page_content = page_content + "<div style=\"font-size:1em;font-weight:bold\" class=\"show_plan_title\" onclick=\"" + menu_id_str + "('" + rep_recdate + "')\">" + this_plan_sort_billno + "</div>";
                page_content = page_content + "<div style=\"overflow-x:auto\"><span class=\"plan_content\" style=\"font-size:0.9em;\">" + this_plan_remark + "</span></div>";
                page_content = page_content + "<div style=\"height:0.2em;\">&nbsp;</div>";
                page_content = page_content + "<div onclick=\"" + menu_id_str + "('" + rep_recdate + "')\"><span style=\"font-size:1em;font-weight:bold\" class=\"show_log_title\">" + this_work_rep_title + "</span></div></div>";
                page_content = page_content + "<div style=\"overflow-x:auto\"><span class=\"log_content\" style=\"font-size:0.9em;\">" + this_work_rep_remark + "</span></div>";
                page_content = page_content + "</div>";
                page_content = page_content + "<div class=\"audit_content\" style=\"margin-top:0.4em;font-size:0.9em;color:darkorange;\">" + deal_audit_time(this_work_rep_upfile) + "</div>";
                page_content = page_content + "<div class=\"showdivflag\" style=\"display:none;\">0</div>";
                page_content = page_content + "</div></td>";
                page_content = page_content + "<td style=\"width:2%\">&nbsp;</td></tr></table>";

            }

        }
        // The whole fragment is written in one call once every row has been appended.
        Response.Write(page_content);
    }

    //处理内容     
    private string keepformat1(string str)
    {
        // Null or empty input becomes "&nbsp;" so the caller's later replacement turns it into a
        // single space; any other text is returned unchanged.
        if (str+"CS" == "CS")
            str = "&nbsp;";
        return str;
    }

    private string deal_audit_time(string htmlcontent)
    {
        if (htmlcontent+"CS" != "CS")
        {
            // Matches timestamps like "yyyy/M/d H:m:s", where each month, day, hour, minute and
            // second part may have one or two digits.
            Regex rg = new Regex(@"(\d{4}/(\d{2}|\d{1})/(\d{2}|\d{1}))\s((\d{2}|\d{1}):(\d{2}|\d{1}):(\d{2}|\d{1}))", RegexOptions.IgnoreCase);
            MatchCollection matches = rg.Matches(htmlcontent);
            for (int i = 0; i < matches.Count; i++)
            {
                string time_str = matches[i].Value;
                string time_str2 = time_str;
                try
                {
                    // Converts the timestamp to relative text through DateStringFromNow; if
                    // parsing fails, the original text is kept.
                    time_str2 = DateStringFromNow(Convert.ToDateTime(time_str));
                }
                catch (Exception)
                {
                    time_str2 = time_str;
                }
                // The matched text serves as a pattern; it holds only digits, slashes, colons and
                // a space, so it matches itself literally.
                Regex reg = new Regex(@time_str, RegexOptions.IgnoreCase);
                // Replaces one occurrence at or after the match's original index, wrapping the
                // relative time in a grey span.
                htmlcontent = reg.Replace(htmlcontent, "<span style=\"color:#999999;\">"+time_str2+"</span>", 1, matches[i].Index);
            }
        }
        return htmlcontent;
    }

    private string deal_html(string htmlcontent, string date)
    {
        // Removes every inline style attribute, matching non-greedily up to the next double quote,
        // so stored formatting cannot override the mobile layout.
        Regex rg = new Regex(@"style="".*?""", RegexOptions.IgnoreCase);
        htmlcontent = rg.Replace(htmlcontent, "");

        rg = new Regex(@"<img", RegexOptions.IgnoreCase);
        // Every img tag gets a max-width so images fit the screen.
        htmlcontent = rg.Replace(htmlcontent, "<img style=\"max-width:96%;\"");

        // Removes whole links whose href starts with /mis/common/, including their text.
        Regex rg0 = new Regex(@"<a href=""/mis/common/.*?</a>", RegexOptions.IgnoreCase);
        htmlcontent = rg0.Replace(htmlcontent, "");//过滤word转换过来的a标签

        // Scans the remaining anchors non-greedily, each from "<a" to the first following "</a>".
        rg0 = new Regex(@"<a.*?>.*?</a>", RegexOptions.IgnoreCase);
        MatchCollection matches = rg0.Matches(htmlcontent);
        for (int i = 0; i < matches.Count; i++)
        {
            string waitto_deal = matches[i].Value;
            // Only anchors beginning with one of the two receiver-filling onclick prefixes are
            // rewritten; all other links stay as they are.
            if (check_appear_count(waitto_deal, @"<a href=""#myiframe_0"" onclick=""document.getElementById('send_info').contentWindow.document.getElementById('receiver').value='") > 0
                || check_appear_count(waitto_deal, @"<a href=""#myiframe_"" onclick=""document.getElementById('send_info').contentWindow.document.getElementById('receiver').value='") > 0)
            {
                // Stripping the prefix, and everything from "';document.getElementById" to "</a>",
                // leaves only the receiver value, used as the user to reply to; this local shadows
                // the username field.
                string username = waitto_deal.Replace(@"<a href=""#myiframe_0"" onclick=""document.getElementById('send_info').contentWindow.document.getElementById('receiver').value='", "");
                username = username.Replace(@"<a href=""#myiframe_"" onclick=""document.getElementById('send_info').contentWindow.document.getElementById('receiver').value='", "");
                rg = new Regex(@"';document.getElementById.*?</a>", RegexOptions.IgnoreCase);
                username = rg.Replace(username, "");
                string s_add_remark = "";
                // Builds a reply link calling the client-side reply_log with the log date and that
                // user.
                s_add_remark = "<a href=\"javascript:void(0);\" style=\"text-decoration:none;\" onclick=\"reply_log('"+date+"','"+username+"') \">回复</a>";
                // Compares against the page's own username field; links naming the caller are
                // removed with nothing put in their place.
                if (username == this.username)
                {
                    s_add_remark = "";//如果是自己，就不添加回复按钮了
                }
                // Regex.Escape makes the anchor text match literally, and only its first
                // occurrence is replaced.
                rg0 = new Regex(Regex.Escape(waitto_deal), RegexOptions.IgnoreCase);
                htmlcontent = rg0.Replace(htmlcontent, s_add_remark, 1);
            }
        }

        return htmlcontent;
    }

    /// <summary>
    /// Counts non-overlapping occurrences by resuming the search just past each hit; for example
    /// "aaaa" searched for "aa" finds positions 0 and 2 and returns 2.
    /// </summary>
    private int check_appear_count(string oldstr, string findstr)
    {
        string strA = oldstr;
        string strB = findstr;
        int cnt = 0;
        int pos = 0;
        while ((pos = strA.IndexOf(strB, pos)) != -1)
        {
            cnt++;
            pos += strB.Length;
        }
        return cnt;
    }

    private void get_user_info(string str1)
    {
        // Loads the caller's profile from userinf_view; only the first row is used, and with no
        // row every field keeps its empty default.
        string sqlstr = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + sql_str(str1) + "'";
        DbConn myconn = new DbConn();
        DataSet ds = myconn.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)//按照登录者账号获取基本信息
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                // An empty assist position code is replaced with a fixed non-empty value.
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }

    private void get_target_info(string str1)
    {
        string sqlstr = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + sql_str(str1) + "'";
        DbConn myconn = new DbConn();
        DataSet ds = myconn.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // Only the display name of the target is kept from the lookup.
            target_name = dt.Rows[0]["name"].ToString();
        }
    }

    //SQL字符串中的单引号转义
    private string sql_str(string str)
    {
        // Doubles single quotes so a value can sit inside a quoted SQL literal, for example "it's"
        // becomes "it''s"; null becomes "".
        return (str ?? "").Replace("'", "''");
    }

    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    private string DateStringFromNow(DateTime dt)
    {
        // Thresholds are checked from largest to smallest: over 4 days gives an absolute
        // year-month-day string, over 1 day gives floored days (2.7 days gives "2天前"), then hours,
        // minutes and seconds.
        TimeSpan span = DateTime.Now - dt;
        if (span.TotalDays > 4)
        {
            return dt.Year+"年"+dt.Month+"月"+dt.Day+"日";
        }
        else if (span.TotalDays > 1)
        {
            return string.Format("{0}天前", (int)Math.Floor(span.TotalDays));
        }
        else if (span.TotalHours > 1)
        {
            return string.Format("{0}小时前", (int)Math.Floor(span.TotalHours));
        }
        else if (span.TotalMinutes > 1)
        {
            return string.Format("{0}分钟前", (int)Math.Floor(span.TotalMinutes));
        }
        else if (span.TotalSeconds >= 1)
        {
            return string.Format("{0}秒前", (int)Math.Floor(span.TotalSeconds));
        }
        else
        {
            // Spans under one second fall through to "1秒前"; so do future timestamps, because a
            // negative span fails every test above.
            return "1秒前";
        }
    }

}
