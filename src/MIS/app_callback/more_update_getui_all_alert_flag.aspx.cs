/*
 * Handles an app callback that sets a user's getui_all_alert_flag. Page_Load reads four request
 * values, rejects the call if any is missing, checks the page_sn through CheckAppPagesn, and only
 * then calls update_result. update_result writes the flag to that username's userinf_app row and
 * returns a one-object JSON string, which Page_Load wraps in square brackets as the response body.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public class MIS_app_callback_more_update_getui_all_alert_flag : System.Web.UI.Page
{
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }

    }


    protected ASP.global_asax ApplicationInstance
    {
        get
        {

            return (ASP.global_asax)this.Context.ApplicationInstance;

        }

    }


    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string all_alert_flag = Request["all_alert_flag"];
        // Appending "CS" makes a null or empty value equal "CS", so this one test catches both
        // missing and empty parameters.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || all_alert_flag + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn userCheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int pagesn_ok = userCheckAppPagesn.check_pagesn(username, phone_sn, page_sn);
        // Only a result of exactly 1 passes; any other value answers check_error and skips the
        // update.
        if (pagesn_ok == 1)
        {
            string res_str = update_result(username, all_alert_flag);
            // For example, a successful update writes [{"update_info":"ok"}].
            Response.Write( "[" + res_str + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
            return;
        }   

    }



    private string update_result(string username, string all_alert_flag)
    {
        if (all_alert_flag + "CS" == "CS")
        {
            all_alert_flag = "0";
        }
        string up_str = "";

        string store_info_str = "";

        DbConnNameSpace.DbConn userDB = new DbConnNameSpace.DbConn();
        string strSQL;
        int i;

        // Doubling single quotes keeps each value inside its quoted literal in the SQL text built
        // below.
        string safe_flag = all_alert_flag.Replace("'", "''");
        string safe_username = (username ?? "").Replace("'", "''");
        strSQL = "update userinf_app set getui_all_alert_flag='" + safe_flag + "' where username = '" + safe_username + "';";
        i = userDB.ExecSQL(strSQL);
        // A return of zero from ExecSQL is reported as ok, and any other value as error.
        if (i == 0)
        {
            store_info_str += "{" + "\"update_info\":\"ok\"" + "}";
        }
        else
        {
            store_info_str += "{" + "\"update_info\":\"error\"" + "}";
        }



        if (store_info_str + "CS" != "CS")
        {
            up_str = store_info_str;
        }
        return up_str;
    }
}
