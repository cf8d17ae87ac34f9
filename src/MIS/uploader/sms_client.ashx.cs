/*
 * Accepts an SMS request and rejects it with a JSON error when the user check returns a positive
 * value. Otherwise it builds a form body from the nlw, phonenumber and smscode request values plus
 * a company serial number read from the database. HttpPost sends that body to the URL in
 * appSettings SmsCenterUrl, and the returned text, or an empty string on any failure, is written
 * back unchanged.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using UserEfficacyNameSpace;
using DbConnNameSpace;

public class sms_client : IHttpHandler
{
    // the vendor's SMS centre is reached at the address of appSettings SmsCenterUrl (Web.config)
    private static string SmsCenterUrl
    {
        // Returns null when the key is missing; WebRequest.Create then throws inside HttpPost's
        // try, so the caller receives an empty string.
        get { return System.Configuration.ConfigurationManager.AppSettings["SmsCenterUrl"]; }
    }

    public void ProcessRequest(HttpContext context)
    {

        UserEfficacy efficacy = new UserEfficacy();
        int iEfficacy = efficacy.mbapp_GetUserEfficacy();
        // Any positive result ends the request before anything is sent to the SMS centre.
        if (iEfficacy > 0)
        {
            context.Response.Write("{\"error\":\"非法入侵！\"}");
            return;
        }

        string return_value = "";
        string posturl = SmsCenterUrl;
        string postData = "";

        string sNlw = Common.FilterWord(context.Request["nlw"]);
        // Appending "CS" makes both null and empty compare equal to "CS", so the parameter is left
        // out in either case; e.g. nlw="a", empty phonenumber, smscode="123" gives
        // "&nlw=a&smscode=123".
        if (sNlw + "CS" != "CS")
        {
            postData += "&nlw=" + sNlw;
        }

        string sPhonenumber = Common.FilterWord(context.Request["phonenumber"]);
        if (sPhonenumber + "CS" != "CS")
        {
            postData += "&phonenumber=" + sPhonenumber;
        }

        string sSmscode = Common.FilterWord(context.Request["smscode"]);
        if (sSmscode + "CS" != "CS")
        {
            postData += "&smscode=" + sSmscode;
        }

        string sCompany = getCompanySn();
        if (sCompany + "CS" != "CS")
        {
            postData += "&company_sn=" + sCompany;
        }

        // Removes the leading '&' left by the first appended pair, turning the example into
        // "nlw=a&smscode=123"; a request with no values posts an empty body.
        postData = postData.Trim('&');

        return_value = HttpPost(posturl, postData);

        context.Response.Write(return_value);
    }

    /// <summary>
    /// False makes ASP.NET create a new handler instance for each request.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the info_content_1 value of the first row with interid 100024, or an empty string
    /// when the table is null or has no rows, in which case company_sn is not posted.
    /// </summary>
    private string getCompanySn()
    {
        string sn = "";
        string sql = "select info_content_1 from all_around_information where interid=100024";
        System.Data.DataTable dtUserRole = new DbConn().GetDataSet(sql, "dt").Tables["dt"];
        if (dtUserRole != null)
        {
            if (dtUserRole.Rows.Count > 0)
            {
                sn = dtUserRole.Rows[0]["info_content_1"].ToString();
            }
        }

        return sn;
    }

    /// <summary>
    /// 注册验证服务器证书回调函数
    /// </summary>
    /// <param name="sender">发送方</param>
    /// <param name="certificate">验证项目</param>
    /// <param name="chain">证书链</param>
    /// <param name="errors">SSL错误</param>
    /// <returns>验证结果</returns>
    private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain,
                                              SslPolicyErrors errors)
    {
        return errors == SslPolicyErrors.None; //仅接受无错误的证书
    }

    private string HttpPost(string posturl, string postData)
    {
        Stream outstream = null;
        Stream instream = null;
        StreamReader sr = null;
        HttpWebResponse response = null;
        HttpWebRequest request = null;
        // The same GB2312 encoding turns the body into bytes and decodes the reply, so
        // ContentLength counts encoded bytes, not characters.
        Encoding encoding = Encoding.GetEncoding("gb2312");
        byte[] data = encoding.GetBytes(postData);

        // 准备请求
        ServicePointManager.DefaultConnectionLimit = 24;
        // The connection limit and the validation callback are ServicePointManager settings, so
        // they apply to all later connections in the application domain, not only this request.
        try
        {
            //验证服务器证书回调自动验证
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;

            request = WebRequest.Create(posturl) as HttpWebRequest;

            CookieContainer cookieContainer = new CookieContainer();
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
            // A bad URL, a network or TLS failure, or a non-success HTTP status all end here as an
            // empty string instead of an exception.
            return string.Empty;
        }
        finally
        {
            // The reader, the response stream and the response are released whether or not reading
            // succeeded.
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
}
