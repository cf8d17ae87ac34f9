/*
 * Serves one page of the one-to-one chat history between the requesting user and chat_username, as
 * a JSON-style array in a text/plain response. ProcessRequest rejects a missing username or
 * page_sn, stops unless check_pagesn_db returns 1, and stops when GetCell returns a positive
 * value; only then does it call get_history. get_history queries up to five messages per page,
 * marks the user's received messages read and clears the user's new-message counters. It also
 * rewrites each message's HTML for the app: emoticons become bracket labels, and images and links
 * get data-src or data-href URLs built from the request host. For the "admin" conversation,
 * replaceATag and weburl2wx further turn links into openWebPage calls.
 */
#pragma warning disable 1591

using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Timers;
using System.Data.OleDb;
using AppCellPopedomNamespace;
using CheckAppPagesnNamespace;
using AllAroundinfoNameSpace;
using DbConnNameSpace;
using ClearHtmlNamespace;
using ReplaceAppToWebFaceNamespace;
using HtmlToNtextNameSpace;
using System.Data.SqlClient;
using System.Web.SessionState;


public class chat_person_history : IHttpHandler {
    
    /// <summary>
    /// Request context set at the start of ProcessRequest and read by get_history for the paging
    /// and polling parameters; holding it per instance relies on IsReusable returning false.
    /// </summary>
    protected global::System.Web.HttpContext hc;
    
    
    /// <summary>
    ///chat_person_history 的 ProcessRequest 方法
    ///</summary>
    ///<param name="context">HttpContext</param>
    public void ProcessRequest(HttpContext context)
    {
        hc = context;
        hc.Response.ContentType = "text/plain";
        
		string tmp_username;
		tmp_username = Common.FilterWord(hc.Request["username"]);
		username = tmp_username;
		
		string tmp_page_sn;
		tmp_page_sn = Common.FilterWord(hc.Request["page_sn"]);
		// Appending "CS" turns both null and empty into exactly "CS", so this single test rejects
		// a missing or blank username or page_sn without a separate null check.
		if (tmp_username + "CS" == "CS" || tmp_page_sn + "CS" == "CS")
		{
			hc.Response.Write("参数错误");
			return;
		}
		
		DbConn conn_static = new DbConn();
		
		#region 21170910
		int check_pagesn = 1;
		CheckAppPagesn checkapppagesn = new CheckAppPagesn();
		// Any result other than 1 ends the request with a disconnect message stamped with the
		// server time; the initial 1 is always overwritten by this call.
		check_pagesn = checkapppagesn.check_pagesn_db(username, tmp_page_sn);
		if (check_pagesn != 1)
		{
			hc.Response.Write("连接已断开，请尝试重新打开本界面，或重新登录。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			return;
		}
		#endregion
		
        #region 21170901 检查功能有效期、有效人数
		AppCellPopedom cell_popedom = new AppCellPopedom();
		// A positive GetCell result for code "100177" ends the request; zero or a negative value
		// lets it continue.
		int cell_check = cell_popedom.GetCell("100177", username);
		if (cell_check>0)
		{
		    hc.Response.Write("注册码过期或者超出人数");
		    return;
		}
		#endregion

        
		// The Host header of this request, including any port, becomes the host part of every
		// absolute image, link, picture and audio URL built in get_history.
		park_url = System.Web.HttpContext.Current.Request.ServerVariables["http_host"];
		
		chat_username = hc.Request["chat_username"];
		chat_username = Common.getCheckValue("chat_username", chat_username, "text", 50, 0);
		
		// Fills the chat_user_* fields from userinf_view; get_history does not read them.
		get_chat_user_info(chat_username);
        string str = get_history(chat_username);

		// get_history returns the comma-joined objects without brackets, or "" when there are no
		// rows, so an empty page is sent as "[]".
		hc.Response.Write("[" + str + "]");
		
    }
    
    /// <summary>
    ///IsReusable 属性: 获取一个， 该值表示其他请求是否可使用 IHttpHandler 实例.
    ///</summary>
    ///<returns>false</returns>
    public bool IsReusable
    {
        get
        {
            // Returning false makes ASP.NET create a fresh handler per request, which the
            // per-request instance fields hc, username, park_url and weburl2wx_args depend on.
            return false;
        }
    }
    
    private string get_history(string chat_username)
    {
        string str = "";
			
			DbConn conn_static = new DbConn();
			
			string sql = "";
			string last_msgid = hc.Request["last_msgid"];
			last_msgid = Common.getCheckValue("last_msgid", last_msgid, "int", 9, 0);
			string pageid = hc.Request["ajaxpage"];   //类型: number
			pageid = Common.getCheckValue("ajaxpage", pageid, "int", 3, 0);
			// A missing or empty ajaxpage falls back to page 1; int.Parse below throws
			// FormatException if it receives a non-numeric string.
			if (pageid+"CS"=="CS")
			{
				pageid = "1";
			}
			
			int first = 0;
			int page_size = 5;
			
			int pageindex = 0;  //页数
			pageindex = int.Parse(pageid);
			
			int page_size_all = page_size;
			
			// Page n requests the newest n*5 rows and passes first=(n-1)*5 and page_size 5 to
			// GetDataSetPage; for example, ajaxpage=3 gives TOP 15 with first=10.
			page_size_all = pageindex * page_size;
			first = (pageindex - 1) * page_size;
			
			string lunxun = hc.Request["lunxun"];
			
            // Matches both directions of the conversation. One side is the user's messages to
            // chat_username with Sender_Flag=0; the other is chat_username's messages to the user
            // with Receiver_Flag=0. Both sides are limited to meeting_id 'both'.
            sql = "SELECT top " + page_size_all + " msg.id, msg.send, userinf.name as sender_name, msg.content, msg.dateandtime, userinf1.name as receiver_name, msg.receive, msg.ReadFlag FROM userinf INNER JOIN msg ON (userinf.username = msg.send) INNER JOIN userinf userinf1 ON (msg.receive = userinf1.username) where ((send='" + SqlText(username) + "' and msg.receive='" + SqlText(chat_username) + "' and Sender_Flag=0 and meeting_id='both') or (msg.send='" + SqlText(chat_username) + "' and receive='" + SqlText(username) + "' and Receiver_Flag=0 and meeting_id='both')) ";
			// Only when polling (lunxun exactly "1") with a last_msgid: restricts the result to
			// messages newer than last_msgid that the current user did not send.
			if (last_msgid+"CS"!="CS" && lunxun +"CS"=="1CS")
			{
				sql += " and msg.id > " + last_msgid +" and msg.send<>'"+SqlText(username)+"'";
			}
			//单聊不需要获取到会议的聊天记录
            
			sql = sql + " ORDER BY msg.id desc";
			
			
			string jingpin_tag = "";
            ClearHtml ch = new ClearHtml();
            ReplaceAppToWebFace ra = new ReplaceAppToWebFace();
            HtmlToNtext htn = new HtmlToNtext();

            AllAroundinfo allaroundinfo = new AllAroundinfo();
            allaroundinfo.Get_allaroundinfo(100204, 0);

			DataSet ds;
			ds = conn_static.GetDataSetPage(sql, first, page_size, "menuTable");
			
			DataTable dt;
			dt = ds.Tables["menuTable"];
			// When the table is missing or empty, nothing is updated and an empty string is
			// returned.
			if (dt != null && dt.Rows.Count>0)
			{
				// Clears the user's new_msg and app_new_msg counters once per request, before any
				// row is processed, and only when at least one message was found.
				update_new_msg(username);
				int line;
				for (line = 0; line < dt.Rows.Count; line++)
				{
					string msg_id = "";
					string send = "";
					string sender_name = "";
					string content = "";
					string dateandtime = "";
					string receive = "";
					string receiver_name = "";
					string ReadFlag = "";
					
					msg_id = dt.Rows[line]["id"].ToString();
					send = dt.Rows[line]["send"].ToString();
					sender_name = dt.Rows[line]["sender_name"].ToString();
					content = dt.Rows[line]["content"].ToString();
					dateandtime = dt.Rows[line]["dateandtime"].ToString();
					receive = dt.Rows[line]["receive"].ToString();
					receiver_name = dt.Rows[line]["receiver_name"].ToString();
					ReadFlag = dt.Rows[line]["ReadFlag"].ToString();
					
					string showtimetag = "0";
					DateTime dt_per = Convert.ToDateTime(dateandtime);
					DateTime dt_next = DateTime.Now;
					// Rows are newest first, so row line+1 is the next older message; the last
					// (oldest) row has no such row and compares against Now instead.
					if (line+1 <= dt.Rows.Count-1)
					{
						dt_next = Convert.ToDateTime(dt.Rows[line+1]["dateandtime"].ToString());
					}
					dt_next = dt_next.AddMinutes(10);
					// showtimetag becomes "1" when this message is more than ten minutes after the
					// older one. For example, 10:25 against 10:10 gives 10:25 > 10:20, so the tag
					// is "1". For the oldest row the test is against Now plus ten minutes and is
					// normally false.
					if (DateTime.Compare(dt_per, dt_next)>0)
					{
					    dt_per = Convert.ToDateTime(dateandtime);
						showtimetag = "1";
					}
					// On a normal page load (lunxun missing or empty) the oldest message of the
					// page always shows its time; polling responses rely on the gap test alone.
					if (line == dt.Rows.Count-1 )
					{
						if  (lunxun + "CS" == "CS")
						{
							showtimetag = "1";
						}
					}
					
					//need update    ReadFlag
					if (receive == username)
					{
						update_readflag(msg_id);
					}
					
					content = Common.TextToHtml(content);
					
					///转换文本表情->app表情
					Regex reg = new Regex("<img.*?>", RegexOptions.IgnoreCase);  //定义正则表达式用来匹配 Img 标签
					MatchCollection Matches = reg.Matches(content);
					foreach (Match match in Matches)
					{
						// Only tags with a double-quoted src are rewritten; adding 6 skips the
						// characters of ` src="` so the substring starts at the URL itself.
						int i_src_begin = match.Value.IndexOf(" src=\"");
						if (i_src_begin > -1)
						{
						    i_src_begin = i_src_begin + 6;
						
						    int i_src_end = match.Value.IndexOf("\"", i_src_begin);
						
						    string imgsrc_app = match.Value.Substring(i_src_begin, i_src_end - i_src_begin);
							imgsrc_app = Regex.Replace(imgsrc_app, "http://.*?/", "/", RegexOptions.IgnoreCase);
							//1.普通表情
							string matchvalue = match.Value;
							// An /emot/ tag is replaced by its bracket label only when
							// convertToAppFace recognised the file; unrecognised ones fall through
							// to the generic image handling below.
							if (imgsrc_app.Contains("/emot/"))
							{
							    string imgsrc_facename = convertToAppFace(matchvalue);
							    if (imgsrc_facename != matchvalue)
							    {
							        content =  content.Replace(match.Value, imgsrc_facename);
							        continue;
							    }
							}
							//2.base64图片
							if (imgsrc_app.Contains("data:image/"))
							{
							    // Inline data: images keep their src and only gain a max-width
							    // style, because there is no server path to rewrite.
							    string rep_content_base64 = Regex.Replace(match.Value, "<img", "<img style=\"max-width:98%;\"", RegexOptions.IgnoreCase);
							    content =  content.Replace(match.Value, rep_content_base64);
							    continue;
							    
							}
							//3.图片
							string piccon = "";
							// The app parameter is joined with '&' when the path already has a
							// query string, otherwise it starts the query with '?'.
							if (imgsrc_app.Contains("?"))
							{
								piccon = "&app=dorletor";
							}
							else
							{
								piccon = "?app=dorletor";
							}
							// The visible src becomes a placeholder image. The real absolute URL,
							// followed by the literal ￥page_sn！！username￥ text, goes into
							// data-src.
							string imgsrc_rep = " src=\"images/picture_aaa_64.png\" data-src=\"http://" + park_url + imgsrc_app + piccon + "￥page_sn！！username￥\"";
							
							string tag_content = match.Value;
							string rep_content = "";
							string rep_content_final = "";
							rep_content = match.Value;
							rep_content = Regex.Replace(rep_content, " src=(?:'|\").*?(?:'|\")", imgsrc_rep + " ", RegexOptions.IgnoreCase);
							rep_content_final = rep_content;
							// onclick handlers are removed, and the style is forced to
							// max-width:98% whether or not the tag already had one.
							rep_content_final = Regex.Replace(rep_content_final, " onclick=(?:'|\").*?(?:'|\")", " ", RegexOptions.IgnoreCase);
							if (!rep_content_final.Contains("style="))
							{
							    rep_content_final = Regex.Replace(rep_content_final, "<img", "<img style=\"max-width:98%;\"", RegexOptions.IgnoreCase);
							}
							else
							{
							    rep_content_final = Regex.Replace(rep_content_final, " style=(?:'|\").*?(?:'|\")", " style=\"max-width:98%;\"", RegexOptions.IgnoreCase);
							}
								string content_img_final;
								// String.Replace rewrites every identical copy of the original
								// tag, so a repeated image is fully handled by its first match.
								content_img_final = content.Replace(tag_content, rep_content_final);
								content = content_img_final;
						}
					}
					///网站链接
					Regex reg_a = new Regex("<a.*?>.*?</a>", RegexOptions.IgnoreCase);  //定义正则表达式用来匹配 a 标签
					// Runs after the image pass, so img tags inside links are already in their
					// rewritten data-src form.
					MatchCollection Matches_a = reg_a.Matches(content);
					foreach (Match match_a in Matches_a)
					{
					    bool img_a_tag = false;
					    //自带图片的点击不出现app端的图片
					    Regex reg_img_a = new Regex("<img.*?>", RegexOptions.IgnoreCase);  //定义正则表达式用来匹配 img 标签
					    // A link that wraps an image is replaced by its first img tag alone; the
					    // anchor, its text and any further images in it are dropped.
					    MatchCollection Matches_img_a = reg_img_a.Matches(match_a.Value);
					    foreach (Match match_img_a in Matches_img_a)
					    {
					        string a_value = match_a.Value;
					        string img_a_value = match_img_a.Value;
					        content = content.Replace(a_value, img_a_value);
					        
					        img_a_tag = true;
					        break;
					    }
					    if (!img_a_tag)
					    {
					            // Adding 6 skips " href="; the value ends at the next space or at
					            // '>' if that comes first. Quotes are stripped afterwards, so
					            // quoted and unquoted hrefs both work.
					            int i_href_begin_go = match_a.Value.IndexOf(" href=");
					            if (i_href_begin_go > -1)
					            {
					                i_href_begin_go = i_href_begin_go + 6;
					            
					                int i_href_end_go = match_a.Value.IndexOf(" ", i_href_begin_go);
					                int i_href_gt_go = match_a.Value.IndexOf(">", i_href_begin_go);
					                if (i_href_end_go < 0 || (i_href_gt_go > -1 && i_href_gt_go < i_href_end_go))
					                {
					                    i_href_end_go = i_href_gt_go;
					                }
					            
					                string hrefsrc_app_go = match_a.Value.Substring(i_href_begin_go, i_href_end_go - i_href_begin_go);
									hrefsrc_app_go = hrefsrc_app_go.Replace("'", "").Replace("\"", "");
									// Links already pointing to void(0) only lose their onclick
									// handlers, double-quoted first and then single-quoted. Tags
									// containing "??" or an open_pc_web(' call are left unchanged.
									if (hrefsrc_app_go.Contains("void(0)"))
													{
														if (!match_a.Value.Contains("??") && !match_a.Value.Contains("open_pc_web('"))
														{
															string match_a_value_replace = match_a.Value;
															string match_a_value_replace_final = Regex.Replace(match_a.Value, " onclick=(?:\").*?(?:\")", " ", RegexOptions.IgnoreCase);
															match_a_value_replace_final = Regex.Replace(match_a_value_replace_final, " onclick=(?:').*?(?:')", " ", RegexOptions.IgnoreCase);
															content = content.Replace(match_a_value_replace, match_a_value_replace_final);
														}
													}
													else
													{
														//替换为app端网址
														   //替换超级链接为主网域名
														  hrefsrc_app_go = Regex.Replace(hrefsrc_app_go, "http://.*?/", "/", RegexOptions.IgnoreCase);
												string hrefcon_go = "";
												if (hrefsrc_app_go.Contains("?"))
												{
													hrefcon_go = "&app=dorletor";
												}
												else
												{
													hrefcon_go = "?app=dorletor";
												}
												// Other links get a void(0) href, and their absolute
												// URL goes into data-href with the same app
												// parameter and marker text as images; onclick is
												// removed.
												string hrefsrc_rep_go = " href=\"javascript:void(0);\" data-href=\"http://" + park_url + hrefsrc_app_go + hrefcon_go + "￥page_sn！！username￥\" ";
												string tag_replace_content_go = match_a.Value;
												string rep_content_go = "";
												string rep_content_go_final = "";
												rep_content_go = match_a.Value;
												rep_content_go = Regex.Replace(rep_content_go, " href=(?:'|\").*?(?:'|\")", hrefsrc_rep_go + " ", RegexOptions.IgnoreCase);
												rep_content_go_final = rep_content_go;
												rep_content_go_final = Regex.Replace(rep_content_go_final, " onclick=(?:'|\").*?(?:'|\")", " ", RegexOptions.IgnoreCase);
												
												content = content.Replace(tag_replace_content_go, rep_content_go_final);
											}
					            }
					    }
					}
					// Only the "admin" conversation turns links into openWebPage calls;
					// replaceATag reads the data-href attributes written just above.
					if (chat_username == "admin")
						{
							content = replaceATag(content);
							
						}
					
					string[] picname_str;
					string send_content = content;
					// Content of the form "picname$x" or "mp3name$x" is treated as an upload
					// reference. The part after the first '$' names a .jpg under
					// /Files/upload/image/ or a .mp3 under /Files/upload/video/.
					picname_str = send_content.Split('$');
					string content_final = "";
					if (picname_str[0] == "picname")
					{
						string picname_content = "http://" + park_url + "/Files/upload/image/" + picname_str[1] + ".jpg";
						content_final = "<img src=\"images/picture_aaa_64.png\" data-src=\"" + picname_content + "\" style=\"max-width:98%;\" />";
					}
					else if (picname_str[0] == "mp3name")
					{
						string mp3name_content = "http://" + park_url + "/Files/upload/video/" + picname_str[1] + ".mp3";
						// Each <audio ...>...</audio> element (case-sensitive match) is replaced
						// with a player for that file; content without one passes through
						// unchanged.
						Regex mp3_exp = new Regex(@"<audio.*?/audio>");
						string rep_mp3content_content = "<audio style=\"width: 7em;\" src=\"" + mp3name_content + "\"></audio>";
						content_final = mp3_exp.Replace(content, rep_mp3content_content);
						
					}
					else
					if (content != "")
						{
							content_final = content;
						}
						else
						{
							// Empty content becomes a non-breaking space, so the content field is
							// never empty.
							content_final = "&nbsp;";
						}
					
					///日期显示重新调整
						DateTime dt_datetime = Convert.ToDateTime(dateandtime);
						// Messages from today show "今天" and the short time; older ones show year,
						// month and day in Chinese date form before the time. The time uses the
						// server's current culture.
						if (dt_datetime.Date == DateTime.Now.Date)
						{
							dateandtime = "今天 " + dt_datetime.ToShortTimeString();
						}
						else
						{
							dateandtime = dt_datetime.Year + "年" + dt_datetime.Month + "月" + dt_datetime.Day + "日 " + dt_datetime.ToShortTimeString();
						}
					
					dateandtime = System.Web.HttpUtility.UrlEncode(dateandtime).Replace("+", "%20");
					// Content and names are HTML-encoded and then URL-encoded, with '+' turned
					// into %20 because UrlEncode writes spaces as '+'. Readers must therefore
					// URL-decode before HTML-decoding. The date is only URL-encoded.
					content_final = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(content_final)).Replace("+", "%20");
					sender_name = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(sender_name)).Replace("+", "%20");
					receiver_name = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(receiver_name)).Replace("+", "%20");
					
					string jingpin_con = "";
					// The object is assembled by hand with every value as a string; id, send,
					// receive and readflag are inserted as stored.
					jingpin_con = jingpin_con + "{\"id\":\"" + msg_id + "\",";
					jingpin_con = jingpin_con + "\"send\":\"" + send + "\",";
					jingpin_con = jingpin_con + "\"sender_name\":\"" + sender_name + "\",";
					jingpin_con = jingpin_con + "\"content\":\"" + content_final + "\",";
					jingpin_con = jingpin_con + "\"dateandtime\":\"" + dateandtime + "\",";
					jingpin_con = jingpin_con + "\"receive\":\"" + receive + "\",";
					jingpin_con = jingpin_con + "\"receiver_name\":\"" + receiver_name + "\",";
					jingpin_con = jingpin_con + "\"showtimetag\":\"" + showtimetag + "\",";
					jingpin_con = jingpin_con + "\"readflag\":\"" + ReadFlag + "\"},";
					
					// Prepending reverses the descending query order, so the finished list runs
					// oldest to newest and ends with a trailing comma.
					jingpin_tag = jingpin_con + jingpin_tag;
				}
			}
			
			if (jingpin_tag + "CS" != "CS" && Left(jingpin_tag, 1) == ",")
			{
				jingpin_tag = Right(jingpin_tag, jingpin_tag.Length - 1);
			}
			// Removes that trailing comma; Left and Right are only reached here with a non-empty
			// string.
			if (jingpin_tag + "CS" != "CS" && Right(jingpin_tag, 1) == ",")
			{
				jingpin_tag = Left(jingpin_tag, jingpin_tag.Length - 1);
			}
			
			if (jingpin_tag + "CS" != "CS")
			{
				str = jingpin_tag;
			}
			return str;
    }
    
    /// <summary>
    /// Resets both new-message counters of the given user; the name is escaped with SqlText because
    /// it sits inside a quoted literal.
    /// </summary>
    private void update_new_msg(string username)
    {
        //清空消息提醒
		string sql_update = "update userinf set new_msg=0,app_new_msg=0 where username='" + SqlText(username) + "';";
		DbConn conn_static = new DbConn();
		conn_static.ExecSQL(sql_update);
    }
    
    /// <summary>
    /// msg_id comes from the id column of the row just read and is compared as a quoted literal.
    /// </summary>
    private void update_readflag(string msg_id)
    {
        string sql_readflag = "update msg set ReadFlag=1 where id='" + SqlText(msg_id) + "';";
		
		DbConn conn_static = new DbConn();
		
		conn_static.ExecSQL(sql_readflag);
    }
    
    /// <summary>
    /// Null becomes "" and each single quote is doubled, so the value stays one string literal
    /// between the quotes the callers add around it.
    /// </summary>
    private string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
    
    /// <summary>
    /// Returns the first length characters, or "" for an empty string; Substring throws
    /// ArgumentOutOfRangeException when length exceeds the string's length.
    /// </summary>
    private string Left(string param, int length)
    {
        //left函数
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0,length);
        }
        return result;
    }
    
    /// <summary>
    /// Returns the last length characters; for example, Right("abc,", 3) gives "bc,". The
    /// empty-string and range rules are the same as for Left.
    /// </summary>
    private string Right(string param, int length)
    {
        //right函数
        string result="";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    
    /// <summary>
    /// Copies name, userdept and post_name from the first matching row into the chat_user_* fields;
    /// when no row matches, they stay "".
    /// </summary>
    private void get_chat_user_info(string chat_username)
    {
        
			string sql;
			sql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlText(chat_username) + "'";
			DbConn conn_static = new DbConn();
			DataSet ds;
			ds = conn_static.GetDataSet(sql, "menuTable");
			DataTable dt;
			dt = ds.Tables["menuTable"];
			
			if (dt != null && dt.Rows.Count>0)
			{
				chat_user_name = dt.Rows[0]["name"].ToString();
				chat_user_dept = dt.Rows[0]["userdept"].ToString();
				chat_user_position = dt.Rows[0]["post_name"].ToString();
			}
        
    }
    
    private void get100204()
    {
        DbConn conn = new DbConn();
			string sql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100204'";
			DataSet ds;
			ds = conn.GetDataSet(sql, "urlTable");
			DataTable dt;
			dt = ds.Tables["urlTable"];
			if (dt != null && dt.Rows.Count>0)
			{
				park_url = dt.Rows[0]["info_content_0"].ToString();
			}
    }
    
    /// <summary>
    /// Turns each anchor into a void(0) link whose onclick calls openWebPage, keeping the plain
    /// link text as its label. Anchors that weburl2wx recognises get its keyword. Others fall back
    /// to their data-href, and anchors with neither are left as they are.
    /// </summary>
    private string replaceATag(string content)
    {
        string result = "";
        Regex reg_a = new Regex("<a.*?>.*?</a>", RegexOptions.IgnoreCase);  //定义正则表达式用来匹配 a 标签
			Regex tagReg = new Regex("</?a.*?>", RegexOptions.IgnoreCase);
		MatchCollection Matches_a = reg_a.Matches(content);
		foreach (Match match_a in Matches_a)
		{
			string link = "";
			string tagText = "";
			string sub_ahtml = match_a.Value;
			string sub_afinalhtml = "";
			// tagReg strips the opening and closing a tags, so "<a href=\"x\">Report</a>" leaves
			// "Report".
			link = tagReg.Replace(sub_ahtml, "");
			tagText = sub_ahtml.Replace("<a href=\"", "");
			Regex tagReg_two = new Regex("\".*?</a>", RegexOptions.IgnoreCase);
			tagText = tagReg_two.Replace(tagText, "");
			string web_url = weburl2wx(sub_ahtml);
			// weburl2wx may set weburl2wx_args as a side effect; the value becomes an optional
			// third openWebPage argument and is cleared at once, so it cannot carry over to the
			// next anchor.
			string web_url_args = (weburl2wx_args != "")?(",'" + weburl2wx_args + "'"):"";
			weburl2wx_args = "";
			sub_afinalhtml = "<a href=\"javascript:void(0);\" onclick=\"openWebPage('" + web_url + "','/mis/mb_app/app_login_web.asp'" + web_url_args + ")\">" + link + "</a>";
			if (web_url != "")
			{
				content = content.Replace(sub_ahtml, sub_afinalhtml);
			}
			else
			{
				string web_url_common = "";
				// Adding 12 skips ` data-href="` including its opening quote; the value ends at
				// the next space or, if there is none, at '>'.
				int i_data_href_begin_go = match_a.Value.ToString().IndexOf(" data-href=");
		                
				string hrefdatasrc_app_go = "";
		        if (i_data_href_begin_go > -1)
		        {
		                i_data_href_begin_go = i_data_href_begin_go + 12;
		            
		                int i_data_href_end_go = match_a.Value.ToString().IndexOf(" ", i_data_href_begin_go);
		                if (i_data_href_end_go < 0)
		                {
		                    i_data_href_end_go = match_a.Value.ToString().IndexOf(">", i_data_href_begin_go);
		                }
		            
		                hrefdatasrc_app_go = match_a.Value.ToString().Substring(i_data_href_begin_go, i_data_href_end_go - i_data_href_begin_go);
						hrefdatasrc_app_go = hrefdatasrc_app_go.Replace("'", "").Replace("\"", "");
	                    // The target URL is URL-encoded into a redirect_uri= argument. A
	                    // yyyyMMddHHmmss timestamp joined with the username is passed as both the
	                    // first and the fourth openWebPage argument.
	                    web_url_common = "redirect_uri=" + System.Web.HttpUtility.UrlEncode(hrefdatasrc_app_go);
	                    
	                    DateTime dt_now = DateTime.Now;
	                    string datetime_str = dt_now.ToString("yyyyMMddHHmmss");
	                    string web_url_time = datetime_str + username;
	                    sub_afinalhtml = "<a href=\"javascript:void(0);\" onclick=\"openWebPage('" + web_url_time + "','/mis/mb_app/app_login_web.asp','" + web_url_common + "','" + web_url_time + "')\">" + link + "</a>";
				        content = content.Replace(sub_ahtml, sub_afinalhtml);
		        }
                    
			}
			
		}
		result =  content;
		return result;
    }
    
    /// <summary>
    /// Maps an anchor's HTML to a keyword by the first path fragment it contains, checked in this
    /// order. It returns "" for null, empty or unrecognised input, and only the work-log branch
    /// sets weburl2wx_args.
    /// </summary>
    private string weburl2wx(string content)
    {
        string result = "";
		if (content + "CS" != "CS")
		{
			if (content.Contains("/work_report/"))
			{
				result = "work_report";
			}
			else if (content.Contains("/official_documents/"))
			{
				result = "offdoc_workflow_wxoa";
			}
			else if (content.Contains("/notice/"))
			{
				result = "notice_list";
			}
			else if (content.Contains("/workflow_look.asp"))
			{
				result = "workflow_look";
			}
			else if (content.Contains("/work_liaison/"))
			{
				result = "work_liaison_list";
			}
			else if (content.Contains("/meeting/"))
			{
				result = "meeting_list";
			}
			else if (content.Contains("/overtrue_improving/"))
			{
				result = "overtrue_list";
			}
			else if (content.Contains("/work_log_my.aspx") || content.Contains("/day_work_report/"))
			{
				// Takes the query from the first '?' up to the next single quote and re-encodes
				// it. For example, "?username=a&id=5'" becomes "visitor..a??id..5" and is stored
				// as "extra=visitor..a??id..5". With no closing quote the argument is just
				// "extra=".
				int i_works = content.IndexOf("?");
				int i_worke = (i_works > -1) ? content.IndexOf("'", i_works) : -1;
				string works = (i_worke > i_works) ? content.Substring(i_works, i_worke - i_works) : "";
				string tempData;
				char[] MyChar = { '?' };
				tempData = works.Trim(MyChar);
				tempData = tempData.Replace("username=", "visitor=");
				tempData = tempData.Replace("&", "??");
				tempData = tempData.Replace("=", "..");
				weburl2wx_args = "extra=" + tempData;
				result = "work_log_reply";
			}
			else if (content.Contains("/personal_memo/"))
			{
				result = "memo_list";
			}
			else if (content.Contains("/business_trace_mangement/"))
			{
				result = "business_list";
			}
			else if (content.Contains("/car_management/"))
			{
				result = "car_list";
			}
			else if (content.Contains("/booksource_management/"))
			{
				result = "resource_info";
			}
			else if (content.Contains("/hmail/"))
			{
				result = "listemail";
			}
		}
		return result;
    }
    
    /// <summary>
    /// Returns the bracketed label for the first face file found in the tag, or the input
    /// unchanged, which is how get_history detects a recognised emoticon. The leading slash and
    /// ".gif" keep "/face1.gif" from matching "/face10.gif".
    /// </summary>
    private string convertToAppFace(string str)
    {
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

    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    /// <summary>
    /// Filtered username parameter set in ProcessRequest; get_history, its SQL conditions and
    /// replaceATag all read it.
    /// </summary>
    protected string username = "";
    protected string chat_username = "";
    /// <summary>
    /// Request host set in ProcessRequest; it prefixes every absolute URL built in get_history.
    /// </summary>
    protected string park_url = "";
    /// <summary>
    /// Extra result written by weburl2wx and consumed and reset by replaceATag for each anchor.
    /// </summary>
    protected string weburl2wx_args = "";
}
