/*
 * Calls the WeChat official-account HTTP API to fetch and cache the access token and the jsapi
 * ticket, send template messages and turn an OAuth code into an openid. The token and the ticket
 * are cached in table all_personal_value as value@@expires_in@@creation time, under info_codes
 * T100123 and T100125. A cached value is reused until it is 7000 seconds old. The three Send
 * methods read CorpID, Secret and template id from the all_around_information row with interid
 * 100236, get a token through GetAccessToken, post a JSON body with HttpPost and read errmsg from
 * the reply with GetJsonValue. GetJsapi_Ticket does not fetch a token itself, so its caller must
 * pass one, for example from GetAccessToken.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;
using DbConnNameSpace;
namespace WeixinfuwuNameSpace
{
    public class Weixinfuwu
    {
        // WeChat's API is reached at the address of appSettings WeixinApiUrl (Web.config).
        private static string WeixinApiUrl
        {
            get { return (System.Configuration.ConfigurationManager.AppSettings["WeixinApiUrl"] ?? "").TrimEnd('/'); }
        }

        public Weixinfuwu()
        { }
        /// <summary>
        /// 获取微信服务号的access_token
        /// </summary>
        /// <returns></returns>
        public string GetAccessToken(string weinxin_CorpID, string weixin_Secret)
        {
            // Returns the cached token while the T100123 row is fresh; otherwise it asks WeChat
            // for a new one and writes it back. An empty result means no token could be obtained.
            string mytoken = "";
            string sql = "";
            DbConn myconn = new DbConn();
            string mytokeninfo = "";
            // The cached T_value has the form token@@expires_in@@creation time, as written further
            // down. Only the first row found is used.
            string sql_weixintoken = "SELECT T_value FROM all_personal_value WHERE info_code='T100123'";
            System.Data.DataSet ds_weixintoken = myconn.GetDataSet(sql_weixintoken, "personTable");
            System.Data.DataTable table1_weixintoken = ds_weixintoken.Tables["personTable"];
            if (table1_weixintoken != null && table1_weixintoken.Rows.Count > 0)
            {
                mytokeninfo = table1_weixintoken.Rows[0]["T_value"].ToString();
            }
            // Appending CS and comparing tests for a non-null, non-empty string, since null + "CS"
            // is also "CS". An empty or missing value goes straight to a fresh fetch.
            if (mytokeninfo + "CS" != "CS")
            {
                // The value must hold at least three @@-separated parts; with fewer, the index
                // reads that follow throw.
                string[] myarray = System.Text.RegularExpressions.Regex.Split(mytokeninfo, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                //下面是自动更新token
                string newtoken = myarray[0];
                string newexpires_in = myarray[1];
                string newcreate_time = myarray[2];
                int isupdatetoken = 0;
                if (newtoken + "CS" == "CS" || newexpires_in + "CS" == "CS" || newcreate_time + "CS" == "CS")
                {
                    isupdatetoken = 1;
                }
                else
                {
                    // Age is measured from the stored creation time. A day and two hours both
                    // exceed 7000 seconds, so the 7000-second test decides every case: a token
                    // created 6600 s ago is reused, one created 7200 s ago is refreshed, and a
                    // creation time in the future counts as fresh.
                    DateTime nowdt = System.DateTime.Now;
                    // The creation time was written in DateTime.Now's default text form, and it is
                    // parsed back with the same current culture. Text that does not parse throws
                    // FormatException.
                    DateTime newdt = System.Convert.ToDateTime(newcreate_time);
                    TimeSpan tsnew = nowdt - newdt;
                    if (tsnew.TotalDays > 1)
                    {
                        isupdatetoken = 1;
                    }
                    else if (tsnew.TotalHours > 2)
                    {
                        isupdatetoken = 1;
                    }
                    else if (tsnew.TotalSeconds > 7000)
                    {
                        isupdatetoken = 1;
                    }
                    else
                    {
                        isupdatetoken = 0;
                    }
                }
                if (isupdatetoken == 0)
                {
                    // A fresh cached token is returned without any HTTP call.
                    mytoken = newtoken;
                }
                else
                {
                    //获取微信中的token和expires_in
                    string myResult = ""; //返回结果 
                    string expires_in = "";
                    // This refresh path serves a stale or incomplete cache entry. The row is known
                    // to exist here, so it is always updated, never inserted.
                    string TokenUrl = WeixinApiUrl + "/cgi-bin/token?grant_type=client_credential&appid=" + weinxin_CorpID + "&secret=" + weixin_Secret;
                    myResult = Weixinfuwu.HttpGet(TokenUrl, "GET");
                    // If WeChat gives no reply, mytoken stays empty and the old cache row is left
                    // as it was. A reply without access_token is still stored with an empty first
                    // part, which forces a refresh on the next call.
                    if (myResult + "CS" != "CS")
                    {
                        string token = GetJsonValue(myResult, "access_token");
                        mytoken = token;
                        expires_in = GetJsonValue(myResult, "expires_in");
                        string value = token + "@@" + expires_in + "@@" + DateTime.Now;
                        // Single quotes are doubled so the value fits inside the SQL string
                        // literal.
                        sql = "update all_personal_value set T_value='" + value.Replace("'", "''") + "' WHERE info_code='T100123';";
                        int item = myconn.ExecSQL(sql);
                    }

                }
            }
            else
            {
                //获取微信中的token和expires_in
                string myResult = "";
                string expires_in = "";
                string TokenUrl = WeixinApiUrl + "/cgi-bin/token?grant_type=client_credential&appid=" + weinxin_CorpID + "&secret=" + weixin_Secret;
                myResult = Weixinfuwu.HttpGet(TokenUrl, "GET");
                if (myResult + "CS" != "CS")
                {
                    string token = GetJsonValue(myResult, "access_token");
                    mytoken = token;
                    expires_in = GetJsonValue(myResult, "expires_in");
                    string value = token + "@@" + expires_in + "@@" + DateTime.Now;
                    // This branch also runs when the row exists but its T_value is empty; then
                    // that row is updated, otherwise a row is inserted under username 'admin'.
                    if (table1_weixintoken != null && table1_weixintoken.Rows.Count > 0)
                    {
                        sql = "update all_personal_value set T_value='" + value.Replace("'", "''") + "' WHERE info_code='T100123';";
                    }
                    else
                    {
                        sql = "insert into all_personal_value (info_code,username,T_value) values ('T100123','admin','" + value.Replace("'", "''") + "');";
                    }
                    int item = myconn.ExecSQL(sql);
                }
            }
            return mytoken;
        }
        /// <summary>
        /// HTTP请求
        /// </summary>
        /// <param name="Url">请求地址</param>
        /// <param name="method">POST/GET</param>
        /// <returns></returns>
        public static string HttpGet(string Url, string method)
        {
            // Performs a GET on Url and returns the body decoded as UTF-8, or null when anything
            // fails.
            HttpWebResponse response = null;
            Stream stream = null;
            StreamReader sr = null;
            // DefaultConnectionLimit is process-wide and applies to ServicePoints created after it
            // is set, so this line affects outgoing connections across the whole application.
            ServicePointManager.DefaultConnectionLimit = 24;
            try
            {
                // The validation callback is a single static slot for the process. Each call
                // installs CheckValidationResult again, replacing any callback set elsewhere.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";
                // GetResponse throws a WebException for error status codes such as 404 or 500.
                // Those end in the catch and give null, just like network failures.
                response = (HttpWebResponse)request.GetResponse();
                stream = response.GetResponseStream();
                sr = new StreamReader(stream, Encoding.UTF8);
                // Returning from inside try still runs the finally block, which closes the reader,
                // the stream and the response.
                return sr.ReadToEnd();
            }
            catch (System.Exception ex)
            {
                return null;

            }
            finally
            {
                // Each object is closed only if it was created, so a failure partway through
                // closes just what exists.
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // A server certificate is accepted only when .NET found no name mismatch, chain error
            // or missing certificate.
            return errors == SslPolicyErrors.None;
        }
        /// <summary>
        /// HTTP Post请求 
        /// </summary>
        /// <param name="posturl">请求url</param>
        /// <param name="postData">请求参数</param>
        /// <returns></returns>
        public string HttpPost(string posturl, string postData)
        {
            // Posts postData as the UTF-8 request body and returns the response text, or an empty
            // string when anything fails.
            Stream outstream = null;
            Stream instream = null;
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            Encoding encoding = Encoding.UTF8;
            // ContentLength must be the byte count, not the character count. For example, one
            // Chinese character plus 10 ASCII characters is 11 characters but 13 bytes in UTF-8.
            byte[] data = encoding.GetBytes(postData);
            ServicePointManager.DefaultConnectionLimit = 24;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(posturl) as HttpWebRequest;
                // A new cookie container on each call means no cookies carry over between posts.
                // Redirects are followed.
                CookieContainer cookieContainer = new CookieContainer();
                request.CookieContainer = cookieContainer;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                outstream = request.GetRequestStream();
                outstream.Write(data, 0, data.Length);
                // The request stream is closed before GetResponse so the body is finished before
                // the reply is awaited.
                outstream.Close();
                response = request.GetResponse() as HttpWebResponse;
                instream = response.GetResponseStream();
                sr = new StreamReader(instream, encoding);
                string content = sr.ReadToEnd();
                string err = string.Empty;
                return content;
            }
            catch (Exception ex)
            {
                string err = ex.Message;
                // Returns an empty string, not null as HttpGet does; the callers' emptiness tests
                // treat both as no reply.
                return string.Empty;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (instream != null)
                {
                    instream.Close();
                    instream.Dispose();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// 从Json串中获取属性的值
        /// </summary>
        /// <param name="jsonStr">Json字符串</param>
        /// <param name="key">属性名</param>
        /// <returns></returns>
        public static string GetJsonValue(string jsonStr, string key)
        {
            // Searches for the quoted key as plain text, and the first match anywhere wins.
            // Example: for {"access_token":"ABC","expires_in":7200} and key access_token, the
            // quoted key starts at 1 and is 14 long, so index is 16, the value's opening quote.
            // The next comma is at 21, so the slice is "ABC", which trims to ABC. For expires_in
            // no comma follows, so the slice ends at } and gives 7200.
            string value = string.Empty;
            if (!string.IsNullOrEmpty(jsonStr))
            {
                // Quotes on the key are removed and then added back, so access_token and
                // "access_token" search for the same text.
                key = "\"" + key.Trim('"') + "\"";
                int index = jsonStr.IndexOf(key) + key.Length + 1;
                // A missing key makes IndexOf return -1, which leaves index at key.Length, below
                // the bound, so the value stays empty. A key at position 0 is also rejected, which
                // cannot happen once the text starts with {.
                if (index > key.Length + 1)
                {
                    //先找到第一个逗号
                    int first = jsonStr.IndexOf(',', index);

                    //如果没有逗号，则找第一个}
                    if (first == -1) { first = jsonStr.IndexOf('}', index); };

                    value = jsonStr.Substring(index, first - index);
                    // Trimming drops surrounding double quotes, single quotes and spaces, such as
                    // the space in "key": "v".
                    value = value.Trim(new char[] { '"', ' ', '\'' });
                }
            }
            return value;
        }
        /// <summary>
        /// 微信发送消息
        /// </summary>
        /// <param name="send_info_frist"></param>
        /// <param name="send_info_second"></param>
        /// <param name="open_id"></param>
        /// <param name="open_url"></param>
        /// <returns></returns>
        public string SendWexinMsg(string send_info_frist, string send_info_second, string open_id, string open_url)
        {
            // Reads CorpID@@Secret@@template_id from info_content_0 of interid 100236. Returns
            // "发送成功！" only when WeChat answers errmsg "ok". Failures are reported by writing text
            // into the current response.
            string re_info = "";
            DbConn myconn = new DbConn();
            string msqsql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
            System.Data.DataSet msq_ds = myconn.GetDataSet(msqsql, "msgTable");
            System.Data.DataTable msq_tb = msq_ds.Tables["msgTable"];
            if (msq_tb != null && msq_tb.Rows.Count > 0)
            {
                string info_content_0 = msq_tb.Rows[0]["info_content_0"].ToString();
                if (info_content_0 + "CS" != "CS")
                {
                    // info_content_0 must hold CorpID@@Secret@@template id; with fewer parts, the
                    // index reads throw.
                    string[] myarray = System.Text.RegularExpressions.Regex.Split(info_content_0, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    string wx_CorpID = myarray[0];//CorpID
                    string wx_Secret = myarray[1];//Secret
                    string template_id = myarray[2];
                    // The token is obtained, and may be refreshed and stored, before template id
                    // and open_id are checked, even when nothing is then sent.
                    string token = GetAccessToken(wx_CorpID, wx_Secret);
                    //得到消息模板的id
                    string template_id_new = template_id;
                    // With no template id or no open_id, nothing is posted, nothing is written to
                    // the response and the empty result is returned.
                    if (template_id_new + "CS" != "CS" && open_id + "CS" != "CS")
                    {
                        // The texts are escaped as JSON string content before going into the body.
                        string jsondata = "{\"touser\":\"" + open_id + "\",\"template_id\":\"" + template_id_new + "\",\"url\":\"" + open_url + "\",\"topcolor\":\"#FF0000\",";
                        //消息体
                        string jsonbody = "\"data\":{\"first\": {\"value\":\"你有新的消息，请点击查看！\",\"color\":\"#173177\"},\"keyword1\":{\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_frist) + "\",\"color\":\"#173177\"},\"keyword2\": {\"value\":\"" + DateTime.Now.ToString("yyyy年MM月dd日") + "\",\"color\":\"#173177\"},\"remark\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_second) + "\",\"color\":\"#173177\"}}}";
                        // The header text ends with a comma and leaves the root object open. The
                        // body adds the data object, whose first item is fixed text and whose
                        // keyword2 is today's date, and its last three braces close remark, data
                        // and the root.
                        jsondata = jsondata + jsonbody;
                        string SendMesUrl = WeixinApiUrl + "/cgi-bin/message/template/send?access_token=" + token;
                        string re = HttpPost(SendMesUrl, jsondata);
                        // An empty or null reply from HttpPost leaves the result empty and writes
                        // nothing to the response.
                        if (re + "CS" != "CS")
                        {
                            // Only errmsg decides the outcome. An exact ok is success; anything
                            // else, including a missing field, is a failure.
                            string errcode = GetJsonValue(re, "errmsg");
                            if (errcode + "CS" != "okCS")
                            {
                                HttpContext.Current.Response.Write("微信模板消息发送失败，请重试！");
                            }
                            else
                            {
                                re_info = "发送成功！";
                            }

                        }
                    }
                }
            }
            else
            {
                // Reached only when no settings row exists. An existing row with an empty
                // info_content_0 returns an empty string without writing anything.
                HttpContext.Current.Response.Write("微信服务号的100236全局设置错误！");
            }
            return re_info;
        }
        /// <summary>
        /// 微信发送消息
        /// </summary>
        /// <param name="send_info_frist"></param>
        /// <param name="send_info_keyword1"></param>
        /// <param name="send_info_keyword2"></param>
        /// <param name="send_info_keyword3"></param>
        /// <param name="send_info_remark"></param>
        /// <param name="open_id"></param>
        /// <param name="open_url"></param>
        /// <returns></returns>
        public string SendWexinMsgNew(string send_info_frist, string send_info_keyword1, string send_info_keyword2, string send_info_keyword3, string send_info_remark, string open_id, string open_url)
        {
            // Return codes: "0" when WeChat accepted the message, and also when nothing was sent
            // (empty template id or open_id). "1" when the post got no reply or WeChat answered
            // with errmsg other than "ok". "2" when the settings row is missing.
            string re_info = "0";
            DbConn myconn = new DbConn();
            string msqsql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
            System.Data.DataSet msq_ds = myconn.GetDataSet(msqsql, "msgTable");
            System.Data.DataTable msq_tb = msq_ds.Tables["msgTable"];
            if (msq_tb != null && msq_tb.Rows.Count > 0)
            {
                string info_content_0 = msq_tb.Rows[0]["info_content_0"].ToString();
                // An empty info_content_0 skips everything and keeps the result "0", the same code
                // as a successful send.
                if (info_content_0 + "CS" != "CS")
                {
                    string[] myarray = System.Text.RegularExpressions.Regex.Split(info_content_0, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    string wx_CorpID = myarray[0];
                    string wx_Secret = myarray[1];
                    string template_id = myarray[2];
                    // As in SendWexinMsg, the token is fetched before the template id and open_id
                    // checks.
                    string token = GetAccessToken(wx_CorpID, wx_Secret);
                    //得到消息模板的id
                    string template_id_new = template_id;
                    if (template_id_new + "CS" != "CS" && open_id + "CS" != "CS")
                    {
                        string jsondata = "{\"touser\":\"" + open_id + "\",\"template_id\":\"" + template_id_new + "\",\"url\":\"" + open_url + "\",\"topcolor\":\"#FF0000\",";
                        //消息体
                        string jsonbody = "\"data\":{\"first\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_frist) + "\",\"color\":\"#173177\"},\"keyword1\":{\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_keyword1) + "\",\"color\":\"#173177\"},\"keyword2\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_keyword2) + "\",\"color\":\"#173177\"},\"keyword3\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_keyword3) + "\",\"color\":\"#173177\"},\"remark\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_remark) + "\",\"color\":\"#173177\"}}}";
                        // All five fields, including first, come from the caller and are escaped
                        // with JavaScriptStringEncode. This body has a keyword3 entry, unlike
                        // SendWexinMsgNew2.
                        jsondata = jsondata + jsonbody;
                        string SendMesUrl = WeixinApiUrl + "/cgi-bin/message/template/send?access_token=" + token;
                        string re = HttpPost(SendMesUrl, jsondata);
                        if (re + "CS" != "CS")
                        {
                            // A reply without errmsg also counts as an error and gives "1".
                            string errcode = GetJsonValue(re, "errmsg");
                            if (errcode + "CS" != "okCS")
                            {
                                re_info = "1";
                            }

                        }
                        else
                        {
                            // HttpPost returns an empty string on any exception, so network
                            // failures and HTTP error statuses both end here.
                            re_info = "1";
                        }
                    }
                }
            }
            else
            {
                re_info = "2";
            }
            return re_info;
        }
        /// <summary>
        /// 微信发送消息
        /// </summary>
        /// <param name="send_info_frist"></param>
        /// <param name="send_info_keyword1"></param>
        /// <param name="send_info_keyword2"></param>
        /// <param name="send_info_remark"></param>
        /// <param name="open_id"></param>
        /// <param name="open_url"></param>
        /// <returns></returns>
        public string SendWexinMsgNew2(string send_info_frist, string send_info_keyword1, string send_info_keyword2, string send_info_remark, string open_id, string open_url)
        {
            // Same return codes as SendWexinMsgNew: "0" sent or skipped, "1" no reply or WeChat
            // error, "2" no settings row.
            string re_info = "0";
            DbConn myconn = new DbConn();
            string msqsql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
            System.Data.DataSet msq_ds = myconn.GetDataSet(msqsql, "msgTable");
            System.Data.DataTable msq_tb = msq_ds.Tables["msgTable"];
            if (msq_tb != null && msq_tb.Rows.Count > 0)
            {
                string info_content_0 = msq_tb.Rows[0]["info_content_0"].ToString();
                // An empty info_content_0 skips the send and still returns "0".
                if (info_content_0 + "CS" != "CS")
                {
                    string[] myarray = System.Text.RegularExpressions.Regex.Split(info_content_0, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    string wx_CorpID = myarray[0];
                    string wx_Secret = myarray[1];
                    string template_id = myarray[2];
                    // The token is obtained before the template id and open_id checks, as in the
                    // other Send methods.
                    string token = GetAccessToken(wx_CorpID, wx_Secret);
                    //得到消息模板的id
                    string template_id_new = template_id;
                    if (template_id_new + "CS" != "CS" && open_id + "CS" != "CS")
                    {
                        string jsondata = "{\"touser\":\"" + open_id + "\",\"template_id\":\"" + template_id_new + "\",\"url\":\"" + open_url + "\",\"topcolor\":\"#FF0000\",";
                        //消息体
                        string jsonbody = "\"data\":{\"first\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_frist) + "\",\"color\":\"#173177\"},\"keyword1\":{\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_keyword1) + "\",\"color\":\"#173177\"},\"keyword2\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_keyword2) + "\",\"color\":\"#173177\"},\"remark\": {\"value\":\"" + HttpUtility.JavaScriptStringEncode(send_info_remark) + "\",\"color\":\"#173177\"}}}";
                        // The caller's first, keyword1, keyword2 and remark fill the data object.
                        // There is no keyword3 entry here.
                        jsondata = jsondata + jsonbody;
                        string SendMesUrl = WeixinApiUrl + "/cgi-bin/message/template/send?access_token=" + token;
                        string re = HttpPost(SendMesUrl, jsondata);
                        if (re + "CS" != "CS")
                        {
                            string errcode = GetJsonValue(re, "errmsg");
                            // A missing errmsg counts as an error, just as a value other than ok
                            // does.
                            if (errcode + "CS" != "okCS")
                            {
                                re_info = "1";
                            }

                        }
                        else
                        {
                            // No reply from HttpPost, including any exception inside it, gives
                            // "1".
                            re_info = "1";
                        }
                    }
                }
            }
            else
            {
                re_info = "2";
            }
            return re_info;
        }

        /// <summary>
        /// 得到openid
        /// </summary>
        /// <param name="weinxin_CorpID"></param>
        /// <param name="weixin_Secret"></param>
        /// <param name="weixin_code"></param>
        /// <returns></returns>
        public string GetWebOpenid(string weinxin_CorpID, string weixin_Secret, string weixin_code)
        {
            string myopenid = "";
            // Exchanges a web OAuth code for the user's openid through the sns/oauth2/access_token
            // endpoint. Only the openid field is read from the reply.
            string myTokenUrl = WeixinApiUrl + "/sns/oauth2/access_token?appid=" + weinxin_CorpID + "&secret=" + weixin_Secret + "&code=" + weixin_code + "&grant_type=authorization_code";
            string myResult = HttpGet(myTokenUrl, "GET");
            if (myResult + "CS" != "CS")
            {
                // A reply without openid gives an empty string through GetJsonValue, the same
                // result as no reply at all.
                myopenid = GetJsonValue(myResult, "openid");
            }
            return myopenid;
        }
        /// <summary>
        /// 获取jsapi_ticket
        /// </summary>
        /// <returns></returns>
        public string GetJsapi_Ticket(string ACCESS_TOKEN)
        {
            // Uses the same caching scheme as GetAccessToken, applied to the jsapi ticket under
            // info_code T100125. A stored ticket younger than 7000 seconds is reused; otherwise a
            // new one is requested with the given access token and stored.
            string myjsapi_ticket = "";
            string sql = "";
            DbConn myconn = new DbConn();
            string jsapi_tickettokeninfo = "";
            string sql_weixintoken = "SELECT T_value FROM all_personal_value WHERE info_code='T100125'";
            System.Data.DataSet ds_weixintoken = myconn.GetDataSet(sql_weixintoken, "personTable");
            System.Data.DataTable table1_weixintoken = ds_weixintoken.Tables["personTable"];
            if (table1_weixintoken != null && table1_weixintoken.Rows.Count > 0)
            {
                jsapi_tickettokeninfo = table1_weixintoken.Rows[0]["T_value"].ToString();
            }
            if (jsapi_tickettokeninfo + "CS" != "CS")
            {
                // The value needs three @@-separated parts, as written below; with fewer, the
                // index reads throw.
                string[] myarray = System.Text.RegularExpressions.Regex.Split(jsapi_tickettokeninfo, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                //下面是自动更新jsapi_ticket
                string newjsapi_ticket = myarray[0];
                string newexpires_in = myarray[1];
                string newcreate_time = myarray[2];
                int isupdatetoken = 0;
                if (newjsapi_ticket + "CS" == "CS" || newexpires_in + "CS" == "CS" || newcreate_time + "CS" == "CS")
                {
                    isupdatetoken = 1;
                }
                else
                {
                    DateTime nowdt = System.DateTime.Now;
                    DateTime newdt = System.Convert.ToDateTime(newcreate_time);
                    TimeSpan tsnew = nowdt - newdt;
                    // The same age rule applies as for the token: 7000 seconds decide, so a ticket
                    // stored 3600 s ago is reused.
                    if (tsnew.TotalDays > 1)
                    {
                        isupdatetoken = 1;
                    }
                    else if (tsnew.TotalHours > 2)
                    {
                        isupdatetoken = 1;
                    }
                    else if (tsnew.TotalSeconds > 7000)
                    {
                        isupdatetoken = 1;
                    }
                    else
                    {
                        isupdatetoken = 0;
                    }
                }
                if (isupdatetoken == 0)
                {
                    myjsapi_ticket = newjsapi_ticket;
                }
                else
                {
                    //获取微信中的jsapi_ticket和expires_in
                    string myResult = ""; //返回结果 
                    string expires_in = "";
                    // ACCESS_TOKEN is used exactly as passed. A reply without a ticket field is
                    // still written with an empty first part, which makes the next call fetch
                    // again.
                    string TokenUrl = WeixinApiUrl + "/cgi-bin/ticket/getticket?access_token=" + ACCESS_TOKEN + "&type=jsapi";
                    myResult = Weixinfuwu.HttpGet(TokenUrl, "GET");
                    // No reply leaves the result empty and the cache row untouched.
                    if (myResult + "CS" != "CS")
                    {
                        string jsapi_ticket = GetJsonValue(myResult, "ticket");
                        myjsapi_ticket = jsapi_ticket;
                        expires_in = GetJsonValue(myResult, "expires_in");
                        string value = jsapi_ticket + "@@" + expires_in + "@@" + DateTime.Now;
                        sql = "update all_personal_value set T_value='" + value.Replace("'", "''") + "' WHERE info_code='T100125';";
                        int item = myconn.ExecSQL(sql);
                    }

                }
            }
            else
            {
                //获取微信中的jsapi_ticket和expires_in
                string myResult = "";
                string expires_in = "";
                string TokenUrl = WeixinApiUrl + "/cgi-bin/ticket/getticket?access_token=" + ACCESS_TOKEN + "&type=jsapi";
                myResult = Weixinfuwu.HttpGet(TokenUrl, "GET");
                if (myResult + "CS" != "CS")
                {
                    string jsapi_ticket = GetJsonValue(myResult, "ticket");
                    myjsapi_ticket = jsapi_ticket;
                    expires_in = GetJsonValue(myResult, "expires_in");
                    string value = jsapi_ticket + "@@" + expires_in + "@@" + DateTime.Now;
                    if (table1_weixintoken != null && table1_weixintoken.Rows.Count > 0)
                    {
                        sql = "update all_personal_value set T_value='" + value.Replace("'", "''") + "' WHERE info_code='T100125';";
                    }
                    else
                    {
                        // A row is inserted only when no T100125 row existed at all; an existing
                        // row with an empty T_value is updated instead.
                        sql = "insert into all_personal_value (info_code,username,T_value) values ('T100125','admin','" + value.Replace("'", "''") + "');";
                    }
                    int item = myconn.ExecSQL(sql);
                }
            }
            return myjsapi_ticket;
        }
    }
}
