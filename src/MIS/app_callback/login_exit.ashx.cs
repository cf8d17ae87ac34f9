/*
 * Handles an app logout callback: deletes the userinf_app rows whose phone_sn matches the request
 * value and replies with the deleted-row count as JSON.
 */
using System;
using System.Web;
using DbConnNameSpace;

public class login_exit : IHttpHandler {

    public void ProcessRequest(HttpContext context) {
        string phone_sn = Common.FilterWord(context.Request["phone_sn"] ?? "");
        int execrs = 0;
        // Appending "CS" is a non-empty check; empty or over-50-character values skip the delete,
        // so the reply is {"execrs":"0"}.
        if (phone_sn + "CS" != "CS" && phone_sn.Length <= 50)
        {
            DbConn DB = new DbConn();
            execrs = DB.ExecSQL("delete from userinf_app where phone_sn='" + phone_sn.Replace("'", "''") + "'");
        }
        context.Response.Write("{\"execrs\":\"" + execrs + "\"}");
    }

    public bool IsReusable {
        get {
            return false;
        }
    }

}
