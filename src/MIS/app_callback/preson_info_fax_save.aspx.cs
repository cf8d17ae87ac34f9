/*
 * Handles a request that updates the fax field of one user's stafaddressinf row. Page_Load reads
 * username, phone_sn, page_sn and fax from the request, rejects the call if any of the first three
 * is null or empty, and passes them to check_pagesn. Only a check result of 1 leads on to loading
 * the user's profile fields and saving the fax, and the save keys on the username stored in
 * user_username. The outcome is written to the response as plain text: info_error, check_error, or
 * a bracketed JSON object holding the database call's result.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

public partial class MIS_app_callback_preson_info_fax_save : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Default kept when no user row is found or the row's assist_position_all_code is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string fax = Request["fax"];
        // Appending "CS" and comparing to "CS" is true only for null or empty, so a missing fax
        // skips decoding and stays null.
        if (fax + "CS" != "CS")
        {
            // The client sends "%" as "_||_", so after the swap "_||_2C" becomes "%2C", which
            // UTF-8 URL-decoding turns into a comma.
            fax = fax.Replace("_||_", "%");
            fax = System.Web.HttpUtility.UrlDecode(fax, System.Text.Encoding.UTF8);
        }

        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn clsCheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int int_check_result = clsCheckAppPagesn.check_pagesn(username, phone_sn, page_sn);

        // Any result other than 1 ends with check_error and nothing is written to the database.
        if (int_check_result == 1)
        {
            get_user_info(username);
            string save_preson_inf_result = save_preson_inf(fax);
            // Example response: [{"exe_result":"1"}], where the number is whatever ExecSQL
            // returned.
            Response.Write("[" + save_preson_inf_result + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
            return;
        }

    }
    //---------------------------------------------------
    private string save_preson_inf(string fax)
    {

        string result = "";

        FilterWordNameSpace.FilterWord clsFilterWord = new FilterWordNameSpace.FilterWord();
        if (fax + "CS" != "CS")
        {
            fax = clsFilterWord.GetFilterWord(fax);
            // Full-width commas in the filtered text become ASCII commas before storage.
            fax = fax.Replace("，", ",");
        }

        DbConnNameSpace.DbConn clsDbConn = new DbConnNameSpace.DbConn();
        string strSQL = "";
        int exe_result;
        string json;

        // A null fax is stored as an empty string, because EscapeSql maps null to "".
        strSQL = "update stafaddressinf set " +
               "fax='" + EscapeSql(fax) + "'" +
             " where username='" + EscapeSql(user_username) + "'";
        exe_result = clsDbConn.ExecSQL(strSQL);

        json = "{\"exe_result\":\"" + exe_result + "\"}";
        if (json + "CS" != "CS")
        {
            result = json;
        }

        return result;
    }

    private static string EscapeSql(string value)
    {
        // Doubles each single quote so it stays inside the SQL string literal, so a'b becomes
        // a''b, and null yields "".
        return value == null ? "" : value.Replace("'", "''");
    }

    //--------------------------------------------------------------------
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Substring throws when length exceeds param.Length, while an empty param returns ""
            // without checking length.
            result = param.Substring(0, length);
        }
        return result;
    }
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    private void get_user_info(string username)
    {
        string sqlcmd = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + EscapeSql(username) + "'";
        DbConnNameSpace.DbConn clsDbConn = new DbConnNameSpace.DbConn();
        DataSet dsTable = clsDbConn.GetDataSet(sqlcmd, "menuTable");
        DataTable dtTable = dsTable.Tables["menuTable"];
        // When no row matches, the user_ fields keep their initial values.
        if (dtTable != null && dtTable.Rows.Count > 0)
        {
            user_name = dtTable.Rows[0]["name"].ToString();
            user_dept = dtTable.Rows[0]["userdept"].ToString();
            user_position_all_code = dtTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dtTable.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code falls back to the same default as the field initializer.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }

    }
}
