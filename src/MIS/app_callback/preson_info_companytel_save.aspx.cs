/// <summary>
/// Handles an app request that updates a user's company telephone and sub telephone values.
/// Page_Load reads the username, phone_sn, page_sn and both telephone values from the request,
/// undoes their custom escaping, and answers "info_error" if any of the three identifiers is
/// missing. Only when check_pagesn returns 1 does it load the user's profile into the fields and
/// save the values; any other result answers "check_error". A successful save writes a one-element
/// JSON array holding the affected row count.
/// </summary>
public class MIS_app_callback_preson_info_companytel_save : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected void Page_Load(object sender, System.EventArgs e) {
        string username = Request["username"];
        user_username = username;
        string phoneSn = Request["phone_sn"];
        string pageSn = Request["page_sn"];
        string companytel = Request["companytel"];
        // Appending "CS" makes null and "" both equal "CS", so this runs only for a non-empty
        // value.
        if (companytel + "CS" != "CS") {
            // The client sends percent escapes with "%" written as "_||_", so "_||_41" becomes
            // "%41" and then decodes to "A".
            companytel = companytel.Replace("_||_", "%");
            companytel = System.Web.HttpUtility.UrlDecode(companytel, System.Text.Encoding.UTF8);
        }
        string subCompanytel = Request["sub_companytel"];
        if (subCompanytel + "CS" != "CS") {
            subCompanytel = subCompanytel.Replace("_||_", "%");
            subCompanytel = System.Web.HttpUtility.UrlDecode(subCompanytel, System.Text.Encoding.UTF8);
        }
        // The telephone values may be empty, but these three identifiers are required.
        if (username + "CS" == "CS" || phoneSn + "CS" == "CS" || pageSn + "CS" == "CS") {
            Response.Write("info_error");
            return;
        }
        CheckAppPagesnNamespace.CheckAppPagesn checker = new CheckAppPagesnNamespace.CheckAppPagesn();
        int checkResult = checker.check_pagesn(username, phoneSn, pageSn);
        if (checkResult == 1) {
            get_user_info(username);
            string result = save_preson_inf(companytel, subCompanytel);
            // Example output: [{"exe_result":"1"}].
            Response.Write("[" + result + "]");
            return;
        }
        Response.Write("check_error");
    }

    private string save_preson_inf(string companytel, string sub_companytel) {
        string result = "";
        FilterWordNameSpace.FilterWord filter = new FilterWordNameSpace.FilterWord();
        if (companytel + "CS" != "CS") {
            companytel = filter.GetFilterWord(companytel);
            // Turns full-width commas into ASCII commas after filtering, so "a，b" is stored as
            // "a,b".
            companytel = companytel.Replace("，", ",");
        }
        if (sub_companytel + "CS" != "CS") {
            sub_companytel = filter.GetFilterWord(sub_companytel);
            sub_companytel = sub_companytel.Replace("，", ",");
        }
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        // A null value quotes to null and concatenates as an empty string, so that column is set
        // to ''.
        string sql = "update stafaddressinf set companytel='" + SqlQuote(companytel)
            + "',sub_companytel='" + SqlQuote(sub_companytel)
            + "' where username='" + SqlQuote(user_username) + "'";
        int rows = db.ExecSQL(sql);
        string json = "{\"exe_result\":\"" + rows + "\"}";
        if (json + "CS" != "CS") {
            result = json;
        }
        return result;
    }

    private void get_user_info(string username) {
        string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlQuote(username) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        System.Data.DataSet dataSet = db.GetDataSet(sql, "menuTable");
        System.Data.DataTable table = dataSet.Tables["menuTable"];
        // With no matching row, the fields keep their initial values.
        if (table != null && table.Rows.Count > 0) {
            user_name = table.Rows[0]["name"].ToString();
            user_dept = table.Rows[0]["userdept"].ToString();
            user_position_all_code = table.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = table.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code falls back to the same default that the field starts with.
            if (user_assist_position_all_code + "CS" == "CS") {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    private static string SqlQuote(string value) {
        // Doubles each single quote for use inside a SQL literal, so "a'b" becomes "a''b".
        return value == null ? null : value.Replace("'", "''");
    }
}
