/*
 * Builds the attendance view for one department, its sub-codes or the whole company. Page_Load
 * first loads the viewer's profile from the cookie user name, then reads dates, department code
 * and status filters from the request. It assembles a SQL query into the dt field: a flat per-day
 * list for a single date, or in range mode one row per user with a column pair for each day plus
 * status counts. sql_text doubles quotes in every text value spliced into SQL, and get_att_status
 * turns stored status codes into display labels.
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
using System.Data.SqlClient;
using System.Net.Mail;
public partial class MIS_hr_attendance_data_look : System.Web.UI.Page
{
    /// <summary>
    /// Read once when the page object is built; a missing cookie leaves an empty name, which then
    /// matches no user in get_user_info.
    /// </summary>
    protected string oabusyusername = System.Web.HttpContext.Current.Request.Cookies["oabusyusername"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";
    protected string dept_all_code = "";
    protected string att_date = "";
    protected string att_date_end = "";
    protected string att_status_i = "";
    protected string moreflag = "";
    protected string att_date_form = "";
    protected string att_date_end_form = "";
    protected string tbwidth = "100%";
    protected string showsub = "";

    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_innerid = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string user_dept_all_code = "";
    protected string user_post_name = "";

    protected string lookfor = "";
    protected string show_remark = "";
    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
    protected DateTime nowdate = DateTime.Now;

    protected DateTime hire_date_start;
    protected DateTime hire_date_end;
    protected int day_count = 0;
    protected int tdi;
    protected int show_saveinfo;

    protected DataTable dt;

    protected void Page_Load(object sender, EventArgs e)
    {
        //写入浏览人足迹
        UserEfficacyNameSpace.UserEfficacy efficacyCls = new UserEfficacyNameSpace.UserEfficacy();
        efficacyCls.GetUserEfficacy();//调用此类的方法
        
        get_user_info(oabusyusername);
        // Sent before any page content so the parent window shows its loading indicator while the
        // query runs.
        Response.Write("<script type=\"text/javascript\">window.top.show_loading();</script>");
        show_remark = Request["show_remark"];

        showsub = Request["showsub"];

        att_date = Request["att_date"];
        att_date_end = Request["att_date_end"];
        att_date_end_form = Request["att_date_end_form"];
        // Appending "CS" makes null and empty compare equal, so only a non-empty form value
        // overrides the query-string end date.
        if (att_date_end_form + "CS" != "CS")
        {
            att_date_end = att_date_end_form;
        }
        // Any non-empty end date switches the page into range mode.
        if (att_date_end + "CS" != "CS")
        {
            moreflag = "yes";
        }
        dept_all_code = Request["dept_all_code"];
        // Only the exact value "yes" sets the flag; anything else leaves it empty.
        if (Request["lookfor"] + "CS" == "yesCS")
        {
            lookfor = "yes";
        }
        att_status_i = Request["att_status"];
        att_date_form = Request["att_date_form"];
        if (att_date_form + "CS" != "CS")
        {
            att_date = att_date_form;
        }
        string havestr = "";
        string str1 = "";
        // The regex admits only comma-separated digits, so the Replace calls below can splice them
        // straight into SQL.
        if (att_status_i + "CS" != "CS" && Regex.IsMatch(att_status_i, "^[0-9]+(,[0-9]+)*$"))
        {
            // For "1,4" this yields " having count(case when att_status=1 ...)>0 or count(case
            // when att_status=4 ...)>0 ", keeping grouped users with at least one day in either
            // status.
            havestr = " having count(case when att_status=" + att_status_i.Replace(",", " then att_status else null end)>0 or count(case when att_status=") + " then att_status else null end)>0 ";
            // For "1,4" this gives " and (att_status=1 or att_status=4)", used only by the
            // single-date queries.
            str1 = " and (att_status=" + att_status_i.Replace(",", " or att_status=") + ")";
        }
        // This condition goes into the ON clause of the left join, so users with no attendance row
        // on that date still appear with null status.
        string date_flag = " and att_date='" + sql_text(att_date) + "'";
        string strsql = "";       

        string name_link;
        if (moreflag + "CS" == "yesCS")//区间查看
        {
            if (att_date + "CS" == "CS")
            {
                att_date = nowdate.ToString("yyyy-MM-dd");
            }
            if(att_date_end+"CS"=="CS"){
                 // A missing end date defaults to 31 days after today, giving day_count 31 when
                 // the start also defaults to today.
                 att_date_end = nowdate.AddDays(31).ToString("yyyy-MM-dd");
            }
            date_flag = " and datediff(d,'" + sql_text(att_date) + "',att_date)>=0 and datediff(d,'" + sql_text(att_date_end) + "',att_date)<=0";
        }//区间查看

        // Exact match on the department code unless showsub asks for a prefix match.
        name_link = "='" + sql_text(dept_all_code) + "'";
        if (showsub + "CS" == "yesCS")
        {
            name_link = "like '" + sql_text(dept_all_code) + "%'";
        }
        strsql = "SELECT userinf.name, userinf.username, dept.dept_short_name, att_date,att_status,attendance_data_mgn.remark FROM userinf LEFT OUTER JOIN mis_position ON userinf.position_inner_id = mis_position.inner_id LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id LEFT OUTER JOIN attendance_data_mgn ON dbo.userinf.ID = attendance_data_mgn.userinfid " + date_flag + " WHERE userinf.dept_all_code " + name_link + " and dept.label < 6 " + str1 + " ORDER BY dept.dept_all_code,mis_position.pri ASC";
        if (dept_all_code + "CS" == "allCS")//查看全公司
        {
            // The value "all" drops the department filter, leaving only the dept.label < 6
            // condition.
            name_link = "1=1 ";
            strsql = "SELECT userinf.name, userinf.username, dept.dept_short_name, att_date,att_status,attendance_data_mgn.remark FROM userinf LEFT OUTER JOIN mis_position ON userinf.position_inner_id = mis_position.inner_id LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id LEFT OUTER JOIN attendance_data_mgn ON dbo.userinf.ID = attendance_data_mgn.userinfid " + date_flag + " WHERE " + name_link + " and dept.label < 6 " + str1 + " ORDER BY dept.dept_all_code,mis_position.pri ASC";
        }//查看全公司

        if (moreflag + "CS" == "yesCS")//区间查看
        {
            string tempstr = "";
            // Convert.ToDateTime throws if either date string cannot be parsed.
            DateTime loopdate = System.Convert.ToDateTime(att_date);
            // Whole days between start and end; a start D and end D+30 give 30, and the loop below
            // emits 31 day columns.
            day_count = (System.Convert.ToDateTime(att_date_end) - System.Convert.ToDateTime(att_date)).Days;
            if (day_count > 62)
            {
                Common.Alert("日期范围过大，尽量不要超过31天。");
                // Response.End stops the request here, so an oversized range never reaches the
                // query.
                Response.End();
            }
            // 60 pixels per day plus 240 for the fixed columns; 30 days gives 2040.
            tbwidth = (day_count * 60 + 240).ToString();

            //生成动态列
            for (int i = 0; i <= day_count; i++)
            {
                DateTime dt_str = loopdate.AddDays(i);
                // Each day adds two columns: that day's status, named by the date, and its remark,
                // named by the date plus "rm". MAX returns the remark text for that user and day.
                tempstr = tempstr + ",sum(case when  datediff(d,att_date,'"+dt_str.ToString("yyyy-MM-dd")+"')=0 then att_status else null end) as '"+dt_str.ToString("yyyy-MM-dd")+"',max(case when  datediff(d,att_date,'" + dt_str.ToString("yyyy-MM-dd") + "')=0 then cast(attendance_data_mgn.remark as nvarchar(2000)) else null end) as '" + dt_str.ToString("yyyy-MM-dd") + "rm'";//动态列
            }//生成动态列
            // Grouping per user collapses the daily rows. workcount counts statuses 0, 2 and 3,
            // qingjiacount counts 1 and kgcount counts 4, so status 5 is counted in none of them.
            strsql = "SELECT userinf.name, userinf.username, dept.dept_short_name "+tempstr+",count(case when att_status=0 or att_status=2 or att_status=3 then att_status else null end) as 'workcount',count(case when att_status=1 then att_status else null end) as 'qingjiacount',count(case when att_status=4 then att_status else null end) as 'kgcount' FROM userinf LEFT OUTER JOIN mis_position ON userinf.position_inner_id = mis_position.inner_id LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id LEFT OUTER JOIN attendance_data_mgn ON dbo.userinf.ID = attendance_data_mgn.userinfid " + date_flag + " WHERE userinf.dept_all_code " + name_link + " and dept.label < 6  group by userinf.name, userinf.username, dept.dept_short_name,position_inner_id,mis_position.pri " + havestr + "  ORDER BY mis_position.pri,position_inner_id ASC";
            if (dept_all_code + "CS" == "allCS")//查看全公司
            {
                strsql = "SELECT userinf.name, userinf.username, dept.dept_short_name " + tempstr + ",count(case when att_status=0 or att_status=2 or att_status=3 then att_status else null end) as 'workcount',count(case when att_status=1 then att_status else null end) as 'qingjiacount',count(case when att_status=4 then att_status else null end) as 'kgcount' FROM userinf LEFT OUTER JOIN mis_position ON userinf.position_inner_id = mis_position.inner_id LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id LEFT OUTER JOIN attendance_data_mgn ON dbo.userinf.ID = attendance_data_mgn.userinfid " + date_flag + " WHERE " + name_link + " and dept.label < 6  group by userinf.name, userinf.username, dept.dept_short_name,position_inner_id,mis_position.pri " + havestr + " ORDER BY mis_position.pri,position_inner_id ASC";
            }//查看全公司
        }//区间查看
  
        // The result is stored in the protected dt field; in range mode its columns depend on
        // day_count.
        dt = connf.GetDataSet(strsql, "dt").Tables["dt"];

    }

    private static string sql_text(string str)
    {
        // Concatenating "" turns null into an empty string before single quotes are doubled.
        return (str + "").Replace("'", "''");
    }

    private void get_user_info(string str1)
    {
        // Looks up the viewer by user name; when no row matches, every user_ field keeps its empty
        // default.
        string strsql = "select ID,name,userdept,dept_all_code,position_inner_id,position_all_code,assist_position_all_code,post_name,userlevel from userinf_view where username='" + sql_text(str1) + "'";
        DbConnNameSpace.DbConn connectionCls = new DbConnNameSpace.DbConn();
        DataSet myset = connectionCls.GetDataSet(strsql, "menuTable");
        DataTable dt = myset.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_dept_all_code = dt.Rows[0]["dept_all_code"].ToString();
            user_position_innerid = dt.Rows[0]["position_inner_id"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_post_name = dt.Rows[0]["post_name"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assistant position code is replaced with a fixed non-empty value, so it
            // never holds an empty string after a user is found.
            if (user_assist_position_all_code + "CS" == "CS")//如果为空
            {
                user_assist_position_all_code = "jalnevik2015";
            }//如果为空
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }


    /// <summary>
    /// Both out values start empty and stay empty when no user has the given user name.
    /// </summary>
    private void get_target_info(string str1, out string targetname, out string targetid)
    {
        targetname = "";
        targetid = "";
        string strsql = "select name,id from userinf where username='" + sql_text(str1) + "'";
        DbConnNameSpace.DbConn connectionCls = new DbConnNameSpace.DbConn();
        DataSet myset = connectionCls.GetDataSet(strsql, "menuTable");
        DataTable dt = myset.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            targetname = dt.Rows[0]["name"].ToString();
            targetid = dt.Rows[0]["id"].ToString();
        }
    }

    protected string get_att_status(string str)
    {
        // Any code outside 0–5, including null or empty, renders as a non-breaking space so the
        // table cell keeps its shape.
        string result = "&nbsp;";
        if (str + "CS" == "0CS")
        {
            result = "在岗";
        }
        else if (str + "CS" == "1CS")
        {
            result = "请假";
        }
        else if (str + "CS" == "2CS")
        {
            result = "出差";
        }
        else if (str + "CS" == "3CS")
        {
            result = "外出";
        }
        else if (str + "CS" == "4CS")
        {
            result = "旷工";
        }
        else if (str + "CS" == "5CS")
        {
            result = "待班";
        }
        return result;
    }

    private DateTime LastDayOfMonth(DateTime datetime)
    {
        // For a date on the 15th, AddDays(-14) moves back to the 1st of the same month.
        DateTime firstDayDate = datetime.AddDays(1 - datetime.Day);//显示月第一天     
        // One month after the first day, minus one day, is the month's last day, whatever its
        // length.
        DateTime lastDayDate = firstDayDate.AddMonths(1).AddDays(-1);//显示月最后一天
        return lastDayDate;
    } 
}
