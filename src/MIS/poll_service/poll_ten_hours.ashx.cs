/*
 * Builds uppercase SHA1 hex digests of "click", a UTC hour stamp and a fixed suffix for the
 * previous, current and next hour. It then compares the filtered post_password value against all
 * three.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;

public class poll_ten_hours : IHttpHandler {
    
    public void ProcessRequest (HttpContext context) {
        context.Response.ContentType = "text/html";

        string c0, c1, c2, c3, c4, c5, c6;
        
        // The yyyyMMddHH format cuts time to the hour, so each digest stays the same for a whole
        // UTC hour.
        c0 = DateTime.UtcNow.AddHours(-1).ToString("yyyyMMddHH");
        c1 = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + c0 + "SALT_PLACEHOLDER", "SHA1");
        c1 = c1.ToUpper();

        c2 = DateTime.UtcNow.ToString("yyyyMMddHH");
        c3 = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + c2 + "SALT_PLACEHOLDER", "SHA1");
        c3 = c3.ToUpper();
        
        c4 = DateTime.UtcNow.AddHours(1).ToString("yyyyMMddHH");
        c5 = FormsAuthentication.HashPasswordForStoringInConfigFile("click" + c4 + "SALT_PLACEHOLDER", "SHA1");
        c5 = c5.ToUpper();

        c6 = Common.FilterWord(HttpContext.Current.Request["post_password"]);

        // A SHA1 hex digest is 40 characters, so any input longer than 40 (over 42 with "CS"
        // added) ends the response before comparing. If c6 is null, c6 + "CS" is just "CS".
        if ((c6 + "CS").Length > 42) HttpContext.Current.Response.End();
        else if (c1 + "CS" == c6 + "CS" || c3 + "CS" == c6 + "CS" || c5 + "CS" == c6 + "CS") { }
    }
 
    /// <summary>
    /// Returning false makes ASP.NET create a new handler instance for each request.
    /// </summary>
    public bool IsReusable {
        get {
            return false;
        }
    }

}
