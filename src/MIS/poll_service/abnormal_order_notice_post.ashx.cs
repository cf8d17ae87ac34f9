/*
 * An HTTP handler that checks a caller's password against hourly SHA1 tokens and, on a match,
 * forwards one abnormal-log record to a configured receiver. Each token hashes a fixed prefix, the
 * UTC hour as yyyyMMddHH and the configured salt, so the caller and this handler must share that
 * salt and roughly agree on the clock. On a match it prunes the log table, reads a client name and
 * posts the oldest unposted record. It marks that record posted only when HttpPost returns a
 * non-null reply, so one record moves per call.
 */
using DbConnNameSpace;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Security.Policy;
using System.Security.Cryptography;

public class abnormal_order_notice_post : IHttpHandler
{
    // one secret with the collector (abnormal_order_notice_get) and the poller (poll_ten_seconds)
    private static readonly string salt_value = System.Configuration.ConfigurationManager.AppSettings["abnormal_notice_salt"];

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/html";

        String last_hour_password, this_hour_password;
        String next_hour_password;

        DateTime dt;
        // Tokens for the previous, current and next UTC hour are all accepted, so a caller whose
        // clock is off by up to an hour still matches; for example, at 2024010112 UTC the hours
        // 11, 12 and 13 are tried.
        dt = System.DateTime.UtcNow.AddHours(-1);
        last_hour_password = dt.ToString("yyyyMMddHH");
        last_hour_password = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + last_hour_password + salt_value, "SHA1");
        last_hour_password = last_hour_password.ToUpper();

        dt = System.DateTime.UtcNow;
        this_hour_password = dt.ToString("yyyyMMddHH");
        this_hour_password = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + this_hour_password + salt_value, "SHA1");
        this_hour_password = this_hour_password.ToUpper();

        dt = System.DateTime.UtcNow.AddHours(1);
        next_hour_password = dt.ToString("yyyyMMddHH");
        next_hour_password = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + next_hour_password + salt_value, "SHA1");
        next_hour_password = next_hour_password.ToUpper();

        String post_password;
        post_password = Common.FilterWord(System.Web.HttpContext.Current.Request["post_password"]);
        // A SHA1 hex digest is 40 characters, so anything longer than 40 (longer than 42 with
        // "CS") is cut off here with an empty body.
        if ((post_password + "CS").Length > 42)
        {
            System.Web.HttpContext.Current.Response.End();
        }
        // Appending "CS" to both sides leaves the comparison unchanged but turns a null password
        // into "CS", so a missing field simply fails to match instead of throwing. A failed match
        // returns an empty body, not "OK".
        if (last_hour_password + "CS" == post_password + "CS" || this_hour_password + "CS" == post_password + "CS" || next_hour_password + "CS" == post_password + "CS")
        {
            DbConn dbConnObj = new DbConn();
            String sqlStr;

            //delete posted records older than three days
            sqlStr = "delete from mis_client_abnormal_log where post_flag=1 and input_time<'" + System.DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd") + "';";
            // The three-day cutoff uses local time and a date-only string, unlike the UTC tokens
            // above.
            dbConnObj.ExecSQL(sqlStr);

            //全部只保留100条新的通知记录
            sqlStr = "delete from mis_client_abnormal_log where post_flag=0 and (id not in (select top 100 id from mis_client_abnormal_log where post_flag=0 order by id desc)); ";
            // Of the unposted rows, only the 100 with the highest ids are kept, so a backlog drops
            // its oldest pending records.
            dbConnObj.ExecSQL(sqlStr);

            String client_name;
            // Stays empty when the lookup below finds no row, and the post then sends an empty
            // client_name.
            client_name = "";
            DataSet ds;
            DataTable dt1;
            
            sqlStr = "select info_content_0 from all_around_information where interid='100024'";
            ds = dbConnObj.GetDataSet(sqlStr, "news_infoTable");
            dt1 = ds.Tables["news_infoTable"];
            if(dt1!=null && dt1.Rows.Count>0)
            {
                client_name = dt1.Rows[0]["info_content_0"].ToString();
            }

            //get the oldest unposted record
            sqlStr = "select top 1 id,abnormal_type,abnormal_content,input_time from mis_client_abnormal_log where post_flag='0' order by id asc";
            DataSet sms_ds;
            DataTable sms_dt;
            sms_ds = dbConnObj.GetDataSet(sqlStr, "all_infoTable");
            sms_dt = sms_ds.Tables["all_infoTable"];
            if (sms_dt != null && sms_dt.Rows.Count > 0)
            {
                // The outgoing token is rebuilt from the current UTC hour only and is not
                // uppercased here, so the receiver must accept it in whatever case the hash call
                // returns.
                this_hour_password = System.DateTime.UtcNow.ToString("yyyyMMddHH");
                this_hour_password = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + this_hour_password + salt_value, "SHA1");

                String id;
                String abnormal_type;
                String abnormal_content;
                String input_time;
                id = sms_dt.Rows[0]["id"].ToString();
                abnormal_type = sms_dt.Rows[0]["abnormal_type"].ToString();
                abnormal_content = sms_dt.Rows[0]["abnormal_content"].ToString();
                input_time = sms_dt.Rows[0]["input_time"].ToString();

                //服务商接收信息地址
                String Url = System.Configuration.ConfigurationManager.AppSettings["abnormal_notice_get_url"];
                // Fields are joined as plain name=value pairs and sent in the form body.
                String postdata = "post_password=" + this_hour_password;
                postdata = postdata + "&client_name=" + client_name;
                postdata = postdata + "&abnormal_type=" + abnormal_type;
                postdata = postdata + "&abnormal_content=" + abnormal_content;
                postdata = postdata + "&input_time=" + input_time;
                String html;

                html = HttpPost(Url, postdata);

                // The receiver's reply is HTML-encoded before being echoed back, followed by "OK".
                System.Web.HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(html));
                // HttpPost returns null on any exception, including a non-success HTTP status, so
                // a failed send leaves post_flag at 0 and the record is retried on the next call.
                if (html != null)
                {
                    dbConnObj.ExecSQL("update mis_client_abnormal_log set post_flag=1 where id='" + id + "';");
                }
            }
            System.Web.HttpContext.Current.Response.Write("OK");
        }

    }

    public bool IsReusable
    {
        get
        {
            // False makes ASP.NET create a new handler instance for each request.
            return false;
        }
    }

    //GET方式URL访问
    private static string HttpGet(string Url, string method)
    {
        HttpWebResponse webResp = null;
        Stream st = null;
        StreamReader strmReader = null;

        // DefaultConnectionLimit and the certificate callback are process-wide settings, so they
        // also affect other outgoing requests in this application.
        ServicePointManager.DefaultConnectionLimit = 24;
        try
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
            HttpWebRequest webreq = (HttpWebRequest)WebRequest.Create(Url);
            webreq.Method = "GET";

            webreq.ContentType = "text/html;charset=UTF-8";

            // Reads the response as UTF-8 and returns null if the request or the read throws. The
            // finally block closes the reader, stream and response in every case.
            webResp = (HttpWebResponse)webreq.GetResponse();
            st = webResp.GetResponseStream();
            strmReader = new System.IO.StreamReader(st, System.Text.Encoding.UTF8);
            string readResult = strmReader.ReadToEnd();

            return readResult;
        }
        catch
        {
            return null;
        }
        finally
        {
            if (null != strmReader)
            {
                strmReader.Close();
                strmReader.Dispose();
            }
            if (null != st)
            {
                st.Close();
                st.Dispose();
            }
            if (null != webResp)
            {
                webResp.Close();
            }
        }
    }

    private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        // Accepts a server certificate only when no policy errors were reported, which matches the
        // default validation.
        return errors == SslPolicyErrors.None;
    }

    private string HttpPost(string posturl, string postData)
    {
        Stream outstream = null;
        Stream instream = null;
        StreamReader sr = null;
        HttpWebResponse webResp = null;
        HttpWebRequest webReq = null;
        // The same gb2312 encoding builds the request bytes and decodes the reply.
        Encoding encoding = Encoding.GetEncoding("gb2312");
        byte[] data = encoding.GetBytes(postData);
        ServicePointManager.DefaultConnectionLimit = 24;

        // 准备请求...
        try
        {
            //设定服务器验证回调
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);

            // 设置参数
            webReq = WebRequest.Create(posturl) as HttpWebRequest;

            // A fresh cookie container per call keeps cookies set during redirects within this one
            // request.
            CookieContainer cookieContainer = new CookieContainer();
            webReq.CookieContainer = cookieContainer;
            webReq.AllowAutoRedirect = true;

            webReq.Method = "POST";
            webReq.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is the encoded byte count, not the character count, because multibyte
            // characters take more than one byte.
            webReq.ContentLength = data.Length;

            outstream = webReq.GetRequestStream();
            outstream.Write(data, 0, data.Length);
            // The body must be written and the stream closed before GetResponse sends the request.
            outstream.Close();

            //开始接收请求反馈的数据
            webResp = webReq.GetResponse() as HttpWebResponse;
            instream = webResp.GetResponseStream();
            sr = new StreamReader(instream, encoding);

            //返回字符串
            string html = sr.ReadToEnd();

            return html;
        }
        catch (Exception)
        {
            // Every exception collapses to null, which the caller treats as "not delivered".
            return null;
        }
        finally
        {
            if (null != sr)
            {
                sr.Close();
                sr.Dispose();
            }
            if (null != instream)
            {
                instream.Close();
                instream.Dispose();
            }
            if (null != webResp)
            {
                webResp.Close();
            }
        }
    }
}
