/*
 * Saves a user's phone numbers from a mobile client callback and writes a plain-text or JSON-like
 * reply. Page_Load reads and decodes the request values, rejects a request missing username,
 * phone_sn or page_sn, then asks CheckAppPagesn to validate them. Only when that check returns 1
 * does it load the user's profile fields and update the phone columns. The update runs through
 * DbConn as SQL text built with quotes escaped by SqlText.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FilterWordNameSpace;
using DbConnNameSpace;
using CheckAppPagesnNamespace;
                 

public class MIS_app_callback_preson_info_handset_save : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;
        
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string handset = Request["handset"];
        // Appending "CS" tests for non-null, non-empty input, because null + "CS" is also "CS".
        if (handset + "CS" != "CS")
        {
           // The client sends percent escapes as "_||_", so "_||_2C" becomes "%2C" and then
           // decodes to ",".
           handset = handset.Replace("_||_", "%");
           handset = System.Web.HttpUtility.UrlDecode(handset, System.Text.Encoding.UTF8);
        }
        string sub_handset = Request["sub_handset"];
        if (sub_handset + "CS" != "CS")
        {
            sub_handset = sub_handset.Replace("_||_", "%");
            sub_handset = System.Web.HttpUtility.UrlDecode(sub_handset, System.Text.Encoding.UTF8);
        }
        // The phone values may be empty; only the three identity values are required.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesn checkAppPagesn = new CheckAppPagesn();//检查安全数
        int checkint = checkAppPagesn.check_pagesn(username, phone_sn, page_sn);
        if (checkint == 1)
        {
            get_user_info(username);
            string savestr = save_preson_inf(handset, sub_handset);
            // The reply looks like [{"exe_result":"1"}], carrying the row count returned by
            // ExecSQL.
            Response.Write("[" + savestr + "]");
            return;
        }
        Response.Write("check_error");
    }

    private string save_preson_inf(string handset, string sub_handset)
    {
        string result_str = "";
        FilterWord filerword = new FilterWord();
        if (handset + "CS" != "CS")
        {
            handset = filerword.GetFilterWord(handset);
            // Full-width commas are turned into ASCII commas after filtering, so stored lists use
            // one separator.
            handset = handset.Replace("，", ",");
        }
        if (sub_handset + "CS" != "CS")
        {
            sub_handset = filerword.GetFilterWord(sub_handset);
            sub_handset = sub_handset.Replace("，", ",");
        }
        DbConn dbconn = new DbConn();
        string updatestr = "";
        // A null value is stored as an empty string, so a missing parameter clears its column.
        updatestr = "update stafaddressinf set handset='" + SqlText(handset) + "',sub_handset='" + SqlText(sub_handset) + "' where username='" + SqlText(user_username) + "'";
        int update_result = dbconn.ExecSQL(updatestr);
        string restr = "{\"exe_result\":\"" + update_result + "\"}";
        if (restr + "CS" != "CS")
        {
            result_str = restr;
        }
        return result_str;
    }

    private static string SqlText(string value)
    {
        // Doubling quotes keeps values such as O'Neil inside the SQL literal as O''Neil.
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// The caller must pass a length no greater than param.Length, or Substring throws.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Same precondition as Left; the text is taken from the end.
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    /****************根据用户的username，取得用户的信息*********/
    private void get_user_info(string username)
    {
        string strUserSql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConn dbconnUser = new DbConn();
        DataSet dsUser = dbconnUser.GetDataSet(strUserSql, "menuTable");
        DataTable dtUser = dsUser.Tables["menuTable"];
        // With no matching row the fields keep their initial values.
        if (dtUser != null && dtUser.Rows.Count > 0)
        {
            user_name = dtUser.Rows[0]["name"].ToString();
            user_dept = dtUser.Rows[0]["userdept"].ToString();
            user_position_all_code = dtUser.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dtUser.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code falls back to the same constant the field starts with.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }
    
}
