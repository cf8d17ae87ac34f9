/*
 * HTTP handler that accepts a send request only when its token matches an hourly SHA1 hash. On a
 * match it decodes the message text and passes it, with the user names, to
 * QiyeWeixinHelper.sendmsg. It writes that call's result, or "timeout"; on no match it writes
 * nothing.
 */
using System;
using System.Web;
using System.Threading.Tasks;
using QiyeWeixinHelperNameSpace;

public class wxqy_send_msg : IHttpHandler
{
    protected HttpContext hc;
    public void ProcessRequest(HttpContext context)
    {
        hc = context;

        string str_reg = hc.Request["send_code"] ?? "";
        
        int code = Check_url(str_reg);
        if (code == 1)
        {
            string content = hc.Request["send_content"] ?? "";
            // The client sends "_||_" in place of "%", so "_||_41" becomes "%41" and GB2312 URL
            // decoding turns it into "A".
            string new_content = content.Replace("_||_", "%");
            string send_content = System.Web.HttpUtility.UrlDecode(new_content, System.Text.Encoding.GetEncoding("GB2312"));
            string audit_usernames = hc.Request["audit_usernames"] ?? "";
            string checkstr = "0";

            Task task = new Task(() =>
            {
                checkstr = new QiyeWeixinHelper().sendmsg(send_content, audit_usernames);

            });

            task.Start();

            // The task is not cancelled after 5000 ms; the response just reports "timeout".
            if (!task.Wait(5000))
            {
                checkstr = "timeout";
            }

            hc.Response.Write(checkstr);
        }

    }

    private int Check_url(string reg)
    {
        // The yyyyMMddHH stamps of the previous, current and next hour are tried, so at 14:30
        // hours 13, 14 and 15 all pass. Tokens must be lowercase hex.
        string JalneVik = "SECRET_PREFIX" + System.DateTime.Now.AddHours(-1).ToString("yyyyMMddHH") + "SECRET_SUFFIX";
        string code1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(JalneVik, "SHA1").ToLower();
        string JalneVik1 = "SECRET_PREFIX" + System.DateTime.Now.ToString("yyyyMMddHH") + "SECRET_SUFFIX";
        string code2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(JalneVik1, "SHA1").ToLower();
        string JalneVik2 = "SECRET_PREFIX" + System.DateTime.Now.AddHours(1).ToString("yyyyMMddHH") + "SECRET_SUFFIX";
        string code3 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(JalneVik2, "SHA1").ToLower();
        if (reg.Equals(code1) || reg.Equals(code2) || reg.Equals(code3))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returning false gives each request a new handler, which keeps the hc field per request.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
