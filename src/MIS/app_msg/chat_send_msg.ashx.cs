/*
 * Handles an HTTP post that sends a chat message, either to one user or to every member of a
 * meeting. ProcessRequest rejects calls without username or page_sn, checks the page token, and
 * loads the company serial number and both parties' profiles into instance fields. It then decodes
 * the content and hands off to save_msg, which writes the msg row and the unread flags on one
 * connection. save_msg may then send a push notice, using get_send_getui_stat (one-to-one) or
 * get_audit_username (meetings) to choose who is notified. All state lives in per-request fields,
 * so the helpers must run in the order ProcessRequest and save_msg call them.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;

using CheckAppPagesnNamespace;
using Send_getuiNamespace;
using send_wx_sms_Namespace;
using DbConnNameSpace;

public class chat_send_msg : IHttpHandler
{
    protected string username = ""; //接收post过来的参数：username
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Starts at a fixed default; get_user_info overwrites it from the database and restores the
    /// same literal when the stored value is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected string send_msg_content = ""; //接收post过来的参数：send_msg_content

    protected string meeting_joiner = "";

    protected string company_sn = "";
    /// <summary>
    /// Comma-separated push ids; get_chat_user_info sets it to the receiver's openid and
    /// get_audit_username appends meeting members' ids.
    /// </summary>
    protected string openid_pushlist = "";

    /// <summary>
    /// Read from the request inside save_msg, not in ProcessRequest; non-empty switches save_msg to
    /// the group path.
    /// </summary>
    protected string meeting_id = "";

    protected string user_menber_id = "";
    protected string chat_user_menber_id = "";

    /// <summary>
    /// Current request context, kept so save_msg can read meeting_id and the handler can write to
    /// the response.
    /// </summary>
    protected HttpContext hc;

    public void ProcessRequest(HttpContext context)
    {
        hc = context;

        username = Common.FilterWord(hc.Request["username"]); //获取user参数的值

        string page_sn = Common.FilterWord(hc.Request["page_sn"]);

        // Appending "CS" and comparing to "CS" is true for both null and empty, since null
        // concatenates as an empty string.
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            hc.Response.Write("参数错误");
            return;
        }

        DbConn dc = new DbConn();

        int chk_ok = 1;

        //进行页面时效验证
        CheckAppPagesn cp = new CheckAppPagesn();
        // A result of 1 means the page token passed; any other value stops the request.
        chk_ok = cp.check_pagesn_db(username, page_sn);

        if (chk_ok != 1)
        {
            hc.Response.Write("验证未通过，请重新登录后再试。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return;
        }

        checkCompanySn();

        chat_username = hc.Request["chat_username"];
        chat_username = Common.getCheckValue("chat_username", chat_username, "text", 50, 0);

        //获取个人的信息
        get_user_info(username);

        //获取对方的信息
        get_chat_user_info(chat_username);

        string send_msg_content_old = hc.Request["send_msg_content"];
        // URL-decoding runs before HTML-decoding, so "%26lt%3B" becomes "&lt;" and then "<".
        send_msg_content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(send_msg_content_old, Encoding.UTF8));

        string ret_html = save_msg();

        hc.Response.Write(ret_html);
    }

    public bool IsReusable
    {
        get
        {
            // False, because every field holds per-request state and a shared instance would mix
            // requests.
            return false;
        }
    }

    /// <summary>
    /// Encodes the text as UTF-8, converts the bytes to gb2312 and decodes them again, so
    /// characters with no gb2312 mapping come back as the encoding's replacement fallback.
    /// </summary>
    public static string utf8_gb2312(string text)
    {
        Encoding utf8 = Encoding.GetEncoding("utf-8");
        Encoding gb2312 = Encoding.GetEncoding("gb2312");

        Byte[] text1 = utf8.GetBytes(text);
        text1 = Encoding.Convert(utf8, gb2312, text1);

        return gb2312.GetString(text1);
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, e.g. O'Neil becomes O''Neil; null
    /// yields an empty string.
    /// </summary>
    private static string sql_escape(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Attaches the same five parameters to both statements in save_msg; each SQL text uses only
    /// the ones it names.
    /// </summary>
    private void add_msg_params(SqlCommand cmd, string receive_value, int auto_read_flag)
    {
        // The ?? "" guards matter because a parameter added with a null value is sent without a
        // value and the command fails.
        cmd.Parameters.AddWithValue("@send", username ?? "");
        cmd.Parameters.AddWithValue("@receive", receive_value ?? "");
        cmd.Parameters.AddWithValue("@content", send_msg_content ?? "");
        cmd.Parameters.AddWithValue("@read_flag", auto_read_flag.ToString());
        cmd.Parameters.AddWithValue("@meeting_id", meeting_id ?? "");
    }

    /// <summary>
    /// Returns "save_success$&lt;id&gt;" (e.g. "save_success$1234") or "save_error"; a failed push
    /// notice does not change the returned state.
    /// </summary>
    private string save_msg()
    {

        int content_type = 0;

        //判断消息类型

        string save_state = "save_error";

        // Empty or null content leaves content_type at 0, so the whole save block below is skipped
        // and "save_error" is returned.
        if (send_msg_content + "CS" == "CS")
        {
            save_state = "save_error"; //内容不能为空
        }

        if (send_msg_content + "CS" != "CS")
        {
            content_type = 1;
        }

        if (content_type + "CS" != "0CS")
        {
            string pattem = @"src=(?:'|"")http://.*?/";
            send_msg_content = Regex.Replace(send_msg_content, pattem, "src=\"/", RegexOptions.IgnoreCase);

            send_msg_content = convertToServerFace(send_msg_content);
            send_msg_content = Common.HtmlToText(send_msg_content);
            //进行发送
            DbConn dc = new DbConn();

            int send_getui_flag = 0;

            // Runs before meeting_id is read, so it always uses the one-to-one query; on the
            // meeting path its result is replaced after a successful insert.
            send_getui_flag = get_send_getui_stat();

            int auto_read_flag = 0;
            // A message sent to oneself is stored as already read.
            if (username + "CS" == chat_username + "CS")
            {
                auto_read_flag = 1;
            }

            string receive_value = chat_username;

            // Besides inserting, removes this sender's 'news_msg_del' marker for the receiver; the
            // trailing SELECT @@Identity supplies the new row id that ExecuteScalar returns.
            string save_msg_sql = "insert into msg (Send,Receive,content,ReadFlag) values (@send,@receive,@content,@read_flag);delete from app_personal_value where info_code='news_msg_del' and username=@send and T_value=@receive and N_value='4';SELECT @@Identity";

            string user_new_msg_sql = "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username=@receive;";

            // Must be set before add_msg_params runs, because that method binds @meeting_id from
            // this field.
            meeting_id = Common.FilterWord(hc.Request["meeting_id"]);

            if (meeting_id + "CS" != "CS")
            {
                get_chat_meeting_joiner(meeting_id);
                // The @-wrapped form makes the check whole-name: "@bob@" is not found in
                // "@bobby@". A sender who is not a member gets "save_error" before anything is
                // written.
                if (!(meeting_joiner + "").Contains("@" + username + "@"))
                {
                    return "save_error";
                }

                receive_value = meeting_joiner;
                save_msg_sql = "insert into msg (Send,Receive,meeting_id,content) values (@send,@receive,@meeting_id,@content);delete from app_personal_value where info_code='news_msg_meeting_del' and username=@send and T_value=@meeting_id and N_value='4';SELECT @@Identity";
                // Clears the read flags of every other active member and marks the meeting's
                // apply_flag for all active members.
                user_new_msg_sql = "update multi_meeting set read_flag=0,PCReadFlag=0,APPReadFlag=0 where enter_flag=0 and meeting_id=@meeting_id and username<>@send;" + "update multi_meeting set apply_flag=1 where enter_flag=0 and meeting_id=@meeting_id;";

            }

            try
            {
                SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["connString"]);
                conn.Open();

                //获取插入ID
                SqlCommand cmd = new SqlCommand(save_msg_sql, conn);
                add_msg_params(cmd, receive_value, auto_read_flag);
                int insertId = Convert.ToInt32(cmd.ExecuteScalar());

                SqlCommand cmd2 = new SqlCommand(user_new_msg_sql, conn);
                add_msg_params(cmd2, receive_value, auto_read_flag);
                cmd2.ExecuteScalar();

                conn.Close();

                save_state = "save_success$" + insertId;
                if (insertId.ToString() != "")
                {
                    // For meetings the push target becomes the comma list from get_audit_username
                    // and the push is forced on.
                    if (meeting_id + "CS" != "CS")
                    {
                        chat_username = get_audit_username(meeting_id);
                        send_getui_flag = 1;
                    }
                }

            }
            catch (Exception oe)
            {
                hc.Response.Write(oe);
                save_state = "save_error";
            }

            //判断读取标志，为0需要发送个推
            if (chat_username + "CS" != "CS" && send_getui_flag == 1)
            {
                //开始发送个推
                string desc_txt = "";

                //发送图文消息，这部分逻辑稍显复杂
                if (send_msg_content.Length < 30)
                {
                    if (content_type == 2)
                    {
                        desc_txt = user_name + "：发了一张新的图片";
                    }
                    else if (content_type == 3)
                    {
                        desc_txt = user_name + "：发了一段新的语音";
                    }
                    else
                    {
                        desc_txt = user_name + "：" + send_msg_content;
                    }
                }
                else
                {
                    if (content_type == 2)
                    {
                        desc_txt = user_name + "：发了一张新的图片";
                    }
                    else if (content_type == 3)
                    {
                        desc_txt = user_name + "：发了一段新的语音";
                    }
                    else
                    {
                        desc_txt = user_name + "：发了一条新的消息";
                    }

                }

                // Content containing the marker ＆￥ always gets the generic text, even when it is
                // short enough to quote.
                if (send_msg_content.Contains("＆￥"))
                {
                    desc_txt = user_name + "：发了一条新的消息";
                }

                //发送IOS的，需要使用互联网服务器
                try
                {
                    //由于互联网站的服务器数据库服务器IP写死，无法调用telecall.asmx，所以调用逻辑在这里处理

                    Send_getui sg = new Send_getui();

                    // chat_username here is either one user or, for meetings, a comma-separated
                    // list of users.
                    sg.send_notice(chat_username, desc_txt);

                    //发送微信消息，保存到推送记录
                    send_wx_sms sw = new send_wx_sms();
                    sw.saveToPushlist("newmsg$@$" + user_name + "发了新的消息", chat_username);

                }
                catch (Exception oe)
                {
                }

            }
        }

        //发送返回数据
        string back_str_close = "";
        if (save_state + "CS" != "CS")
        {
            back_str_close = save_state;
        }

        return (back_str_close);
    }

    /// <summary>
    /// Returns 1 when the receiver should get a push. A receiver with getui_all_alert_flag=1 always
    /// gets one; otherwise the latest read message between the pair decides.
    /// </summary>
    private int get_send_getui_stat()
    {
        int return_flag = 0;

        DbConn conn = new DbConn();

        //判断是否码头设置了不超时都提醒了
        string check_user_sql_008 = "select id from userinf_app where username='" + sql_escape(chat_username) + "' and getui_all_alert_flag=1;";
        System.Data.DataSet ds_008 = conn.GetDataSet(check_user_sql_008, "setupTable");
        System.Data.DataTable thedt_008 = ds_008.Tables["setupTable"];
        if (thedt_008 != null && thedt_008.Rows.Count > 0)
        {
            return_flag = 1;
        }

        if (return_flag == 0)
        {
            //判断接收人在读取消息的最后时间，如果不超过30秒，则不发送
            string sql_013 = "select top 1 DateAndTime from msg where ((send='" + sql_escape(username) + "' and receive='" + sql_escape(chat_username) + "' and Sender_Flag=0 and meeting_id='both') or (send='" + sql_escape(chat_username) + "' and receive='" + sql_escape(username) + "' and Receiver_Flag=0 and meeting_id='both')) and ReadFlag=1 order by DateAndTime desc";
            System.Data.DataSet ds_013 = conn.GetDataSet(sql_013, "menuTable");
            System.Data.DataTable thedt_013 = ds_013.Tables["menuTable"];
            if (thedt_013 != null && thedt_013.Rows.Count > 0)
            {
                //如果最后一个时间为空
                string chk_date_str = thedt_013.Rows[0]["DateAndTime"].ToString();
                // An empty timestamp is treated as now, giving a gap near 0 and therefore no push.
                if (chk_date_str + "CS" == "CS")
                {
                    chk_date_str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }

                DateTime chk_date = Convert.ToDateTime(chk_date_str);

                double time_step = (DateTime.Now - chk_date).TotalSeconds;


                // Example: last read 45 seconds ago gives 45 > 30 and a push; 10 seconds ago gives
                // none. No read message at all also means a push.
                if (time_step > 30)
                {
                    return_flag = 1;
                }
            }
            else
            {
                return_flag = 1;
            }
        }


        return return_flag;
    }

    /// <summary>
    /// Loads the company serial number from a fixed settings row; company_sn stays empty if the row
    /// is missing.
    /// </summary>
    private void checkCompanySn()
    {

        DbConn dc = new DbConn();

        string sql = "select info_content_1 from all_around_information where interid=100024";
        System.Data.DataTable menu_dt = dc.GetDataSet(sql, "dt").Tables["dt"];
        if (menu_dt != null && menu_dt.Rows.Count > 0)
        {
            company_sn = menu_dt.Rows[0]["info_content_1"].ToString();
        }

    }

    /// <summary>
    /// Replaces bracketed emoticon names with image tags under /mis/simple_editor/emot/, e.g.
    /// "[大笑]" becomes the face2.gif tag. The brackets keep the names whole, so "[困]" never matches
    /// inside "[困惑]" and "[哭]" never inside "[大哭]".
    /// </summary>
    private string convertToServerFace(string str)
    {

        str = str.Replace("[呵呵]", "<img src=\"/mis/simple_editor/emot/face1.gif\">");
        str = str.Replace("[大笑]", "<img src=\"/mis/simple_editor/emot/face2.gif\">");
        str = str.Replace("[墨镜笑脸]", "<img src=\"/mis/simple_editor/emot/face3.gif\">");
        str = str.Replace("[震惊]", "<img src=\"/mis/simple_editor/emot/face4.gif\">");
        str = str.Replace("[鼓掌]", "<img src=\"/mis/simple_editor/emot/face5.gif\">");
        str = str.Replace("[睡着了]", "<img src=\"/mis/simple_editor/emot/face6.gif\">");
        str = str.Replace("[可爱]", "<img src=\"/mis/simple_editor/emot/face7.gif\">");
        str = str.Replace("[斜眼汗]", "<img src=\"/mis/simple_editor/emot/face8.gif\">");
        str = str.Replace("[不满]", "<img src=\"/mis/simple_editor/emot/face10.gif\">");
        str = str.Replace("[花痴]", "<img src=\"/mis/simple_editor/emot/face11.gif\"\">");
        str = str.Replace("[牛仔帽脸]", "<img src=\"/mis/simple_editor/emot/face14.gif\">");
        str = str.Replace("[晕头转向]", "<img src=\"/mis/simple_editor/emot/face15.gif\">");
        str = str.Replace("[翻白眼]", "<img src=\"/mis/simple_editor/emot/face16.gif\">");
        str = str.Replace("[肌肉]", "<img src=\"/mis/simple_editor/emot/face17.gif\">");
        str = str.Replace("[骂]", "<img src=\"/mis/simple_editor/emot/face19.gif\">");
        str = str.Replace("[衰]", "<img src=\"/mis/simple_editor/emot/face20.gif\">");
        str = str.Replace("[困惑]", "<img src=\"/mis/simple_editor/emot/face21.gif\">");
        str = str.Replace("[困扰]", "<img src=\"/mis/simple_editor/emot/face22.gif\">");
        str = str.Replace("[累]", "<img src=\"/mis/simple_editor/emot/face23.gif\">");
        str = str.Replace("[得意]", "<img src=\"/mis/simple_editor/emot/face24.gif\">");
        str = str.Replace("[哭]", "<img src=\"/mis/simple_editor/emot/face25.gif\">");
        str = str.Replace("[微笑亲亲]", "<img src=\"/mis/simple_editor/emot/face29.gif\">");
        str = str.Replace("[迷恋]", "<img src=\"/mis/simple_editor/emot/face31.gif\"\">");
        str = str.Replace("[汗]", "<img src=\"/mis/simple_editor/emot/face32.gif\"\">");
        str = str.Replace("[惊讶]", "<img src=\"/mis/simple_editor/emot/face33.gif\"\">");
        str = str.Replace("[安静]", "<img src=\"/mis/simple_editor/emot/face34.gif\"\">");
        str = str.Replace("[沉默]", "<img src=\"/mis/simple_editor/emot/face35.gif\"\">");
        str = str.Replace("[困]", "<img src=\"/mis/simple_editor/emot/face36.gif\"\">");
        str = str.Replace("[吓死了]", "<img src=\"/mis/simple_editor/emot/face37.gif\"\">");
        str = str.Replace("[打呵欠]", "<img src=\"/mis/simple_editor/emot/face38.gif\"\">");
        str = str.Replace("[折磨]", "<img src=\"/mis/simple_editor/emot/face40.gif\"\">");
        str = str.Replace("[嘻嘻]", "<img src=\"/mis/simple_editor/emot/face43.gif\">");
        str = str.Replace("[怒]", "<img src=\"/mis/simple_editor/emot/face46.gif\"\">");
        str = str.Replace("[偷笑]", "<img src=\"/mis/simple_editor/emot/face47.gif\"\">");
        str = str.Replace("[快哭了]", "<img src=\"/mis/simple_editor/emot/face49.gif\"\">");
        str = str.Replace("[不会吧]", "<img src=\"/mis/simple_editor/emot/face51.gif\"\">");
        str = str.Replace("[调皮]", "<img src=\"/mis/simple_editor/emot/face52.gif\"\">");
        str = str.Replace("[呕吐]", "<img src=\"/mis/simple_editor/emot/face54.gif\"\">");
        str = str.Replace("[可怜]", "<img src=\"/mis/simple_editor/emot/face55.gif\"\">");
        str = str.Replace("[大哭]", "<img src=\"/mis/simple_editor/emot/face57.gif\"\">");

        return str;

    }

    /// <summary>
    /// Returns the first length characters, or "" for an empty string; length must not exceed
    /// param.Length or Substring throws.
    /// </summary>
    string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            //left函数的实现
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Returns the last length characters, or "" for an empty string; same length precondition as
    /// Left.
    /// </summary>
    string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            //right函数的实现
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    /// <summary>
    /// Lists meeting members other than the sender who have not read in the last 30 seconds or have
    /// all-alert set, and appends their openids to openid_pushlist.
    /// </summary>
    private string get_audit_username(string meeting_id)
    {
        string dep_username = "";

        //先获取有效的接收者，超过30s未读取，或者设置了全部提醒的人员

        DateTime dtXXX = System.DateTime.Now;
        // The cutoff is formatted as text so the database compares last_read_time against a moment
        // 30 seconds ago.
        DateTime dtNow = dtXXX.AddSeconds(-30);
        string strNow = dtNow.ToString("yyyy-MM-dd HH:mm:ss");

        // The filter on userinf_app.username also drops members with no userinf_app row, since
        // comparing NULL is never true.
        string sqlget_coor_100 = "SELECT multi_meeting.username,userinf_weixin.openid FROM multi_meeting LEFT OUTER JOIN userinf_app ON multi_meeting.username = userinf_app.username LEFT OUTER JOIN userinf_weixin ON multi_meeting.username = userinf_weixin.username where multi_meeting.meeting_id='" + sql_escape(meeting_id) + "' and (multi_meeting.last_read_time < '" + strNow + "' or userinf_app.getui_all_alert_flag=1) and userinf_app.username<>'" + sql_escape(username) + "'";

        DbConn oDbConn_100 = new DbConn();
        System.Data.DataSet oDS_100 = oDbConn_100.GetDataSet(sqlget_coor_100, "menuTable");
        System.Data.DataTable oDT_100 = oDS_100.Tables["menuTable"];

        if (oDT_100 != null && oDT_100.Rows.Count > 0)
        {
            for (int eo_100 = 0; eo_100 < oDT_100.Rows.Count; eo_100++)
            {
                // Each name is prefixed with a comma, so rows alice and bob give ",alice,bob",
                // trimmed below to "alice,bob".
                dep_username = dep_username + "," + oDT_100.Rows[eo_100]["username"].ToString();


                //处理openid列表
                if (oDT_100.Rows[eo_100]["openid"].ToString() != "")
                {
                    openid_pushlist = openid_pushlist + "," + oDT_100.Rows[eo_100]["openid"].ToString();
                }
            }
        }

        //清除左边和右边的逗号
        if (dep_username + "CS" != "CS" && Left(dep_username, 1) == ",")
        {
            dep_username = Right(dep_username, dep_username.Length - 1);
        }
        if (dep_username + "CS" != "CS" && Right(dep_username, 1) == ",")
        {
            dep_username = Left(dep_username, dep_username.Length - 1);
        }

        return dep_username;

    }

    /// <summary>
    /// Turns openid_pushlist into one batch of inserts, one per id, and runs them in a single
    /// ExecSQL call.
    /// </summary>
    private void saveToPushlist()
    {
        //由于需要按照人员进行切割成多个，所以直接切割成数组，用字符串的格式来拼出来，一次保存到数据库中
        DbConn conn = new DbConn();

        // RemoveEmptyEntries drops the blanks left by the leading commas that get_audit_username
        // adds.
        string[] openidlist = openid_pushlist.Split(new[] { ","}, StringSplitOptions.RemoveEmptyEntries);

        string p_content = "";

        // The parts are not zero-padded, so 9:07:02 is written as "9:7:2".
        string sys_time = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + " " + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second;

        string message_title = "chat_person$@$";

        if (meeting_id + "CS" != "CS")
        {
            message_title = "chat_group$@$";
        }

        //逐条推送
        for (int i = 0; i < openidlist.Length; i++)
        {
            //逐条拼接SQL语句

            p_content = p_content + "insert into weixin_sms_push_list (company_sn,push_openid,push_content,input_time) values ('" + sql_escape(company_sn) + "','" + sql_escape(openidlist[i]) + "','" + message_title + "','" + sys_time + "');";

        }

        conn.ExecSQL(p_content);
    }

    private void get_chat_meeting_joiner(string meeting_id)
    {
        string sql = "SELECT username FROM multi_meeting where meeting_id='" + sql_escape(meeting_id) + "' and enter_flag=0;";

        DbConn oDbConn = new DbConn();
        System.Data.DataSet oDS = oDbConn.GetDataSet(sql, "menuTable");
        System.Data.DataTable oDT = oDS.Tables["menuTable"];

        if (oDT != null && oDT.Rows.Count > 0)
        {
            for (int eo = 0; eo < oDT.Rows.Count; eo++)
            {
                meeting_joiner = meeting_joiner + "@" + oDT.Rows[eo]["username"].ToString() + "@";

            }

            meeting_joiner = meeting_joiner.Replace("@@", "@");

        }

    }

    /// <summary>
    /// Fills the sender's name, department, position codes and member id; with no matching row the
    /// fields keep their defaults.
    /// </summary>
    private void get_user_info(string username)
    {
        string sql = "select name,userdept,position_all_code,assist_position_all_code,menber_id from userinf_view where username='" + sql_escape(username) + "'";

        DbConn oDbConn = new DbConn();
        System.Data.DataSet oDS = oDbConn.GetDataSet(sql, "menuTable");
        System.Data.DataTable oDT = oDS.Tables["menuTable"];

        if (oDT != null && oDT.Rows.Count > 0)
        {
            user_name = oDT.Rows[0]["name"].ToString();
            user_dept = oDT.Rows[0]["userdept"].ToString();
            user_position_all_code = oDT.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = oDT.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_menber_id = oDT.Rows[0]["menber_id"].ToString();

        }

    }

    /// <summary>
    /// An empty chat_username, as on some group sends, skips the lookup and leaves the receiver
    /// fields and openid_pushlist empty.
    /// </summary>
    private void get_chat_user_info(string chat_username)
    {

        if (chat_username == "")
        {
            return;
        }

        string sql = "select name,userdept,position_all_code,assist_position_all_code,post_name,menber_id from userinf_view where username='" + sql_escape(chat_username) + "'";

        DbConn oDbConn = new DbConn();
        System.Data.DataSet oDS = oDbConn.GetDataSet(sql, "menuTable");
        System.Data.DataTable oDT = oDS.Tables["menuTable"];

        if (oDT != null && oDT.Rows.Count > 0)
        {
            chat_user_name = oDT.Rows[0]["name"].ToString();
            chat_user_dept = oDT.Rows[0]["userdept"].ToString();
            chat_user_position = oDT.Rows[0]["post_name"].ToString();
            chat_user_menber_id = oDT.Rows[0]["menber_id"].ToString();

        }

        //获取微信的openid
        string sql_0011 = "select openid from userinf_weixin where username='" + sql_escape(chat_username) + "'";

        System.Data.DataTable oDT_0011 = oDbConn.GetDataSet(sql_0011, "dt").Tables["dt"];
        if (oDT_0011 != null && oDT_0011.Rows.Count > 0)
        {
            // Overwrites openid_pushlist with the receiver's first openid, which
            // get_audit_username may later extend.
            openid_pushlist = oDT_0011.Rows[0]["openid"].ToString();
        }
    }
}
