/*
 * Marks a meeting as deleted for a mobile app callback and writes a short plain-text or JSON
 * reply. Page_Load reads the request values into fields, stops with "info_error" if a required
 * value is missing, then checks the page serial through CheckAppPagesn and stops with
 * "check_error" if that fails. Only after both checks does delete_favorites run. It reads
 * meeting_id and user_username from the fields, confirms the meeting row belongs to that user, and
 * sets over_flag to 4.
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

using DbConnNameSpace;


public partial class MIS_app_callback_chat_meeting_delete : System.Web.UI.Page
{
    protected string user_username = "";     //发起人用户名
    protected string user_name = "";         //发起人姓名
    protected string user_dept = "";         //发起人所在部门
    protected string user_assist_position_all_code = "jalnevik2015";//登录用户找他的辅助角色code，若没有助理，则为jalnevik2015
    protected string user_position_all_code = "";    //登录用户找他的角色code，若没有角色，则为空
    protected string user_position = "";     //发起人职位
    protected string chat_username = "";     //所选联系人用户名，作为会议参加人
    protected string chat_user_name = "";    //联系人姓名
    protected string chat_user_dept = "";    //联系人所在部门
    protected string chat_user_position = "";//联系人职位

    protected string meeting_id = "";        //会议ID

    protected void Page_Load(object sender, EventArgs e)
    {
        //获取数据
        string username = Request["username"];

        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        chat_username = Request["chat_username"];
        meeting_id = Request["meeting_id"];

        int return_flag = 0;
        // Appending "CS" and comparing with "CS" is true for both null and "", because null
        // concatenates as an empty string. chat_username is not part of this check, so it may be
        // absent.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || meeting_id + "CS" == "CS")
        {
            Response.Write("info_error");
            return_flag = 1;
            // return_flag is set before Response.End so the later blocks are skipped by the flag
            // as well as by ending the response.
            Response.End();
        }

        //检查安全性
        if (return_flag == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn check_app = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a result of exactly 1 counts as a valid page serial; any other value is
            // rejected.
            int check_flag = check_app.check_pagesn(username, phone_sn, page_sn);
            if (check_flag != 1)
            {
                Response.Write("check_error");
                return_flag = 1;
                Response.End();
            }
        }

        if (return_flag == 0)
        {
            // The JSON from delete_favorites is written as the whole response body.
            string response_msg = delete_favorites();
            Response.Write(response_msg);
        }
    }

    
    //删除
    private string delete_favorites()
    {
        string response_msg = "";
        string response_json = "{\"send_sucess\":\"1\"}";
        if (meeting_id + "CS" == "CS")
        {
            response_json = "{\"send_sucess\":\"1\"}";
        }

        if (meeting_id + "CS" != "CS")
        {
            DbConn db = new DbConn();
            // The parameterized lookup requires a row with this meeting_id, owned by the
            // requesting username and with user_flag 0. If none matches, nothing is updated.
            DataTable dt_org = db.GetDataSet("select id from multi_meeting where meeting_id=@meeting_id and username=@username and user_flag=0", "dt_org", new string[,] { { "meeting_id", meeting_id }, { "username", user_username } }).Tables["dt_org"];
            if (dt_org == null || dt_org.Rows.Count == 0)
            {
                return "{\"send_sucess\":\"0\"}";
            }

            // The update filters on meeting_id alone, so every multi_meeting row with that id gets
            // over_flag 4, not just the owner's row. SqlQuote doubles single quotes before the id
            // is placed inside the literal.
            string delete_sql = "update multi_meeting set over_flag=4 where meeting_id='" + SqlQuote(meeting_id) + "';";
            int flag = db.ExecSQL(delete_sql);
            // An ExecSQL result of 0 maps to send_sucess "1" and any other value maps to "0".
            if (flag != 0)
            {
                response_json = "{\"send_sucess\":\"0\"}";
            }
            else
            {
                response_json = "{\"send_sucess\":\"1\"}";
            }
        }

        if (response_json + "CS" != "CS")
        {
            response_msg = response_json;
        }

        return response_msg;
    }

    //SQL字符串转义
    private static string SqlQuote(string value)
    {
        // null becomes "", so the built SQL compares against an empty literal instead of failing
        // on Replace.
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }

    //取指定length的字符串
    private string Left(string param, int length)
    {
        string result = "";
        // An empty param gives "" whatever length is. Otherwise length must not exceed
        // param.Length, or Substring throws.
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    //取指定length的字符串
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // The start index is the length minus the count, e.g. "abcdef" with 2 starts at 4 and
            // gives "ef".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    //取用户信息
    private void get_user_info(string username)
    {
        //用户查询
        string strSQL = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlQuote(username) + "'";

        DbConn db = new DbConn();
        DataSet xtemenu = db.GetDataSet(strSQL, "menuTable");
        DataTable menuTable = xtemenu.Tables["menuTable"];
        if (menuTable != null && menuTable.Rows.Count > 0)
        {
            user_name = menuTable.Rows[0]["name"].ToString();
            user_dept = menuTable.Rows[0]["userdept"].ToString();
            user_position_all_code = menuTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = menuTable.Rows[0]["assist_position_all_code"].ToString();
            // An empty or null assist code from the view is replaced by the default, so after a
            // matching row this field is never empty.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    //取所选联系人信息
    private void get_chat_user_info(string chat_username)
    {
        //用户查询
        string strSQL = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlQuote(chat_username) + "'";

        DbConn db = new DbConn();
        DataSet xtemenu = db.GetDataSet(strSQL, "menuTable");
        DataTable menuTable = xtemenu.Tables["menuTable"];
        // When no row matches, the chat_user fields keep their current values, which start as "".
        if (menuTable != null && menuTable.Rows.Count > 0)
        {
            chat_user_name = menuTable.Rows[0]["name"].ToString();
            chat_user_dept = menuTable.Rows[0]["userdept"].ToString();
            chat_user_position = menuTable.Rows[0]["post_name"].ToString();
        }
    }
}
