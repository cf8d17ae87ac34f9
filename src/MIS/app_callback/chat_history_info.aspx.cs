/*
 * Returns, as a JSON array, up to the ten most recent chat messages between the requesting user
 * and another user. Page_Load rejects requests with missing parameters or a failed page-serial
 * check, then loads the other user's profile and builds the history. get_history reads the
 * messages and marks those addressed to the requester as read. It also clears the requester's
 * unread counters and turns each message body into URL-encoded text before adding it to the array.
 * The user_username field, set in Page_Load, is shared state that the query and read-flag logic
 * depend on.
 */
using System;
using System.Data; //加载数据集
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class MIS_app_callback_chat_history_info : System.Web.UI.Page
{
    /// <summary>
    /// Holds the requesting username, copied from the request so that get_history and its helpers
    /// can tell which side of each message is the current user.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        string phone_sn = Request["phone_sn"];
        string username = Request["username"];
        user_username = username;
        string page_sn = Request["page_sn"];
        string chat_username = Request["chat_username"];
        int return_error_id = 0;
        // Appending "CS" and comparing with "CS" is true when the value is null or empty, because
        // null concatenates as an empty string.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || chat_username + "CS" == "CS")
        {
            Response.Write("info_error");
            return_error_id = 1;
            // The error flag is set before ending the response, so the later blocks are skipped
            // even if execution continues.
            Response.End();
        }
        if (return_error_id == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesnNode = new CheckAppPagesnNamespace.CheckAppPagesn();
            int returnerrorstate = CheckAppPagesnNode.check_pagesn(username, phone_sn, page_sn);
            // Only a return value of 1 counts as a passed check; any other value rejects the
            // request.
            if (returnerrorstate != 1)
            {
                Response.Write("check_error");
                return_error_id = 1;
                Response.End();
            }
        }
        if (return_error_id == 0)
        {

            //获取用户个人信息
            get_chat_user_info(chat_username);
            //获取消息记录列表
            string history_note = get_history(chat_username);
            // get_history returns an empty string when there are no rows, so the client then
            // receives "[]".
            Response.Write("[" + history_note + "]");
        }
    }
    private string get_history(string chat_username)
    {
        string returnstr = "";
        DbConnNameSpace.DbConn node = new DbConnNameSpace.DbConn();
        string strTemp = "";
        // The filter matches both directions between the two users and drops messages hidden by
        // the sending or receiving side's flag. With top 10 and id descending, the rows come
        // newest first.
        strTemp = "SELECT top 10 msg.id, msg.send, userinf.name as sender_name, msg.content, msg.dateandtime, userinf1.name as receiver_name, msg.receive, msg.ReadFlag FROM userinf INNER JOIN msg ON (userinf.username = msg.send) INNER JOIN userinf userinf1 ON (msg.receive = userinf1.username) where ((send='" + SqlSafe(user_username) + "' and msg.receive='" + SqlSafe(chat_username) + "' and Sender_Flag=0 and meeting_id='both') or (msg.send='" + SqlSafe(chat_username) + "' and receive='" + SqlSafe(user_username) + "' and Receiver_Flag=0 and meeting_id='both')) ORDER BY msg.id desc";

        string inforstr = "";

        ClearHtmlNamespace.ClearHtml ClearHtmlNode = new ClearHtmlNamespace.ClearHtml();
        ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace ReplaceAppToWebFaceNode = new ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace();
        HtmlToNtextNameSpace.HtmlToNtext HtmlToNtextNode = new HtmlToNtextNameSpace.HtmlToNtext();
        //获取地区域名
        AllAroundinfoNameSpace.AllAroundinfo AllAroundinfoNode = new AllAroundinfoNameSpace.AllAroundinfo();
        // Host name used below to turn relative src attributes into absolute URLs.
        string category_host = AllAroundinfoNode.Get_allaroundinfo(Convert.ToInt32("100204"), 0); ;

        DataSet datasetcommcoll = node.GetDataSet(strTemp, "menuTable");

        DataTable dt = datasetcommcoll.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            //将用户消息数量构位0
            update_new_msg(user_username);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string msg_id = dt.Rows[i]["id"].ToString();
                string send = dt.Rows[i]["send"].ToString();
                string sender_name = dt.Rows[i]["sender_name"].ToString();
                string content = dt.Rows[i]["content"].ToString();
                string dateandtime = dt.Rows[i]["dateandtime"].ToString();
                string receive = dt.Rows[i]["receive"].ToString();
                string receiver_name = dt.Rows[i]["receiver_name"].ToString();
                string readflag = dt.Rows[i]["ReadFlag"].ToString();
                // Only messages received by the requester are marked read; the requester's own
                // sent messages keep their flag.
                if (receive == user_username)
                {
                    update_readflag(msg_id);
                }
                //将消息格式化
                content = HtmlToNtextNode.GetHtml(content);
                //表情格式化
                if (content.ToLower().IndexOf("_editor") > -1)
                {
                    content = ReplaceAppToWebFaceNode.GetReplaceWebToAppFace(content);
                }
                //绝对路径
                content = content.Replace("src=\"", "src=\"http://" + category_host + "/");
                content = content.Replace("//", "/");
                content = content.Replace("http:/", "http://");
                //去掉标签
                if (content.ToLower().IndexOf("<img") <= -1 && content.ToLower().IndexOf("<audio") <= -1)
                {
                    content = content.Replace("/", "／");
                    content = content.Replace("'", "’");
                    content = content.Replace("\"", "＂");
                    content = ClearHtmlNode.GetClearHtml(content);
                }
                // Literal percent signs become full-width before encoding, so the client's decoder
                // does not treat them as escape sequences.
                content = content.Replace("%", "％");//避免怪异数值  
                content = HttpUtility.UrlEncode(content);
                // UrlEncode writes spaces as "+". This turns them into "%20", while real plus
                // signs are already encoded as "%2b" and are unaffected.
                content = content.Replace("+", "%20");

                // Sender and receiver names are URL-encoded, but the ids, usernames and timestamps
                // are inserted as they are.
                inforstr += "{\"id\":\"" + msg_id + "\",";
                inforstr += "\"send\":\"" + send + "\",";
                inforstr += "\"sender_name\":\"" + HttpUtility.UrlEncode(sender_name) + "\",";
                inforstr += "\"content\":\"" + content + "\",";
                inforstr += "\"dateandtime\":\"" + dateandtime + "\",";
                inforstr += "\"receive\":\"" + receive + "\",";
                inforstr += "\"receiver_name\":\"" + HttpUtility.UrlEncode(receiver_name) + "\",";
                // Every object ends with a comma, so the list needs the trailing-comma trim below.
                inforstr += "\"readflag\":\"" + readflag + "\"},";
            }

        }

        // Removes a leading comma when the built string starts with one.
        if (inforstr + "CS" != "CS" && Left(inforstr, 1) == ",")
        {
            inforstr = Right(inforstr, inforstr.Length - 1);
        }
        // Drops the final comma after the last object so the array is valid JSON once Page_Load
        // wraps it in brackets.
        if (inforstr + "CS" != "CS" && Right(inforstr, 1) == ",")
        {
            inforstr = Left(inforstr, inforstr.Length - 1);
        }
        if (inforstr + "CS" != "CS")
        {
            returnstr = inforstr;
        }
        return returnstr;
    }
    //更新用户手机端消息数量
    private void update_new_msg(string username)
    {
        // Sets both unread-message counters of the given user to zero.
        string strTemp = "update userinf set new_msg=0,app_new_msg=0 where username='" + SqlSafe(username) + "';";
        DbConnNameSpace.DbConn node = new DbConnNameSpace.DbConn();
        node.ExecSQL(strTemp);
    }
    private void update_readflag(string msg_id)
    {
        // The id comes from the query result and is quoted as a string literal, like the other
        // values in this file.
        string strTemp = "update msg set ReadFlag=1 where id='" + SqlSafe(msg_id) + "';";
        DbConnNameSpace.DbConn node = new DbConnNameSpace.DbConn();
        node.ExecSQL(strTemp);
    }
    //转义SQL字符串中的单引号
    private string SqlSafe(string value)
    {
        // Null is passed through, and concatenating it into SQL yields an empty literal.
        if (value == null)
        {
            return value;
        }
        // Doubling each single quote keeps the value inside the quoted SQL literal. For example,
        // O'Neil becomes O''Neil.
        return value.Replace("'", "''");
    }
    //获取左n位
    private string Left(string param, int length)
    {
        // An empty input returns an empty string. Otherwise the first length characters are
        // returned, and length must not exceed the string's length.
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    //获取右n位
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters. For example, Right("ab},", 1) gives ",", and
            // Right(s, s.Length - 1) drops the first character.
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    //获取用户信息
    private void get_chat_user_info(string chat_username)
    {
        // Fills the chat_user_* fields from the first matching row. If there is no match, they
        // keep their empty defaults.
        string strTemp = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlSafe(chat_username) + "'";
        DbConnNameSpace.DbConn node = new DbConnNameSpace.DbConn();
        DataSet infoset = node.GetDataSet(strTemp, "menuTable");
        DataTable Notetable = infoset.Tables["menuTable"];
        if (Notetable != null && Notetable.Rows.Count > 0)
        {
            chat_user_name = Notetable.Rows[0]["name"].ToString();
            chat_user_dept = Notetable.Rows[0]["userdept"].ToString();
            chat_user_position = Notetable.Rows[0]["post_name"].ToString();

        }
    }
    //内容格式化
    private string GetHtml1(string info)
    {

        if (info + "CS" != "CS")
        {
            info = info.Replace("＆￥1￥＆", "=");
            info = info.Replace("＆￥2￥＆", "&");
            info = info.Replace("＆￥3￥＆", "%");
            info = info.Replace("＆￥4￥＆", "(");
            info = info.Replace("＆￥5￥＆", ")");
            info = info.Replace("＆￥6￥＆", ">");
            info = info.Replace("＆￥7￥＆", "<");
            info = info.Replace("＆￥8￥＆", "{");
            info = info.Replace("＆￥9￥＆", "}");
            info = info.Replace("＆￥10￥＆", ",");
            info = info.Replace("＆￥11￥＆", "+");
            info = info.Replace("＆￥12￥＆", "\"");
            info = info.Replace("＆￥13￥＆", "!");
            info = info.Replace("＆￥14￥＆", "'");
            info = info.Replace("＆￥15￥＆", ";");
            info = info.Replace("＆￥16￥＆", "/");
            info = info.Replace("＆￥17￥＆", "-");
            info = info.Replace("＆￥18￥＆", "#");
            info = info.Replace("＆￥19￥＆", "CHR(32)");
            info = info.Replace("＆￥20￥＆", "CHR(9)");
            info = info.Replace("＆￥21￥＆", "CHR(34)");
            info = info.Replace("＆￥22￥＆", "CHR(39)");
            info = info.Replace("＆￥23￥＆", "CHR(13)");
            info = info.Replace("＆￥24￥＆", "CHR(10)");
        }

        return info;
    }
    private string GetNtext1(string info)
    {

        if (info + "CS" != "CS")
        {
            info = info.Replace("=", "＆￥1￥＆");
            info = info.Replace("&", "＆￥2￥＆");
            info = info.Replace("%", "＆￥3￥＆");
            info = info.Replace("(", "＆￥4￥＆");
            info = info.Replace(")", "＆￥5￥＆");
            info = info.Replace(">", "＆￥6￥＆");
            info = info.Replace("<", "＆￥7￥＆");
            info = info.Replace("{", "＆￥8￥＆");
            info = info.Replace("}", "＆￥9￥＆");
            info = info.Replace(",", "＆￥10￥＆");
            info = info.Replace("+", "＆￥11￥＆");
            info = info.Replace("\"", "＆￥12￥＆");
            info = info.Replace("!", "＆￥13￥＆");
            info = info.Replace("'", "＆￥14￥＆");
            info = info.Replace(";", "＆￥15￥＆");
            info = info.Replace("/", "＆￥16￥＆");
            info = info.Replace("-", "＆￥17￥＆");
            info = info.Replace("#", "＆￥18￥＆");
            info = info.Replace("CHR(32)", "＆￥19￥＆");
            info = info.Replace("CHR(9)", "＆￥20￥＆");
            info = info.Replace("CHR(34)", "＆￥21￥＆");
            info = info.Replace("CHR(39)", "＆￥22￥＆");
            info = info.Replace("CHR(13)", "＆￥23￥＆");
            info = info.Replace("CHR(10)", "＆￥24￥＆");
            info = info.Replace("+", "＆￥26￥＆");
        }

        return info;
    }
}
