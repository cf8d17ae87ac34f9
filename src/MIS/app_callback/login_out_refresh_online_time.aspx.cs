/*
 * Handles an app callback that takes a terminal identifier from the request, finds the matching
 * username in user_login_mac_table, and sets that user's app_online_time in userinf to the date
 * eight days before now. Page_Load filters the input and writes out whatever refresh_online_time
 * returns. refresh_online_time checks the identifier, then calls get_username to look up the user.
 * Both queries are built by string concatenation after escape_sql. Each outcome is reported as a
 * small JSON string with an "error" key.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_callback_login_out_refresh_online_time : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing parameter becomes "", so refresh_online_time never receives null from here.
        String ID_Card_old = Common.FilterWord(Request["ID_Card_old"] ?? "");
        string RESULT = refresh_online_time(ID_Card_old);
        Response.Write(RESULT);
    }

    /// <summary>
    /// 刷新online_time字段时间=>username
    /// </summary>
    /// <param name="ID_Card_old">终端mac地址</param>
    /// <returns></returns>
    private string refresh_online_time(string ID_Card_old)
    {
        string RESULT = "";

        //验证终端mac地址
        if (ID_Card_old + "CS" == "CS" || (ID_Card_old + "CS" != "CS" && ID_Card_old.Length > 25))
        {
            // Reached when the identifier is empty (appending "CS" yields just "CS") or longer
            // than 25 characters; a 26-character value returns ID_Card_error with no database
            // access.
            RESULT = "{\"error\":\"ID_Card_error\"}";
            return RESULT;
        }
        //获得username
        string username = get_username(ID_Card_old);
        //验证username
        if (username + "CS" == "CS")
        {
            // get_username returns "" when no row matches, so an unknown identifier stops here.
            RESULT = "{\"error\":\"username_error\"}";
            return RESULT;
        }

        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string strSQL = "";
        int sqlcount;

        //当前时间前推8天
        DateTime now = DateTime.Now;
        DateTime reduceTime = now.AddDays(-8);
        // Only the date part is kept, so the time of day is dropped from the stored value.
        string last8dayTime = reduceTime.ToString("yyyy-MM-dd");

        strSQL = "update userinf set app_online_time='" + last8dayTime + "' WHERE username = '" + escape_sql(username) + "';";
        // The value ExecSQL returns decides which result string is sent.
        sqlcount = db.ExecSQL(strSQL);
        if (sqlcount == 0)
        {
            RESULT = "{\"error\":\"execute_ok\"}";
        }
        else
        {
            RESULT = "{\"error\":\"execute_error\"}";
        }
        return RESULT;
    }

    /// <summary>
    /// 根据mac地址获取username
    /// </summary>
    /// <param name="ID_Card">用户mac地址</param>
    /// <returns></returns>
    private string get_username(string ID_Card)
    {
        string RESULT = "";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string strSQL = "";
        strSQL = "SELECT username FROM user_login_mac_table WHERE mac = '" + escape_sql(ID_Card) + "'";
        DataSet ds = db.GetDataSet(strSQL, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // When several rows share the same mac, only the first row's username is used.
            RESULT = dt.Rows[0]["username"].ToString();
        }
        return RESULT;
    }

    /// <summary>
    /// 转义SQL字符串中的特殊字符
    /// </summary>
    private static string escape_sql(string value)
    {
        if (value == null)
        {
            return "";
        }
        // For example, O'Brien becomes O''Brien and a\b becomes a\\b.
        return value.Replace("\\", "\\\\").Replace("'", "''");
    }
}
