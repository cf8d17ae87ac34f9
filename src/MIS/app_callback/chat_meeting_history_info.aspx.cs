/*
 * Returns the newest chat messages of one meeting as a bracketed list of JSON-style objects, for a
 * client that calls with username, phone_sn, page_sn and meeting_id. Page_Load rejects the request
 * if any parameter is missing, then checks the page serial through CheckAppPagesn. It then looks
 * up the meeting row, which is either the caller's own row or, when the caller has popedom code
 * 00.100185, any row with user_flag=0. After that it marks the caller's row as read and calls
 * get_history to build the message list. The user_username field is set at the start of Page_Load
 * and is then read by every SQL statement built later, so it must be filled before those helpers
 * run.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Web;
public partial class MIS_app_callback_chat_meeting_history_info : System.Web.UI.Page
{
    /// <summary>
    /// Set from the username request parameter. update_readflag and get_history read it to filter
    /// by the caller.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "sample2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    /// <summary>
    /// Filled only by get_chat_user_info, and only when userinf_view has a matching row. Otherwise
    /// these stay empty strings.
    /// </summary>
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";


    /// <summary>
    /// Writes exactly one of info_error, check_error, no_meeting_popedom, or a bracketed message
    /// list. An empty history gives "[]".
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string meeting_id = Request["meeting_id"];
        int err = 0;

        // Adding "CS" makes both null and empty equal "CS". For example, a missing meeting_id
        // gives null + "CS" = "CS", so the request is rejected.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || meeting_id + "CS" == "CS")
        {
            Response.Write("info_error");
            err = 1;
            // Response.End normally stops the request here. Setting err = 1 also keeps the later
            // blocks from running.
            Response.End();
        }

        #region check_pagesn
        if (err == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            int CheckAppPagesn_result = CheckAppPagesn.check_pagesn(username, phone_sn, page_sn);

            // Only a result of exactly 1 is accepted. Any other value ends the request with
            // check_error.
            if (CheckAppPagesn_result != 1)
            {
                Response.Write("check_error");
                err = 1;
                Response.End();
            }

        }
        #endregion

        #region 聊天权限
        if (err == 0)
        {
            UserPopedomNameSpace.UserPopedom UserPopedom = new UserPopedomNameSpace.UserPopedom();
            int UserPopedom_result = UserPopedom.AppGet_userpopedom(user_username, "00.100185");

            string query_str = "";
            // The default filter returns only rows whose username is the caller, so a user sees
            // only meetings they are listed in.
            query_str = "SELECT * FROM multi_meeting where meeting_id='" + SqlEscape(meeting_id) + "' and username='" + SqlEscape(user_username) + "'";
            if (UserPopedom_result > 0)//主管级权限可以浏览他人的讨论组
            {
                // A positive popedom result replaces the filter. The query then matches any row
                // for this meeting_id with user_flag=0, whoever its owner is.
                query_str = "SELECT * FROM multi_meeting where meeting_id='" + SqlEscape(meeting_id) + "' and user_flag=0";
            }

            DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
            DataSet DataSet = DbConn.GetDataSet(query_str, "meetingTable");
            DataTable DataTable = DataSet.Tables["meetingTable"];
            // Only the first returned row is read. A missing table or zero rows leads to
            // no_meeting_popedom.
            if (DataTable != null && DataTable.Rows.Count > 0)
            {
                string tmp_meetingName = DataTable.Rows[0]["name"].ToString();
                string tmp_meetingOwner = DataTable.Rows[0]["username"].ToString();
                string tmp_meetingOwnerdept = DataTable.Rows[0]["userdept"].ToString();

                string enter_flag = DataTable.Rows[0]["enter_flag"].ToString();
                string subject_flag = DataTable.Rows[0]["subject_flag"].ToString();
                string read_flag = DataTable.Rows[0]["read_flag"].ToString();
                string add_user_flag = DataTable.Rows[0]["add_user_flag"].ToString();
                string over_flag = DataTable.Rows[0]["over_flag"].ToString();

                string brower_time_flag = DataTable.Rows[0]["brower_time_flag"].ToString();
                string start_time = DataTable.Rows[0]["start_time"].ToString();
                string online_time = DataTable.Rows[0]["online_time"].ToString();

                // The update only touches the row where username is the caller. When a supervisor
                // views someone else's meeting, it may change no rows.
                update_readflag(meeting_id);
                string result = get_history(meeting_id, enter_flag, brower_time_flag);
                
                Response.Write("[" + result + "]");
            }
            else
            {
                Response.Write("no_meeting_popedom");
                err = 1;
                Response.End();
            }
        }
        #endregion
    }

    /// <summary>
    /// Picks one of two message queries based on the meeting flags. Each row's content goes through
    /// HTML conversion, URL prefixing and encoding, and the rows are joined as comma-separated
    /// objects. Returns an empty string when nothing is found.
    /// </summary>
    private string get_history(string meeting_id, string enter_flag, string brower_time_flag)
    {
        string result = "";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string query_str = "";
        // Returns at most 10 rows, newest id first. The inner join leaves out messages whose
        // sender has no userinf row.
        query_str = "SELECT top 10 msg.Send,msg.meeting_id,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,msg.Sender_Flag,userinf.username,userinf.userdept,userinf.name FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where meeting_id='" + SqlEscape(meeting_id) + "' and Sender_Flag=0 ORDER BY msg.id desc";
        // Narrows the list to messages whose receive field holds the caller between @ signs. For
        // example, receive "@ann@bob@" matches the user bob. The same filter applies when
        // enter_flag is 0 and brower_time_flag is 1.
        if (enter_flag + "CS" == "1CS")
        {
            query_str = "SELECT top 10 msg.Send,msg.meeting_id,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,msg.Sender_Flag,userinf.username,userinf.userdept,userinf.name FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where meeting_id='" + SqlEscape(meeting_id) + "' and (receive like '%@" + SqlEscape(user_username) + "@%') and Sender_Flag=0 ORDER BY msg.id desc";
        }
        if (enter_flag + "CS" == "0CS" && brower_time_flag + "CS" == "1CS")
        {
            query_str = "SELECT top 10 msg.Send,msg.meeting_id,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,msg.Sender_Flag,userinf.username,userinf.userdept,userinf.name FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where meeting_id='" + SqlEscape(meeting_id) + "' and (receive like '%@" + SqlEscape(user_username) + "@%') and Sender_Flag=0 ORDER BY msg.id desc";
        }
        string tmp_html = "";

        ClearHtmlNamespace.ClearHtml ClearHtml = new ClearHtmlNamespace.ClearHtml();
        ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace ReplaceAppToWebFace = new ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace();
        HtmlToNtextNameSpace.HtmlToNtext HtmlToNtext = new HtmlToNtextNameSpace.HtmlToNtext();

        AllAroundinfoNameSpace.AllAroundinfo AllAroundinfo = new AllAroundinfoNameSpace.AllAroundinfo();
        // This value becomes the host part of every src attribute in message content.
        string server_name = AllAroundinfo.Get_allaroundinfo(100204, 0);

        DataSet DataSet = db.GetDataSet(query_str, "menuTable");
        DataTable DataTable = DataSet.Tables["menuTable"];
        if (DataTable != null && DataTable.Rows.Count > 0)
        {
            for (int m = 0; m < DataTable.Rows.Count; m++)
            {
                string tmp_id = DataTable.Rows[m]["id"].ToString();
                string tmp_send = DataTable.Rows[m]["send"].ToString();
                string tmp_sender_name = DataTable.Rows[m]["name"].ToString();
                string tmp_content = DataTable.Rows[m]["content"].ToString();
                string tmp_dateAndtime = DataTable.Rows[m]["dateandtime"].ToString();
                string tmp_readflag = DataTable.Rows[m]["ReadFlag"].ToString();

                tmp_content = HtmlToNtext.GetHtml(tmp_content);
                // The face replacement runs only when the converted content contains "_editor", in
                // any letter case.
                if (tmp_content.ToLower().IndexOf("_editor") > -1)
                {
                    tmp_content = ReplaceAppToWebFace.GetReplaceWebToAppFace(tmp_content);
                }
                tmp_content = tmp_content.Replace("src=\"", "src=\"http://" + server_name + "/");
                // Only content with no img or audio tag has its slashes and quotes turned into
                // full-width forms and is then passed to ClearHtml. Media markup therefore keeps
                // its tags and attributes.
                if (tmp_content.ToLower().IndexOf("<img") <= -1 && tmp_content.ToLower().IndexOf("<audio") <= -1)
                {
                    tmp_content = tmp_content.Replace(@"/", "／");
                    tmp_content = tmp_content.Replace(@"'", "’");
                    tmp_content = tmp_content.Replace("\"", "＂");
                    tmp_content = ClearHtml.GetClearHtml(tmp_content);
                }
                // A literal percent sign becomes the full-width ％, so after encoding it appears as
                // its UTF-8 escapes rather than %25.
                tmp_content = tmp_content.Replace(@"%", @"％");
                tmp_content = System.Web.HttpUtility.UrlEncode(tmp_content);
                // UrlEncode writes spaces as "+", and this turns them into %20, so "a b" becomes
                // "a%20b". A real "+" in the text was already encoded as %2B and is not changed.
                tmp_content = tmp_content.Replace(@"+", @"%20");

                // The id, send, dateandtime and readflag values are inserted as they are. Only
                // content and sender_name are URL-encoded.
                tmp_html = tmp_html + "{\"id\":\"" + tmp_id + "\",";
                tmp_html = tmp_html + "\"send\":\"" + tmp_send + "\",";
                tmp_html = tmp_html + "\"sender_name\":\"" + System.Web.HttpUtility.UrlEncode(tmp_sender_name) + "\",";
                tmp_html = tmp_html + "\"content\":\"" + tmp_content + "\",";
                tmp_html = tmp_html + "\"dateandtime\":\"" + tmp_dateAndtime + "\",";
                tmp_html = tmp_html + "\"readflag\":\"" + tmp_readflag + "\"},";
            }
        }
        // Each object is written with a trailing comma. Removing the last one turns two rows into
        // "{...},{...}", ready to be wrapped in brackets by Page_Load.
        if (tmp_html + "CS" != "CS")
        {
            if (Left(tmp_html, 1) == ",")
            {
                tmp_html = Right(tmp_html, tmp_html.Length - 1);
            }
        }
        if (tmp_html + "CS" != "CS")
        {
            if (Right(tmp_html, 1) == ",")
            {
                tmp_html = Left(tmp_html, tmp_html.Length - 1);
            }
        }
        if (tmp_html + "CS" != "CS")
        {
            result = tmp_html;
        }

        return result;
    }

    /// <summary>
    /// 泛型参数部分左边的定长字符
    /// </summary>
    /// <param name="param">泛型原字符</param>
    /// <param name="length">左边字符数</param>
    /// <returns></returns>
    private string Left(string param, int length)
    {
        // Returns "" for an empty string. Otherwise Substring throws if length is greater than the
        // string's length.
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    /// <summary>
    /// 泛型字符参数右边的定长字符
    /// </summary>
    /// <param name="param">泛型原字符</param>
    /// <param name="length">右边字符数</param>
    /// <returns></returns>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters. An empty input returns "", and a length longer
            // than the string throws.
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    private void update_readflag(string meeting_id)
    {
        // Sets read_flag=1 only on the caller's own row for this meeting.
        string sqlExc = "update multi_meeting set read_flag=1 where username='" + SqlEscape(user_username) + "' and meeting_id='" + SqlEscape(meeting_id) + "'";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
        DbConn.ExecSQL(sqlExc);
    }

    private void get_chat_user_info(string chat_username)
    {
        // Copies name, department and post name into the chat_user fields. The position codes are
        // selected but not stored.
        string sql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlEscape(chat_username) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataSet ds = db.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            chat_user_name = dt.Rows[0]["name"].ToString();
            chat_user_dept = dt.Rows[0]["userdept"].ToString();
            chat_user_position = dt.Rows[0]["post_name"].ToString();
        }
    }

    /// <summary>
    /// Doubles each single quote so a value stays inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil. A null value is returned as null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }
}
