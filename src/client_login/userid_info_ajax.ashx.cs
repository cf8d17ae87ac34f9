using System;
using System.Web;

public class client_login_userid_info_ajax: System.Web.IHttpHandler{
        
    public void ProcessRequest (HttpContext context) {
        context.Response.ContentType = "text/html";

        // Absent query or form values become empty strings, so GetDDUserID never receives null for
        // either argument.
        String access_token = context.Request["access_token"] == null ? "" : context.Request["access_token"];
        String code = context.Request["code"] == null ? "" : context.Request["code"];

        DDCommon cc = new DDCommon();

        String ID = cc.GetDDUserID(access_token, code);

        // The returned ID is written unchanged as the whole response body.
        context.Response.Write(ID);
    }
    
    /// <summary>
    /// Returning false stops ASP.NET from reusing this handler instance across requests.
    /// </summary>
    public bool IsReusable {
        get {
            return false;
        }
    }
}
