/*
 * Calls the WeChat Work HTTP API for one app, whose corp id, agent id and secret come from the
 * all_personal_value row 'T100489'. GetAccessToken and GetJsTicket cache their values in two
 * columns of the 'T100488' row as "value@@expires_in@@time written". Each reuses its cached value
 * for up to 7000 seconds; after that, or when the value is blank, it fetches a new one and updates
 * or inserts that row. sendmsg ties the parts together: it looks up the recipients' openids, reads
 * the app and host settings, gets a token and posts a text card through HttpPostJson. All network
 * traffic goes through HttpGet, HttpPost and HttpPostJson, and replies are read with GetJsonValue,
 * which scans the text with string searches instead of parsing JSON.
 */
using System;
using System.Data;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text.RegularExpressions;
using System.Web;

namespace QiyeWeixinHelperNameSpace
{
    /// <summary>
    /// Each instance loads the app identity in its constructor. The token and ticket caches live in
    /// the database rather than in the instance, so every instance shares them.
    /// </summary>
    public class QiyeWeixinHelper
    {
        // WeChat Work's API is reached at the address of appSettings QiyeWeixinApiUrl (Web.config).
        private static string QiyeWeixinApiUrl
        {
            get { return (System.Configuration.ConfigurationManager.AppSettings["QiyeWeixinApiUrl"] ?? "").TrimEnd('/'); }
        }

        /// <summary>
        /// Set only by getAppInf, from the first comma-separated part of the 'T100489' value, and
        /// stays null when that row is missing. AgentId and AppSecret take the second and third
        /// parts in the same way.
        /// </summary>
        public string CorpId
        {
            get;
            private set;
        }
        public string AgentId
        {
            get;
            private set;
        }
        public string AppSecret
        {
            get;
            private set;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public QiyeWeixinHelper()
        {
            // Runs the database lookup so that CorpId, AgentId and AppSecret are filled before any
            // caller reads them. The string it returns is discarded here.
            getAppInf();
        }

        #region 获取AccessToken
        /// <summary>
        /// 获取AccessToken
        /// </summary>
        public string GetAccessToken(string weinxin_CorpID, string weixin_Secret)
        {
            string result = "";
            // Both flags stay false when a fresh cached token is found. data_refresh means the row
            // exists but its value is blank or stale, which leads to an UPDATE. data_empty means
            // there is no row, which leads to an INSERT.
            bool data_refresh = false;  //是否需要重新从网络获取
            bool data_empty = false;    //是否需要插入数据
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            //从数据库获得token
            string info_msg0 = "";
            // The token lives in T_value of the 'T100488' row. GetJsTicket keeps its ticket in
            // info_msg0 of the same row, so the two caches share one record.
            string serachsql = "SELECT T_value FROM all_personal_value WHERE info_code='T100488'";
            DataSet myDS = db.GetDataSet(serachsql, "personTable");
            DataTable dtable = myDS.Tables["personTable"];
            if (dtable != null && dtable.Rows.Count > 0)
            {
                // Appending "CS" and comparing with "CS" is this file's test for a value that is
                // neither null nor empty, because null + "CS" is also "CS". A DBNull column reads
                // as "" through ToString.
                info_msg0 = dtable.Rows[0]["T_value"].ToString();
                //检查是否是合法的数据
                if (info_msg0 + "CS" != "CS")
                {
                    // The stored value is expected to have the form token@@expires_in@@timestamp,
                    // so the three parts are read from positions 0, 1 and 2 of the split.
                    string[] ArrGetArr = Regex.Split(info_msg0, "@@", RegexOptions.IgnoreCase);
                    string T_access_token = ArrGetArr[0];
                    string T_expires_in = ArrGetArr[1];
                    string T_dt_now = ArrGetArr[2];
                    int d_n = 0;
                    // Any empty part forces a new fetch. This also covers an earlier fetch that
                    // cached an empty token after an error reply.
                    if (T_access_token + "CS" == "CS" || T_expires_in + "CS" == "CS" || T_dt_now + "CS" == "CS")
                    {
                        d_n = 1;
                        data_refresh = true;
                    }
                    else
                    {
                        DateTime DateTime_now = DateTime.Now;
                        // The timestamp was written with DateTime.Now's default string form and is
                        // parsed back with Convert.ToDateTime, so both steps use the current
                        // culture's date format.
                        DateTime DateTime_old = Convert.ToDateTime(T_dt_now);
                        TimeSpan sp = DateTime_now - DateTime_old;
                        // The three tests add up to one 7000-second limit, because more than a day
                        // or more than two hours already exceeds 7000 seconds. The stored
                        // expires_in is never consulted. Example: a token written 6600 s ago is
                        // reused, while one written 7020 s ago is refetched.
                        if (sp.TotalDays > 1)
                        {
                            d_n = 1;
                        }
                        else if (sp.TotalHours > 2)
                        {
                            d_n = 1;
                        }
                        else if (sp.TotalSeconds > 7000)
                        {
                            d_n = 1;
                        }
                        else
                        {
                            d_n = 0;
                        }
                        //判断是否超时
                        if (d_n == 0)
                        {
                            result = T_access_token;
                        }
                        else
                        {
                            data_refresh = true;
                        }
                    }
                }
                else
                {
                    data_refresh = true;
                }
            }
            else
            {
                data_empty = true;
            }

            //重新加载AccsssToken
            if (data_refresh)
            {
                string get_url = QiyeWeixinApiUrl + "/cgi-bin/gettoken?corpid=" + weinxin_CorpID + "&corpsecret=" + weixin_Secret;
                string returnStr = HttpGet(get_url, "GET");
                // A null (failed) or empty reply leaves result empty and the cache untouched, so
                // the next call tries again.
                if (returnStr + "CS" != "CS")
                {
                    // If the reply is an error object without access_token, GetJsonValue yields ""
                    // and that empty token is cached. The blank-part check above then treats it as
                    // stale on the next call.
                    string access_token = GetJsonValue(returnStr, "access_token");
                    result = access_token;
                    string expires_in = GetJsonValue(returnStr, "expires_in");
                    string new_info_msg0 = access_token + "@@" + expires_in + "@@" + System.DateTime.Now;
                    // Single quotes are doubled so the value fits inside the SQL string literal.
                    db.ExecSQL("update all_personal_value set T_value='" + new_info_msg0.Replace("'", "''") + "' WHERE info_code='T100488';");
                }
            }

            //开始初始化
            if (data_empty)
            {
                // This is the same fetch as the refresh branch; it differs only in creating the
                // row instead of updating it.
                string get_url = QiyeWeixinApiUrl + "/cgi-bin/gettoken?corpid=" + weinxin_CorpID + "&corpsecret=" + weixin_Secret;
                string returnStr = HttpGet(get_url, "GET");
                if (returnStr + "CS" != "CS")
                {
                    string access_token = GetJsonValue(returnStr, "access_token");
                    result = access_token;
                    string expires_in = GetJsonValue(returnStr, "expires_in");
                    string new_info_msg0 = access_token + "@@" + expires_in + "@@" + System.DateTime.Now;
                    // The new row is created with username 'admin', the same username getAppInf
                    // filters on for 'T100489'.
                    db.ExecSQL("insert into all_personal_value (info_code,username,T_value) values ('T100488','admin','" + new_info_msg0.Replace("'", "''") + "');");
                }
            }
            return result;
        }
        #endregion

        #region 获取userid
        /// <summary>
        /// Exchanges a sign-in code for the caller's identity. UserId is preferred, and OpenId is
        /// used only when UserId is absent. The result is "" when the request fails or neither
        /// field appears.
        /// </summary>
        public string GetUserID(string ACCESS_TOKEN, string CODE)
        {
            string result = "";
            string get_url = QiyeWeixinApiUrl + @"/cgi-bin/user/getuserinfo?access_token=" + ACCESS_TOKEN + "&code=" + CODE;
            string returnStr = HttpGet(get_url, "GET");
            if (returnStr + "CS" != "CS")
            {
                if (returnStr.Contains("\"UserId\""))
                {
                    result = GetJsonValue(returnStr, "UserId");
                }
                else if (returnStr.Contains("\"OpenId\""))
                {
                    result = GetJsonValue(returnStr, "OpenId");
                }
            }
            return result;
        }
        #endregion

        #region 获取JsTicket
        /// <summary>
        /// Caches the jsapi ticket the same way GetAccessToken caches the token, with the same
        /// 7000-second rule. A new ticket is fetched with the access token the caller passes in, so
        /// that token must already be valid.
        /// </summary>
        public string GetJsTicket(string ACCESS_TOKEN)
        {

            bool data_empty = false;    //是否需要插入数据
            bool data_refresh = false;  //是否需要重新从网络获取
            string jsticket = "";       //jsticket
            string expires_in = "";     //时间戳
            string new_info_msg0 = "";  //需更新的info_msg0
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            //从数据库获得ticket
            string info_msg0 = "";
            // Reads info_msg0 of the row whose T_value holds the access token.
            string serachsql = "SELECT info_msg0 FROM all_personal_value WHERE info_code='T100488'";
            DataSet myDS = db.GetDataSet(serachsql, "personTable");
            DataTable dtable = myDS.Tables["personTable"];
            //存在结果
            if (dtable != null && dtable.Rows.Count > 0)
            {

                info_msg0 = dtable.Rows[0]["info_msg0"].ToString();
                //检查是否是合法的数据
                if (info_msg0 + "CS" != "CS")
                {
                    string[] ArrGetArr = Regex.Split(info_msg0, "@@", RegexOptions.IgnoreCase);
                    string T_jsticket = ArrGetArr[0];
                    string T_expires_in = ArrGetArr[1];
                    string T_dt_now = ArrGetArr[2];
                    int d_n = 0;
                    if (T_jsticket + "CS" == "CS" || T_expires_in + "CS" == "CS" || T_dt_now + "CS" == "CS")
                    {
                        d_n = 1;
                        data_refresh = true;
                    }
                    else
                    {
                        DateTime DateTime_now = DateTime.Now;
                        DateTime DateTime_old = Convert.ToDateTime(T_dt_now);
                        TimeSpan sp = DateTime_now - DateTime_old;
                        if (sp.TotalDays > 1)
                        {
                            d_n = 1;
                        }
                        else if (sp.TotalHours > 2)
                        {
                            d_n = 1;
                        }
                        else if (sp.TotalSeconds > 7000)
                        {
                            d_n = 1;
                        }
                        else
                        {
                            d_n = 0;
                        }
                        if (d_n == 0)
                        {
                            jsticket = T_jsticket;
                        }
                        else
                        {
                            data_refresh = true;
                        }
                    }
                }
                else
                {
                    data_refresh = true;
                }
            }
            else
            {
                data_empty = true;
            }
            //重新加载ticket
            if (data_refresh)
            {
                string get_url = QiyeWeixinApiUrl + @"/cgi-bin/get_jsapi_ticket?access_token=" + ACCESS_TOKEN;
                string returnStr = HttpGet(get_url, "GET");
                // Unlike the token path, a reply without "ticket" is not cached. The old stored
                // value stays as it is and this call returns "".
                if (returnStr + "CS" != "CS" && returnStr.Contains("\"ticket\""))
                {
                    jsticket = GetJsonValue(returnStr, "ticket");
                    expires_in = GetJsonValue(returnStr, "expires_in");
                    new_info_msg0 = jsticket + "@@" + expires_in + "@@" + System.DateTime.Now;
                    db.ExecSQL("update all_personal_value set info_msg0='" + new_info_msg0.Replace("'", "''") + "' WHERE info_code='T100488';");
                }
            }

            //开始初始化
            if (data_empty)
            {
                string get_url = QiyeWeixinApiUrl + @"/cgi-bin/get_jsapi_ticket?access_token=" + ACCESS_TOKEN;
                string returnStr = HttpGet(get_url, "GET");
                if (returnStr + "CS" != "CS" && returnStr.Contains("\"ticket\""))
                {
                    jsticket = GetJsonValue(returnStr, "ticket");
                    expires_in = GetJsonValue(returnStr, "expires_in");
                    new_info_msg0 = jsticket + "@@" + expires_in + "@@" + System.DateTime.Now;
                    // When no row exists yet, the new row holds only the ticket. GetAccessToken
                    // will then find the row, see an empty T_value and update it rather than
                    // insert.
                    db.ExecSQL("insert into all_personal_value (info_code,username,info_msg0) values ('T100488','admin','" + new_info_msg0.Replace("'", "''") + "');");
                }
            }
            return jsticket;
        }
        #endregion

        #region 获取应用身份
        /// <summary>
        /// Reads the 'T100489' value for username 'admin', expected as corpid,agentid,secret. It
        /// fills the three properties from however many parts exist and returns the raw string.
        /// With no row it returns "" and leaves the properties unchanged.
        /// </summary>
        public string getAppInf()
        {
            string result = "";
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            string sql = "SELECT T_value FROM all_personal_value WHERE info_code='T100489' and username='admin'";
            DataSet ds = db.GetDataSet(sql, "msgTable");
            DataTable dt = ds.Tables["msgTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                result = dt.Rows[0]["T_value"].ToString();
                // Example: "c1,a1" sets CorpId to "c1" and AgentId to "a1", and leaves AppSecret
                // unchanged.
                string[] arrInf = result.Split(new string[] { "," }, System.StringSplitOptions.None);
                if (arrInf.Length > 0)
                {
                    CorpId = arrInf[0];
                }
                if (arrInf.Length > 1)
                {
                    AgentId = arrInf[1];
                }
                if (arrInf.Length > 2)
                {
                    AppSecret = arrInf[2];
                }
            }
            return result;
        }
        #endregion

        #region 获取http://主机:端口
        /// <summary>
        /// 获取http://主机:端口
        /// </summary>
        public string getHostPort()
        {
            // Returns the raw info_content_0 of the all_around_information row '100204', or ""
            // when the row is missing. sendmsg places this value directly after "://", so it has
            // to hold the host and optional port without a scheme.
            string result = "";
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            string sql = "SELECT info_content_0 FROM all_around_information WHERE interid='100204'";
            DataSet ds = db.GetDataSet(sql, "msgTable");
            DataTable dt = ds.Tables["msgTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                result = dt.Rows[0]["info_content_0"].ToString();
            }
            return result;
        }
        #endregion

        #region http GET请求
        /// <summary>
        /// http GET请求
        /// </summary>
        /// <param name="Url">URL地址</param>
        /// <param name="method">方法名</param>
        public static string HttpGet(string Url, string method)
        {
            HttpWebResponse response = null;
            Stream stream = null;
            StreamReader sr = null;
            // DefaultConnectionLimit and ServerCertificateValidationCallback are process-wide
            // ServicePointManager settings. Every call here resets them for all HttpWebRequest
            // traffic in the application.
            ServicePointManager.DefaultConnectionLimit = 24;
            try
            {
                //初始化
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                // The method argument is not read; the request always uses GET.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";

                //开始发送
                response = (HttpWebResponse)request.GetResponse();
                stream = response.GetResponseStream();
                sr = new StreamReader(stream, Encoding.UTF8);
                // GetResponse throws a WebException for HTTP error statuses as well as for network
                // failures, so any non-success reply ends in the catch. The method then returns
                // null, which callers detect with the "CS" check.
                return sr.ReadToEnd();
            }
            catch (System.Exception)
            {

                return null;
            }
            finally
            {
                // The return value has already been read before finally runs. The reader, the
                // stream and the response are then released in that order.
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
        #endregion

        #region CheckValidationResult验证
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts the server certificate only when .NET reports no SSL policy errors for it.
            return errors == SslPolicyErrors.None;
        }
        #endregion

        #region HttpWebResponse Post请求
        /// <summary>
        /// HttpWebResponse Post请求
        /// </summary>
        /// <param name="posturl">URL地址</param>
        /// <param name="postData">post包</param>
        public string HttpPost(string posturl, string postData)
        {
            Stream outstream = null;
            Stream instream = null;
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            Encoding encoding = Encoding.UTF8;
            byte[] data = encoding.GetBytes(postData);
            ServicePointManager.DefaultConnectionLimit = 24;
            # region 准备post请求
            try
            {
                //采用安全机制
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(posturl) as HttpWebRequest;
                // A new CookieContainer on each call keeps cookies set during automatic redirects
                // within this one request.
                CookieContainer cookieContainer = new CookieContainer();
                request.CookieContainer = cookieContainer;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count, not the character count. For example,
                // "新消息提醒" is 5 characters but 15 bytes.
                request.ContentLength = data.Length;
                outstream = request.GetRequestStream();
                outstream.Write(data, 0, data.Length);
                // Closing the request stream before GetResponse completes the body that was
                // written.
                outstream.Close();
                //发送请求并获取相应回应数据
                response = request.GetResponse() as HttpWebResponse;
                //直到request.GetResponse()程序才开始向目标网页发送Post请求
                instream = response.GetResponseStream();
                sr = new StreamReader(instream, encoding);
                //返回结果网页（html）代码
                return sr.ReadToEnd();
            }
            catch (System.Exception)
            {
                // Failure returns string.Empty here, whereas HttpGet returns null. sendmsg relies
                // on getting a non-null string before it calls Contains.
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
            #endregion
        }
        #endregion

        #region httpWebResponse Post请求(JSON)
        /// <summary>
        /// HttpWebResponse Post请求
        /// </summary>
        /// <param name="posturl">URL地址</param>
        /// <param name="postData">post包</param>
        public string HttpPostJson(string posturl, string postData)
        {
            Stream outstream = null;
            Stream instream = null;
            StreamReader sr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            Encoding encoding = Encoding.UTF8;
            byte[] data = encoding.GetBytes(postData);
            ServicePointManager.DefaultConnectionLimit = 24;
            # region 准备post请求
            try
            {
                //采用安全机制
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(posturl) as HttpWebRequest;
                CookieContainer cookieContainer = new CookieContainer();
                request.CookieContainer = cookieContainer;
                request.AllowAutoRedirect = true;
                request.Method = "POST";
                // Apart from this content type the method matches HttpPost, so postData must
                // already be serialized JSON.
                request.ContentType = "application/json;charset=UTF-8";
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
            catch (System.Exception)
            {
                // As in HttpPost, failure yields an empty string rather than null.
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
            #endregion
        }
        #endregion

        #region 获取Json格式中某属性的值
        /// <summary>
        /// 获取Json格式中某属性的值 
        /// </summary>
        /// <param name="jsonStr">Json字符串</param>
        /// <param name="key">属性名</param>
        public static string GetJsonValue(string jsonStr, string key)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(jsonStr))
            {
                // The key is rewrapped in double quotes so that, for example, "ticket" does not
                // match inside the longer name "jsapi_ticket".
                key = "\"" + key.Trim('"') + "\"";
                // Example: in {"errcode":0,"access_token":"abc",...} the quoted key (14
                // characters) starts at 13, so index = 13 + 14 + 1 = 28, just past the colon.
                int index = jsonStr.IndexOf(key) + key.Length + 1;
                // A missing key makes IndexOf return -1, giving index = key.Length. That fails
                // this test and leaves the result empty.
                if (index > key.Length + 1)
                {
                    // The value ends at the next comma, or at the next closing brace when it is
                    // the last field. The quotes and spaces around it are then trimmed, so "abc"
                    // comes out as abc.
                    int end = jsonStr.IndexOf(',', index);
                    if (end == -1)
                    {
                        end = jsonStr.IndexOf('}', index);
                    }
                    result = jsonStr.Substring(index, end - index);
                    result = result.Trim(new char[] { '"', ' ', '\'' });
                }
            }
            return result;
        }
        #endregion
        #region 发送消息
        /// <summary>
        /// Sends one text card to the WeChat Work accounts of the given comma-separated usernames.
        /// It returns the API's errmsg, the raw reply when there is no errmsg, or "" when no
        /// recipient was found.
        /// </summary>
        public string sendmsg(string push_title, string receive_userlist)
        {
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            string result = "";
            //发送信息
            receive_userlist = receive_userlist.Trim(new char[] { ',' });
            receive_userlist = receive_userlist.Replace("'", "''");
            // Example: "u1,u2," trims to "u1,u2" and becomes u1' or a.username='u2, which the
            // query wraps as (a.username='u1' or a.username='u2').
            receive_userlist = receive_userlist.Replace(",", "' or a.username='");

            // Only accounts with forbid='no', outside dept_inner_id 100001 and bound on platform
            // 'weixin_qiye' are kept. The conditions on b in WHERE also drop usernames missing
            // from userinf.
            string qry_list = "select a.openid from userinf_weixin a left outer join userinf b on a.username=b.username where b.forbid='no' and b.dept_inner_id<>100001 and (a.username='" + receive_userlist + "') and a.platform='weixin_qiye'";
            DataTable wechat_openid_dt = db.GetDataSet(qry_list, "dt2").Tables["dt2"];
            string wechat_openid_list = "";
            if (wechat_openid_dt != null && wechat_openid_dt.Rows.Count > 0)
            {
                // At most the first 50 rows are used. Example: 120 matches send one card to the
                // first 50 openids, in the order the query returns them.
                int for_num = 50;
                if (wechat_openid_dt.Rows.Count < for_num)
                {
                    for_num = wechat_openid_dt.Rows.Count;
                }
                for (int i = 0; i < for_num; i++)
                {
                    string wechat_openid = wechat_openid_dt.Rows[i]["openid"].ToString();
                    // The touser field takes ids separated by '|'. The leading separator that the
                    // loop adds is trimmed after it.
                    wechat_openid_list = wechat_openid_list + "|" + wechat_openid;
                }
                wechat_openid_list = wechat_openid_list.Trim(new char[] { '|' });
            }
            if (wechat_openid_list != "")
            {
                // The JSON body is built by string concatenation, so double quotes are removed
                // from the title to keep it from ending the description string early.
                push_title = push_title.Replace("\"","");
                //取得http://主机:端口
                string http_protocal = new AllAroundinfoNameSpace.AllAroundinfo().Get_allaroundinfo(100144, 1);
                // Get_allaroundinfo(100144, 1) supplies the URL scheme; when it is empty or null,
                // "http" is used.
                if (http_protocal + "CS" == "CS")
                {
                    http_protocal = "http";
                }
                // The app settings are read again and split here, independently of the properties
                // set in the constructor.
                string[] appInf = getAppInf().Split(new char[] { ',' });
                string weixinurl = http_protocal + @"://" + getHostPort() + "/mis/weixin_oa_qiye/login_client.aspx";

                string _CorpId = appInf.Length > 0 ? appInf[0] : "";
                string _AgentId = appInf.Length > 1 ? appInf[1] : "";
                string _AppSecret = appInf.Length > 2 ? appInf[2] : "";

                // A fresh cached token is reused. If a fetch fails this is "", and the send below
                // still goes out and returns the API's error text.
                string ACCESS_TOKEN = GetAccessToken(_CorpId, _AppSecret);

                
                string msgparam = "\"touser\":\"" + wechat_openid_list + "\",\"msgtype\":\"textcard\",\"agentid\":\"" + _AgentId + "\"";
                
                string msgparamcard = "\"title\":\"新消息提醒\",\"description\":\""+push_title+"\",\"url\":\""+weixinurl+"\",\"btntxt\":\"查看详情\"";
                msgparam = msgparam + ",\"textcard\":{" + msgparamcard + "}";
                string jsonparam = "{" + msgparam + "}";
                string postreturn = HttpPostJson(QiyeWeixinApiUrl + "/cgi-bin/message/send?access_token=" + ACCESS_TOKEN, jsonparam);
                // When HttpPostJson fails it returns "", so result is "" as well.
                if (postreturn.Contains("errmsg"))
                {
                    string postresult = GetJsonValue(postreturn, "errmsg");
                    result = postresult;
                }
                else
                {
                    result = postreturn;
                }
            }
            return result;
        }
        #endregion
    }
}
