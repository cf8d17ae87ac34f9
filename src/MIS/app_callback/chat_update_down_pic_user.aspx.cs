/*
 * Records the calling app user in a chat partner's down_pic_user list and replies with a short
 * text or JSON status. Page_Load requires four request values, has CheckAppPagesn verify the
 * caller's page serial, and only then calls update_user_pic. That method relies on the
 * user_username and chat_username fields Page_Load sets, so it must run after them. Possible
 * replies are "info_error", "check_error", or {"send_sucess":"0"} or {"send_sucess":"1"}. The two
 * lookup helpers fill the other protected fields from userinf_view, quoting values through
 * SqlText.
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
using System.Data.SqlClient;


public partial class MIS_app_callback_chat_update_down_pic_user : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// get_user_info puts this same literal back whenever the view returns an empty assist code, so
    /// the field keeps a non-empty value.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";

    protected string meeting_id = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        string username = Request["username"];
        user_username = username;

        string phone_sn       = Request["phone_sn"];
        string page_sn        = Request["page_sn"];

        chat_username = Request["chat_username"];

        int flag_error = 0;

        // Appending "CS" turns both null and "" into "CS", so each test catches a missing or empty
        // parameter; a request without phone_sn gives null + "CS" == "CS" and is rejected.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || chat_username + "CS" == "CS")
        {
            Response.Write("info_error");
            flag_error = 1;
            // Response.End stops the request here; flag_error also guards the later blocks so they
            // are skipped on error.
            Response.End();
        }

        //校验访问信息的正确性
        if (flag_error == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn app_check = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return of 1 counts as a match for this username, phone_sn and page_sn; any
            // other value is rejected.
            int check_flag = app_check.check_pagesn(username, phone_sn, page_sn);
            if (check_flag != 1)
            {
                Response.Write("check_error");
                flag_error = 1;
                Response.End();
            }

        }

        //获取 个人头像可下载人员列表信息
        if (flag_error == 0)
        {
            string feedback_info = update_user_pic();

            Response.Write(feedback_info);
        }
    }




    //获取 个人头像可下载人员列表信息
    private string update_user_pic()
    {

        string feedback_info = "";

        string result_user_info = "{\"send_sucess\":\"1\"}";

        if (chat_username + "CS" == "CS")
        {
            result_user_info = "{\"send_sucess\":\"1\"}";
        }

        if (chat_username + "CS" != "CS")
        {
            DbConnNameSpace.DbConn my_db = new DbConnNameSpace.DbConn();
            // The caller's username is appended wrapped in commas, so a column holding ",bob,"
            // becomes ",bob,,alice," for caller alice. Each call appends again, so repeated calls
            // leave duplicate entries.
            string update_sql = "update userinf_app set down_pic_user=down_pic_user+',"+SqlText(user_username)+",' where username='" + SqlText(chat_username) + "';";
            int flage_update = my_db.ExecSQL(update_sql);
            // A failed update (ExecSQL not 0) is reported to the app as send_sucess "0".
            if (flage_update != 0)
            {
                result_user_info = "{\"send_sucess\":\"0\"}";
            }
            else
            {
                result_user_info = "{\"send_sucess\":\"1\"}";
            }
        }

        if (result_user_info + "CS" != "CS")
        {
            feedback_info = result_user_info;
        }
        return feedback_info;

    }


    //字符串截取
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // length must not exceed param.Length or Substring throws; an empty param returns ""
            // whatever length is.
            result = param.Substring(0, length);
        }
        return result;
    }

    private string Right(string param, int length)
    {
        //start at the index based on the lenght of the sting minus
        //the specified lenght and assign it a variable
        string result = "";
        if (param.Length > 0)
        {
            // For "abcdef" with length 2 this reads Substring(4, 2), giving "ef"; length above
            // param.Length throws.
            result = param.Substring(param.Length - length, length);
        }
        //return the result of the operation
        return result;
    }

    private void get_user_info(string username)
    {
        string userinfo = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConnNameSpace.DbConn DBCon = new DbConnNameSpace.DbConn();
        DataSet ds = DBCon.GetDataSet(userinfo, "menuTable");
        DataTable MyData = ds.Tables["menuTable"];
        if (MyData != null && MyData.Rows.Count > 0)
        {
            // Only the first matching row is read; if no row matches, the fields keep their
            // earlier values.
            user_name = MyData.Rows[0]["name"].ToString();
            user_dept = MyData.Rows[0]["userdept"].ToString();
            user_position_all_code = MyData.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = MyData.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }

        }

    }

    private void get_chat_user_info(string chat_username)
    {
        string userinfo = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlText(chat_username) + "'";
        DbConnNameSpace.DbConn DBCon = new DbConnNameSpace.DbConn();
        DataSet ds = DBCon.GetDataSet(userinfo, "menuTable");
        DataTable MyData = ds.Tables["menuTable"];
        if (MyData != null && MyData.Rows.Count > 0)
        {
            chat_user_name = MyData.Rows[0]["name"].ToString();
            chat_user_dept = MyData.Rows[0]["userdept"].ToString();

            // The position shown for the chat partner comes from post_name, not from
            // position_all_code.
            chat_user_position = MyData.Rows[0]["post_name"].ToString();

        }

    }

    private static string SqlText(string value)
    {
        // Doubling single quotes keeps a value inside its SQL string literal, so O'Neil becomes
        // O''Neil; null becomes "", which matches only an empty username.
        return value == null ? "" : value.Replace("'", "''");
    }




}
