/*
 * Handles an app request that creates a network meeting and writes a plain-text reply. Page_Load
 * reads and decodes the request fields and answers info_error if any required one is missing. It
 * then checks the username, phone_sn and page_sn together through CheckAppPagesn and answers
 * check_error if they fail. On success, get_user_info fills the user fields from userinf_view, and
 * add_meeting rejects a subject already used by another meeting, inserts the row into
 * multi_meeting and logs the action to mis_action_log. The protected fields carry values between
 * these methods, so get_user_info must run before add_meeting.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Text;//要使用StringBuilder需導入此命名空間
using System.Web.Security;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Security.Cryptography;

public partial class MIS_app_callback_chat_add_meeting : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Default value, put back by get_user_info when the looked-up assist code is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string meeting_subject = "";
    protected string description = "";
    protected string meeting_id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username="";
        username=Request["username"];
        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];//用手機的sn來做為請求接收CODE

        //黑名單指派
        FilterWordNameSpace.FilterWord filter = new FilterWordNameSpace.FilterWord();
        ClearHtmlNamespace.ClearHtml clear_html = new ClearHtmlNamespace.ClearHtml();

        meeting_subject = Request["meeting_subject"];
        // null + "CS" gives "CS", so this test is true only for a present, non-empty value; the
        // same idiom is used throughout the page.
        if (meeting_subject + "CS" != "CS")
        {
            // The request carries _||_ in place of %, so restoring it lets UrlDecode read percent
            // escapes: _||_41 becomes %41 and decodes to A.
            meeting_subject = meeting_subject.Replace("_||_", "%");
            meeting_subject = System.Web.HttpUtility.UrlDecode(meeting_subject, System.Text.Encoding.UTF8);
            meeting_subject = filter.GetFilterWord(meeting_subject);
        }
        description = Request["description"];
        if (description + "CS" != "CS")
        {
            description = description.Replace("_||_", "%");
            description = System.Web.HttpUtility.UrlDecode(description, System.Text.Encoding.UTF8);
            // The description goes through ClearHtml instead of the word filter applied to the
            // subject.
            description = clear_html.GetClearHtml(description);
        }
        // The id is the username followed by the current time to the second, formatted
        // yyyy-MM-dd-HH-mm-ss, so two requests from one user in the same second get the same id.
        meeting_id = user_username + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
        //開始驗證各參數是否為空
        int m_err = 0;
        // The description may be empty; the other four fields are required. Response.End stops the
        // page here, and m_err also keeps the later blocks from running.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || meeting_subject + "CS" == "CS")
        {
            Response.Write("info_error");
            m_err = 1;
            Response.End();
        }

        //开始调用程序验证用户的合法性
        if (m_err == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn cs_check = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return value of 1 counts as a valid page_sn for this user and phone.
            int sn_flag = cs_check.check_pagesn(username, phone_sn, page_sn);
            if (sn_flag != 1)
            {
                //验证不通过，返回错误信息
                Response.Write("check_error");
                m_err = 1;
                Response.End();
            }
        }
        //*********************************************
        if (m_err == 0)
        {
            //驗證用戶賬號是否正確，正確則開始執行新增會議

            get_user_info(user_username);



            // get_user_info has already run, so user_name and user_dept are filled for the insert
            // and the log; if the user has no row, they stay empty.
            string rtn_string = add_meeting();
            Response.Write(rtn_string);
        }
    }
    /// <summary>
    /// Returns the JSON reply with send_sucess set to "1" or "0"; the key's spelling is part of the
    /// reply format.
    /// </summary>
    private string add_meeting()
    {
        string rtn_string = "";
        string rtn_json = "{\"send_sucess\":\"1\"}";

        if (meeting_subject.ToString() + "CS" == "CS")
        {
            rtn_json = "{\"send_sucess\":\"1\"}";
        }
        if (meeting_subject.ToString() + "CS" != "CS")
        {
            DbConnNameSpace.DbConn conn1 = new DbConnNameSpace.DbConn();
            int is_check_meeting = 0;
            // The subject is checked first, so a duplicate adds neither a meeting nor a log entry.
            is_check_meeting = get_add_meeting_stat();
            if(is_check_meeting==0)
            {
                //如果該會議沒有被記錄，則開始新建立會議
                string strsql = "";
                // Every value passes through sql_text before it is placed between quotes.
                strsql = "insert into multi_meeting (meeting_id,meeting_subject,description,username,name,userdept) values ('" + sql_text(meeting_id) + "','" + sql_text(meeting_subject) + "','" + sql_text(description) + "','" + sql_text(user_username) + "','" + sql_text(user_name) + "','" + sql_text(user_dept) + "');";
                // A failed insert (ExecSQL not 0) is reported as send_sucess "0", a saved one as "1".
                int result = conn1.ExecSQL(strsql);
                if (result != 0)
                {
                    rtn_json = "{\"send_sucess\":\"0\"}";
                }
                else
                {
                    rtn_json = "{\"send_sucess\":\"1\"}";
                }//結束if (result==0)
                /***加入記錄動態-開始***/
        
                string remote_client_ip = "";
                // With a Via header the address is Common.GetIP(): the last X-Forwarded-For entry when the
                // request came through a proxy on this machine, else the connecting address.
                if (Request.ServerVariables["HTTP_VIA"] != null && Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null) // using proxy
                {
                    remote_client_ip = Common.GetIP(); //Return real client IP
                }
                else// not using proxy or can't get the Client IP
                {
                    remote_client_ip = Request.ServerVariables["REMOTE_ADDR"].ToString();//While it can't get the Client IP, it will return proxy IP.
                }
                // The log row is written after the meeting insert whatever that insert returned,
                // with the time formatted as yyyy-MM-dd HH:mm:ss; the result of this insert is not
                // checked.
                strsql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('短信通网络会议','" + sql_text(user_username) + "','" + sql_text(user_username) + "','" + sql_text(user_dept) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + sql_text(remote_client_ip) + "','" + sql_text(user_name) + "APP新建网络会议“：" + sql_text(meeting_subject) + "');";
                conn1.ExecSQL(strsql);
                /***加入記錄動態-結束***/                  
            }
            else
            {
                // A duplicate subject inserts nothing, so it is reported as send_sucess "0".
                rtn_json = "{\"send_sucess\":\"0\"}";
            }

        }
        if (rtn_json.ToString() + "CS" != "CS")
        {
            rtn_string = rtn_json;
        }
        return rtn_string;
    }

    /// <summary>
    /// Returns 1 when any meeting from any user, with a different id, already has this subject;
    /// otherwise returns 0. Excluding the new id only affects a row already saved under that same
    /// id.
    /// </summary>
    private int get_add_meeting_stat()
    {
        int is_check_meeting = 0;
        string strsql = "";
        strsql = "SELECT * from multi_meeting where meeting_id<>'" + sql_text(meeting_id) + "' and meeting_subject='" + sql_text(meeting_subject) + "'";
        DbConnNameSpace.DbConn conn1 = new DbConnNameSpace.DbConn();
        DataSet ds1 = conn1.GetDataSet(strsql, "menuTable");
        DataTable objmenu1 = ds1.Tables["menuTable"];
        if (objmenu1 != null && objmenu1.Rows.Count > 0)
        {
            //會議名稱重復
            is_check_meeting = 1;
        }
        return is_check_meeting;
    }

    //SQL字串轉義單引號
    private static string sql_text(string value)
    {
        // Doubles each single quote for use inside a SQL string literal, so it's becomes it''s;
        // null becomes an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns the first length characters of param, or an empty string when param is empty.
    /// </summary>
    private string Left(string param, int length)
    {
        //we start at 0 since we want to get the characters starting from the
        //left and with the specified lenght and assign it to a variable
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        //return the result of the operation
        return result;
    }
    /// <summary>
    /// Returns the last length characters, starting at index param.Length - length; an empty param
    /// gives an empty string.
    /// </summary>
    private string Right(string param, int length)
    {
        //start at the index based on the lenght of the sting minus
        //the specified lenght and assign it a variable
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        //return the result of the operation
        return result;
    }
    //獲取登錄者的相關資料
    private void get_user_info(string username)
    {
        // Only the first row is read; with no row, all four user fields keep their earlier values.
        string strsql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + sql_text(username) + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(strsql, "menuTable");
        DataTable objmenu = ds.Tables["menuTable"];
        if (objmenu != null && objmenu.Rows.Count > 0)
        {
            user_name = objmenu.Rows[0]["name"].ToString();
            user_dept = objmenu.Rows[0]["userdept"].ToString();
            user_position_all_code = objmenu.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = objmenu.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code is replaced by the field's initial default.
            if (user_assist_position_all_code.ToString() + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

}//結束public partial class,這段是尾巴
