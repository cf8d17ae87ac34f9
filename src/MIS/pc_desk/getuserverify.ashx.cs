/*
 * Checks a user name and a time-based token sent with an HTTP request. The request handler looks
 * up the user's stored password and accepts the token if it equals the lower-case SHA1 hex hash of
 * that password joined to the previous, current or next UTC hour. The handler writes a short
 * "success:" or "errorN:" status line as its response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DbConnNameSpace;

public class getUserVerify : System.Web.IHttpHandler
{
    /// <summary>
    /// Per-request values live in instance fields, which is why IsReusable below returns false.
    /// </summary>
    protected string UserName = "";
    protected string Token = "";

    public void ProcessRequest(HttpContext pageContext)
    {
        UserName = pageContext.Request["UserName"];
        Token = pageContext.Request["Token"];
        string sResult = "error0:no_answer.";
        // Null or empty UserName makes UserName + "CS" equal "CS", so it is rejected. The name may
        // have at most 24 characters, and the token must have exactly 40, the length of a SHA1 hex
        // digest.
        if ((UserName + "CS" != "CS") && ((UserName + "CS").Length < 27) && ((Token + "CS").Length == 42))
        {
            UserName = UserName.Replace("'", "");
            UserName = UserName.Replace("\"", "");
            UserName = UserName.Replace("%", "");
            UserName = UserName.Replace("#", "");
            UserName = UserName.Replace(";", "");
            UserName = UserName.Replace("<", "");
            UserName = UserName.Replace(">", "");
            UserName = UserName.Replace(" ", "");
            // Stripping happens after the length check, so a token that loses characters here can
            // no longer match any 40-character hash.
            Token = Token.Replace("'", "");
            Token = Token.Replace("\"", "");
            Token = Token.Replace("%", "");
            Token = Token.Replace("#", "");
            Token = Token.Replace(";", "");
            Token = Token.Replace("<", "");
            Token = Token.Replace(">", "");
            Token = Token.Replace(" ", "");
            DbConn dbConnNameSpace = new DbConn();
            string sUserPassword = "";
            string sCmd = "SELECT password FROM userinf WHERE username='" + UserName + "'";
            DataSet dsUserPassword = dbConnNameSpace.GetDataSet(sCmd, "userPasswordTable");
            DataTable dtUserPassword = dsUserPassword.Tables["userPasswordTable"];
            if (dtUserPassword != null && dtUserPassword.Rows.Count > 0)
            {
                // If several rows share the user name, only the first row's password is used.
                sUserPassword = dtUserPassword.Rows[0]["password"].ToString();
                DateTime timeNow = new DateTime();
                timeNow = DateTime.UtcNow;
                string myDate = timeNow.ToString("yyyyMMdd");
                string sHourLast = timeNow.AddHours(-1).ToString("yyyyMMddHH");
                // Same format as the other two hour stamps, e.g. "yyyyMMdd13" at 13:xx UTC.
                string sHour = myDate + timeNow.ToString("HH");
                string sHourNext = timeNow.AddHours(1).ToString("yyyyMMddHH");
                string sPasswordLast = FormsAuthentication.HashPasswordForStoringInConfigFile(sUserPassword + sHourLast, "SHA1").ToLower();
                string sPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(sUserPassword + sHour, "SHA1").ToLower();
                string sPasswordNext = FormsAuthentication.HashPasswordForStoringInConfigFile(sUserPassword + sHourNext, "SHA1").ToLower();
                // At 13:30 UTC, hashes for hours 12, 13 and 14 all pass.
                if (Token == sPasswordLast || Token == sPassword || Token == sPasswordNext)
                {
                    sResult = "success:loginOK.";
                }
                else
                {
                    sResult = "error1:password_error.";
                }
            }
            else
            {
                sResult = "error2:username_error.";
            }
        }
        else
        {
            sResult = "error3:username_or_password_format_error.";
        }
        pageContext.Response.ContentType = "text/html";
        pageContext.Response.Write(sResult);
    }

    public bool IsReusable
    {
        get
        {
            // Each request gets a fresh handler, so the UserName and Token fields are not shared
            // between requests.
            return false;
        }
    }

}
