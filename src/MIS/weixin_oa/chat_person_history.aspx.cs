/*
 * Returns one person-to-person chat history as a JSON array. Page_Load runs checkCookie first,
 * because it sets username from the login cookie and every later query uses username as one side
 * of the conversation. get_chat_user_info then loads the chat partner's profile into fields.
 * get_history pages the messages between the two users, 20 at a time, and in polling mode keeps
 * only new incoming ones. It marks received messages read, rewrites each message body into display
 * HTML and joins URL-encoded JSON objects in oldest-first order.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;

using System.Text.RegularExpressions;

public partial class MIS_weixin_oa_chat_person_history : System.Web.UI.Page
{
    //-------- 权限验证 参数 ------------------------

    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    /// <summary>
    /// Filled by get_chat_user_info only when the partner's username matches a row; otherwise they
    /// stay empty.
    /// </summary>
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";

    /// <summary>
    /// Logged-in user read from the oabusyusername cookie in checkCookie.
    /// </summary>
    protected string username = "";
    protected string chat_username = "";
    //-------- 权限验证 参数 ------------------------

    protected void Page_Load(object sender, EventArgs e)
    {

        checkCookie();

        chat_username = Request["chat_username"] ?? "";
        get_chat_user_info(chat_username);
        string history_str = get_history(chat_username);

        // history_str is a comma-joined list of objects, or empty, so an empty history yields
        // "[]".
        Response.Write("[" + history_str + "]");

    }

    //---- 权限验证 start ----------------------------------------
    private int checkCookie()
    {
        int flag = 1;
        //检查账号信息是否过期
        int retime = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        string oalogin_url = new DDCommon().getReLoginIndex();
        // Any non-zero value from wx_GetUserEfficacy counts as an expired session: a script alerts
        // the user and sends the browser to the re-login page. Response.End then stops the page,
        // and the exception it raises is caught here.
        if (retime != 0)
        {
            flag = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + oalogin_url + "'</script>");
            try
            {
                Response.End();
            }
            catch (Exception exp)
            {

            }
        }
        return flag;
    }
    //-------------------------------权限检查 end ---------------------

    private string SqlText(string value)
    {
        // Doubles single quotes so a value can sit inside a single-quoted SQL literal; null
        // becomes an empty string.
        return (value ?? "").Replace("'", "''");
    }

    private string get_history(string chat_username)
    {
        string history_str = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();

        string sqlStr2 = "";
        // userinf is joined twice to get both the sender's and the receiver's display names. The
        // first OR branch takes messages the user sent with Sender_Flag=0. The second takes
        // messages the user received with Receiver_Flag=0. Both also require meeting_id='both'.
        sqlStr2 = "SELECT msg.id, msg.send, userinf.name as sender_name, msg.content, msg.dateandtime, userinf1.name as receiver_name, msg.receive, msg.ReadFlag FROM userinf INNER JOIN msg ON (userinf.username = msg.send) INNER JOIN userinf userinf1 ON (msg.receive = userinf1.username) where ((send='" + SqlText(username) + "' and msg.receive='" + SqlText(chat_username) + "' and Sender_Flag=0 and meeting_id='both') or (msg.send='" + SqlText(chat_username) + "' and receive='" + SqlText(username) + "' and Receiver_Flag=0 and meeting_id='both')) ";
        string last_msgid = Request["last_msgid"] ?? "";
        string ajaxpage = Request["ajaxpage"] ?? "";

        // A missing page number means page 1. int.Parse throws on a non-numeric value.
        if ((ajaxpage + "") == "")
        {
            ajaxpage = "1";
        }

        int start_pos = 0;
        int page_count = int.Parse(ajaxpage);
        // The page offset counts from the newest message. For example, ajaxpage=3 gives (3-1)*20 =
        // 40, so rows 41 to 60 of the newest-first order.
        start_pos = (page_count - 1) * 20;

        string lunxun = Request["lunxun"] ?? "";

        long last_id;
        // Polling mode needs lunxun=1 and a numeric last_msgid. The clause is appended after the
        // parenthesised OR group, so it limits both directions to ids above the last seen one and
        // drops the user's own messages, leaving only new incoming ones.
        if (last_msgid + "" != "" && lunxun + "" == "1" && long.TryParse(last_msgid, out last_id))
        {
            sqlStr2 += " and msg.id > " + last_id + " and msg.send<>'" + SqlText(username) + "'";
        }

        // Newest-first order makes paging return the most recent messages; the loop below prepends
        // each object, which turns the output back into oldest-first.
        sqlStr2 += " ORDER BY msg.id desc";

        string tmpstr = "";
        ClearHtmlNamespace.ClearHtml clear = new ClearHtmlNamespace.ClearHtml();
        ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace tmp = new ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace();
        HtmlToNtextNameSpace.HtmlToNtext txt_conver = new HtmlToNtextNameSpace.HtmlToNtext();

        AllAroundinfoNameSpace.AllAroundinfo allaroundinfo = new AllAroundinfoNameSpace.AllAroundinfo();
        allaroundinfo.Get_allaroundinfo(100204, 0);

        // start_pos and 20 are passed as the page offset and page size; the result table is read
        // back under the name menuTable.
        DataTable myTable2 = conn.GetDataSetPage(sqlStr2, start_pos, 20, "menuTable").Tables["menuTable"];

        if (myTable2 != null && myTable2.Rows.Count > 0)
        {
            // Runs once per non-empty result, not per row, resetting the user's unread counters.
            update_new_msg(username);
            for (int kkk = 0; kkk < myTable2.Rows.Count; kkk++)
            {

                string msg_id = myTable2.Rows[kkk]["id"].ToString();
                string sender = myTable2.Rows[kkk]["send"].ToString();
                string sender_name = myTable2.Rows[kkk]["sender_name"].ToString();
                string content = myTable2.Rows[kkk]["content"].ToString();
                string dateandtime = myTable2.Rows[kkk]["dateandtime"].ToString();
                string receiver = myTable2.Rows[kkk]["receive"].ToString();
                string receiver_name = myTable2.Rows[kkk]["receiver_name"].ToString();
                string readflag = myTable2.Rows[kkk]["ReadFlag"].ToString();

                string showtimetag = "0";


                // Rows are newest-first, so row kkk+1 is the message before this one. Its time
                // plus 10 minutes is the threshold; for the oldest row the threshold is now plus
                // 10 minutes.
                DateTime d1 = Convert.ToDateTime(dateandtime);
                DateTime d2 = System.DateTime.Now;
                if (kkk + 1 <= myTable2.Rows.Count - 1)
                {
                    d2 = Convert.ToDateTime(myTable2.Rows[kkk + 1]["dateandtime"].ToString());
                }

                d2 = d2.AddMinutes(10);

                // showtimetag becomes 1 when this message comes more than 10 minutes after the
                // previous one. With the previous message at 09:00, a message at 09:11 is past
                // 09:10 and gets 1, while one at 09:05 gets 0.
                if (DateTime.Compare(d1, d2) > 0)
                {
                    d1 = Convert.ToDateTime(dateandtime);
                    showtimetag = "1";
                }

                // The oldest message on a normal page load always shows its time; polled batches
                // don't force it.
                if (kkk == myTable2.Rows.Count - 1 && lunxun + "" == "")
                {
                    showtimetag = "1";
                }

                // Only messages addressed to the current user are marked read. The readflag sent
                // back is the value read before this update.
                if ((receiver + "") == (username + ""))
                {
                    update_readflag(msg_id);
                }

                content = Common.TextToHtml(content);

                // The non-greedy patterns remove each style="..." and width="..." attribute up to
                // its closing quote, plus every nowrap, so message layout comes from this page.
                Regex regViolation1 = new Regex("style=\".*?\"");
                content = regViolation1.Replace(content, "");
                Regex regViolation2 = new Regex("width=\".*?\"");
                content = regViolation2.Replace(content, "");

                Regex regViolation5 = new Regex("nowrap");
                content = regViolation5.Replace(content, "");
                // Media messages have the form "picname$name" or "mp3name$name". For example,
                // "picname$abc" becomes an image at /Files/upload/image/abc.jpg.
                string[] tmparr = content.Split('$');
                string show_content = "";
                if (tmparr.Length > 1 && (tmparr[0] == "picname" || tmparr[0] == "mp3name"))
                {
                    content = tmparr[1];
                }
                if (tmparr[0] == "picname")
                {
                    string imgurl = "/Files/upload/image/" + tmparr[1] + ".jpg";
                    show_content = "<img border=\"0\" src=\"" + imgurl + "\" style=\"max-width:80%;border-radius:0.2em;\" onclick=\"window.open(this.src)\" />";
                }
                else if (tmparr[0] == "mp3name")
                {
                    string mp3url = "/Files/upload/video/" + tmparr[1] + ".mp3";
                    // An audio element is built and then at once replaced by a clickable icon that
                    // plays the mp3 through new Audio().
                    content = "<audio src=\"" + mp3url + "\"></audio>";



                    Regex regViolation_mp3 = new Regex("<audio.*?/audio>");
                    show_content = regViolation_mp3.Replace(content, "<div style=\"width: 7em;text-align:right; \" onclick=\"new Audio('" + mp3url + "').play()\" ><img src=\"images/audio64.png\" style=\"width:1.2em;height:1.2em;margin:0.2em auto\"></div>");

                }
                else
                {
                    if (content != "")
                    {
                        show_content = content;
                        // Both spellings of the img tag get the same width limit and click-to-open
                        // handler, and the output is always lowercase.
                        show_content = show_content.Replace("<img", "<img style=\"max-width:100%;\" onclick=\"window.open(this.src)\"");
                        show_content = show_content.Replace("<IMG", "<img style=\"max-width:100%;\" onclick=\"window.open(this.src)\"");

                        Regex regViolation_mp3 = new Regex("<audio.*?/audio>");
                        // Audio elements inside ordinary messages become icons with no play
                        // handler: a mirrored, right-aligned icon for the user's own messages and
                        // a left-aligned one for others.
                        if ((sender + "") == (username + ""))
                        {
                            show_content = regViolation_mp3.Replace(show_content, "<div style=\"width: 7em;text-align:right; \" onclick=\"\" ><img src=\"images/audio_mirror64.png\" style=\"width:1.2em;height:1.2em;margin:0.2em auto\"></div>");
                        }
                        else
                        {
                            show_content = regViolation_mp3.Replace(show_content, "<div style=\"width: 7em;text-align:left; \" onclick=\"\" ><img src=\"images/audio64.png\" style=\"width:1.2em;height:1.2em;margin:0.2em auto\"></div>");


                        }

                        show_content = replaceATag(show_content);
                    }
                    else
                    {
                        // An empty body becomes a non-breaking space, so the message still
                        // renders.
                        show_content = "&nbsp;";
                    }
                }


                DateTime d3 = Convert.ToDateTime(dateandtime);
                // Same-day messages show "今天" plus the short time. Others show the year, month and
                // day with 年/月/日 before the time.
                if (d3.Date == System.DateTime.Now.Date)
                {
                    dateandtime = "今天 " + d3.ToShortTimeString();
                }
                else
                {
                    dateandtime = d3.Year + "年" + d3.Month + "月" + d3.Day + "日 " + d3.ToShortTimeString();
                }


                // Text fields are HTML-encoded, then URL-encoded, with + turned into %20, so
                // quotes and markup can't break the hand-built JSON strings. id, send, receive and
                // readflag are inserted as they are.
                dateandtime = System.Web.HttpUtility.UrlEncode(dateandtime).Replace("+", "%20");
                show_content = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(show_content)).Replace("+", "%20");
                sender_name = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(sender_name)).Replace("+", "%20");
                receiver_name = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(receiver_name)).Replace("+", "%20");


                content = "";
                content = content + "{\"id\":\"" + msg_id + "\",";
                content = content + "\"send\":\"" + sender + "\",";
                content = content + "\"sender_name\":\"" + sender_name + "\",";
                content = content + "\"content\":\"" + show_content + "\",";
                content = content + "\"dateandtime\":\"" + dateandtime + "\",";
                content = content + "\"receive\":\"" + receiver + "\",";
                content = content + "\"receiver_name\":\"" + receiver_name + "\",";
                content = content + "\"showtimetag\":\"" + showtimetag + "\",";
                content = content + "\"readflag\":\"" + readflag + "\"},";

                // Every object ends with a comma, and prepending reverses the newest-first rows
                // into oldest-first output.
                history_str = content + history_str;

            }
        }

        // Trims a stray leading or trailing comma so the joined objects form a valid array body.
        if (history_str + "" != "" && Left(history_str, 1) == ",")
        {
            history_str = Right(history_str, history_str.Length - 1);
        }
        if (history_str + "" != "" && Right(history_str, 1) == ",")
        {
            history_str = Left(history_str, history_str.Length - 1);
        }

        if (history_str + "" != "")
        {
            tmpstr = history_str;
        }




        return tmpstr;
    }



    private void update_new_msg(string username)
    {
        // Resets both the web and app new-message counters for the user.
        string tmp_str = "update userinf set new_msg=0,app_new_msg=0 where username='" + SqlText(username) + "';";

        DbConnNameSpace.DbConn tmpconn = new DbConnNameSpace.DbConn();
        tmpconn.ExecSQL(tmp_str);
    }
    private void update_readflag(string msg_id)
    {
        string tmp_str = "update msg set ReadFlag=1 where id='" + SqlText(msg_id) + "';";

        DbConnNameSpace.DbConn tmpconn = new DbConnNameSpace.DbConn();
        tmpconn.ExecSQL(tmp_str);
    }

    /// <summary>
    /// Returns the first length characters. An empty string returns empty without calling
    /// Substring, and a length longer than the string throws.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
            result = param.Substring(0, length);
        return result;
    }
    /// <summary>
    /// Returns the last length characters, with the same empty and overlong behaviour as Left.
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
            result = param.Substring(param.Length - length, length);
        return result;
    }

    private void get_chat_user_info(string chat_username)
    {
        // Only name, userdept and post_name are copied into the chat_user_* fields.
        string strSql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlText(chat_username) + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet mytable1 = new DataSet();

        mytable1 = conn.GetDataSet(strSql, "menuTable");
        DataTable myTable1;
        myTable1 = mytable1.Tables["menuTable"];

        if (myTable1 != null && myTable1.Rows.Count > 0)
        {
            chat_user_name = myTable1.Rows[0]["name"].ToString();
            chat_user_dept = myTable1.Rows[0]["userdept"].ToString();
            chat_user_position = myTable1.Rows[0]["post_name"].ToString();
        }
    }
    //----------------------------------<a>------------------------------------------------
    private string replaceATag(string content)
    {
        string returnStr = "";
        string regPattern = @"<a.*?>.*?</a>";
        string delbeginPattern = @"</?a.*?>";

        System.Text.RegularExpressions.Regex rTag = new System.Text.RegularExpressions.Regex(regPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        System.Text.RegularExpressions.Regex rdelTag = new System.Text.RegularExpressions.Regex(delbeginPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        System.Text.RegularExpressions.MatchCollection mc = rTag.Matches(content);

        foreach (System.Text.RegularExpressions.Match ma in mc)
        {
            string href = "";
            string linktext = "";
            string tag = "";
            string newtag = "";

            tag = ma.Value;
            newtag = "";
            linktext = rdelTag.Replace(tag, "");
            href = tag.Replace("<a href=\"", "");
            Regex regextmp = new Regex("\".*?</a>", RegexOptions.IgnoreCase);
            href = regextmp.Replace(href, "");

            // For example, <a href="/x/notice/view.aspx?id=5">Title</a> gives the module "notice"
            // and becomes a void link calling open_wxoa_page('notice'). An href that maps to no
            // module leaves the link unchanged.
            string tmp_href = weburl2wx(href);

            newtag = "<a href=\"javascript:void(0);\" onclick=\"open_wxoa_page('" + tmp_href + "')\">" + linktext + "</a>";

            if (tmp_href != "")
            {
                content = content.Replace(tag, newtag);
            }

        }

        returnStr = content;
        return returnStr;
    }

    /// <summary>
    /// Maps a URL to a module key by checking fixed path segments in order; the first match wins.
    /// Empty input, or a URL containing none of the segments, returns an empty string.
    /// </summary>
    private string weburl2wx(string content)
    {
        string returnStr = "";
        if (content + "" != "")
        {
            if (content.Contains("/work_report/"))
            {
                returnStr = "work_report";
            }
            else if (content.Contains("/official_documents/"))
            {
                returnStr = "official_documents";
            }
            else if (content.Contains("/notice/"))
            {
                returnStr = "notice";
            }
            else if (content.Contains("/work_liaison/"))
            {
                returnStr = "work_liaison";
            }
            else if (content.Contains("/meeting/"))
            {
                returnStr = "meeting";
            }
            else if (content.Contains("/overtrue_improving/"))
            {
                returnStr = "overtrue_improving";
            }
            else if (content.Contains("/personal_memo/"))
            {
                returnStr = "personal_memo";
            }
            else if (content.Contains("/work_feedback/"))
            {
                returnStr = "work_feedback";
            }
        }
        return returnStr;
    }

}
