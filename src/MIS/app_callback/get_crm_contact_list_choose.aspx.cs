/*
 * Answers an app request for CRM client contacts and writes them to the response as a bracketed
 * list of JSON-style objects. Page_Load checks that username, phone_sn and page_sn are present and
 * passes them to CheckAppPagesn before it runs any query. get_user_info then fills the user
 * fields, which the two list builders embed in their visibility filter, so it must run first.
 * Without a search value, the 20 contacts whose clients have the latest history_time come back;
 * with one, the same query is narrowed by company name.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CheckAppPagesnNamespace;
using System.Data.SqlClient;

public partial class MIS_app_callback_get_crm_contact_list_choose : System.Web.UI.Page
{
    /// <summary>
    /// Set only by get_user_info from the userinf_view row and not read elsewhere on this page.
    /// </summary>
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Holds a fixed default code until get_user_info replaces it with the user's own code, and is
    /// reset to that default when the stored code is empty. This keeps the LIKE patterns in the
    /// visibility filter from being built on an empty code.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Every parameter may arrive through the query string or form data, and each one that is
        // missing is null.
        username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string search_value = Request["search_value"];
        // Appending "CS" is this page's test for null or empty, since null + "CS" is also "CS".
        // Only a non-empty value passes.
        if (search_value + "CS" != "CS")
        {
            // The app sends the literal marker "_||_" in place of '%', so the percent signs are
            // restored before UTF-8 URL decoding.
            search_value = search_value.Replace("_||_", "%");
            search_value = HttpUtility.UrlDecode(search_value, System.Text.Encoding.UTF8);
        }
        // A missing or empty credential stops the request with "info_error" before any database
        // work.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }
        CheckAppPagesn CheckAppPagesnFun = new CheckAppPagesn();
        // Only a result of exactly 1 counts as a pass; any other value writes "check_error".
        int check_result = CheckAppPagesnFun.check_pagesn(username, phone_sn, page_sn);
        if (check_result == 1)
        {
            get_user_info(username);
            if (search_value + "CS" != "CS")
            {
                string contact_list = get_contact_list(username,search_value);
                // The builders return a comma-joined list without brackets, so an empty result
                // becomes "[]".
                Response.Write("[" + contact_list + "]");
            }
            else
            {
                string contact_list = get_contact_top20_list(username);
                Response.Write("[" + contact_list + "]");
            }
        }
        else
        {
            Response.Write("check_error");
        }
    }

    //获取用户的客户联系人列表
    private string get_contact_top20_list(string username)
    {        
        string return_data = "";
        UserPopedomNameSpace.UserPopedom rs_user_popedom = new UserPopedomNameSpace.UserPopedom();
        // A result below 1 makes the visibility filter further down apply to this user.
        int popedom_result = rs_user_popedom.AppGet_userpopedom(username, "19.101724");
        string tmp_menu = "";

        DbConnNameSpace.DbConn Dbc = new DbConnNameSpace.DbConn();
        // The nested outer joins link each contact to its client, the client's owner in userinf,
        // and that owner's mis_position row. The position row is needed for the prefix match on
        // position_all_code.
        string strSQL = "SELECT top 20 CRM_client.c_flow_id,CRM_client.cCompany,priverio_client_contact_inf.id as client_contact_id,priverio_client_contact_inf.contact_name FROM priverio_client_contact_inf LEFT OUTER JOIN CRM_client LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_client.cUsername = userinf.username ON priverio_client_contact_inf.belong_client_flow_id = CRM_client.c_flow_id";
        string strWhere = "";
        
        if (popedom_result < 1)
        {
            // Shows unprotected clients, protected clients owned by the user, and clients whose
            // edit or check lists contain the username or either position code. Those lists are
            // matched with commas on both sides. Also shows clients whose owner's
            // position_all_code starts with one of the user's codes followed by at least one more
            // character.
            strWhere += " and (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + SqlEscape(username) + "') or CRM_client.edit_username like '%," + SqlEscape(username) + ",%' or CRM_client.edit_position_code like '%," + SqlEscape(user_position_all_code) + ",%' or CRM_client.edit_position_code like '%," + SqlEscape(user_assist_position_all_code) + ",%' or CRM_client.check_username like '%," + SqlEscape(username) + ",%' or CRM_client.check_position_code like '%," + SqlEscape(user_position_all_code) + ",%' or CRM_client.check_position_code like '%," + SqlEscape(user_assist_position_all_code) + ",%' or mis_position.position_all_code like '" + SqlEscape(user_position_all_code) + "_%' or mis_position.position_all_code like '" + SqlEscape(user_assist_position_all_code) + "_%')";
        }
        strWhere += " and (priverio_client_contact_inf.contact_status=1)";
        strWhere += " and (CRM_client.client_status<>0)";
        if (strWhere + "CS" != "CS")
        {
            // Each clause starts with " and", which is 4 characters, so dropping the first 4 turns
            // " and (x)" into " (x)" and gives " where  (x)".
            strWhere = " where " + Right(strWhere, strWhere.Length - 4);
        }

        // Combined with TOP 20, this keeps only the 20 rows with the latest client history_time.
        strSQL = strSQL + strWhere + " order by CRM_client.history_time desc";
        System.Data.DataSet foundDS = Dbc.GetDataSet(strSQL, "menuTable");
        System.Data.DataTable myTable = foundDS.Tables["menuTable"];
        if ((myTable != null))
        {
            if ((myTable.Rows.Count > 0))
            {
                for (int i = 0; i < myTable.Rows.Count; i++)
                {
                    string client_contact_id = myTable.Rows[i]["client_contact_id"].ToString();
                    string contact_name = myTable.Rows[i]["contact_name"].ToString();
                    string cCompany = myTable.Rows[i]["cCompany"].ToString();

                    // Each object ends with a comma, and contact_name and cCompany are URL-encoded
                    // so quotes in them cannot break the string. For two rows the text is
                    // "{…},{…}," here.
                    tmp_menu += "{\"client_contact_id\":\"" + client_contact_id + "\",";
                    tmp_menu += "\"contact_name\":\"" + HttpUtility.UrlEncode(contact_name) + "\",";
                    tmp_menu += "\"cCompany\":\"" + HttpUtility.UrlEncode(cCompany) + "\"},";

                }
            }
        }
        if (tmp_menu + "CS" != "CS")
        {
            if (Left(tmp_menu, 1) == ",")
            {
                tmp_menu = Right(tmp_menu, tmp_menu.Length - 1);
            }
        }
        // Removes the comma after the last object, so "{…},{…}," becomes "{…},{…}".
        if (tmp_menu + "CS" != "CS")
        {
            if (Right(tmp_menu, 1) == ",")
            {
                tmp_menu = Left(tmp_menu, tmp_menu.Length - 1);
            }
        }
        if (tmp_menu + "CS" != "CS")
        {
            return_data = tmp_menu;
        }
        
        return return_data;
    }

    //按公司名称查询用户的客户联系人列表
    private string get_contact_list(string username, string search_value)
    {
        string return_data = "";
        UserPopedomNameSpace.UserPopedom rs_user_popedom = new UserPopedomNameSpace.UserPopedom();
        int popedom_result = rs_user_popedom.AppGet_userpopedom(username, "19.101724");
        string tmp_menu = "";

        DbConnNameSpace.DbConn Dbc = new DbConnNameSpace.DbConn();
        string strSQL = "SELECT top 20 CRM_client.c_flow_id,CRM_client.cCompany,priverio_client_contact_inf.id as client_contact_id,priverio_client_contact_inf.contact_name FROM priverio_client_contact_inf LEFT OUTER JOIN CRM_client LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_client.cUsername = userinf.username ON priverio_client_contact_inf.belong_client_flow_id = CRM_client.c_flow_id";
        string strWhere = "";
        // Adds a substring match on company name, escaped for quotes, ahead of the same filters
        // get_contact_top20_list uses.
        if (search_value + "CS" != "CS")
        {
            strWhere = strWhere + " and (CRM_client.cCompany like '%" + SqlEscape(search_value) + "%')";
        }
        
        if (popedom_result < 1)
        {
            strWhere += " and (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + SqlEscape(username) + "') or CRM_client.edit_username like '%," + SqlEscape(username) + ",%' or CRM_client.edit_position_code like '%," + SqlEscape(user_position_all_code) + ",%' or CRM_client.edit_position_code like '%," + SqlEscape(user_assist_position_all_code) + ",%' or CRM_client.check_username like '%," + SqlEscape(username) + ",%' or CRM_client.check_position_code like '%," + SqlEscape(user_position_all_code) + ",%' or CRM_client.check_position_code like '%," + SqlEscape(user_assist_position_all_code) + ",%' or mis_position.position_all_code like '" + SqlEscape(user_position_all_code) + "_%' or mis_position.position_all_code like '" + SqlEscape(user_assist_position_all_code) + "_%')";
        }
        strWhere += " and (priverio_client_contact_inf.contact_status=1)";
        strWhere += " and (CRM_client.client_status<>0)";
        if (strWhere + "CS" != "CS")
        {
            // As in get_contact_top20_list, this strips the leading " and" and prefixes " where".
            strWhere = " where " + Right(strWhere, strWhere.Length - 4);
        }

        strSQL = strSQL + strWhere + " order by CRM_client.history_time desc";
        System.Data.DataSet foundDS = Dbc.GetDataSet(strSQL, "menuTable");
        System.Data.DataTable myTable = foundDS.Tables["menuTable"];
        if ((myTable != null))
        {
            if ((myTable.Rows.Count > 0))
            {
                for (int i = 0; i < myTable.Rows.Count; i++)
                {
                    string client_contact_id = myTable.Rows[i]["client_contact_id"].ToString();
                    string contact_name = myTable.Rows[i]["contact_name"].ToString();
                    string cCompany = myTable.Rows[i]["cCompany"].ToString();

                    tmp_menu += "{\"client_contact_id\":\"" + client_contact_id + "\",";
                    tmp_menu += "\"contact_name\":\"" + HttpUtility.UrlEncode(contact_name) + "\",";
                    tmp_menu += "\"cCompany\":\"" + HttpUtility.UrlEncode(cCompany) + "\"},";

                }
            }
        }
        if (tmp_menu + "CS" != "CS")
        {
            if (Left(tmp_menu, 1) == ",")
            {
                tmp_menu = Right(tmp_menu, tmp_menu.Length - 1);
            }
        }
        if (tmp_menu + "CS" != "CS")
        {
            if (Right(tmp_menu, 1) == ",")
            {
                tmp_menu = Left(tmp_menu, tmp_menu.Length - 1);
            }
        }
        if (tmp_menu + "CS" != "CS")
        {
            return_data = tmp_menu;
        }

        return return_data;
    }

    /// <summary>
    /// Returns "" for an empty string. Otherwise length must not exceed param.Length, or Substring
    /// throws.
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
    /// Takes the last length characters, so Right("abcd", 3) gives "bcd". It returns "" for an
    /// empty string and throws if length exceeds param.Length.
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

    /// <summary>
    /// Doubles single quotes so a value stays inside its quoted SQL literal, and turns null into
    /// "".
    /// </summary>
    private string SqlEscape(string value)
    {
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }

    private void get_user_info(string username)
    {
        // Reads only the first matching row. When no row is found, every field keeps its initial
        // value, including the default position codes.
        string strSQL = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlEscape(username) + "'";
        DbConnNameSpace.DbConn Dbc = new DbConnNameSpace.DbConn();
        System.Data.DataSet foundDS = Dbc.GetDataSet(strSQL, "menuTable");
        System.Data.DataTable myTable = foundDS.Tables["menuTable"];
        if ((myTable != null))
        {
            if ((myTable.Rows.Count > 0))
            {
                user_name = myTable.Rows[0]["name"].ToString();
                user_dept = myTable.Rows[0]["userdept"].ToString();
                user_position_all_code = myTable.Rows[0]["position_all_code"].ToString();
                if (user_position_all_code + "CS" == "CS")
                {
                    user_position_all_code = "jalnevik2015";
                }
                // The assist code falls back to the same default as the main code, so both can be
                // empty in the data without producing the pattern '%,,%'.
                user_assist_position_all_code = myTable.Rows[0]["assist_position_all_code"].ToString();
                if (user_assist_position_all_code + "CS" == "CS")
                {
                    user_assist_position_all_code = "jalnevik2015";
                }
            }
        }
    }
}
