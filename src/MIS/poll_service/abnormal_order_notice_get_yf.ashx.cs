/*
 * Accepts an abnormal-event notice posted by another system, checks an hourly SHA1 token, and
 * sends the notice to a fixed set of user accounts. ProcessRequest accepts the token for any of
 * three hour windows. It then builds one SQL batch that inserts a msg row per recipient, raises
 * their new-message flags and, for HTTP500 notices, records a follow-up row keyed by a hash of the
 * failing URL. The same text then goes out through the Send_getui and send_wx_sms helpers.
 * GetValue extracts the URL between two markers, and SqlText doubles quotes for every value placed
 * inside SQL literals.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using static Common;
using DbConnNameSpace;
using HtmlToNtextNameSpace;
using ClearHtmlNamespace;
using Send_getuiNamespace;
using send_wx_sms_Namespace;

public class abnormal_order_notice_get_yf : IHttpHandler
{
    // one secret with the sender (abnormal_order_notice_post): appSettings abnormal_notice_salt
    private static readonly string salt_value = System.Configuration.ConfigurationManager.AppSettings["abnormal_notice_salt"];

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/html";//页面的编码格式应与它一致。 

        // Tokens for the previous, current and next UTC hour are all accepted, so a post made just
        // across an hour boundary, or by a sender whose clock is off by up to an hour, still
        // matches; at 14:20 UTC the three stamps end in 13, 14 and 15.
        DateTime t = DateTime.UtcNow;
        DateTime datetimeDelay = t.AddHours(-1);//-1小时
        string timenumberDelay = datetimeDelay.ToString("yyyyMMddHH");
        // The token is the uppercase hex SHA1 of "click", the hour stamp and the salt, so the
        // sender must build it the same way, in UTC.
        string pwddelay = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + timenumberDelay + salt_value, "SHA1");
        pwddelay = pwddelay.ToUpper();

        t = DateTime.UtcNow;
        string timenumber = t.ToString("yyyyMMddHH");
        string pwd = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + timenumber + salt_value, "SHA1");
        pwd = pwd.ToUpper();

        t = DateTime.UtcNow;
        DateTime datetimeMore = t.AddHours(1);//+1小时
        string timenumberMore = datetimeMore.ToString("yyyyMMddHH");
        string pwdMore = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + timenumberMore + salt_value, "SHA1");
        pwdMore = pwdMore.ToUpper();


        string post_password = Common.FilterWord(HttpContext.Current.Request["post_password"]);
        // A SHA1 hex digest is 40 characters, so any longer value ends the response at once;
        // appending "CS" keeps the length check working when the value is null.
        if ((post_password + "CS").Length > 42)
        {
            HttpContext.Current.Response.End();
        }
        // On a mismatch the code falls through with an empty response, so the caller gets no error
        // text.
        if (pwddelay + "CS" == post_password + "CS" || pwd + "CS" == post_password + "CS" || pwdMore + "CS" == post_password + "CS")
        {
            try
            {
                string client_name = Common.FilterWord(HttpContext.Current.Request["client_name"]);
                string abnormal_type = Common.FilterWord(HttpContext.Current.Request["abnormal_type"]);
                string abnormal_content = Common.FilterWord(HttpContext.Current.Request["abnormal_content"]);
                string input_time = Common.FilterWord(HttpContext.Current.Request["input_time"]);
                string client_ip = Common.FilterWord(HttpContext.Current.Request["client_ip"]);



                string unique_code_txt = "";//写入待办唯一值id
                string add_todo_sql = "";
                DbConnNameSpace.DbConn DbConnNameSpace_DbConn = new DbConnNameSpace.DbConn();

                HtmlToNtext obj = new HtmlToNtext();
                ClearHtml clear = new ClearHtml();
                string abnormal_content_send = abnormal_content;
                abnormal_content_send = obj.GetHtml(abnormal_content);
                // The converted text from before GetClearHtml is kept for the marker search below,
                // because the URL markers are looked for in that form; the cleared text is what
                // goes into the push messages.
                string abnormal_content_sendNotpre = abnormal_content_send;
                abnormal_content_send = clear.GetClearHtml(abnormal_content_send);


                // Only HTTP500 notices get a follow-up row; otherwise unique_code_txt and
                // add_todo_sql stay empty and the msg rows carry an empty unique_code.
                if (abnormal_content_sendNotpre.IndexOf("HTTP500") > -1)
                {
                    string abnormal_URL = "";
                    // Two notice layouts are handled: one labels the address ".NET URL：" and ends
                    // it at ".NET Version：", the other uses "URL：" and ends it at "File：".
                    if (abnormal_content_sendNotpre.IndexOf(".NET URL") > -1)
                    {
                        abnormal_URL = GetValue(abnormal_content_sendNotpre, ".NET URL：", ".NET Version：");
                    }
                    else
                    {
                        abnormal_URL = GetValue(abnormal_content_sendNotpre, "URL：", "File：");
                    }

                    abnormal_URL = abnormal_URL.Replace(" ", "");
                    abnormal_URL = Regex.Replace(abnormal_URL, @"<[^>]*>", "");
                    abnormal_URL = Common.Left(abnormal_URL, 250);
                    string abnormal_URL_unique_url = abnormal_URL;
                    unique_code_txt = abnormal_URL;
                    // Hashing the cleaned, shortened URL gives a fixed-length key, so repeated
                    // failures of the same page map to one follow-up row through the IF NOT EXISTS
                    // check.
                    unique_code_txt = FormsAuthentication.HashPasswordForStoringInConfigFile(unique_code_txt, "SHA1");
                    add_todo_sql = "IF NOT EXISTS (select id from msg_abnormal_follow_up where unique_code='" + unique_code_txt + "') insert into msg_abnormal_follow_up (unique_code,unique_url,follow_up_state,input_time) values ('" + unique_code_txt + "','" + SqlText(abnormal_URL_unique_url) + "',0,getdate());";

                }




                //------------------发送系统监控消息--------------------------------
                string msg = "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','monitor_a'" +
                    ",'" + SqlText(input_time) + "收到" + SqlText(client_name) + "[" + SqlText(client_ip) + "]的" + SqlText(abnormal_type) + "，其中：" + SqlText(abnormal_content) + "','0','" + unique_code_txt + "');";
                // Each recipient gets its own msg row with identical content; every value passes
                // through SqlText because it sits inside a quoted literal.
                msg = msg + "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','monitor_b'" +
                    ",'" + SqlText(input_time) + "收到" + SqlText(client_name) + "[" + SqlText(client_ip) + "]的" + SqlText(abnormal_type) + "，其中：" + SqlText(abnormal_content) + "','0','" + unique_code_txt + "');";
                msg = msg + "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','monitor_c'" +
                    ",'" + SqlText(input_time) + "收到" + SqlText(client_name) + "[" + SqlText(client_ip) + "]的" + SqlText(abnormal_type) + "，其中：" + SqlText(abnormal_content) + "','0','" + unique_code_txt + "');";
                msg = msg + "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','selnovia'" +
                    ",'" + SqlText(input_time) + "收到" + SqlText(client_name) + "[" + SqlText(client_ip) + "]的" + SqlText(abnormal_type) + "，其中：" + SqlText(abnormal_content) + "','0','" + unique_code_txt + "');";
                msg = msg + "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('admin','monitor_d'" +
                    ",'" + SqlText(input_time) + "收到" + SqlText(client_name) + "[" + SqlText(client_ip) + "]的" + SqlText(abnormal_type) + "，其中：" + SqlText(abnormal_content) + "','0','" + unique_code_txt + "');";
                string updateMsgState = "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username='monitor_a' or username='monitor_c' or username='selnovia' or username='monitor_d';";

                // The messages, the flag update and the follow-up row go to the database in a
                // single ExecSQL call, before any push is attempted.
                DbConnNameSpace_DbConn.ExecSQL(msg + updateMsgState + add_todo_sql);


                //------------------系统监控消息--------------------------------

                //------------------推送getui安灯推送--------------------------------
                Send_getui getuiObj = new Send_getui();
                string getui_content = "";
                getui_content = "异常通知：收到" + client_name + "[" + client_ip + "]"
                    + "的" + abnormal_type + "，其中：" + abnormal_content_send;
                // A push failure is written to the response, but the push-list step and the OK
                // reply still run.
                try
                {
                    getuiObj.send_notice("monitor_a,monitor_b,monitor_c,selnovia,monitor_d", getui_content);
                }
                catch (Exception ee)
                {
                    HttpContext.Current.Response.Write(ee.Message);
                }
                //------------------getui安灯推送--------------------------------


                //------------------推送微信公众号--------------------------------
                send_wx_sms obj_wx = new send_wx_sms();
                // The push list receives the same text as the push, prefixed with "newmsg$@$".
                obj_wx.saveToPushlist("newmsg$@$" + getui_content, "monitor_a,monitor_b,monitor_c,selnovia,monitor_d");
                //------------------推送微信公众号--------------------------------



                HttpContext.Current.Response.Write(DateTime.Now.ToString() + "CALNEMEX-OK");
            }
            catch (Exception ee)
            {
                // Any other failure overwrites files\test2.txt with the message and stack trace,
                // and the caller gets no OK text.
                System.IO.File.WriteAllText(HttpContext.Current.Server.MapPath("~").TrimEnd(new char[] { '\\' }) + "\\files\\test2.txt", ee.Message + "\n" + ee.StackTrace, System.Text.Encoding.UTF8);
            }
        }

    }

    public bool IsReusable
    {
        get
        {
            return false;
        }
    }


    /// <summary>
    /// Returns the text between the first occurrence of s and the next occurrence of e, or the
    /// whole input when nothing matches. s and e are used as regex patterns, so the "." in ".NET"
    /// matches any character. Example: "URL：/a.aspx File：x" with "URL：" and "File：" gives "/a.aspx
    /// ".
    /// </summary>
    private string GetValue(string str, string s, string e)
    {
        string result = str;

        Regex rg = new Regex("(?<=(" + s + "))[.\\s\\S]*?(?=(" + e + "))", RegexOptions.Multiline | RegexOptions.Singleline);
        str = rg.Match(str).Value;
        if (str + "CS" != "CS")
        {
            result = str;
        }
        return result;
    }

    /// <summary>
    /// Doubles single quotes, so it's becomes it''s inside a SQL literal; null is returned as is
    /// and concatenates as empty text.
    /// </summary>
    private static string SqlText(string value)
    {
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }
}
