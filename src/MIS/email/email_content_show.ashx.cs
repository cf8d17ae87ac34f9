/*
 * Serves the body of one stored mail message for the signed-in user. ProcessRequest first runs the
 * UserEfficacy check and answers with a JSON errinf object when it returns a positive value.
 * Otherwise it looks up the account id from the oabusyusername cookie, loads the message that
 * matches both the requested messageid and that account, and writes it out. TextToHtml turns
 * token-encoded text back into real characters and then rewrites script-bearing markup. The
 * request context is kept in the hc field, which checkPath reads for MapPath.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Web.SessionState;
public class email_content_show : IHttpHandler
{
    /// <summary>
    /// Holds the current request's context so helper methods such as checkPath can reach Server
    /// without taking a parameter; this per-request state is why IsReusable returns false.
    /// </summary>
    protected HttpContext hc = null;
    public void ProcessRequest(HttpContext context)
    {
        hc = context;
        // Any positive result stops the request with a JSON error object instead of message
        // content; zero or a negative value lets processing continue.
        int flag = new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy();
        if (flag>0)
        {
            string s_data = "身份验证信息失效，请重新登录。";
            JObject o = new JObject();
            o.Add("errinf", s_data);
            hc.Response.Write(JsonConvert.SerializeObject(o));
            return;
        }

        string messageid = Common.FilterWord(hc.Request["messageid"]);
        // Response.End stops the request here, so an empty id produces an empty response.
        if (messageid == "") hc.Response.End();
        // Appending a literal turns null into an empty string, so this test catches a null id as
        // well as an empty one and returns with nothing written.
        if (messageid + "CS" == "CS") return;

        string accountid = "";
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        // Single quotes in the cookie value are doubled before being placed in the SQL literal. If
        // no account row matches, accountid stays empty and the message query below filters on an
        // empty account id.
        string sql1 = "select accountid from hm_accounts where accountusername='" + (Common.GetCookie("oabusyusername") + "").Replace("'", "''") + "'";
        DataTable dtAcc = dbconn.GetDataSet(sql1, "dtacc").Tables["dtacc"];
        if (dtAcc != null)
        {
            if (dtAcc.Rows.Count > 0)
            {
                accountid = dtAcc.Rows[0]["accountid"].ToString();
            }
        }

        // The message is only returned when it belongs to the resolved account; when no row
        // matches, the handler writes nothing.
        string strSQL = "select Message_content,is_html from hm_messages where messageid='" + messageid.Replace("'", "''") + "' and messageaccountid='" + accountid.Replace("'", "''") + "'";
        DataTable dt = dbconn.GetDataSet(strSQL, "dt").Tables["dt"];
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                string encode = "utf-8";
                string ishtml = dt.Rows[0]["is_html"].ToString();
                // A null or empty is_html value is treated as "0", so it takes the text branch.
                ishtml = (ishtml + "CS" == "CS") ? "0" : ishtml;

                string content = dt.Rows[0]["Message_content"].ToString();

                // Only the exact value "1" selects the HTML path. That path decodes token 25 as a
                // br tag and wraps the result in a complete page with a UTF-8 charset meta tag and
                // a centred pre block. Any other value decodes token 25 as a newline and writes
                // the text without a wrapper.
                if (ishtml + "CS" == "1CS")//html
                {
                    content = TextToHtml(content,1);
                    content = "<html><head><meta http-equiv=\"Content-Language\" content=\"zh-cn\"><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + encode + "\"><title></title></head><body><div style=\"width:fit-content;margin:16px auto;min-width:600px;\"><pre>" + content + "</pre></div></body></html>";
                }
                else  {//text
                    content = TextToHtml(content,0);
                }
                
                hc.Response.ContentEncoding = System.Text.Encoding.UTF8;
                hc.Response.Write(content);
            }
        }

    }

    /// <summary>
    /// Strips leading slashes from a site-relative path and appends it, with backslashes, to the
    /// application root from MapPath. It creates that directory if it does not exist and returns
    /// the trimmed relative form; for example "/upload/a/" returns "upload/a/".
    /// </summary>
    private string checkPath(string path)
    {
        string rs = "";

        string new_path = path.TrimStart('/');
        string s_path = hc.Server.MapPath("~") + new_path.Replace("/", "\\");
        if (!System.IO.Directory.Exists(s_path))
        {
            System.IO.Directory.CreateDirectory(s_path);
        }
        rs = new_path;

        return rs;
    }
    /// <summary>
    /// Decodes two token schemes back to characters and keywords, then rewrites risky markup.
    /// isHTML only changes what token 25 becomes. Null or empty input is returned unchanged.
    /// </summary>
    private string TextToHtml(string info,int isHTML)
    {
        if (info + "CS" != "CS")
        {
            //格式字符串

            if (info.IndexOf("＆") > -1 && info.IndexOf("￥") > -1)
            {
                info = info.Replace("＆￥1￥＆", "=");
                info = info.Replace("＆￥2￥＆", "&");
                info = info.Replace("＆￥3￥＆", "%");
                info = info.Replace("＆￥4￥＆", "(");
                info = info.Replace("＆￥5￥＆", ")");
                info = info.Replace("＆￥6￥＆", ">");
                info = info.Replace("＆￥7￥＆", "<");
                info = info.Replace("＆￥8￥＆", "{");
                info = info.Replace("＆￥9￥＆", "}");
                info = info.Replace("＆￥10￥＆", ",");
                info = info.Replace("＆￥11￥＆", "+");
                info = info.Replace("＆￥12￥＆", "\"");
                info = info.Replace("＆￥13￥＆", "!");
                info = info.Replace("＆￥14￥＆", "'");
                info = info.Replace("＆￥15￥＆", ";");
                info = info.Replace("＆￥16￥＆", "/");
                info = info.Replace("＆￥17￥＆", "-");
                info = info.Replace("＆￥18￥＆", "#");
                // Tokens 19 to 24 map to a space, a tab, a double quote, a single quote, CR and
                // LF.
                info = info.Replace("＆￥19￥＆", Convert.ToChar(32).ToString());
                info = info.Replace("＆￥20￥＆", Convert.ToChar(9).ToString());
                info = info.Replace("＆￥21￥＆", Convert.ToChar(34).ToString());
                info = info.Replace("＆￥22￥＆", Convert.ToChar(39).ToString());
                info = info.Replace("＆￥23￥＆", Convert.ToChar(13).ToString());
                info = info.Replace("＆￥24￥＆", Convert.ToChar(10).ToString());
                if (isHTML == 1)
                {
                    info = info.Replace("＆￥25￥＆", "<br>");
                }
                else
                {
                    info = info.Replace("＆￥25￥＆", "\n");   
                }
                info = info.Replace("＆￥26￥＆", " ");
                // Full-width spellings of these words are turned back into their ASCII forms.
                info = info.Replace("ｓcript", "script");
                info = info.Replace("ｓｅｌｅｃｔ", "select");
                info = info.Replace("ｕｐｄａｔｅ", "update");
                info = info.Replace("ｄｅｌｅｔｅ", "delete");
                info = info.Replace("ｆｒｏｍ", "from");
                info = info.Replace("ｗｈｅｒｅ", "where");
                info = info.Replace("ｃｒｅａｔｅ", "create");
                info = info.Replace("ａｌｔｅｒ", "alter");
                info = info.Replace("ｄｒｏｐ", "drop");
                info = info.Replace("ｔｒｕｎｃａｔｅ", "truncate");
                info = info.Replace("ｉｎｓｅｒｔ", "insert");
                info = info.Replace("ｕｎｉｏｎ", "union");
                info = info.Replace("ｅｘｅｃ", "exec");
            }
            // The second scheme uses fixed two-digit numbers between $ and @, for example "$05@"
            // becomes ")". It also restores extra words and symbols, tokens 40 to 46, that the
            // first scheme does not cover.
            if (info.IndexOf("$") > -1 && info.IndexOf("@") > -1)
            {
                info = info.Replace("$01@", "=");
                info = info.Replace("$02@", "&");
                info = info.Replace("$03@", "%");
                info = info.Replace("$04@", "(");
                info = info.Replace("$05@", ")");
                info = info.Replace("$06@", ">");
                info = info.Replace("$07@", "<");
                info = info.Replace("$08@", "{");
                info = info.Replace("$09@", "}");
                info = info.Replace("$10@", ",");
                info = info.Replace("$11@", "+");
                info = info.Replace("$12@", "\"");
                info = info.Replace("$13@", "!");
                info = info.Replace("$14@", "'");
                info = info.Replace("$15@", ";");
                info = info.Replace("$16@", "/");
                info = info.Replace("$17@", "-");
                info = info.Replace("$18@", "#");
                info = info.Replace("$19@", Convert.ToChar(32).ToString());
                info = info.Replace("$20@", Convert.ToChar(9).ToString());
                info = info.Replace("$21@", Convert.ToChar(34).ToString());
                info = info.Replace("$22@", Convert.ToChar(39).ToString());
                info = info.Replace("$23@", Convert.ToChar(13).ToString());
                info = info.Replace("$24@", Convert.ToChar(10).ToString());
                if (isHTML == 1)
                {
                    info = info.Replace("$25@", "<br>");
                }
                else
                {
                    info = info.Replace("$25@", "\n");
                }
                info = info.Replace("$26@", " ");
                info = info.Replace("$27@", "script");
                info = info.Replace("$28@", "select");
                info = info.Replace("$29@", "update");
                info = info.Replace("$30@", "delete");
                info = info.Replace("$31@", "from");
                info = info.Replace("$32@", "where");
                info = info.Replace("$33@", "create");
                info = info.Replace("$34@", "alter");
                info = info.Replace("$35@", "drop");
                info = info.Replace("$36@", "truncate");
                info = info.Replace("$37@", "insert");
                info = info.Replace("$38@", "union");
                info = info.Replace("$39@", "exec");
                info = info.Replace("$40@", "?");
                info = info.Replace("$41@", "[");
                info = info.Replace("$42@", "]");
                info = info.Replace("$43@", "confirm");
                info = info.Replace("$44@", "alert");
                info = info.Replace("$45@", "prompt");
                 info= info.Replace("$46@",":");
            }
            if (info.IndexOf("<") > -1)
            {
                // Turns the opening bracket of script, iframe, frame, object, embed and applet
                // tags, opening or closing, into &lt;, in any letter case. For example, "<script>"
                // becomes "&lt;script>".
                info = Regex.Replace(info, "<(/?)(script|iframe|frame|object|embed|applet)", "&lt;$1$2", RegexOptions.IgnoreCase);
                // Inside every remaining tag, on-event attributes gain a data- prefix and
                // "javascript:" becomes "javascript-". For example, "<img onerror=x>" becomes
                // "<img data-onerror=x>".
                info = Regex.Replace(info, "<[^>]*>", m => Regex.Replace(Regex.Replace(m.Value, "([\\s/\"'])(on\\w+\\s*=)", "$1data-$2", RegexOptions.IgnoreCase), "javascript\\s*:", "javascript-", RegexOptions.IgnoreCase));
            }
        }
        return info;
    }
    /// <summary>
    /// Returns false so each request gets a fresh instance; a shared instance would let one request
    /// overwrite another's hc.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
