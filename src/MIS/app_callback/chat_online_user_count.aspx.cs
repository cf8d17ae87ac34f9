/*
 * Answers an app callback with user counts as a JSON string: total enabled users, how many are
 * online, and per-department totals and online counts for each first-level department. Page_Load
 * checks the three request values, validates the page serial, and checks a cell permission. It
 * then stamps the caller's app activity time before any counting, so the caller's own row can meet
 * the same-day app_online_time condition. Each counting method opens its own DbConn and builds its
 * SQL by concatenation. Failures are reported as plain text tokens, not JSON.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DbConnNameSpace;
using AppCellPopedomNamespace;
using CheckAppPagesnNamespace;
using AllAroundinfoNameSpace;

public partial class MIS_app_callback_chat_online_user_count : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_id = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        int flag = 0;
        // Appending "CS" and comparing with "CS" is true when a value is null or empty, because
        // null concatenates as an empty string.
        if ((username + "CS" == "CS") || (phone_id + "CS" == "CS") || (page_sn + "CS" == "CS"))
        {
            Response.Write("info_error"); flag = 1; Response.End();
        }
        // Response.End normally ends the request, but the flag also keeps every later step skipped
        // once an error token has been written.
        if (flag == 0)
        {
            CheckAppPagesn capsn = new CheckAppPagesn();
            int capsn_flag = capsn.check_pagesn(username, phone_id, page_sn);
            // Only a return of exactly 1 passes; any other value rejects the request.
            if (capsn_flag != 1)
            {
                Response.Write("check_error"); flag = 1; Response.End();
            }
        }
        if (flag == 0)
        {
            AppCellPopedom cell = new AppCellPopedom();
            int cp = cell.GetCell("100177", username);
            // Any positive result rejects the request; zero or negative lets it continue.
            if (cp > 0)
            {
                Response.Write("getcell_error"); flag = 1; Response.End();
            }
        }

        if (flag == 0)
        {
            // Updating before the counts lets the caller appear online in the same response.
            online_time(username);
            DbConn MyConn = new DbConn();
            // The WHERE test on dept.label drops userinf rows with no matching dept, because their
            // label is NULL, so the outer join acts like an inner join.
            string myQuery = "SELECT COUNT(userinf.ID) AS total_users FROM dept RIGHT OUTER JOIN userinf ON dept.inner_id = userinf.dept_inner_id WHERE (dept.label < '7') and userinf.forbid='no'";
            DataSet ds = MyConn.GetDataSet(myQuery, "user_infTable");
            DataTable dt = ds.Tables["user_infTable"];
            if ((null != dt) && (dt.Rows.Count > 0))
            {
                DataRow user_infRCD = dt.Rows[0];
                String total_users = user_infRCD["total_users"].ToString();
                string json_str = "";
                // Every value is written as a quoted string, numbers included, e.g.
                // {"total_users":"40","online_user_number":"5","frist_dept":[...]}.
                json_str = json_str + "{\"total_users\":\"" + total_users + "\",";
                int online_total_users = get_online_total_users(username);
                json_str = json_str + "\"online_user_number\":\"" + online_total_users + "\",";
                string dept_json_str = get_frist_dept(username);
                // When no departments are found, get_frist_dept returns "", which gives an empty
                // array [].
                json_str = json_str + "\"frist_dept\":[" + dept_json_str + "]}";
                Response.Write(json_str);
            }
            else
            {
                Response.Write("info_error2");
            }
        }
    }

    /// <summary>
    /// Walks level-1 departments in dept_all_code order and runs two count queries per department.
    /// The LIKE prefix match in those queries also counts subdepartments whose codes start with the
    /// parent code. Only the short name is URL-encoded; the code is inserted as read.
    /// </summary>
    private string get_frist_dept(string username)
    {
        string result = "";
        DbConn MyConn = new DbConn();
        string myQuery = "SELECT dept_all_code,dept_level,dept_short_name FROM dept WHERE dept_level=1 and label<7 ORDER BY dept_all_code ASC";
        string json_str = "";
        DataSet ds = MyConn.GetDataSet(myQuery, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if ((null != dt) && (dt.Rows.Count > 0))
        {
            for (int icount = 0; icount < dt.Rows.Count; icount++)
            {
                DataRow RCD = dt.Rows[icount];
                String dept_all_code = RCD["dept_all_code"].ToString();
                String dept_short_name = RCD["dept_short_name"].ToString();
                String dept_level = "1";
                int dept_total_users = get_dept_total_users(dept_all_code);
                int dept_online_user_number = get_dept_online_user_number(dept_all_code, username);
                json_str = json_str + "{\"dept_all_code\":\"" + dept_all_code + "\",";
                json_str = json_str + "\"dept_short_name\":\"" + HttpUtility.UrlEncode(dept_short_name) + "\",";
                json_str = json_str + "\"dept_total_users\":\"" + dept_total_users + "\",";
                json_str = json_str + "\"dept_online_user_number\":\"" + dept_online_user_number + "\",";
                json_str = json_str + "\"dept_level\":\"" + dept_level + "\"},";
            }
        }
        // Every object the loop writes ends with a comma, so the trailing trim turns "{a},{b},"
        // into "{a},{b}".
        if(json_str + "CS" != "CS")
        {
         if (Left(json_str, 1) == ",") {
            json_str = Right(json_str, json_str.Length - 1);
         }
         if (Right(json_str, 1) == ",") {
            json_str = Left(json_str, json_str.Length - 1);
         }
        }
        if (json_str + "CS" != "CS")
        {
            result = json_str;
        }
        return result;
    }

    /// <summary>
    /// Returns the first length characters, or "" for an empty input; Substring throws if length
    /// exceeds the string's length.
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
    /// Returns the last length characters by starting at Length - length, e.g. "abc" with 2 gives
    /// "bc"; an empty input gives "".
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
    /// Counts as online any user whose online_time is fewer than info_content_0 + 1 minutes old, or
    /// whose app_online_time falls on today's date. The "- -1" adds one, so a setting of 3 gives
    /// datediff(n, ...) &lt; 4. Users with hide_login 'y' are counted only if their level pri
    /// exceeds the configured threshold or is at least the caller's position pri.
    /// </summary>
    private int get_online_total_users(string username)
    {
        int result = 0;
        AllAroundinfo All = new AllAroundinfo();
        int info_content_0 = get_info_content_0();
        string info_content_1 = All.Get_allaroundinfo(100074, 2);
        if (info_content_1 + "" == "")
        {
            // An empty setting falls back to a threshold of 3.
            info_content_1 = "3";
        }
        int pri = get_oabusyuser_pri(username);
        DbConn MyConn = new DbConn();
        // This query joins dept on userinf.userdept = dept.dept, while the total count joins on
        // dept_inner_id, so the two counts can cover different rows.
        string myQuery = "select count(username) as online_user_number FROM userinf INNER JOIN dept ON (userinf.userdept = dept.dept) INNER JOIN userlevel ON (userinf.userlevel = userlevel.userlevel) WHERE (dept.label < 7) and ((datediff(n,online_time,getdate())<" + (info_content_0 - -1) + ") or (datediff(d,app_online_time,getdate())=0)) and (userinf.hide_login='n' or (userinf.hide_login='y' and ((userlevel.pri-(" + info_content_1 + "))>0 or (userlevel.pri-(" + pri + "))>=0))) and userinf.forbid='no'";
        DataSet ds = MyConn.GetDataSet(myQuery, "user_infTable");
        DataTable dt = ds.Tables["user_infTable"];
        if ((null != dt) && (dt.Rows.Count > 0))
        {
            DataRow user_infRCD = dt.Rows[0];
            result = Convert.ToInt32(user_infRCD["online_user_number"].ToString());
        }
        return result;
    }

    /// <summary>
    /// Counts enabled users in the department and in every department whose code starts with the
    /// same prefix. Single quotes are doubled so the code stays inside the SQL literal.
    /// </summary>
    private int get_dept_total_users(string dept_all_code)
    {
        int result = 0;
        AllAroundinfo All = new AllAroundinfo();
        DbConn MyConn = new DbConn();
        string myQuery = "SELECT COUNT(userinf.ID) AS total_users FROM dept RIGHT OUTER JOIN userinf ON dept.inner_id = userinf.dept_inner_id WHERE (dept.label<7) and dept.dept_all_code like '" + dept_all_code.Replace("'", "''") + "%' and userinf.forbid='no'";
        DataSet ds = MyConn.GetDataSet(myQuery, "user_infTable");
        DataTable dt = ds.Tables["user_infTable"];
        if ((null != dt) && (dt.Rows.Count > 0))
        {
            DataRow user_infRCD = dt.Rows[0];
            result = Convert.ToInt32(user_infRCD["total_users"].ToString());
        }
        return result;
    }

    /// <summary>
    /// Uses the same online filter as get_online_total_users plus the department prefix. The
    /// window, the threshold and the caller's pri are re-read on every call, i.e. once per
    /// department.
    /// </summary>
    private int get_dept_online_user_number(string dept_all_code, string username)
    {
        int result = 0;
        AllAroundinfo All = new AllAroundinfo();
        int info_content_0 = get_info_content_0();
        string info_content_1 = All.Get_allaroundinfo(100074, 2);
        if (info_content_1 + "" == "")
        {
            info_content_1 = "3";
        }
        int pri = get_oabusyuser_pri(username);
        DbConn MyConn = new DbConn();
        string myQuery = "select count(username) as online_user_number FROM userinf INNER JOIN dept ON (userinf.userdept = dept.dept) INNER JOIN userlevel ON (userinf.userlevel = userlevel.userlevel) WHERE (dept.label < 7) and (dept.dept_all_code like '" + dept_all_code.Replace("'", "''") + "%') and ((datediff(n,online_time,getdate())<" + (info_content_0 - -1) + ") or (datediff(d,app_online_time,getdate())=0)) and (userinf.hide_login='n' or (userinf.hide_login='y' and ((userlevel.pri-(" + info_content_1 + "))>0 or (userlevel.pri-(" + pri + "))>=0))) and userinf.forbid='no'";
        DataSet ds = MyConn.GetDataSet(myQuery, "user_infTable");
        DataTable dt = ds.Tables["user_infTable"];
        if ((null != dt) && (dt.Rows.Count > 0))
        {
            DataRow user_infRCD = dt.Rows[0];
            result = Convert.ToInt32(user_infRCD["online_user_number"].ToString());
        }
        return result;
    }
    /// <summary>
    /// Returns 12 when the user has no row or when the left join finds no position, which leaves
    /// pri NULL.
    /// </summary>
    private int get_oabusyuser_pri(string username)
    {
        int result = 12;
        DbConn MyConn = new DbConn();
        string myQuery = "SELECT mis_position.pri FROM userinf LEFT OUTER JOIN  mis_position ON userinf.position_inner_id = mis_position.inner_id where userinf.username='" + username.Replace("'", "''") + "'";
        DataSet ds = MyConn.GetDataSet(myQuery, "infoTable");
        DataTable dt = ds.Tables["infoTable"];
        if ((null != dt) && (dt.Rows.Count > 0))
        {
            DataRow infoRCD = dt.Rows[0];
            if (infoRCD["pri"] != DBNull.Value)
            {
                result = Convert.ToInt32(infoRCD["pri"].ToString());
            }
        }
        return result;
    }
    /// <summary>
    /// Returns 3 when the configuration row is missing; otherwise the stored text must parse as an
    /// integer.
    /// </summary>
    private int get_info_content_0()
    {
        int result = 3;
        DbConn MyConn = new DbConn();
        string myQuery = "SELECT info_content_0 FROM all_around_information WHERE interid=100087";
        DataSet ds = MyConn.GetDataSet(myQuery, "infoTable");
        DataTable dt = ds.Tables["infoTable"];
        if ((null != dt) && (dt.Rows.Count > 0))
        {
            DataRow infoRCD = dt.Rows[0];
            result = Convert.ToInt32(infoRCD["info_content_0"].ToString());
        }
        return result;
    }

    /// <summary>
    /// Sends both updates as one batch through a single ExecSQL call. Times are local server time
    /// formatted to the second, so app_online_time matches the same-day test in the online queries.
    /// </summary>
    private void online_time(string username)
    {
        DbConn dbconn = new DbConn();
        string safe_username = username.Replace("'", "''");
        string update_str = "";
        update_str = "update userinf set app_online_time='" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + safe_username + "';";
        update_str = update_str + "update userinf_app set app_apply_time='" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + safe_username + "';";
        dbconn.ExecSQL(update_str);
    }

}
