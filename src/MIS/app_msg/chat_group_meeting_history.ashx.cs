/*
 * Serves a chat group's message history to an app client as a JSON-style array, after checking the
 * username and page_sn parameters, a session check, an AppCellPopedom.GetCell check and the
 * caller's row in multi_meeting. ProcessRequest reads that row, marks messages read through
 * update_readflag, then get_history pages or polls the msg table and rewrites each message's HTML.
 * In that rewrite, images and links get relative paths, placeholder sources, data-src or data-href
 * attributes and lose onclick handlers, while emoticon images become text tokens through
 * convertToAppFace. A separate qmc=yes mode returns only the count of members still in the
 * meeting. The helpers read the request context and park_url from instance fields, so
 * ProcessRequest must set those first.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using System.Data;

using DbConnNameSpace;
using CheckAppPagesnNamespace;
using UserPopedomNameSpace;
using AppCellPopedomNamespace;

/// <summary>
/// HTTP handler whose per-request state lives in the protected fields below; several of them are
/// filled only by helpers such as get_user_info.
/// </summary>
public class chat_group_meeting_history : IHttpHandler
{
    /// <summary>
    /// Request context saved by ProcessRequest so the helpers can read query values and use the
    /// Server utilities.
    /// </summary>
    protected HttpContext hc;
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";                      //转交给助理岗的确认时多传湖APP填写的 
    protected string user_position_all_code = "";                        //导出文件用的全岗
    protected string user_position = "";                                 //获取微信rss用的岗位全
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected string user_menber_id = "";
    /// <summary>
    /// Set from the Host header of each request; get100204 can overwrite it with a value from the
    /// database.
    /// </summary>
    protected string park_url = "";
   

    public void ProcessRequest(HttpContext context)
    {
        hc = context;

        hc.Response.ContentType = "text/plain";
        // The test value + "CS" == "CS" is true exactly when the value is null or empty, because
        // null concatenates as an empty string; the same idiom recurs throughout the file.
        username = Common.FilterWord(hc.Request["username"]);
        string page_sn = Common.FilterWord(hc.Request["page_sn"]);
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            hc.Response.Write("参数错误");
            return;
        }
        DbConn MyConn = new DbConn();
        int check_pagesn = 1;
        // Only a result of 1 lets the request continue; any other value ends it with a message
        // stamped with the server's current time.
        check_pagesn = new CheckAppPagesn().check_pagesn_db(username, page_sn);
        if (check_pagesn != 1)
        {
            hc.Response.Write("连接已断开，请尝试重新打开本界面，或重新登录。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return;
        }
        //检查注册码是否有用或超过授权人数

        AppCellPopedom AppCell = new AppCellPopedom();
        // Any positive GetCell result stops the request before any meeting data is read.
        int int_AppCell = AppCell.GetCell("100177", username);
        if (int_AppCell > 0)
        {
            hc.Response.Write("注册码过期或者超出人数");
            return;
        }








        park_url = System.Web.HttpContext.Current.Request.ServerVariables["http_host"];





        // SqlText doubles single quotes, because meeting_id is pasted into several SQL strings
        // below.
        string meeting_id = SqlText(Common.FilterWord(hc.Request["meeting_id"]));
        string qmc = hc.Request["qmc"];
        // qmc=yes short-circuits to a member-count reply prefixed with query_ok:, before any read
        // flag is changed.
        if (qmc + "CS" == "yesCS")
        {
            hc.Response.Write("query_ok:" + getChatgroupMemberCount(meeting_id));
            return;
        }
        UserPopedom objPop = new UserPopedom();
        // For a positive AppGet_userpopedom result on this code, the query below changes from the
        // caller's own multi_meeting row to any row of the meeting with user_flag=0. Such a user
        // therefore gets history even without a membership row of their own.
        int add_pop1 = objPop.AppGet_userpopedom(username, "00.100185");
        string user_query = "";
        user_query = "SELECT enter_flag,brower_time_flag FROM multi_meeting where meeting_id='" + meeting_id + "' and username='" + SqlText(username) + "'";
        //vm需要特权
        if (add_pop1 > 0)
        {
            user_query = "SELECT enter_flag,brower_time_flag FROM multi_meeting where meeting_id='" + meeting_id + "' and user_flag=0";
        }

        DbConn MyUserConn = new DbConn();
        DataSet ds = MyUserConn.GetDataSet(user_query, "meetingTable");
        DataTable Table = ds.Tables["meetingTable"];
        // When no row matches, nothing is written and the response body stays empty.
        // update_readflag runs before get_history on every successful request.
        if (Table != null && Table.Rows.Count > 0)
        {
            string enter_flag = Table.Rows[0]["enter_flag"].ToString();         //是否已退出
            string brower_time_flag = Table.Rows[0]["brower_time_flag"].ToString();      //浏览历史记录的权利
            update_readflag(meeting_id);//更新读状态
            string str = get_history(meeting_id, enter_flag, brower_time_flag);		//得到消息内容
            // get_history returns comma-separated objects without brackets, so the brackets are
            // added here; an empty result yields [].
            hc.Response.Write("[" + str + "]");				//格式为JSON数组			
        }
    }
    /************************************************/
    private string getChatgroupMemberCount(string meetingid)
    {
        int count = 0;
        DbConn Conn = new DbConn();
        // The RIGHT OUTER JOIN keeps multi_meeting rows even when no userinf row matches, so the
        // count is the number of the meeting's rows with enter_flag=0. Zero rows gives "0".
        string sql = "SELECT userinf.username FROM userinf RIGHT OUTER JOIN multi_meeting ON userinf.username = multi_meeting.username where meeting_id='" + meetingid + "' and enter_flag=0";
        DataSet ds = Conn.GetDataSet(sql, "dt");
        DataTable Table = ds.Tables["dt"];
        if (Table != null && Table.Rows.Count > 0)
        {
            count = Table.Rows.Count;
        }


        return count.ToString();
    }
    /// <summary>
    /// 得到聊天记录
    /// </summary>
    /// <param name="meeting_id"></param>
    /// <param name="enter_flag"></param>
    /// <param name="brower_time_flag"></param>
    /// <returns></returns>
    private string get_history(string meeting_id, string enter_flag, string brower_time_flag)
    {
        string str = "";
        DbConn MyConn = new DbConn();
        string sql = "";
        string sql_username = SqlText(username);

        string last_msgid = hc.Request["last_msgid"];		//上次刷新时内容的有最后一条编号,如果没有则传0
        // last_msgid is passed through Common.getCheckValue as an int-typed value; an empty result
        // switches off the polling filter further down.
        last_msgid = Common.getCheckValue("last_msgid", last_msgid, "int", 9, 0);
        string lunxun = hc.Request["lunxun"];			//刷新时传1,就只返回比last_msgid大的新数据
        /*翻页代码*/
        string ajaxpage = hc.Request["ajaxpage"];		//页数
        ajaxpage = Common.getCheckValue("ajaxpage", ajaxpage, "int", 9, 0);
        // A missing page defaults to 1. Example: ajaxpage=3 gives top_rows 15 and start_pos 10, so
        // the query takes the newest 15 rows and GetDataSetPage is given start 10 and 5 rows.
        if (ajaxpage + "CS" == "CS") ajaxpage = "1";
        int start_pos = 0;
        int page_rows = 5;
        int end_page = int.Parse(ajaxpage);
        int top_rows = 5;
        top_rows = end_page * page_rows;		//前n行
        start_pos = (end_page - 1) * page_rows;
        // Default query: every message of the meeting with Sender_Flag=0. The ORDER BY appended
        // below puts the newest first.
        sql = "SELECT top " + top_rows + " msg.Send,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,userinf.name,userinf.inner_id FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='" + meeting_id + "' and msg.Sender_Flag=0";
        //没退出的，就看所有
        if (enter_flag + "CS" == "1CS")
        {
            // enter_flag 1 narrows the result to messages whose receive column contains
            // @username@. enter_flag 0 with brower_time_flag 1 builds the same narrowed query just
            // below, and every other combination keeps the full meeting history.
            sql = "SELECT top " + top_rows + " msg.Send,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,userinf.name,userinf.inner_id FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='" + meeting_id + "' and (msg.receive like '%@" + sql_username + "@%') and msg.Sender_Flag=0";
        }
        if (enter_flag + "CS" == "0CS" && brower_time_flag + "CS" == "1CS")
        {
            sql = "SELECT top " + top_rows + " msg.Send,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,userinf.name,userinf.inner_id FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='" + meeting_id + "' and (msg.receive like '%@" + sql_username + "@%') and msg.Sender_Flag=0";
        }
        // Polling mode (lunxun=1 with a last_msgid) returns only messages newer than last_msgid
        // that the caller did not send, so the client's own messages are not echoed back.
        if (last_msgid + "CS" != "CS" && lunxun + "CS" == "1CS")
        {
            sql = sql + " and msg.id > " + last_msgid + " and msg.send<>'" + sql_username + "'";
        }
        // Descending id order means row i is newer than row i+1, and the time-tag logic in the
        // loop depends on this.
        sql += " ORDER BY msg.id desc";
        string str_msg = "";
        DataTable Table = MyConn.GetDataSetPage(sql, start_pos, page_rows, "menuTable").Tables["menuTable"];
        if (Table != null && Table.Rows.Count > 0)
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                string id = Table.Rows[i]["id"].ToString();						//id
                string send = Table.Rows[i]["send"].ToString();					//发送信息的人 
                string name = Table.Rows[i]["name"].ToString();					//显示用名字
                string inner_id = Table.Rows[i]["inner_id"].ToString();					//显示内部编号
                string content = Table.Rows[i]["content"].ToString();				//内容
                string dt = Table.Rows[i]["dateandtime"].ToString();				//时间
                string readflag = Table.Rows[i]["ReadFlag"].ToString();           //是否读
                string shwo_dt_tag = "0";								//是否要显示时间
                DateTime dt1 = Convert.ToDateTime(dt);						//后面消息的时间
                DateTime dt2 = DateTime.Now;							//前面消息的时间
                // dt2 starts as the time of the next, older row; for the last row it stays at the
                // current time.
                if (i + 1 <= Table.Rows.Count - 1)
                {
                    dt2 = Convert.ToDateTime(Table.Rows[i + 1]["dateandtime"].ToString());	//当前
                }
                // Example: with the older message at 10:00 and this one at 10:15, dt2 becomes
                // 10:10, and 10:15 is later, so showtimetag becomes 1. At 10:05 it would stay 0.
                dt2 = dt2.AddMinutes(10);							//加10分钟
                if (DateTime.Compare(dt1, dt2) > 0)
                {										//显示时间
                    dt1 = Convert.ToDateTime(dt);
                    shwo_dt_tag = "1";
                }
                // On a normal page load the oldest row of the page always shows its time; in
                // polling mode it does not get this forced tag.
                if (i == Table.Rows.Count - 1 && lunxun + "CS" == "CS")
                {								//显示时间
                    shwo_dt_tag = "1";
                }

                /** 如果使用镂空书写style=height会产生css错位,采用正则替换的方式.*/
                content = Common.TextToHtml(content);
                // Content goes through TextToHtml, then URL-decoding and HTML-decoding, so the
                // regexes below see real tags rather than encoded text.
                content = hc.Server.UrlDecode(content);				//只解密+%

                content = hc.Server.HtmlDecode(content);				//只解密<>&'"

                Regex r1 = new Regex("<img.*?>", RegexOptions.IgnoreCase);
                MatchCollection mc1 = r1.Matches(content);
                if (mc1.Count >0)
                {
                    foreach (var v1 in mc1)
                    {
                        // Only img tags with a double-quoted src attribute preceded by a space are
                        // rewritten; other img tags are left as they are.
                        int index_p = v1.ToString().IndexOf(" src=\"");
                        if (index_p > -1)
                        {
                            index_p = index_p + 6;
                            int index_d = v1.ToString().IndexOf("\"", index_p);
                            string url = v1.ToString().Substring(index_p, index_d - index_p);
                            url = Regex.Replace(url, @"http://.*?/", @"/", RegexOptions.IgnoreCase);	//把绝对路径换成相对路径
                            string oimg_str = v1.ToString();
                            // Images under /emot/ become a bracketed text token. convertToAppFace
                            // returns its input unchanged for an unknown face, the inequality test
                            // detects this, and such images fall through to the normal image
                            // rewrite.
                            if (url.Contains("/emot/"))
                            {												//replace face images
                                string str_face = convertToAppFace(oimg_str);
                                if (str_face != oimg_str)
                                {
                                    content = content.Replace(v1.ToString(), str_face);
                                    continue;
                                }
                            }


                            string str_suffix = "";
                            // The app parameter is joined with & or ?, depending on whether the
                            // path already has a query string.
                            if (url.Contains("?"))
                            {
                                str_suffix = "&app=dqxxt";
                            }
                            else
                            {
                                str_suffix = "?app=dqxxt";
                            }

                            // The visible src becomes a fixed placeholder picture. The real
                            // absolute URL, with the app parameter and a fixed marker string, goes
                            // into data-src.
                            string str_add_img_1 = " src=\"images/picture_aaa_64.png\" data-src=\"http://" + park_url + url + str_suffix + "￥page_sn！！username￥\"";		//处理图片

                            string str_style = @"max-width:98%;";
                            string new_img_str = v1.ToString();                       //一次返回的img字符
                            string imgh_str_1 = "";
                            string imgh_str_2 = "";                                   //修改后的图片
                            string imgh_str_3 = "";                                   //替换的工具字符
                            imgh_str_1 = v1.ToString();
                            imgh_str_1 = Regex.Replace(imgh_str_1, " src=(?:'|\").*?(?:'|\")", str_add_img_1 + " ", RegexOptions.IgnoreCase);
                            imgh_str_2 = imgh_str_1;
                            // The onclick handler is removed, and the style is forced to
                            // max-width:98%, either by inserting a style attribute or by replacing
                            // the existing one.
                            imgh_str_2 = Regex.Replace(imgh_str_2, " onclick=(?:'|\").*?(?:'|\")", " ", RegexOptions.IgnoreCase);
                            imgh_str_3 = imgh_str_2;
                            if (!imgh_str_3.Contains("style="))
                            {
                                imgh_str_3 = Regex.Replace(imgh_str_3, @"<img", "<img style=\"" + str_style + "\"", RegexOptions.IgnoreCase);
                            }
                            else
                            {
                                imgh_str_3 = Regex.Replace(imgh_str_3, " style=(?:'|\").*?(?:'|\")", " style=\"" + str_style + "\"", RegexOptions.IgnoreCase);
                            }
                            // content.Replace swaps every identical copy of the original tag at
                            // once, so repeated images in one message all get the same rewrite.
                            string new_str_1 = content.Replace(new_img_str, imgh_str_3);
                            content = new_str_1;
                        }
                    }
                }
                //link replace image start
                Regex r2 = new Regex("<a.*?>.*?</a>", RegexOptions.IgnoreCase);
                // Anchors are matched without greed, from <a to the first </a> that follows it.
                MatchCollection mc2 = r2.Matches(content);
                foreach (var v2 in mc2)
                {
                    bool doInner = false;
                    Regex innerr2 = new Regex("<img.*?>", RegexOptions.IgnoreCase);
                    MatchCollection innermc2 = innerr2.Matches(v2.ToString());
                    // If an anchor wraps an image, the whole anchor is replaced by the first image
                    // tag inside it, which was already rewritten above, so the link itself is
                    // dropped.
                    foreach (var v3 in innermc2)
                    {
                        string href_str = v2.ToString();                 //一次返回的href字符 <a href=\"\">点击进入审批</a>
                        string new_str = v3.ToString();                  //修改后的href 点击进入审批
                        content = content.Replace(href_str, new_str);
                        doInner = true;
                        break;
                    }
                    if (!doInner)
                    {
                        int index_p = v2.ToString().IndexOf(" href=");
                        if (index_p > -1)
                        {
                            index_p = index_p + 6;
                            // The href value ends at the first space or the first >, whichever
                            // comes first. Example: <a href='x.aspx'>go</a> gives 'x.aspx', and
                            // the quotes are stripped on the next lines.
                            int index_d = v2.ToString().IndexOf(" ", index_p);
                            int index_gt = v2.ToString().IndexOf(">", index_p);
                            if (index_d < 0 || (index_gt > -1 && index_gt < index_d))
                            {
                                index_d = index_gt;
                            }
                            string url = v2.ToString().Substring(index_p, index_d - index_p);
                            url = url.Replace("'", "").Replace("\"", "");		//去引号
                            // javascript:void(0) links carry no address. Their onclick is stripped
                            // unless the anchor text contains workflow_edit, in which case the
                            // anchor is kept as it is.
                            if (url.Contains("void(0)"))
                            {
                                //没有外链
                                if (!v2.ToString().Contains("workflow_edit"))
                                {
                                    string href_str1 = v2.ToString();                 //一次返回的href字符 <a href=\"\">点击进入审批</a>
                                    string new_str1 = Regex.Replace(v2.ToString(), " onclick=(?:'|\").*?(?:'|\")", " ", RegexOptions.IgnoreCase);          //修改后的href 点击进入审批
                                    content = content.Replace(href_str1, new_str1);
                                }
                            }
                            else
                            {
                                url = Regex.Replace(url, @"http://.*?/", @"/", RegexOptions.IgnoreCase);	//把绝对路径换成相对路径
                                string str_suffix = "";
                                if (url.Contains("?"))
                                {
                                    str_suffix = "&app=dqxxt";
                                }
                                else
                                {
                                    str_suffix = "?app=dqxxt";
                                }
                                // Links with an address get href javascript:void(0), and the
                                // absolute URL with the app parameter and marker moves to
                                // data-href, mirroring the image handling.
                                string str_add_link_1 = " href=\"javascript:void(0);\" data-href=\"http://" + park_url + url + str_suffix + "￥page_sn！！username￥\" ";		//处理链接

                                string href_str = v2.ToString();                 //一次返回的href字符 <a href=\"\">点击进入审批</a>
                                string new_link_str_1 = "";
                                string new_link_str_2 = "";
                                string new_link_str_3 = "";
                                new_link_str_1 = v2.ToString();
                                new_link_str_1 = Regex.Replace(new_link_str_1, " href=(?:'|\").*?(?:'|\")", str_add_link_1 + " ", RegexOptions.IgnoreCase);          //修改后的href 点击进入审批
                                new_link_str_2 = new_link_str_1;
                                new_link_str_3 = Regex.Replace(new_link_str_2, " onclick=(?:'|\").*?(?:'|\")", " ", RegexOptions.IgnoreCase);
                                string new_str = content.Replace(href_str, new_link_str_3);
                                content = new_str;				//去除onclick
                            }
                        }
                    }
                }
                //link replace image end
                string mstr = content;
                // Content of the form picname$name or mp3name$name is a file reference. Example:
                // picname$abc becomes an img whose data-src points at /Files/upload/image/abc.jpg
                // on this host.
                string[] mid = mstr.Split('$');
                string mHtml = "";
                if (mid[0] == "picname")
                {
                    string img_url = "http://" + park_url + "/Files/upload/image/" + mid[1] + ".jpg";//图片地址
                    mHtml = "<img src=\"images/picture_aaa_64.png\" data-src=\"" + img_url + "\" style=\"max-width:98%;\" />";
                }
                else if (mid[0] == "mp3name")
                {//语音
                    string voice_url = "http://" + park_url + "/Files/upload/video/" + mid[1] + ".mp3";//语音地址
                    Regex rx = new Regex(@"<audio.*?/audio>");
                    // For voice, an audio element already in content is replaced by one pointing
                    // at the mp3; if content has none, mHtml is content unchanged.
                    mHtml = rx.Replace(content, "<audio style=\"width: 7em;\" src=\"" + voice_url + "\"></audio>");
                }
                else if (content != "")
                {
                    mHtml = content;
                }
                else
                {
                    mHtml = "&nbsp;";//当HTML中存在超链接时，content为空则浏览器无法显示此超链接
                }
                DateTime ldt = Convert.ToDateTime(dt);
                // Today's messages show a prefix plus the short time; older ones show year, month
                // and day before the time, whose format follows the server culture.
                if (ldt.Date == DateTime.Now.Date)
                {										//时间显示
                    dt = "今天 " + ldt.ToShortTimeString();
                }
                else
                {
                    dt = ldt.Year + "年" + ldt.Month + "月" + ldt.Day + "日 " + ldt.ToShortTimeString();
                }
                // Spaces are encoded as %20 instead of +. Content and name are HTML-encoded before
                // URL-encoding, while id, send, inner_id and readflag go into the object raw.
                dt = HttpUtility.UrlEncode(dt).Replace("+", "%20");
                mHtml = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(mHtml)).Replace("+", "%20");
                name = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(name)).Replace("+", "%20");
                string str_msg1 = "";
                /********拼返回的数组********/
                str_msg1 += "{" + @"""id""" + ":" + @"""" + id + @""",";					//id
                str_msg1 += @"""send""" + ":" + @"""" + send + @""",";					//发送信息的人 
                str_msg1 += @"""inner_id""" + ":" + @"""" + inner_id + @""",";				//发送信息的人的内部编号
                str_msg1 += @"""sender_name""" + ":" + @"""" + name + @""",";				//发送信息的人 
                str_msg1 += @"""content""" + ":" + @"""" + mHtml + @""",";				//内容
                str_msg1 += @"""dateandtime""" + ":" + @"""" + dt + @""",";				//日期
                str_msg1 += @"""showtimetag""" + ":" + @"""" + shwo_dt_tag + @""",";			//是否显示时间
                str_msg1 += @"""readflag""" + ":" + @"""" + readflag + @"""},";
                // Prepending each object reverses the descending query order, so the array lists
                // the page's messages oldest first.
                str_msg = str_msg1 + str_msg;


            }
        }
        if (str_msg + "CS" != "CS")
        {
            string p = str_msg;
            char[] charstr = { ',' };
            // Trim removes commas at both ends, but only the trailing one from the last object is
            // present, because each object starts with {.
            str_msg = p.Trim(charstr);						//将右边多余的逗号去掉
        }
        if (str_msg + "CS" != "CS")
        {
            str = str_msg;						//加入新的数据
        }
        return str;
    }
    /************************************************/
    public bool IsReusable
    {
        get
        {
            // false makes ASP.NET create a new handler for each request, and the instance fields
            // holding request state depend on this.
            return false;
        }
    }
    //更新读状态，读过的人名字不再显示
    private void update_readflag(string meeting_id)
    {
        DbConn MyConn = new DbConn();
        string sql_username = SqlText(username);
        // All statements are joined with semicolons and sent in one ExecSQL call at the end; this
        // first one stamps the caller's online_time.
        string sql = "update userinf set online_time=getdate() where username='" + sql_username + "';";
        int begin_id = 0;
        int end_id = 0;
        // Selects the ids of up to 100 of the oldest messages in the meeting whose
        // meeting_APP_reader list lacks ,username, and whose APPReadFlag is 0.
        string strsql2 = "SELECT top 100 id FROM msg WHERE meeting_APP_reader not like '%," + sql_username + ",%' AND meeting_id = '" + meeting_id + "' and APPReadFlag=0 order by Id";
        DataSet ds2 = MyConn.GetDataSet(strsql2, "user_readTable");
        DataTable Table2 = ds2.Tables["user_readTable"];
        int readjk = Table2.Rows.Count;
        if (Table2 != null && Table2.Rows.Count > 0)
        {
            // Only the first and the last id are kept. Example: ids 40, 41 and 47 give begin_id 40
            // and end_id 47.
            for (int j = 0; j < Table2.Rows.Count; j++)
            {
                if (j == 0)
                {
                    begin_id = Convert.ToInt32(Table2.Rows[j]["id"]);
                }
                end_id = Convert.ToInt32(Table2.Rows[j]["id"]);
            }
        }
        // Marks the caller's multi_meeting row read with the current server time. It then appends
        // username and a comma to the three reader columns of every message in the meeting with an
        // id from begin_id to end_id, including ids in that range that were not selected. With no
        // unread rows, both ids stay 0.
        sql = sql + "update multi_meeting set read_flag=1,APPReadFlag=1,last_read_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + sql_username + "' and meeting_id='" + meeting_id + "';"
            + "update msg set meeting_WEB_reader=meeting_WEB_reader+'" + sql_username + ",',meeting_PC_reader=meeting_PC_reader+'" + sql_username + ",',meeting_APP_reader=meeting_APP_reader+'" + sql_username + ",' where meeting_id = '" + meeting_id + "' and (id <= " + end_id + ") and (id >= " + begin_id + ");";
        MyConn.ExecSQL(sql);
    }
    private void get_user_info(string username)
    {
        // Loads the caller's profile from userinf_view into the instance fields; when no row is
        // found the fields keep their earlier values.
        string sql = "select ID,name,userdept,position_all_code,assist_position_all_code,menber_id from userinf_view where username='" + SqlText(username) + "'";
        DbConn MyConn = new DbConn();
        DataSet ds = MyConn.GetDataSet(sql, "menuTable");
        DataTable Table = ds.Tables["menuTable"];
        if (Table != null && Table.Rows.Count > 0)
        {
            user_name = Table.Rows[0]["name"].ToString();
            user_dept = Table.Rows[0]["userdept"].ToString();
            user_position_all_code = Table.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = Table.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code is set back to the same default literal the field starts with.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_menber_id = Table.Rows[0]["menber_id"].ToString();
        }
    }
    private string get_send_inner_id(string username)
    {
        string str = "";
        // Returns the user's inner_id, or an empty string when no userinf row matches.
        string sql = "select inner_id from userinf where username='" + SqlText(username) + "'";
        DbConn MyConn = new DbConn();
        DataSet ds = MyConn.GetDataSet(sql, "menuTable");
        DataTable Table = ds.Tables["menuTable"];
        if (Table != null && Table.Rows.Count > 0)
        {
            str = Table.Rows[0]["inner_id"].ToString();
        }


        return str;
    }

    /// <summary>
    /// 得到100204功能地址
    /// </summary>
    private void get100204()
    {
        //获取主页网址
        DbConn dbc = new DbConn();
        // Overwrites park_url with info_content_0 from the all_around_information row whose
        // interid is 100204; when no row is found, park_url stays as it was.
        string strsql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100204'";
        DataSet ds = dbc.GetDataSet(strsql, "urlTable");
        DataTable urlTable = ds.Tables["urlTable"];
        if (urlTable != null && urlTable.Rows.Count > 0)
        {
            park_url = urlTable.Rows[0]["info_content_0"].ToString();
        }
    }
    private string convertToAppFace(string str)
    {
        // Returns the bracketed token for the first face file name found in the tag, checked in
        // this order, and returns a tag that matches none unchanged. /face1.gif does not match
        // inside /face10.gif, because .gif must follow the digit directly.
        if (str.Contains("/face1.gif"))
        {
            str = "[呵呵]";
        }
        else if (str.Contains("/face2.gif"))
        {
            str = "[嘻嘻]";
        }
        else if (str.Contains("/face3.gif"))
        {
            str = "[墨镜笑脸]";
        }
        else if (str.Contains("/face4.gif"))
        {
            str = "[震惊]";
        }
        else if (str.Contains("/face5.gif"))
        {
            str = "[鼓掌]";
        }
        else if (str.Contains("/face6.gif"))
        {
            str = "[睡着了]";
        }
        else if (str.Contains("/face7.gif"))
        {
            str = "[可爱]";
        }
        else if (str.Contains("/face8.gif"))
        {
            str = "[斜眼汗]";
        }
        else if (str.Contains("/face10.gif"))
        {
            str = "[不满]";
        }
        else if (str.Contains("/face11.gif"))
        {
            str = "[花痴]";
        }
        else if (str.Contains("/face14.gif"))
        {
            str = "[牛仔帽脸]";
        }
        else if (str.Contains("/face15.gif"))
        {
            str = "[晕头转向]";
        }
        else if (str.Contains("/face16.gif"))
        {
            str = "[翻白眼]";
        }
        else if (str.Contains("/face17.gif"))
        {
            str = "[肌肉]";
        }
        else if (str.Contains("/face19.gif"))
        {
            str = "[骂]";
        }
        else if (str.Contains("/face20.gif"))
        {
            str = "[衰]";
        }
        else if (str.Contains("/face21.gif"))
        {
            str = "[困惑]";
        }
        else if (str.Contains("/face22.gif"))
        {
            str = "[困扰]";
        }
        else if (str.Contains("/face23.gif"))
        {
            str = "[累]";
        }
        else if (str.Contains("/face24.gif"))
        {
            str = "[得意]";
        }
        else if (str.Contains("/face25.gif"))
        {
            str = "[哭]";
        }
        else if (str.Contains("/face29.gif"))
        {
            str = "[微笑亲亲]";
        }
        else if (str.Contains("/face31.gif"))
        {
            str = "[迷恋]";
        }
        else if (str.Contains("/face32.gif"))
        {
            str = "[汗]";
        }
        else if (str.Contains("/face33.gif"))
        {
            str = "[惊讶]";
        }
        else if (str.Contains("/face34.gif"))
        {
            str = "[安静]";
        }
        else if (str.Contains("/face35.gif"))
        {
            str = "[沉默]";
        }
        else if (str.Contains("/face36.gif"))
        {
            str = "[困]";
        }
        else if (str.Contains("/face37.gif"))
        {
            str = "[吓死了]";
        }
        else if (str.Contains("/face38.gif"))
        {
            str = "[打呵欠]";
        }
        else if (str.Contains("/face40.gif"))
        {
            str = "[折磨]";
        }
        else if (str.Contains("/face43.gif"))
        {
            str = "[嘻嘻]";
        }
        else if (str.Contains("/face46.gif"))
        {
            str = "[怒]";
        }
        else if (str.Contains("/face47.gif"))
        {
            str = "[偷笑]";
        }
        else if (str.Contains("/face49.gif"))
        {
            str = "[快哭了]";
        }
        else if (str.Contains("/face51.gif"))
        {
            str = "[不会吧]";
        }
        else if (str.Contains("/face52.gif"))
        {
            str = "[调皮]";
        }
        else if (str.Contains("/face54.gif"))
        {
            str = "[呕吐]";
        }
        else if (str.Contains("/face55.gif"))
        {
            str = "[可怜]";
        }
        else if (str.Contains("/face57.gif"))
        {
            str = "[大哭]";
        }
        return str;
    }
    //SQL文本转义
    private static string SqlText(string value)
    {
        // Null passes through unchanged; otherwise each single quote is doubled, so a'b becomes
        // a''b.
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }
}
