/*
 * Returns to a mobile client the notices newer than a given id, as a bracketed list of JSON-style
 * objects. Page_Load requires four request values and a result of 1 from check_pagesn before
 * calling get_notice_list; otherwise it writes "info_error" or "check_error". get_notice_list
 * queries newnotice joined to dept, applies the user's permission SQL unless the user holds
 * popedom "00.100163", and calls readflag once per row. Left and Right trim the separator comma.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CheckAppPagesnNamespace;
using DbConnNameSpace;
using PopedomSqlNamespace;
using UserPopedomNameSpace;

public partial class MIS_app_callback_mydesk_notice_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string notice_maxid = Request["notice_maxid"];
        // Appending "CS" and comparing with "CS" is true for both null and empty values, so any
        // missing or blank parameter gives "info_error".
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || notice_maxid + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }
        //检查是否已登录，以及频道代码是否套取
        CheckAppPagesn cs = new CheckAppPagesn();
        int check_val = cs.check_pagesn(username, phone_sn, page_sn);
        if (check_val == 1)
        {
            // When nothing matches, notice_list is empty and the client receives "[]".
            string notice_list = get_notice_list(username, notice_maxid);
            Response.Write("[" + notice_list + "]");
        }
        else
        {
            //无权套取数据
            Response.Write("check_error");
            return;
        }
    }

    private string get_notice_list(string nowusername, string maxid)
    {
        string str_return = "";

        long maxid_num;
        // Only text that parses as a long goes on, and the original maxid text, not maxid_num, is
        // what gets concatenated into the queries below.
        if (!long.TryParse(maxid, out maxid_num))
        {
            return str_return;
        }

        DbConn MyConn = new DbConn();

        PopedomSql cm = new PopedomSql();
        string cookiespopedomsql = cm.GetPopedomSql(nowusername);

        UserPopedom thelog = new UserPopedom();
        int thewslogpopedom = thelog.AppGet_userpopedom(nowusername, "00.100163");

        // Doubling single quotes keeps the username inside the quoted literals of the filter.
        string safe_username = nowusername.Replace("'", "''");

        string cookiespopedomsql1 = "";
        string selectsql1 = "";

        selectsql1 = "SELECT newnotice.id, newnotice.sendusername, newnotice.title, newnotice.input_time, dept.dept_short_name, newnotice.popedom_user, newnotice.popedom_position_like, newnotice.popedom_position_only, newnotice.popedom_level_like, newnotice.popedom_level_only, newnotice.popedom_dept_like, newnotice.popedom_dept_only, newnotice.brower_popedom, newnotice.popedom , newnotice.inputor_username , newnotice.feedback_user FROM newnotice LEFT OUTER JOIN dept ON newnotice.sendusername = dept.inner_id";

        // Only the exact text "0" selects the first-load query, which returns the 10 highest ids;
        // for example, "250" instead returns every notice with id above 250.
        if (maxid + "CS" == "0CS")
        {
            // A popedom value below 1 limits results to notices matching the permission SQL,
            // public ones (popedom '0'), ones the user entered, or ones naming the user in
            // feedback_user.
            if (thewslogpopedom < 1)
            {
                // A comma is appended to feedback_user so the last entry also matches, for example
                // "x:bob" becomes "x:bob," and matches '%:bob,%'.
                cookiespopedomsql1 = "SELECT top 10 id, title, input_time, dept_short_name FROM (" + selectsql1 + ") cs_notice where id>" + maxid + " and ((" + cookiespopedomsql + ") or popedom='0' or inputor_username='" + safe_username + "' or (feedback_user+',') like '%:" + safe_username + ",%') order by id desc ";
            }
            else
            {
                cookiespopedomsql1 = "SELECT top 10 id, title, input_time, dept_short_name FROM (" + selectsql1 + ") cs_notice where id>" + maxid + " order by id desc ";
            }
        }
        else
        {
            if (thewslogpopedom < 1)
            {
                cookiespopedomsql1 = "SELECT id, title, input_time, dept_short_name FROM (" + selectsql1 + ") cs_notice where id>" + maxid + " and ((" + cookiespopedomsql + ") or popedom='0' or inputor_username='" + safe_username + "' or (feedback_user+',') like '%:" + safe_username + ",%') order by id desc ";
            }
            else
            {
                cookiespopedomsql1 = "SELECT id, title, input_time, dept_short_name FROM (" + selectsql1 + ") cs_notice where id>" + maxid + " order by id desc ";
            }
        }

        string str_xml = "";
        DataSet ds = MyConn.GetDataSet(cookiespopedomsql1, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id = "";
            string title = "";
            string input_time = "";
            string dept_short_name = "";
            int readflag = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                id = dt.Rows[i]["id"].ToString();
                //返回数据
                str_xml = str_xml + "{\"id\":\"" + id + "\",";

                // Title and department name are URL-encoded so that quotes or commas in them
                // cannot break the hand-built object text.
                title = System.Web.HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                str_xml = str_xml + "\"title\":\"" + title + "\",";

                // The stored value must parse as a date; an empty input_time makes
                // Convert.ToDateTime throw.
                DateTime input_time_dt = Convert.ToDateTime(dt.Rows[i]["input_time"].ToString());
                input_time = input_time_dt.ToString("yyyy-MM-dd");
                str_xml = str_xml + "\"input_time\":\"" + input_time + "\",";

                //部门

                dept_short_name = System.Web.HttpUtility.UrlEncode(dt.Rows[i]["dept_short_name"].ToString());

                str_xml = str_xml + "\"dept_short_name\":\"" + dept_short_name + "\",";

                // This is one extra database query per returned notice.
                readflag = this.readflag(id, nowusername);
                str_xml = str_xml + "\"read_flag\":\"" + readflag + "\"},";
            }
        }

        // Each object ends with "},", so the Right check removes the final comma before the caller
        // wraps the text in brackets.
        if (str_xml + "CS" != "CS")
        {
            //去掉最后一个分隔符
            if (Left(str_xml, 1) == ",")
            {
                str_xml = Right(str_xml, str_xml.Length - 1);
            }
            if (Right(str_xml, 1) == ",")
            {
                str_xml = Left(str_xml, str_xml.Length - 1);
            }
        }

        if (str_xml + "CS" != "CS")
        {
            str_return = str_xml;
        }

        return str_return;
    }

    /// <summary>
    /// Returns 1 if file_brower_log has any 'notice' row for this id and username, else 0.
    /// </summary>
    private int readflag(string notice_id, string username)
    {
        int readflag = 0;
        DbConn MyConn = new DbConn();

        string cookiespopedomsql1 = "";
        string selectsql1 = "";

        selectsql1 = "select id from file_brower_log where file_sort='notice' and file_id='" + notice_id.Replace("'", "''") + "' and username='" + username.Replace("'", "''") + "'";

        cookiespopedomsql1 = selectsql1;

        DataSet ds = MyConn.GetDataSet(cookiespopedomsql1, "notice_readTable");
        DataTable dt = ds.Tables["notice_readTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            readflag = 1;
        }

        return readflag;
    }

    /// <summary>
    /// Substring throws if length exceeds the string, so callers only trim non-empty text.
    /// </summary>
    private string Left(string param, int length)
    {
        //left函数的实现，带一个参数
        //param 表示传入的字符串，length表示截取左边的长度

        return param.Substring(0, length);
    }

    /// <summary>
    /// Takes the last length characters, for example Right("ab,", 1) gives ",".
    /// </summary>
    public string Right(string param, int length)
    {
        //right函数的实现，带一个参数
        //param 表示传入的字符串，length表示截取右边的长度

        return param.Substring(param.Length - length, length);
    }
}
