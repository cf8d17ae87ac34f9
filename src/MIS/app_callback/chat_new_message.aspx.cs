/*
 * Answers an app's poll for new chat messages from one contact. Page_Load checks that every
 * request parameter is present and that CheckAppPagesn accepts the page, writing "info_error" or
 * "check_error" if not. It then looks up the contact and writes the messages newer than max_id as
 * a bracketed list of JSON-style records. get_history runs the query, clears the user's
 * new-message flags, marks each returned message read, then rewrites, URL-encodes and concatenates
 * each body. user_username and max_id are page fields that Page_Load sets before get_history reads
 * them.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using CheckAppPagesnNamespace;
using DbConnNameSpace;
using ClearHtmlNamespace;
using HtmlToNtextNameSpace;
using ReplaceAppToWebFaceNamespace;
using AllAroundinfoNameSpace;

public partial class MIS_app_callback_chat_new_message : System.Web.UI.Page
{
    /// <summary>
    /// Set from the request in Page_Load; get_history uses it as the receiving user in its query
    /// and as the account whose new-message flags are cleared.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    /// <summary>
    /// Filled by get_chat_user_info and left empty when the contact has no row in userinf_view.
    /// </summary>
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    
    /// <summary>
    /// Kept as the raw request string; get_history parses it as a long before using it.
    /// </summary>
    protected string max_id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string chat_username = Request["chat_username"];

        max_id = Request["max_id"];

        int tag = 0;
        

        // Appending "CS" and comparing with "CS" is true for both null and empty strings, so any
        // missing or blank parameter fails here. Setting tag also stops the later blocks from
        // running.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || chat_username + "CS" == "CS" || max_id + "CS" == "CS")
        {
            this.Response.Write("info_error");
            tag = 1;
            this.Response.End();           
        }

        if (tag == 0)
        {
            //验证页面合法性
            CheckAppPagesn ssss = new CheckAppPagesn();
            // Only a result of 1 passes; any other value ends the request.
            int check_tag = ssss.check_pagesn(username, phone_sn, page_sn);
            if (check_tag != 1)
            {
                this.Response.Write("check_error");
                tag = 1;
                this.Response.End();
            }
        }


        if (tag == 0)
        {           
            get_chat_user_info(chat_username);
            string out_put = get_history(chat_username);

            // An empty history, or a max_id that does not parse, is written as "[]".
            this.Response.Write("[" + out_put + "]");

        }
        
    }

    //获取历史记录
    private string get_history(string chat_username)
    {
        string out_put = "";

        if (max_id + "CS" != "CS")
        {
            long max_id_value;
            // A non-numeric max_id returns empty output before any query runs or any flag changes.
            // The SQL uses the parsed long, not the raw string.
            if (!long.TryParse(max_id, out max_id_value))
            {
                return out_put;
            }

            DbConn sdf = new DbConn();
            string query = "";
            // Single quotes in the user names are doubled inside the literals. The query selects
            // only messages the contact sent to this user that have Receiver_Flag 0, meeting_id
            // 'both' and an id above max_id. Rows come back in ascending id order, so the last
            // record has the highest id.
            query = "SELECT msg.id, msg.send, userinf.name as sender_name, msg.content, msg.dateandtime, userinf1.name as receiver_name, msg.receive, msg.ReadFlag FROM userinf INNER JOIN msg ON (userinf.username = msg.send) INNER JOIN userinf userinf1 ON (msg.receive = userinf1.username) " +
                "where ((msg.send='" + (chat_username ?? "").Replace("'", "''") + "' and msg.receive='" + (user_username ?? "").Replace("'", "''") + "' and msg.Receiver_Flag=0 and msg.meeting_id='both')) and msg.id>" + max_id_value + " ORDER BY msg.id asc";


            string temp_text = "";

            ClearHtml aa = new ClearHtml();
            HtmlToNtext bb = new HtmlToNtext();
            ReplaceAppToWebFace ss = new ReplaceAppToWebFace();

            //取图片等列的前半段路径
            AllAroundinfo ai = new AllAroundinfo();
            // Host prefix that is added to every src attribute below.
            string all_around_info = ai.Get_allaroundinfo(100204, 0);

            DataSet ds = sdf.GetDataSet(query, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            // The user's new-message flags are reset only when at least one message came back.
            // Each row is then marked read with its own UPDATE while it is serialized.
            if (dt != null && dt.Rows.Count > 0)
            {
                //更新此人的新消息状态
                update_new_msg(user_username);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string id = dt.Rows[i]["id"].ToString();
                    string send = dt.Rows[i]["send"].ToString();
                    string sender_name = dt.Rows[i]["sender_name"].ToString();
                    string content = dt.Rows[i]["content"].ToString();
                    string dateandtime = dt.Rows[i]["dateandtime"].ToString();
                    string receive = dt.Rows[i]["receive"].ToString();
                    string receiver_name = dt.Rows[i]["receiver_name"].ToString();
                    string ReadFlag = dt.Rows[i]["ReadFlag"].ToString();

                    //更新为已经读取
                    update_readflag(id);

                    content = bb.GetHtml(content);
                    if (content.ToLower().IndexOf("_editor") > -1)
                    {
                        content = ss.GetReplaceWebToAppFace(content);
                    }

                    content = content.Replace("src=\"", "src=\"http://" + all_around_info + "/");

                    // Bodies with no <img or <audio tag have slashes, quotes and apostrophes
                    // replaced by full-width or typographic lookalikes and then go through
                    // ClearHtml. Bodies with media keep their markup.
                    if (content.ToLower().IndexOf("<img") <= -1 && content.ToLower().IndexOf("<audio") <= -1)
                    {
                        content = content.Replace("/", "／");
                        content = content.Replace("'", "’");
                        content = content.Replace("\"", "＂");
                        content = aa.GetClearHtml(content);
                    }

                    // Percent signs become full-width before URL encoding, and UrlEncode's "+" for
                    // a space becomes "%20". For example, "50% off" is encoded as
                    // 50%ef%bc%85%20off.
                    content = content.Replace("%", "％");
                    content = HttpUtility.UrlEncode(content);
                    content = content.Replace("+", "%20");
                    
                    // Every value is written as a string and each record ends with a comma. Names
                    // and content are URL-encoded, while the other fields go in as read, so
                    // readflag holds the value from before update_readflag ran.
                    temp_text = temp_text + "{\"id\":\"" + id + "\",";
                    temp_text = temp_text + "\"send\":\"" + send + "\",";
                    temp_text = temp_text + "\"sender_name\":\"" + HttpUtility.UrlEncode(sender_name) + "\",";
                    temp_text = temp_text + "\"content\":\"" + content + "\",";
                    temp_text = temp_text + "\"dateandtime\":\"" + dateandtime + "\",";
                    temp_text = temp_text + "\"receive\":\"" + receive + "\",";
                    temp_text = temp_text + "\"receiver_name\":\"" + HttpUtility.UrlEncode(receiver_name) + "\",";
                    temp_text = temp_text + "\"readflag\":\"" + ReadFlag + "\"},";
                }
            }
            // These checks drop one leading and one trailing comma, so "{...},{...}," becomes
            // "{...},{...}".
            if (temp_text + "CS" != "CS" && Left(temp_text, 1) == ",")
            {
                temp_text = Right(temp_text, temp_text.Length - 1);
            }
            if (temp_text + "CS" != "CS" && Right(temp_text, 1) == ",")
            {
                temp_text = Left(temp_text, temp_text.Length - 1);
            }
            if (temp_text + "CS" != "CS")
            {
                out_put = temp_text;
            }
        
        }

        return out_put;
    }

    //更新用户status，表示已经查看过新未读消息
    private void update_new_msg(string username)
    {
        // Clears both new_msg and app_new_msg for the user, with single quotes doubled inside the
        // literal.
        string updateStr = "update userinf set new_msg=0,app_new_msg=0 where username='" + (username ?? "").Replace("'", "''") + "';";

        DbConn aa = new DbConn();
        aa.ExecSQL(updateStr);

    }

    //更新此条记录为已经读取
    private void update_readflag(string msg_id)
    {
        // The id is compared as a quoted literal.
        string updateStr = "update msg set ReadFlag=1 where id='" + (msg_id ?? "").Replace("'", "''") + "';";

        DbConn aa = new DbConn();
        aa.ExecSQL(updateStr);

    }

    //从左起指定长度并截取字符串
    private string Left(string param, int length)
    {
        string result = "";

        // An empty param returns an empty string. Otherwise Substring throws when length is
        // negative or longer than param.
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }

        return result;
    }

    //从右起指定长度并截取字符串 
    private string Right(string param, int length)
    {
        string result = "";

        if (param.Length > 0)
        {
            // Takes the last length characters, so Right("abc,", 3) gives "bc,". Calling it with
            // Length - 1 drops the first character.
            result = param.Substring(param.Length - length, length);
        }

        return result;
    }

    //取对方信息
    private void get_chat_user_info(string chat_username)
    {
        string query = "";
        // Only name, userdept and post_name are kept, and only from the first row when several
        // match.
        query = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + (chat_username ?? "").Replace("'", "''") + "'";

        DbConn sdf = new DbConn();
        
        DataSet ds = sdf.GetDataSet(query, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            chat_user_name = dt.Rows[0]["name"].ToString();
            chat_user_dept = dt.Rows[0]["userdept"].ToString();
            chat_user_position = dt.Rows[0]["post_name"].ToString();
        }
    }

}
