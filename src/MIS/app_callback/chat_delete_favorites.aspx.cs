/*
 * Serves an app callback that removes one favorites entry for a user. Page_Load reads username,
 * phone_sn, page_sn and chat_username from the request and writes info_error if any is null or
 * empty. It then has CheckAppPagesn validate the first three and writes check_error unless that
 * returns 1. Only after both checks pass does it call delete_favorites, which uses the
 * user_username and chat_username fields set in Page_Load and returns a small JSON status that
 * becomes the response.
 */
using System.Text;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

public class MIS_app_callback_chat_delete_favorites : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Per-request state: Page_Load sets user_username and chat_username before delete_favorites
    /// reads them, and the two lookup methods fill the rest.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected string send_msg_content = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        chat_username = Request["chat_username"];

        if (send_msg_content + "CS" != "CS")
        {
            send_msg_content = send_msg_content.Replace("_||_", "%");
            send_msg_content = HttpUtility.UrlDecode(send_msg_content, System.Text.Encoding.UTF8);
        }


        int check_sn = 0;
        // Appending "CS" and comparing with "CS" is true for both null and empty, since null +
        // "CS" is "CS", so a missing parameter fails here just like an empty one.
        if ((username + "CS" == "CS") || (phone_sn + "CS" == "CS") || (page_sn + "CS" == "CS") || (chat_username + "CS" == "CS"))
        {
            Response.Write("info_error");
            // The flag is set before Response.End so the later blocks stay skipped even if
            // execution continues past it.
            check_sn = 1;
            Response.End();
        }

        if (check_sn == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn check_pagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            int check_rs = check_pagesn.check_pagesn(username, phone_sn, page_sn);
            // Any result other than exactly 1 rejects the request.
            if (check_rs != 1)
            {
                Response.Write("check_error");
                check_sn = 1;
                Response.End();
            }
        }

        if (check_sn == 0)
        {
            string callback_status = delete_favorites();
            Response.Write(callback_status);
        }

        return;
    }


    /// <summary>
    /// Returns the JSON text written to the client and relies on Page_Load having set chat_username
    /// and user_username first.
    /// </summary>
    string delete_favorites()
    {
        string callback = "";
        // The default is success, and only a failed delete changes it.
        string callback_info = "{\"send_sucess\":\"1\"}";

        if (chat_username + "CS" == "CS")
        {
            callback_info = "{\"send_sucess\":\"1\"}";
        }

        if (chat_username + "CS" != "CS")
        {
            DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();
            // Single quotes are doubled, so a'b becomes a''b inside the SQL literal. The row
            // removed is the one whose username is the chat partner and whose myname is the
            // requesting user.
            string sql = "delete from Onlineuser_Favorites where username='" + chat_username.Replace("'", "''") + "' and myname='" + (user_username ?? "").Replace("'", "''") + "';";
            int count = dbc.ExecSQL(sql);
            // A failed delete (ExecSQL not 0) reports send_sucess 0.
            if (count != 0)
            { callback_info = "{\"send_sucess\":\"0\"}"; }
            else
            {
                callback_info = "{\"send_sucess\":\"1\"}";
            }
        }

        if (callback_info + "CS" != "CS")
        {
            callback = callback_info;
        }

        return callback;
    }


    string Left(string param, int length)
    {
        //--去左边
        string result = "";
        // An empty param returns "" without calling Substring, but a length above param.Length
        // throws: Left("abc", 2) gives "ab", while Left("abc", 5) throws.
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    string Right(string param, int length)
    {
        //--去右取值
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters, so Right("abcdef", 2) starts at index 4 and
            // returns "ef".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    void get_user_info(string username)
    {
        string sql_un = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();
        DataSet ds = dbc.GetDataSet(sql_un, "menuTable");
        DataTable dt_dept = ds.Tables["menuTable"];
        // Only the first matching row is read, and when no row matches the user fields keep their
        // previous values.
        if (dt_dept != null && dt_dept.Rows.Count > 0)
        {
            user_name = dt_dept.Rows[0]["name"].ToString();
            user_dept = dt_dept.Rows[0]["userdept"].ToString();
            user_position_all_code = dt_dept.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt_dept.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code, including one read from a DBNull, is replaced by the field's
            // initial value, so it is not left empty after a match.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    void get_chat_user_info(string chat_username)
    {
        string sql_un = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + (chat_username ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();
        DataSet ds = dbc.GetDataSet(sql_un, "menuTable");
        DataTable dt_dept = ds.Tables["menuTable"];
        if (dt_dept != null && dt_dept.Rows.Count > 0)
        {
            chat_user_name = dt_dept.Rows[0]["name"].ToString();
            chat_user_dept = dt_dept.Rows[0]["userdept"].ToString();
            // post_name, not position_all_code, supplies chat_user_position.
            chat_user_position = dt_dept.Rows[0]["post_name"].ToString();
        }
    }
}
