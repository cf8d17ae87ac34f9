/*
 * Builds an attendance-entry page from the caller's username cookie. On load it refreshes the
 * user's online status, reads that user's profile row into string fields and fetches one
 * permission value. The "look" and "more" request parameters switch the page title between its
 * single-day and date-range query modes. It then writes a loading script and builds the page's
 * header and search-area HTML fragments from the chosen title.
 */
using System;
using System.Data;


using System.Xml.Xsl;

using System.Web;
using System.Web.UI;


using System.Data.SqlClient;

using System.Net.Mail;

public partial class MIS_hr_attendance_data_add : System.Web.UI.Page
{
    /// <summary>
    /// Read when the page object is constructed, before Page_Load. A missing cookie gives an empty
    /// string rather than null.
    /// </summary>
    protected string oabusyusername = System.Web.HttpContext.Current.Request.Cookies["oabusyusername"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";
    protected string index_top_content = "";
    protected string search_term_up_content = "";
    protected string search_term_down_content = "";
    protected string search_result_up_content = "";
    protected string search_result_down_content = "";
    protected string ldpt = "";
    protected string lookflag = "";
    protected string moreflag = "";
    protected string printflag = "";
    protected string tb_title = "考勤信息录入";

    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_innerid = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string user_dept_all_code = "";
    protected string user_post_name = "";

    protected int popedom100185 = 0;

    protected DateTime hire_date_start;
    protected int day_count;

    protected int tdi;

    protected int show_saveinfo;

    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();

    protected DataSet ds;
    protected DataTable dt;

    protected DateTime nowdate = DateTime.Now;

    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy userefficacy = new UserEfficacyNameSpace.UserEfficacy();
        userefficacy.GetUserEfficacy();//更新当前用户的上下线状态时间及在线状态

        get_user_info(oabusyusername);//得到当前用户的基本资料

        UserPopedomNameSpace.UserPopedom userpopedom = new UserPopedomNameSpace.UserPopedom();
        popedom100185 = userpopedom.Get_userpopedom("00.100185");
        

        printflag = Request["printflag"];
        lookflag = Request["look"];
        // Appending "CS" to both sides makes a null parameter compare as "CS", so an absent
        // parameter simply fails the match instead of throwing.
        if (lookflag + "CS" == "yesCS")
        {
            tb_title = "单日考勤查询";
            ldpt = "yes";
        }
        moreflag = Request["more"];
        // Checked after "look", so when both parameters are "yes", this title wins.
        if (moreflag + "CS" == "yesCS")
        {
            tb_title = "按时间段查询";
            ldpt = "yes";
        }

        //加载LOADING样式
        Response.Write("<script type=\"text/javascript\">window.top.show_loading();</script>");

        BackGroundNameSpace.BackGround background = new BackGroundNameSpace.BackGround();
        // Must run after the flag checks, because the breadcrumb text embeds tb_title. With
        // more=yes, for example, the location reads "考勤管理 -> 按时间段查询".
        index_top_content = background.Index_top("考勤管理", "当前位置：考勤管理&nbsp;->&nbsp;" + tb_title, "42", "100004", "");
        search_term_up_content = background.Search_term_up("邮件列表");
        search_term_down_content = background.Search_term_down();
        search_result_up_content = background.Search_result_up("考勤信息录入", "<div style=\"height:24px;line-height:24px;color:navy;float:right;\"></div>");
        search_result_down_content = background.Search_result_down();
    }

    private void get_user_info(string str1)
    {
        // Single quotes in the username are doubled before it goes inside the SQL string literal.
        // A null name becomes an empty string.
        string mystr = "select ID,name,userdept,dept_all_code,position_inner_id,position_all_code,assist_position_all_code,post_name,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        DataSet myds = myconn.GetDataSet(mystr, "menuTable");
        DataTable mydt = myds.Tables["menuTable"];
        // With no matching row, every user_* field keeps its empty default. With several rows,
        // only the first is used.
        if (mydt != null && mydt.Rows.Count > 0)
        {
            user_id = mydt.Rows[0]["ID"].ToString();
            user_name = mydt.Rows[0]["name"].ToString();
            user_dept = mydt.Rows[0]["userdept"].ToString();
            user_dept_all_code = mydt.Rows[0]["dept_all_code"].ToString();
            user_position_innerid = mydt.Rows[0]["position_inner_id"].ToString();
            user_position_all_code = mydt.Rows[0]["position_all_code"].ToString();
            user_post_name = mydt.Rows[0]["post_name"].ToString();
            user_assist_position_all_code = mydt.Rows[0]["assist_position_all_code"].ToString();
            // The same "CS" concatenation test detects an empty value. An empty assist position
            // code is then replaced by a fixed literal, so this field is never empty once a row is
            // found.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = mydt.Rows[0]["userlevel"].ToString();
        }
    }
}
