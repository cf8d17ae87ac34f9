using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DbConnNameSpace;
using CheckAppPagesnNamespace;


public partial class MIS_app_callback_chat_meeting_user_list : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// get_user_info keeps this default when the stored assist code is null or empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string meeting_id = "";

    /// <summary>
    /// Checks the four required request values and then the page serial, then writes the meeting
    /// member list as a JSON array; any failure writes a plain-text error token instead.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string post_username = Request["username"];
        user_username = post_username;

        string post_phonesn = Request["phone_sn"];
        string post_pagesn = Request["page_sn"];
        meeting_id = Request["meeting_id"];

        // is_exit makes the later steps skip once an error token has been written.
        int is_exit = 0;

        //如果传入参数不全,则退出
        if (post_username + "CS" == "CS" || post_phonesn + "CS" == "CS" || post_pagesn + "CS" == "CS" || meeting_id + "CS" == "CS")
        {
            // Appending "CS" and comparing with "CS" is true for both null and empty values, so a
            // missing parameter and an empty one are rejected alike.
            Response.Write("info_error");
            is_exit = 1;
            Response.End();
        }

        if (is_exit == 0)
        {
            //安全登录验证
            CheckAppPagesn CheckAppPagesn = new CheckAppPagesn();
            int check_pagesn = CheckAppPagesn.check_pagesn(post_username, post_phonesn, post_pagesn); ;
            // Only a result of exactly 1 passes; any other value writes check_error.
            if (check_pagesn != 1)
            {
                Response.Write("check_error");
                is_exit = 1;
                Response.End();
            }
        }


        if (is_exit == 0)
        {
            //取得当前手机用户信息
            get_user_info(user_username);

            // Must run after get_user_info, because each entry embeds the user_name loaded there.
            string json_str= get_meeting_user_list();

            // An empty result gives "[]", which is also what a non-member receives.
            Response.Write("[" + json_str + "]");
        }
    }

    /// <summary>
    /// Returns comma-joined JSON objects without brackets, or "" when the requester is not in the
    /// meeting or no row qualifies.
    /// </summary>
    private string get_meeting_user_list()
    {
        string json_menu_str = "";
        string newsList_Json = "";

        //数据库操作
        DbConn myDbConn = new DbConn();
        // The outer joins start from multi_meeting, so members with no userinf or position row
        // still appear with those columns null; only rows with enter_flag 0 are listed, sorted by
        // department and then name.
        string sql = "SELECT multi_meeting.id,userinf.online_time, userinf.user_status, multi_meeting.name, multi_meeting.userdept, userinf.userdept as mydept, multi_meeting.enter_flag, multi_meeting.user_flag, multi_meeting.meeting_id, userinf.hide_login, mis_position.pri, mis_position.userlevel, multi_meeting.username FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN multi_meeting ON userinf.username = multi_meeting.username WHERE multi_meeting.meeting_id='" + SqlEscape(meeting_id) + "' and enter_flag=0 ORDER BY multi_meeting.userdept,multi_meeting.name ASC";

        // The requesting username must have a multi_meeting row for this meeting_id, otherwise
        // nothing is listed.
        DataTable dt_member = myDbConn.GetDataSet("select id from multi_meeting where meeting_id=@meeting_id and username=@username", "dt_member", new string[,] { { "meeting_id", meeting_id }, { "username", user_username } }).Tables["dt_member"];
        if (dt_member == null || dt_member.Rows.Count == 0)
        {
            return "";
        }
        DataSet sqlDS = myDbConn.GetDataSet(sql, "menuTable");

        //当存在数据表
        DataTable sqlDT = sqlDS.Tables["menuTable"];
        if (sqlDT != null && sqlDT.Rows.Count > 0)
        {
            for (int i = 0; i < sqlDT.Rows.Count; i++)
            {
                string table_id = sqlDT.Rows[i]["id"].ToString();
                string table_username = sqlDT.Rows[i]["username"].ToString();
                string table_name = sqlDT.Rows[i]["name"].ToString();
                string table_userdept = sqlDT.Rows[i]["userdept"].ToString();

                newsList_Json = newsList_Json + "{\"id\":\"" + table_id + "\",";
                // user_name is the requester's own name, so every entry carries the same value;
                // names and departments are URL-encoded, while id and username are written raw.
                newsList_Json = newsList_Json + "\"user_name\":\"" + HttpUtility.UrlEncode(user_name) + "\",";
                newsList_Json = newsList_Json + "\"meeting_username\":\"" + table_username + "\",";
                newsList_Json = newsList_Json + "\"meeting_name\":\"" + HttpUtility.UrlEncode(table_name) + "\",";
                newsList_Json = newsList_Json + "\"meeting_userdept\":\"" + HttpUtility.UrlEncode(table_userdept) + "\"},";
            }
        }

        if (newsList_Json + "CS" != "CS")
        {
            if (Left(newsList_Json, 1) == ",")
            {
                newsList_Json = Right(newsList_Json, newsList_Json.Length - 1); ;
            }
        }

        if (newsList_Json + "CS" != "CS")
        {
            // Each entry ends with "},", so the last comma is trimmed here; for example "{a},{b},"
            // becomes "{a},{b}".
            if (Right(newsList_Json, 1) == ",")
            {
                newsList_Json = Left(newsList_Json, newsList_Json.Length - 1); ;
            }
        }

        if (newsList_Json + "CS" != "CS")
        {
            json_menu_str = newsList_Json;
        }

        return (json_menu_str);
    }

    /// <summary>
    /// Returns "" for an empty string; length must not exceed param.Length or Substring throws.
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

    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    private static string SqlEscape(string value)
    {
        // Doubles single quotes so the value can sit inside a quoted SQL literal; null becomes "".
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Only the first matching row is read; if no row matches, the user fields keep their earlier
    /// values.
    /// </summary>
    private void get_user_info(string username)
    {
        string sql = "select name,userdept,position_all_code,assist_position_all_code " +
                                         "from userinf_view where username='" + SqlEscape(username) + "'";

        DbConn myDbConn = new DbConn();

        DataSet sqlDS = myDbConn.GetDataSet(sql, "menuTable");

        //当存在数据表
        DataTable sqlDT = sqlDS.Tables["menuTable"];
        if (sqlDT != null && sqlDT.Rows.Count > 0)
        {
            user_name = sqlDT.Rows[0]["name"].ToString();
            user_dept = sqlDT.Rows[0]["userdept"].ToString();

            user_position_all_code = sqlDT.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = sqlDT.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }

    }

}
