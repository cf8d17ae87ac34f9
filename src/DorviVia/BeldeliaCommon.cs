/*
 * Wraps calls to the WeChat HTTP API for a web page: it fetches and caches an access token and a
 * jsapi ticket, sends template messages, and turns an OAuth code into an openid. The token and
 * ticket are cached in table all_personal_value as "value@@expires_in@@time" and reused while they
 * are at most 7000 seconds old. Otherwise HttpGet fetches a new one and the row is updated, or
 * inserted the first time. The send methods read "id@@secret@@template" from
 * all_around_information row 100236, get a token through GetAccessToken, build the JSON by
 * concatenation with JsonText escaping, post it with HttpPost and read errmsg with GetJsonValue.
 * Failures show up as text written to HttpContext.Current.Response or as return codes.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;
using System.Net.Security;
using DbConnNameSpace;
using System.Dynamic;
using Newtonsoft.Json;
namespace DorviVia
{
    /// <summary>
    /// Has no instance fields. Each method creates its own DbConn, so nothing carries over between
    /// calls except the process-wide ServicePointManager settings that HttpGet and HttpPost change.
    /// </summary>
    public class BeldeliaCommon
    {
        // WeChat's API is reached at the address of appSettings WeixinApiUrl (Web.config).
        private static string WeixinApiUrl
        {
            // The setting is read on every access. A trailing '/' is trimmed so that paths such as
            // "/cgi-bin/token" join with a single slash. A missing key gives "", and every URL
            // built from it is then a bare path.
            get { return (System.Configuration.ConfigurationManager.AppSettings["WeixinApiUrl"] ?? "").TrimEnd('/'); }
        }

        public BeldeliaCommon()
        {
        }

        /// <summary>
        /// 获取access_token的值
        /// </summary>
        /// <param name="weinxin_CorpID"></param>
        /// <param name="weixin_Secret"></param>
        /// <returns>access_token的值</returns>
        public string GetAccessToken(string weinxin_CorpID, string weixin_Secret)
        {
            // Returns the cached token when it is still fresh; otherwise it requests a new one and
            // saves it. The result is "" when no cached value is usable and the HTTP request
            // returns nothing.
            string access_token = "";

            DbConn dbConn = new DbConn();

            string strToken = "";
            //获取保存的access_token
            string selectSql = "SELECT T_value FROM all_personal_value WHERE info_code='T100123'";
            // Only the first row is read. With no matching row, strToken stays "" and control goes
            // to the branch that may insert.
            DataSet ds = dbConn.GetDataSet(selectSql, "personTable");
            DataTable dt = ds.Tables["personTable"];
            // The idiom x + "CS" != "CS" used throughout is true only for a non-empty string,
            // because null + "CS" is also "CS".
            if (dt != null && dt.Rows.Count > 0)
            {
                strToken = dt.Rows[0]["T_value"].ToString();
            }

            //判断access_token的值是否为空
            if (strToken + "CS" != "CS")
            {
                //判断是否过期
                string[] strTokens = Regex.Split(strToken, "@@", RegexOptions.IgnoreCase);
                // The cached value must contain at least two "@@" separators. With fewer, indexing
                // strTokens[1] or strTokens[2] throws IndexOutOfRangeException.
                string token = strTokens[0];
                string expires_in = strTokens[1];
                string getTokenTime = strTokens[2];
                int flag = 0;
                // Any empty segment, for example a token saved as "" after a failed refresh,
                // forces a new request.
                if (token + "CS" == "CS" || expires_in + "CS" == "CS" || getTokenTime + "CS" == "CS")
                {
                    flag = 1;
                }
                else
                {
                    DateTime now = DateTime.Now;
                    // The time was written with DateTime.Now's default string form and is parsed
                    // back with Convert.ToDateTime, so both steps use the current culture's date
                    // format.
                    DateTime oldDates = Convert.ToDateTime(getTokenTime);
                    TimeSpan ts = now - oldDates;
                    // The 7000-second test alone decides, because both the day and two-hour limits
                    // are larger. Saved at 10:00:00 and read at 11:57:00 gives 7020 s, which
                    // forces a refresh; at 11:56:00 it gives 6960 s, which keeps the token. A
                    // saved time later than now gives a negative span and keeps the token. The
                    // stored expires_in is only checked for being non-empty.
                    if (ts.TotalDays > 1)
                    {
                        flag = 1;
                    }
                    else if (ts.TotalHours > 2)
                    {
                        flag = 1;
                    }
                    else if (ts.TotalSeconds > 7000)
                    {
                        flag = 1;
                    }
                    else
                    {
                        flag = 0;
                    }
                }
                if (flag == 0)//在有效期
                {
                    access_token = token;
                }
                else
                {
                    // If HttpGet returns null, access_token stays "" rather than the old token,
                    // and nothing is saved.
                    string url = WeixinApiUrl + "/cgi-bin/token?grant_type=client_credential&appid=" + weinxin_CorpID + "&secret=" + weixin_Secret;
                    string strjson = HttpGet(url, "GET");
                    if (strjson + "CS" != "CS")
                    {
                        // A reply without access_token, such as an error body, yields "". That ""
                        // is still saved, so the next call refreshes again.
                        string access_token_new = GetJsonValue(strjson, "access_token");
                        access_token = access_token_new;
                        string expires_in_new = GetJsonValue(strjson, "expires_in");

                        //重新保存token
                        string tokenParam = access_token_new + "@@" + expires_in_new + "@@" + DateTime.Now;
                        // Only an update is needed here, because the row was just read. The single
                        // quotes in the value are doubled for the SQL literal.
                        string selectSQLform = "update all_personal_value set T_value='" + tokenParam.Replace("'", "''") + "' WHERE info_code='T100123';";
                        int iReplyMsg = dbConn.ExecSQL(selectSQLform);

                        // Any non-zero ExecSQL result writes an alert script to the current
                        // response, and this one also navigates the browser back. The new token is
                        // still returned.
                        if (iReplyMsg != 0)
                        {
                            HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('刷新access_token失败！');history.back();</script>");
                        }
                    }
                }
            }
            else
            {
                // Reached when no row exists or the stored value is empty.
                string url = WeixinApiUrl + "/cgi-bin/token?grant_type=client_credential&appid=" + weinxin_CorpID + "&secret=" + weixin_Secret;
                string strjson = HttpGet(url, "GET");
                if (strjson + "CS" != "CS")
                {
                    string access_token_new = GetJsonValue(strjson, "access_token");
                    access_token = access_token_new;
                    string expires_in_new = GetJsonValue(strjson, "expires_in");

                    //保存token
                    string tokenParam = access_token_new + "@@" + expires_in_new + "@@" + DateTime.Now;
                    string selectSQLform = "insert into all_personal_value (info_code,username,T_value) values ('T100123','admin','" + tokenParam.Replace("'", "''") + "');";
                    // Inserts a row under user 'admin' only when none was found. An existing row
                    // with an empty value is updated instead, so a second T100123 row is not
                    // added.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        selectSQLform = "update all_personal_value set T_value='" + tokenParam.Replace("'", "''") + "' WHERE info_code='T100123';";
                    }
                    int iReplyMsg = dbConn.ExecSQL(selectSQLform);

                    if (iReplyMsg != 0)
                    {
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('刷新access_token失败！微信模板消息不能发送!');</script>");
                    }
                }
            }
            return access_token;
        }

        /// <summary>
        /// 发送get请求
        /// </summary>
        /// <param name="Url">请求地址</param>
        /// <param name="method">请求方式</param>
        /// <returns>接口返回值</returns>
        public static string HttpGet(string Url, string method)
        {
            // Sends a GET whatever the method argument says. It returns the body decoded as UTF-8,
            // or null on any exception, including the WebException that GetResponse throws for an
            // error HTTP status.
            HttpWebResponse response = null;
            Stream stream = null;
            StreamReader streamReader = null;
            // Both this limit and the certificate callback below are set on ServicePointManager,
            // so they apply to every later request in the process, not just this one.
            System.Net.ServicePointManager.DefaultConnectionLimit = 24;
            try
            {
                // Each call installs a new delegate to CheckValidationResult, replacing any
                // callback set elsewhere.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";

                response = (HttpWebResponse)request.GetResponse();
                stream = response.GetResponseStream();
                streamReader = new StreamReader(stream, System.Text.Encoding.UTF8);

                string result = streamReader.ReadToEnd();

                return result;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Runs after the return value has already been read, closing the reader, then the
                // stream, then the response, so success and failure both release the connection.
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader.Dispose();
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

        /// <summary>
        /// Accepts a server certificate only when the framework reported no SSL policy errors, so a
        /// name mismatch or an untrusted chain rejects it.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// JsonConvert.ToString gives a quoted JSON literal, and the outer quotes are cut off so
        /// the result can sit between quotes already in the template. For example, a"b becomes
        /// "a\"b", which is returned as a\"b. Null becomes "".
        /// </summary>
        private static string JsonText(string s)
        {
            string q = JsonConvert.ToString(s ?? "");
            return q.Substring(1, q.Length - 2);
        }
        /// <summary>
        /// 发送post请求
        /// </summary>
        /// <param name="posturl"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public string HttpPost(string posturl, string postData)
        {
            // Posts postData encoded as UTF-8 and returns the decoded reply, or string.Empty on
            // any exception. Callers test for "" rather than null.
            Stream outstream = null;
            Stream instream = null;
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            // ContentLength is taken from this byte count, not from the string length, so
            // multi-byte characters are counted correctly before the body is written.
            byte[] data = encoding.GetBytes(postData);
            ServicePointManager.DefaultConnectionLimit = 24;
            // 准备请求...
            try
            {
                // 设置参数
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(posturl) as HttpWebRequest;
                CookieContainer cookieContainer = new CookieContainer();
                // A new cookie container per call, so no cookies carry over between posts.
                request.CookieContainer = cookieContainer;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                outstream = request.GetRequestStream();
                outstream.Write(data, 0, data.Length);
                outstream.Close();
                //发送请求并获取相应回应数据
                response = request.GetResponse() as HttpWebResponse;
                //直到request.GetResponse()程序才开始向目标网页发送Post请求
                instream = response.GetResponseStream();
                sr = new StreamReader(instream, encoding);
                //返回结果网页（html）代码
                return sr.ReadToEnd();
            }
            catch (Exception)
            {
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
        /// Finds a value by plain string search, not by parsing JSON. For
        /// {"access_token":"ABC","expires_in":7200} and key access_token, the quoted key is 14
        /// characters long and found at 1, so index is 16. The first ',' after it is at 21, so
        /// Substring(16, 5) gives "ABC", which is trimmed to ABC. expires_in has no ',' after it
        /// and ends at '}'. Null or empty input returns "".
        /// </summary>
        public static string GetJsonValue(string jsonStr, string key)
        {
            string res = string.Empty;
            if (!string.IsNullOrEmpty(jsonStr))
            {
                key = "\"" + key.Trim('"') + "\"";
                // Adding 1 skips the ':' that follows the key. A space after the colon is removed
                // later by Trim.
                int index = jsonStr.IndexOf(key) + key.Length + 1;
                // A missing key gives IndexOf -1, so index is key.Length and the test fails,
                // leaving "". A key at position 0 also fails, but JSON text starts with '{'.
                if (index > key.Length + 1)
                {
                    // The value ends at the first ',' after it, so a string value that contains a
                    // comma, or a nested object, is cut short. If neither ',' nor '}' follows, end
                    // is -1 and Substring throws ArgumentOutOfRangeException.
                    int end = jsonStr.IndexOf(',', index);
                    if (end == -1)
                    {
                        end = jsonStr.IndexOf('}', index);
                    }
                    res = jsonStr.Substring(index, end - index);
                    // Only outer quotes, spaces and single quotes are removed; escape sequences
                    // inside the value are left as they are.
                    res = res.Trim(new char[] { '"', ' ', '\'' });
                }
            }
            return res;
        }

        /// <summary>
        /// 发送模板信息
        /// </summary>
        /// <returns></returns>
        public string SendWexinMsg(string send_info_frist, string send_info_second, string open_id, string open_url)
        {
            // Returns "发送成功！" only when the reply's errmsg is "ok", and "" in every other case.
            // The failure text is written to the page only for a missing config row or a reply
            // that is not "ok". A failed post leaves no message.
            string msgStr = "";
            DbConn dbConn = new DbConn();

            // Row 100236 holds the credentials and template id as "CorpID@@Secret@@templateId" in
            // info_content_0. info_content_0_bak is selected but never read.
            string selectEnterpriseSQL = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
            DataSet dsEnterprise = dbConn.GetDataSet(selectEnterpriseSQL, "msgTable");
            DataTable dtEnterprise = dsEnterprise.Tables["msgTable"];
            if (dtEnterprise != null && dtEnterprise.Rows.Count > 0)
            {
                string info_content_0 = dtEnterprise.Rows[0]["info_content_0"].ToString();
                if (info_content_0 + "CS" != "CS")
                {
                    //截取微信企业号ID&微信企业号Secret&应用ID
                    string[] resultArray = Regex.Split(info_content_0, "@@", RegexOptions.IgnoreCase);
                    // Fewer than two "@@" separators in the setting throws
                    // IndexOutOfRangeException here.
                    string weinxin_CorpID = resultArray[0];
                    string weixin_Secret = resultArray[1];
                    string mout_id = resultArray[2];

                    //获取ACCESS_TOKEN
                    string ACCESS_TOKEN = GetAccessToken(weinxin_CorpID, weixin_Secret);

                    string template_id = mout_id;
                    if ((template_id + "CS" != "CS")&&(open_id + "CS" != "CS"))
                    {
                        //拼接请求模板信息的json包
                        string jsonmsg = "{\"touser\":\"" + open_id + "\",\"template_id\":\"" + template_id + "\",\"url\":\"" + open_url + "\",\"topcolor\":\"#FF0000\",\"data\":{\"first\": {\"value\":\"你有新的消息，请点击查看！\",\"color\":\"#173177\"},\"keyword1\":{\"value\":\"" + JsonText(send_info_frist) + "\",\"color\":\"#173177\"},\"keyword2\": {\"value\":\"" + DateTime.Now.ToString("yyyy年MM月dd日") + "\",\"color\":\"#173177\"},\"remark\": {\"value\":\"" + JsonText(send_info_second) + "\",\"color\":\"#173177\"}}}";
                        // The token goes into the query string as it is. If GetAccessToken
                        // returned "", the post is still sent with an empty token.
                        string url = WeixinApiUrl + "/cgi-bin/message/template/send?access_token=" + ACCESS_TOKEN;
                        string jsonStr = HttpPost(url, jsonmsg);
                        if (jsonStr + "CS" != "CS")
                        {
                            string errcode = GetJsonValue(jsonStr, "errmsg");//parm是json字符串提取对应项内容，可自己写工具类
                            // Null or "" errmsg also counts as not "ok": the failure text goes to
                            // the page and "" is returned. Only "ok" sets the success text.
                            if (errcode + "CS" != "okCS")
                            {
                                HttpContext.Current.Response.Write("微信模板消息发送失败，请重试！");
                            }
                            else
                            {
                                msgStr = "发送成功！";
                            }
                        }
                    }
                }
            }
            else
            {
                // Writing here needs a current HTTP request; outside one, HttpContext.Current is
                // null.
                HttpContext.Current.Response.Write("微信服务号的100236全局设置错误！");
            }
            return msgStr;
        }

        /// <summary>
        /// 发送新模板信息,自定义keywords
        /// </summary>
        /// <returns></returns>
        public string SendWexinMsgNew(string send_info_frist, string send_info_keyword1, string send_info_keyword2, string send_info_keyword3, string send_info_remark, string open_id, string open_url)
        {
            // Result codes: "2" means no config row. "1" means no response body (the post failed)
            // or a response whose errmsg is not "ok". "0" covers success and also an empty config
            // or an empty open id.
            string msgStr = "0";
            // Uses the same configuration and token path as SendWexinMsg. Every template field
            // comes from the caller through JsonText, and no date field is added.
            DbConn dbConn = new DbConn();

            string selectEnterpriseSQL = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
            DataSet dsEnterprise = dbConn.GetDataSet(selectEnterpriseSQL, "msgTable");
            DataTable dtEnterprise = dsEnterprise.Tables["msgTable"];
            if (dtEnterprise != null && dtEnterprise.Rows.Count > 0)
            {
                string info_content_0 = dtEnterprise.Rows[0]["info_content_0"].ToString();
                if (info_content_0 + "CS" != "CS")
                {
                    //截取微信企业号ID&微信企业号Secret&应用ID
                    string[] resultArray = Regex.Split(info_content_0, "@@", RegexOptions.IgnoreCase);
                    string weinxin_CorpID = resultArray[0];
                    string weixin_Secret = resultArray[1];
                    string mout_id = resultArray[2];

                    //获取ACCESS_TOKEN
                    string ACCESS_TOKEN = GetAccessToken(weinxin_CorpID, weixin_Secret);

                    string template_id = mout_id;
                    if ((template_id + "CS" != "CS") && (open_id + "CS" != "CS"))
                    {
                        //拼接请求模板信息的json包
                        string jsonmsg = "{\"touser\":\"" + open_id + "\",\"template_id\":\"" + template_id + "\",\"url\":\"" + open_url + "\",\"topcolor\":\"#FF0000\",\"data\":{\"first\": {\"value\":\"" + JsonText(send_info_frist) + "\",\"color\":\"#173177\"},\"keyword1\":{\"value\":\"" + JsonText(send_info_keyword1) + "\",\"color\":\"#173177\"},\"keyword2\": {\"value\":\"" + JsonText(send_info_keyword2) + "\",\"color\":\"#173177\"},\"keyword3\": {\"value\":\"" + JsonText(send_info_keyword3) + "\",\"color\":\"#173177\"},\"remark\": {\"value\":\"" + JsonText(send_info_remark) + "\",\"color\":\"#173177\"}}}";
                        string url = WeixinApiUrl + "/cgi-bin/message/template/send?access_token=" + ACCESS_TOKEN;
                        // An empty reply means HttpPost caught an exception, which is reported as
                        // "1" below.
                        string jsonStr = HttpPost(url, jsonmsg);
                        if (jsonStr + "CS" != "CS")
                        {
                            string errcode = GetJsonValue(jsonStr, "errmsg");//parm是json字符串提取对应项内容，可自己写工具类

                            if (errcode + "CS" != "okCS")
                            {
                                msgStr = "1";
                            }
                        }
                        else
                        {
                            msgStr = "1";
                        }
                    }
                }
            }
            else
            {
                msgStr = "2";
            }
            return msgStr;
        }

        /// <summary>
        /// 发送新模板信息,自定义keywords2
        /// </summary>
        /// <returns></returns>
        public string SendWexinMsgNew2(string send_info_frist, string send_info_keyword1, string send_info_keyword2, string send_info_remark, string open_id, string open_url)
        {
            // Same flow and result codes as SendWexinMsgNew, but the JSON carries two keywords
            // instead of three.
            string msgStr = "0";
            DbConn dbConn = new DbConn();

            string selectEnterpriseSQL = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
            DataSet dsEnterprise = dbConn.GetDataSet(selectEnterpriseSQL, "msgTable");
            DataTable dtEnterprise = dsEnterprise.Tables["msgTable"];
            if (dtEnterprise != null && dtEnterprise.Rows.Count > 0)
            {
                string info_content_0 = dtEnterprise.Rows[0]["info_content_0"].ToString();
                if (info_content_0 + "CS" != "CS")
                {
                    //截取微信企业号ID&微信企业号Secret&应用ID
                    string[] resultArray = Regex.Split(info_content_0, "@@", RegexOptions.IgnoreCase);
                    string weinxin_CorpID = resultArray[0];
                    string weixin_Secret = resultArray[1];
                    string mout_id = resultArray[2];

                    //获取ACCESS_TOKEN
                    string ACCESS_TOKEN = GetAccessToken(weinxin_CorpID, weixin_Secret);

                    string template_id = mout_id;
                    if ((template_id + "CS" != "CS") && (open_id + "CS" != "CS"))
                    {
                        //拼接请求模板信息的json包
                        string jsonmsg = "{\"touser\":\"" + open_id + "\",\"template_id\":\"" + template_id + "\",\"url\":\"" + open_url + "\",\"topcolor\":\"#FF0000\",\"data\":{\"first\": {\"value\":\"" + JsonText(send_info_frist) + "\",\"color\":\"#173177\"},\"keyword1\":{\"value\":\"" + JsonText(send_info_keyword1) + "\",\"color\":\"#173177\"},\"keyword2\": {\"value\":\"" + JsonText(send_info_keyword2) + "\",\"color\":\"#173177\"},\"remark\": {\"value\":\"" + JsonText(send_info_remark) + "\",\"color\":\"#173177\"}}}";
                        string url = WeixinApiUrl + "/cgi-bin/message/template/send?access_token=" + ACCESS_TOKEN;
                        string jsonStr = HttpPost(url, jsonmsg);
                        if (jsonStr + "CS" != "CS")
                        {
                            string errcode = GetJsonValue(jsonStr, "errmsg");//parm是json字符串提取对应项内容，可自己写工具类

                            if (errcode + "CS" != "okCS")
                            {
                                msgStr = "1";
                            }
                        }
                        else
                        {
                            msgStr = "1";
                        }
                    }
                }
            }
            else
            {
                msgStr = "2";
            }
            return msgStr;
        }

        /// <summary>
        /// 通过微信获取用户openid
        /// </summary>
        /// <returns></returns>
        public string GetWebOpenid(string weinxin_CorpID, string weixin_Secret, string weixin_code)
        {
            // Exchanges an OAuth code for the openid with one GET, with no caching and no database
            // access. It returns "" when the request fails or the reply has no openid field, for
            // example an error reply for a code that was already used.
            string strOpenId = "";
            string url = WeixinApiUrl + "/sns/oauth2/access_token?appid=" + weinxin_CorpID + "&secret=" + weixin_Secret + "&code=" + weixin_code + "&grant_type=authorization_code";
            string strjson = HttpGet(url, "GET");
            if (strjson + "CS" != "CS")
            {
                strOpenId = GetJsonValue(strjson, "openid");
            }
            return strOpenId;
        }

        /// <summary>
        /// 获取jsapi_ticket的值
        /// </summary>
        /// <param name="ACCESS_TOKEN"></param>
        /// <returns>jsapi_ticket的值</returns>
        public string GetJsapi_Ticket(string ACCESS_TOKEN)
        {
            // Follows the same cache-and-refresh steps as GetAccessToken, under info_code T100125,
            // with the same 7000-second age limit. The ticket is requested with the access token
            // passed in, so the caller must supply a current one.
            string jsapi_ticket = "";

            DbConn dbConn = new DbConn();

            string strToken = "";
            //获取保存的jsapi_ticket
            string selectSql = "SELECT T_value FROM all_personal_value WHERE info_code='T100125'";
            DataSet ds = dbConn.GetDataSet(selectSql, "personTable");
            DataTable dt = ds.Tables["personTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                strToken = dt.Rows[0]["T_value"].ToString();
            }

            //判断jsapi_ticket的值是否为空
            if (strToken + "CS" != "CS")
            {
                //判断是否过期
                string[] strTokens = Regex.Split(strToken, "@@", RegexOptions.IgnoreCase);
                string token = strTokens[0];
                string expires_in = strTokens[1];
                string getTokenTime = strTokens[2];
                int flag = 0;
                if (token + "CS" == "CS" || expires_in + "CS" == "CS" || getTokenTime + "CS" == "CS")
                {
                    flag = 1;
                }
                else
                {
                    DateTime now = DateTime.Now;
                    DateTime oldDates = Convert.ToDateTime(getTokenTime);
                    TimeSpan ts = now - oldDates;
                    if (ts.TotalDays > 1)
                    {
                        flag = 1;
                    }
                    else if (ts.TotalHours > 2)
                    {
                        flag = 1;
                    }
                    else if (ts.TotalSeconds > 7000)
                    {
                        flag = 1;
                    }
                    else
                    {
                        flag = 0;
                    }
                }
                if (flag == 0)//在有效期
                {
                    jsapi_ticket = token;
                }
                else
                {
                    // The new ticket is read from the "ticket" field. If the request fails, "" is
                    // returned and the stored value is left unchanged.
                    string url = WeixinApiUrl + "/cgi-bin/ticket/getticket?access_token=" + ACCESS_TOKEN + "&type=jsapi";
                    string strjson = HttpGet(url, "GET");
                    if (strjson + "CS" != "CS")
                    {
                        string jsapi_ticket_new = GetJsonValue(strjson, "ticket");
                        jsapi_ticket = jsapi_ticket_new;
                        string expires_in_new = GetJsonValue(strjson, "expires_in");

                        //重新保存jsapi_ticket
                        string tokenParam = jsapi_ticket_new + "@@" + expires_in_new + "@@" + DateTime.Now;
                        string selectSQLform = "update all_personal_value set T_value='" + tokenParam.Replace("'", "''") + "' WHERE info_code='T100125';";
                        int iReplyMsg = dbConn.ExecSQL(selectSQLform);

                        if (iReplyMsg != 0)
                        {
                            HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('刷新ticket失败！');history.back();</script>");
                        }
                    }
                }
            }
            else
            {
                string url = WeixinApiUrl + "/cgi-bin/ticket/getticket?access_token=" + ACCESS_TOKEN + "&type=jsapi";
                string strjson = HttpGet(url, "GET");
                if (strjson + "CS" != "CS")
                {
                    string jsapi_ticket_new = GetJsonValue(strjson, "ticket");
                    jsapi_ticket = jsapi_ticket_new;
                    string expires_in_new = GetJsonValue(strjson, "expires_in");

                    //保存jsapi_ticket
                    string tokenParam = jsapi_ticket_new + "@@" + expires_in_new + "@@" + DateTime.Now;
                    string selectSQLform = "insert into all_personal_value (info_code,username,T_value) values ('T100125','admin','" + tokenParam.Replace("'", "''") + "');";
                    // An insert is used only when no T100125 row was found; an empty existing row
                    // is updated instead.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        selectSQLform = "update all_personal_value set T_value='" + tokenParam.Replace("'", "''") + "' WHERE info_code='T100125';";
                    }
                    int iReplyMsg = dbConn.ExecSQL(selectSQLform);

                    if (iReplyMsg != 0)
                    {
                        HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('刷新ticket失败！微信模板消息不能发送!');</script>");
                    }
                }
            }
            return jsapi_ticket;
        }

        /// <summary>
        /// 获取access_token
        /// </summary>
        /// <returns>接口返回值</returns>
        public string beldelia_token()
        {

            // Returns the raw JSON reply of the token endpoint, or null on failure, without
            // parsing it or touching the database cache that GetAccessToken keeps.
            string url = WeixinApiUrl + "/cgi-bin/token?grant_type=client_credential&appid=YOUR_APPID&secret=YOUR_APP_SECRET";
            return HttpGet(url, "GET");
        }
    }
}
