/*
 * Updates a user's padding_top value in the userinf_app table. The username, phone_sn and page_sn
 * request values are checked through CheckAppPagesn first, and only a result of 1 lets the update
 * run; any other result writes "info_error2" instead. Each value in the SQL text is passed through
 * SqlQuote.
 */
using DbConnNameSpace;
using System;
using System.Web;
using System.Web.Services;
public class update_padding_top_value : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {

        System.Web.HttpContext.Current.Response.ContentType = "text/html";
        // Missing parameters become empty strings, so FilterWord always receives a non-null
        // string.
        string userName = Common.FilterWord(context.Request["username"] == null ? "" : context.Request["username"]);
        string phone_sn = Common.FilterWord(context.Request["phone_sn"] == null ? "" : context.Request["phone_sn"]);
        string page_sn = Common.FilterWord(context.Request["page_sn"] == null ? "" : context.Request["page_sn"]);
        CheckAppPagesnNamespace.CheckAppPagesn check_user = new CheckAppPagesnNamespace.CheckAppPagesn();
        int result_check = check_user.check_pagesn(userName, phone_sn, page_sn);
        if (result_check != 1)
        {

            System.Web.HttpContext.Current.Response.Write("info_error2");
            return;
        }
        string padding_top = Common.ZeroFormat(System.Web.HttpContext.Current.Request["padding_top"]);
        // The row is matched by username alone, so every row with that name is updated.
        string update_padding_top_value_sql = "update userinf_app set padding_top='" + SqlQuote(padding_top) + "' where username='" + SqlQuote(userName) + "';";
        DbConn obj_dbconn = new DbConn();
        obj_dbconn.ExecSQL(update_padding_top_value_sql);


    }

    private static string SqlQuote(string value)
    {
        // Doubles each single quote so it stays inside the quoted literal, e.g. O'Neil becomes
        // O''Neil; null is returned unchanged.
        return value == null ? null : value.Replace("'", "''");
    }

    public bool IsReusable
    {
        get
        {
            // False makes ASP.NET create a new handler instance for each request.
            return false;
        }
    }
}
