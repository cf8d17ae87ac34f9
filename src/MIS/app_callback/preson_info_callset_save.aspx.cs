/*
 * Stores the callset text sent for a username. Page_Load reads username, phone_sn, page_sn and
 * callset from the request, restores and URL-decodes callset, and answers info_error when any of
 * the first three is null or empty. Otherwise check_pagesn must return 1 before get_user_info
 * loads profile fields and save_preson_inf filters callset and updates stafaddressinf. The reply
 * is the bracketed JSON result or check_error. user_username, set from the request, is the shared
 * state the update depends on.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Web.Caching;


public class MIS_app_callback_preson_info_callset_save : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        // save_preson_inf reads this field, not a parameter, to pick the row to update, so it must
        // be set before that call.
        user_username = username;

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string callset = Request["callset"];

        // Appending "CS" makes null and empty behave alike, since null + "CS" is "CS", so this
        // branch runs only for non-empty text.
        if (callset + "CS" != "CS") 
        {
            // The client sends "_||_" in place of "%", so "a_||_2Cb" becomes "a%2Cb" and then
            // decodes to "a,b".
            callset = callset.Replace("_||_", "%");
            callset = HttpUtility.UrlDecode(callset, System.Text.Encoding.UTF8);
        }

        //如果其中有一个为空总返错误
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
        }
        else
        {
            CheckAppPagesnNamespace.CheckAppPagesn checkAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Any result other than 1 leads to check_error and nothing is saved.
            int check_pagesn_result = checkAppPagesn.check_pagesn(username, phone_sn, page_sn);

            if (check_pagesn_result == 1)
            {
                get_user_info(username);
                string result = save_preson_inf(callset);
                Response.Write("[" + result + "]");
            }
            else
            {
                Response.Write("check_error");
            }
          
        }

    }
    private string save_preson_inf(string callset)
    {
        string reString = "";

        FilterWordNameSpace.FilterWord filterWord = new FilterWordNameSpace.FilterWord();

        if (callset + "CS" != "CS")
        {
            callset = filterWord.GetFilterWord(callset);
            // Full-width commas become ASCII commas, so "a，b" is stored as "a,b".
            callset = callset.Replace("，", ",");
        }

        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string sql_update = ""; 

        // SqlText doubles quotes, so O'Neil is written as O''Neil, and a null callset is stored as
        // an empty string.
        sql_update = "update stafaddressinf set callset='" + SqlText(callset) + "' where username='" + SqlText(user_username) + "'";
        int exe_result = db.ExecSQL(sql_update);
        // The integer from ExecSQL is quoted as a string, e.g. 1 gives {"exe_result":"1"}.
        string jsonString = "{\"exe_result\":\"" + exe_result + "\"}";

        if (jsonString + "CS" != "CS")
        {
            reString = jsonString;
        }

        return reString;

    }

    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }


    /// <summary>
    /// Returns the first length characters, or an empty string when param is empty.
    /// </summary>
    private string Left(string param, int length)
    {
        //we start at 0 since we want to get the characters starting from the
        //left and with the specified lenght and assign it to a variable  
        string result = "";

        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }

        //return the result of the operation  
        return result;
    }
    /// <summary>
    /// Returns the last length characters, starting at param.Length - length, or an empty string
    /// when param is empty.
    /// </summary>
    private string Right(string param, int length)
    {
        //start at the index based on the lenght of the sting minus  
        //the specified lenght and assign it a variable  
        string result = "";

        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }

        //return the result of the operation  
        return result;
    }

    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Keeps this fixed value until a matching userinf_view row supplies a non-empty one.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected string user_username = "";
    private void get_user_info(string username)
    {
        string strsqlg = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();

        DataSet dsg = db.GetDataSet(strsqlg, "menuTable");

        DataTable dtg = dsg.Tables["menuTable"];
        // With no matching row, all four fields keep their initial values.
        if (dtg != null && dtg.Rows.Count > 0)
        {

            user_name = dtg.Rows[0]["name"].ToString();
            user_dept = dtg.Rows[0]["userdept"].ToString();
            user_position_all_code = dtg.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dtg.Rows[0]["assist_position_all_code"].ToString();

            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }

    }
}
