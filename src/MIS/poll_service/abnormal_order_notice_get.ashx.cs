/*
 * Accepts abnormal-event reports over HTTP, gated by an hourly SHA1 token shared with the sender,
 * and fans each accepted report out to five staff inboxes and a push list. The request passes the
 * token check, then check_send_content compares it against suppression rules stored in the
 * database, and only a "0" result lets it through. For reports mentioning HTTP500, a URL is cut
 * out with GetValue and hashed into a unique code that links the inbox rows to one follow-up row.
 * All inserts and flag updates go to the database as one SQL batch, and push delivery is queued
 * afterward.
 */
using System;
using System.Web;
using DbConnNameSpace;
using HtmlToNtextNameSpace;
using ClearHtmlNamespace;
using send_wx_sms_Namespace;
using System.Data;

/// <summary>
///abnormal_order_notice_get 详细
/// </summary>
public class abnormal_order_notice_get : IHttpHandler
{
    // one secret with the sender (abnormal_order_notice_post): appSettings abnormal_notice_salt
    private static readonly string salt_value = System.Configuration.ConfigurationManager.AppSettings["abnormal_notice_salt"];

    /// <summary>
    /// Writes the success marker only when a report is accepted and stored; rejected tokens,
    /// suppressed reports and caught exceptions all leave the response body empty.
    /// </summary>
    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/html";
        #region 接收敏感验证码Start
        // Tokens are built for the previous, current and next UTC hour, so sender and receiver
        // clocks may differ by about an hour; at UTC hour 14 the codes for hours 13, 14 and 15 are
        // all accepted.
        string key = DateTime.UtcNow.AddHours(-1).ToString("yyyyMMddHH");
        // The hash input is "click" plus the ten-digit hour key plus the configured salt, and it
        // must match the sender's computation byte for byte.
        string md5_sz = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("click" + key + salt_value, "SHA1");
        md5_sz = md5_sz.ToUpper();
        string now_time = DateTime.UtcNow.ToString("yyyyMMddHH");
        string md5_now_sz = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("click" + now_time + salt_value, "SHA1");
        md5_now_sz = md5_now_sz.ToUpper();
        string next_time = DateTime.UtcNow.AddHours(1).ToString("yyyyMMddHH");
        string md5_next_sz = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile("click" + next_time + salt_value, "SHA1");
        md5_next_sz = md5_next_sz.ToUpper();
        string post_password = Common.FilterWord(System.Web.HttpContext.Current.Request["post_password"]);
        // An uppercase SHA1 hex string is 40 characters, so any input longer than 40 characters
        // ends the response before hashing comparisons happen.
        if ((post_password + "CS").Length > 42)
        {
            HttpContext.Current.Response.End();
        }
        #endregion 接收敏感验证码End
        // Appending "CS" to both sides lets a null post_password compare as plain "CS", which
        // never equals a hash plus "CS".
        if ((md5_sz + "CS" == post_password + "CS") || (md5_now_sz + "CS" == post_password + "CS") || (md5_next_sz + "CS" == post_password + "CS"))
        {
            try
            {
                string client_name = Common.FilterWord(System.Web.HttpContext.Current.Request["client_name"]);
                string abnormal_type = Common.FilterWord(System.Web.HttpContext.Current.Request["abnormal_type"]);
                string abnormal_content = Common.FilterWord(System.Web.HttpContext.Current.Request["abnormal_content"]);
                // A return of "0" means no suppression rule matched; "1" drops the report
                // silently.
                string send_content = check_send_content(abnormal_content, client_name, abnormal_type);
                if (send_content == "0")
                {
                    DbConn MyConn = new DbConn();


                    string abnormal_content_text = abnormal_content;
                    HtmlToNtext HtmlToNtext_1 = new HtmlToNtext();
                    ClearHtml ClearHtml_1 = new ClearHtml();
                    abnormal_content_text = HtmlToNtext_1.GetHtml(abnormal_content);
                    string abnormal_content_temp = abnormal_content_text;
                    //清除之前的HTML代码
                    abnormal_content_text = ClearHtml_1.GetClearHtml(abnormal_content_text);

                    string input_time = Common.FilterWord(System.Web.HttpContext.Current.Request["input_time"]);
                    string ip_info = Common.GetIp();
                    string unique_code = "";
                    string sql_follow_up = "";
                    // The raw HTML-to-text form is searched here, before ClearHtml runs, so the
                    // URL and File markers are still present.
                    if (abnormal_content_temp.IndexOf("HTTP500") > -1)
                    {
                        string abnormal_url = "";
                        if (abnormal_content_temp.IndexOf(".NET URL") > -1)
                        {
                            // GetValue returns the whole input when the markers are not found, so
                            // abnormal_url can end up as the full content.
                            abnormal_url = GetValue(abnormal_content_temp, ".NET URL：", ".NET Version：");
                        }
                        else
                        {
                            abnormal_url = GetValue(abnormal_content_temp, "URL：", "File：");
                        }
                        if (abnormal_url + "CS" == "CS")
                        {
                            Random ran = new Random();
                            unique_code = DateTime.Now.ToString("yyyyMMddHHmmss") + ran.Next(100, 999).ToString();
                        }
                        abnormal_url = abnormal_url.Replace(" ", "");
                        // Tag stripping and space removal make the same URL hash identically even
                        // if the report formatting differs.
                        abnormal_url = System.Text.RegularExpressions.Regex.Replace(abnormal_url, @"<[^>]*>", "");
                        abnormal_url = Common.Left(abnormal_url, 250);
                        string abnormal_url_rep = abnormal_url;
                        unique_code = abnormal_url;

                        // The SHA1 of the URL becomes the key shared by the msg rows and the
                        // follow-up row, so repeated errors on one URL group together.
                        unique_code = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(unique_code, "SHA1");

                        // IF NOT EXISTS keeps a single follow-up row per unique_code, created with
                        // follow_up_state 0.
                        sql_follow_up = "IF NOT EXISTS (select id from msg_abnormal_follow_up where unique_code='" + SqlText(unique_code) + "') insert into msg_abnormal_follow_up (unique_code,unique_url,follow_up_state,input_time) values ('" + SqlText(unique_code) + "','" + SqlText(abnormal_url_rep) + "',0,getdate());";

                    }
                    // The stored message keeps the original abnormal_content with its markup,
                    // while the push text below uses the cleaned version.
                    string msg_text = SqlText(input_time + "收到" + client_name + "[" + ip_info + "]的" + abnormal_type + "，其中：" + abnormal_content);
                    string sql_code = SqlText(unique_code);
                    // unique_code stays empty for non-HTTP500 reports, so those rows carry no link
                    // to a follow-up.
                    string sql = "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','staff_a','" + msg_text + "','0','" + sql_code + "');";
                    sql += "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','staff_b','" + msg_text + "','0','" + sql_code + "');";
                    sql += "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','staff_c','" + msg_text + "','0','" + sql_code + "');";
                    sql += "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','staff_d','" + msg_text + "','0','" + sql_code + "');";
                    sql += "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','staff_e','" + msg_text + "','0','" + sql_code + "');";


                    string sql1 = "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username='staff_a' or username='staff_b' or username='staff_c' or username='staff_d' or username='staff_e';";
                    // Inbox rows, unread flags and the optional follow-up insert run as one batch;
                    // sql_follow_up is empty unless the HTTP500 branch ran.
                    MyConn.ExecSQL(sql + sql1 + sql_follow_up);
                    string msgContent = "";
                    msgContent = "异常通知：收到" + client_name + "[" + ip_info + "]的" + abnormal_type + "，其中：" + abnormal_content_text;
                    send_wx_sms send_wx_sms_A = new send_wx_sms();
                    // The "newmsg$@$" prefix is passed along with the text, and the recipient list
                    // names staff_a through staff_d.
                    send_wx_sms_A.saveToPushlist("newmsg$@$" + msgContent, "staff_a,staff_b,staff_c,staff_d");
                    System.Web.HttpContext.Current.Response.Write(System.DateTime.Now.ToString() + "CALNEMEX-OK");
                }
            }
            catch (Exception v)
            {
                string tempDocPath = HttpContext.Current.Server.MapPath("~");
                // WriteAllText replaces the file, so only the most recent exception message and
                // stack trace are kept.
                System.IO.File.WriteAllText(tempDocPath.TrimEnd('\\') + @"\files\test2.txt", v.Message + "\n" + v.StackTrace, System.Text.Encoding.UTF8);
            }

        }

    }

    private static string SqlText(string value)
    {
        // Doubling single quotes keeps quoted text inside the SQL string literals it is
        // concatenated into; null passes through unchanged.
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// 查看是否需要发送
    /// </summary>
    private string check_send_content(string abnormal_content, string client_name, string abnormal_type)
    {
        // Starts at "0" (send) and only ever flips to "1", so the first matching rule suppresses
        // the report, whatever rows follow.
        string send_content = "0";
        DbConn MyConn = new DbConn();
        string sql_str = "SELECT * FROM all_personal_value WHERE info_code='M100590' or info_code='M100591' or info_code='M100592' order by info_code asc";//M100590不发送的abnormal_content|M100591不发送的客户名称|M100592不发送的abnormal_type,分"|"
        DataSet ds;
        DataTable dt;
        ds = MyConn.GetDataSet(sql_str, "all_infoTable");
        dt = ds.Tables["all_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int mydr = 0; mydr < dt.Rows.Count; mydr++)
            {
                string info_code = dt.Rows[mydr]["info_code"].ToString();
                string info_name = dt.Rows[mydr]["M_value"].ToString();
                // Rows with an empty M_value are skipped, so an unset rule suppresses nothing.
                if (info_name + "CS" != "CS")
                {
                    if (info_code == "M100590")
                    {
                        // Each '|' segment is a substring test; an empty segment, as from a
                        // trailing '|', matches everything because IndexOf of an empty string
                        // returns 0.
                        string[] strContent = info_name.Split('|');
                        for (int i = 0; i < strContent.Length; i++)
                        {
                            if (abnormal_content.IndexOf(strContent[i]) > -1)
                            {
                                send_content = "1";
                            }
                        }
                    }
                    if (info_code == "M100591")
                    {
                        string[] strContent = info_name.Split('|');
                        for (int i = 0; i < strContent.Length; i++)
                        {
                            if (client_name.IndexOf(strContent[i]) > -1)
                            {
                                send_content = "1";
                            }
                        }
                    }
                    if (info_code == "M100592")
                    {
                        string[] strContent = info_name.Split('|');
                        foreach (string strContenlet in strContent)
                        {
                            // A segment such as "Timeout&Warn" suppresses only when both "Timeout"
                            // and "Warn" occur in abnormal_type; segments without '&' are ignored
                            // here.
                            string[] strContenletin = strContenlet.Split('&');
                            if (strContenletin.Length > 1 && abnormal_type.IndexOf(strContenletin[0]) > -1 && abnormal_type.IndexOf(strContenletin[1]) > -1)
                            {
                                send_content = "1";
                            }
                        }
                    }
                }
            }
        }
        return send_content;
    }
    private string GetValue(string str, string s, string e)
    {
        string strOut = str;
        // s and e are put into the pattern unescaped, so a '.' in ".NET URL：" matches any
        // character; the lazy match stops at the first e after s, across line breaks.
        System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex("(?<=(" + s + "))[.\\s\\S]*?(?=(" + e + "))", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
        string statusMe = rg.Match(str).Value;
        // With "URL：/a.aspx File：x" and markers "URL：" and "File：", the match is "/a.aspx " and is
        // returned; an empty match returns str unchanged.
        if (statusMe + "CS" != "CS")
        {
            strOut = statusMe;
        }
        return strOut;
    }
    public bool IsReusable
    {
        get
        {
            // Returning false makes ASP.NET create a new handler instance for every request.
            return false;
        }
    }

}
