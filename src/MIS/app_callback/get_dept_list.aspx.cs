/*
 * Answers an app request with a bracketed list of top-level departments, each with its total and
 * online user counts. Page_Load rejects requests missing any of three parameters and checks them
 * with check_pagesn; only a result of 1 builds the list. get_dept_list walks the department rows
 * and calls get_dept_user_count and get_dept_user_online_count for each, and each of these runs
 * its own query. The online count also reads a minute threshold through get_info_content_0 and the
 * caller's priority through get_oabusyuser_pri. Every reply is a plain string: "info_error",
 * "check_error" or the list.
 */
using System;
using System.Data; 

public partial class MIS_app_callback_get_dept_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        // Appending "CS" and comparing with "CS" is true when the value is null or empty, because
        // null concatenates as an empty string.
        if ((username + "CS" == "CS") || (phone_sn + "CS" == "CS") || (page_sn + "CS" == "CS"))
        {
            Response.Write("info_error");
            return;
        }
         
        CheckAppPagesnNamespace.CheckAppPagesn checkAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        // Any value other than 1 counts as a failed check.
        int i_check = checkAppPagesn.check_pagesn(username,phone_sn,page_sn);
        if (1 == i_check)
        {
            string dept_list = get_dept_list(username);
            // With no departments, get_dept_list returns an empty string, so the reply is "[]".
            Response.Write("[" + dept_list + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
            return;
        }
    }

    private string get_dept_list(string username)
    {
        string dept_list = "";

        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        string sql = "";
        // Only level-1 departments with label under 7 are listed, and the output follows
        // dept_all_code order.
        sql = "SELECT dept_all_code,dept_level,dept_short_name FROM dept WHERE dept_level=1 and label<7 ORDER BY dept_all_code ASC";
        string result = "";
        DataSet ds = dbconn.GetDataSet(sql, "menuTable");
        DataTable table = ds.Tables["menuTable"];
        if ((table != null) && (table.Rows.Count > 0))
        {
            for (int i = 0; i < table.Rows.Count; ++i)
            {
                string dept_all_code_i = table.Rows[i]["dept_all_code"].ToString();
                string dept_short_name_i = table.Rows[i]["dept_short_name"].ToString();
                //记录数
                string dept_user_count_i = get_dept_user_count(dept_all_code_i);
                //在线数
                string dept_user_online_count_i = get_dept_user_online_count(dept_all_code_i, username);
                // Each department becomes an object with string fields and a trailing comma. Only
                // the short name is URL-encoded; the code and counts go in as read. After two
                // rows, result looks like "{...},{...},".
                result = result + "{\"dept_all_code_i\":\"" + dept_all_code_i + "\",";
                result = result + "\"dept_short_name_i\":\"" + System.Web.HttpUtility.UrlEncode(dept_short_name_i) + "\",";
                result = result + "\"dept_user_online_count_i\":\"" + dept_user_online_count_i + "\",";
                result = result + "\"dept_user_count_i\":\"" + dept_user_count_i + "\"},";
            }
        }
        if ((result + "CS" != "CS") && (Left(result, 1) == ","))
        {
            // Right with Length-1 keeps everything after the first character, so ",{a}" becomes
            // "{a}".
            result = Right(result, result.Length - 1);
        }
        if ((result + "CS" != "CS") && (Right(result, 1) == ","))
        {
            // Drops the comma left by the loop, so "{a},{b}," becomes "{a},{b}".
            result = Left(result, result.Length - 1);
        }
        
        if (result + "CS" != "CS")
        { 
            dept_list = result;
        }

        return dept_list;
    }


    private string get_dept_user_online_count(string dept_all_code_i, string username)
    {
        AllAroundinfoNameSpace.AllAroundinfo allinfo = new AllAroundinfoNameSpace.AllAroundinfo();
        string doubleuserlogin_start_id = allinfo.Get_allaroundinfo(100074, 2);

        string dept_user_online_count = "0";

        // Convert throws if the stored priority or threshold text is not numeric, which ends the
        // request.
        int int_oabusyuser_pri = Convert.ToInt32(get_oabusyuser_pri(username));
        double double_info_content_0 = Convert.ToDouble(get_info_content_0());
        // The prefix LIKE means subdepartments count toward their parent. A user is online when
        // datediff in minutes is below the threshold plus one, so a threshold of 3 covers the last
        // 4 minutes. A hidden user counts only when the level priority exceeds the
        // Get_allaroundinfo value or is at least the caller's priority. Quotes in the code are
        // doubled before insertion.
        string sql = "select count(username) as online_user_number FROM userinf INNER JOIN dept ON (userinf.userdept = dept.dept) " +
        "INNER JOIN userlevel ON (userinf.userlevel = userlevel.userlevel) WHERE (dept.label < 7) and (dept.dept_all_code like '" + dept_all_code_i.Replace("'", "''") + "%')" +
        " and (datediff(n,online_time,getdate())<" + (double_info_content_0 + 1.0) + ") and (userinf.hide_login='n' or " +
        "(userinf.hide_login='y' and ((userlevel.pri-(" + doubleuserlogin_start_id + "))>0 or (userlevel.pri-(" + int_oabusyuser_pri + "))>=0))) and userinf.forbid='no'";
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet ds = dbconn.GetDataSet(sql, "dept_user_online_countTable");
        DataTable table = ds.Tables["dept_user_online_countTable"];
        if ((table != null) && (table.Rows.Count > 0))
        {
            dept_user_online_count = table.Rows[0]["online_user_number"].ToString();

        }
        return dept_user_online_count;
    }

    private string get_dept_user_count(string dept_all_code_i)
    {
        //dept_all_code 下用户数目
        string dept_user_count = "0";
        // Uses the same prefix rule as the online count. Filtering on dept.label drops users
        // without a matching department, even with the outer join.
        string sql = "SELECT COUNT(userinf.ID) AS total_users FROM dept RIGHT OUTER JOIN userinf ON dept.inner_id = userinf.dept_inner_id WHERE (dept.label<7) and dept.dept_all_code like '" + dept_all_code_i.Replace("'", "''") + "%' and userinf.forbid='no'";
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet ds = dbconn.GetDataSet(sql, "dept_user_countTable");
        DataTable table = ds.Tables["dept_user_countTable"];
        if ((table != null) && (table.Rows.Count > 0))
        {
            dept_user_count = table.Rows[0]["total_users"].ToString();

        }
        return dept_user_count;
    }

    private string get_oabusyuser_pri(string username)
    {
        // "12" is kept when the user has no row or the priority is null.
        string result = "12";
        string sql = "SELECT mis_position.pri FROM userinf LEFT OUTER JOIN  mis_position ON userinf.position_inner_id = mis_position.inner_id where userinf.username='" + username.Replace("'", "''") + "'";
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet ds = dbconn.GetDataSet(sql, "oabusyuser_priTable");
        DataTable table = ds.Tables["oabusyuser_priTable"];
        if ((table != null) && (table.Rows.Count > 0))
        {
            if (table.Rows[0]["pri"] != DBNull.Value)
                result = table.Rows[0]["pri"].ToString();
        }
        return result;
    }

    private string get_info_content_0() //信息内容0
    {
        // "3" is used when no setting row exists.
        string result = "3";
        string sql = "SELECT info_content_0 FROM all_around_information WHERE interid=100087";
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet ds = dbconn.GetDataSet(sql, "info_content_0Table");
        DataTable table = ds.Tables["info_content_0Table"];
        if ((table != null) && (table.Rows.Count > 0))
        {
            result = table.Rows[0]["info_content_0"].ToString();
        }
        return result;
    }

    private string Left(string param, int length)
    {
        //left函数
        string result = "";
        // Empty input gives an empty string. Otherwise, length must not exceed param.Length, or
        // Substring throws.
        if (param.Length > 0)
            result = param.Substring(0, length);
        return result;
    }

    private string Right(string param, int length)
    {
        //right函数
        string result = "";
        // Returns the last length characters: Right("{a},", 1) gives ",".
        if (param.Length > 0)
            result = param.Substring(param.Length - length, length);
        return result;
    } 
}
