/*
 * Serves a mobile app callback that returns one CRM client record as a JSON array for the client
 * id `cId`, after checking the caller's page token and access rights. Page_Load validates the four
 * request values and passes them to the page-serial check. It then loads the user's position codes
 * into the page fields, and the two permission queries read those fields. The admin flag, or
 * failing that the view and edit queries, decide whether the record is built. get_client_view
 * assembles the JSON text by hand. Each failure writes a plain word instead of JSON: info_error,
 * check_error or no_popedom.
 */
using System;
using System.Data;
using System.Web;

public class MIS_app_callback_get_crm_client_view : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Filled from the request in Page_Load and read again by both permission queries, so it must
    /// be set before they run.
    /// </summary>
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Fallback code kept when the user row is missing or this column is empty. It still feeds the
    /// LIKE patterns in the permission queries, so an empty string never reaches them.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";

    /// <summary>
    /// Each outcome is written as the whole response body, and every branch returns, so no two
    /// outcomes are ever combined.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string cId = Request["cId"];
        // Appending "CS" makes a null and an empty string look the same: null + "CS" and "" + "CS"
        // both give "CS", so any missing or blank parameter fails here.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || cId + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn pagesnChecker = new CheckAppPagesnNamespace.CheckAppPagesn();
        int checkResult = pagesnChecker.check_pagesn(username, phone_sn, page_sn);
        // Only a result of exactly 1 counts as a passed check; every other value falls through to
        // check_error.
        if (checkResult == 1)
        {
            // Must run before the permission queries, because they read user_position_all_code and
            // user_assist_position_all_code set here.
            get_user_info(username);
            UserPopedomNameSpace.UserPopedom userPopedom = new UserPopedomNameSpace.UserPopedom();
            int admin_popedom = userPopedom.AppGet_userpopedom(username, "19.101724");

            // An admin flag of 1 or more skips both queries and grants view and edit. Otherwise
            // each right comes from its own query, giving 0 or 1.
            int view_popedom = admin_popedom < 1 ? get_client_info_view_popedom(cId) : 1;
            int edit_popedom = admin_popedom < 1 ? get_client_info_edit_popedom(cId) : 1;

            // Edit without view is still enough to see the record; only 0 for both is refused.
            if (view_popedom == 0 && edit_popedom == 0)
            {
                Response.Write("no_popedom");
                return;
            }
            string client_view = get_client_view(username, cId, edit_popedom);
            // get_client_view returns comma-joined objects without brackets, so they are added
            // here. When no row matches it returns "", and the response is "[]".
            Response.Write("[" + client_view + "]");
            return;
        }
        Response.Write("check_error");
    }

    /// <summary>
    /// Doubles single quotes so the value stays inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil. Null becomes "", which turns the clause into a match on an empty value.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Works in two queries. The first finds the page's custom field columns, and the second
    /// selects the fixed columns plus those, then emits one object per row with text labels for the
    /// coded fields.
    /// </summary>
    private string get_client_view(string username, string cId, int edit_popedom)
    {
        string result = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string page_code = "crm_client_management";
        string custom_fields = "";

        // Keeps only custom field types whose display name has been changed from the default
        // prefix, so unnamed custom slots are left out of the select list.
        string sql = "SELECT show_filed_id,defined_filed_name,filed_sort,apply_need_filed,apply_sort_id FROM scm_page_setup_filed WHERE page_code='" + page_code + "' and (filed_sort='自定义文本' or filed_sort='自定义数字' or filed_sort='自定义时间' or filed_sort='自定义富文本') and (defined_filed_name not like '自定义字段%')";
        DataSet ds = conn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Builds a list with a leading comma, for example ",X1,DCS2", so it can be
                // appended straight after custom_field_9 in the next select.
                custom_fields = custom_fields + "," + dt.Rows[i]["show_filed_id"].ToString();
            }
        }

        sql = "select cid,c_flow_id,c_own_id,cCompany,client_property,cTrade,industry,industry_all_code,industry_innerid,client_source,client_status,cType,client_group,cUser,cUsername,first_contact_time,cTel,cFax,client_post,cHomepage,cEmail,city_innerid,city_all_name,cAddress,cInfo,client_protect_status,cArea,cArea_all_code,cArea_innerid,client_size,client_operation,client_finances,custom_field_0, custom_field_1, custom_field_2, custom_field_3, custom_field_4, custom_field_5, custom_field_6, custom_field_7, custom_field_8, custom_field_9"
            + custom_fields + " from CRM_client where cid='" + SqlQuote(cId) + "'";
        string json = "";
        ds = conn.GetDataSet(sql, "menuTable");
        dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int k = 0; k < dt.Rows.Count; k++)
            {
                DataRow row = dt.Rows[k];

                string client_property = row["client_property"].ToString();
                string client_property_text;
                // Any value outside 1 to 3, including empty, takes the default label.
                switch (client_property)
                {
                    case "1": client_property_text = "个体"; break;
                    case "2": client_property_text = "国企"; break;
                    case "3": client_property_text = "外资"; break;
                    default: client_property_text = "民营"; break;
                }

                string client_status = row["client_status"].ToString();
                string client_status_text;
                switch (client_status)
                {
                    case "1": client_status_text = "跟进中：暂不明了"; break;
                    case "2": client_status_text = "跟进中：有意向"; break;
                    case "3": client_status_text = "合作中客户"; break;
                    case "4": client_status_text = "无意向：未用竞品"; break;
                    case "5": client_status_text = "无意向：已用竞品"; break;
                    case "6": client_status_text = "曾合作客户"; break;
                    default: client_status_text = "作废"; break;
                }

                string client_protect_status = row["client_protect_status"].ToString();
                // Only "1" is shown as protected; any other value, empty included, gets the other
                // label.
                string client_protect_status_text = client_protect_status == "1" ? "是" : "否";

                json = json + "{\"cId\":\"" + row["cid"].ToString() + "\",";
                json = json + "\"c_flow_id\":\"" + row["c_flow_id"].ToString() + "\",";
                // Values are URL-encoded, which turns quotes, spaces and non-ASCII text into %xx
                // or + sequences. The client must decode each value after parsing the JSON.
                json = json + "\"c_own_id\":\"" + HttpUtility.UrlEncode(row["c_own_id"].ToString()) + "\",";
                json = json + "\"cCompany\":\"" + HttpUtility.UrlEncode(row["cCompany"].ToString()) + "\",";
                json = json + "\"client_property\":\"" + HttpUtility.UrlEncode(client_property) + "\",";
                json = json + "\"client_property_text\":\"" + HttpUtility.UrlEncode(client_property_text) + "\",";
                // Several keys differ from their columns: industry is sent as industry_all_name
                // and cArea as area_all_name.
                json = json + "\"industry_all_name\":\"" + HttpUtility.UrlEncode(row["industry"].ToString()) + "\",";
                json = json + "\"industry_all_code\":\"" + HttpUtility.UrlEncode(row["industry_all_code"].ToString()) + "\",";
                json = json + "\"industry_innerid\":\"" + HttpUtility.UrlEncode(row["industry_innerid"].ToString()) + "\",";
                json = json + "\"cUser\":\"" + HttpUtility.UrlEncode(row["cUser"].ToString()) + "\",";
                json = json + "\"cUsername\":\"" + HttpUtility.UrlEncode(row["cUsername"].ToString()) + "\",";
                json = json + "\"cTel\":\"" + HttpUtility.UrlEncode(row["cTel"].ToString()) + "\",";
                json = json + "\"cFax\":\"" + HttpUtility.UrlEncode(row["cFax"].ToString()) + "\",";
                json = json + "\"client_post\":\"" + HttpUtility.UrlEncode(row["client_post"].ToString()) + "\",";
                json = json + "\"cEmail\":\"" + HttpUtility.UrlEncode(row["cEmail"].ToString()) + "\",";
                json = json + "\"area_all_name\":\"" + HttpUtility.UrlEncode(row["cArea"].ToString()) + "\",";
                json = json + "\"area_all_code\":\"" + HttpUtility.UrlEncode(row["cArea_all_code"].ToString()) + "\",";
                json = json + "\"area_innerid\":\"" + HttpUtility.UrlEncode(row["cArea_innerid"].ToString()) + "\",";
                json = json + "\"city_all_name\":\"" + HttpUtility.UrlEncode(row["city_all_name"].ToString()) + "\",";
                json = json + "\"city_innerid\":\"" + HttpUtility.UrlEncode(row["city_innerid"].ToString()) + "\",";
                json = json + "\"cAddress\":\"" + HttpUtility.UrlEncode(row["cAddress"].ToString()) + "\",";
                json = json + "\"client_status\":\"" + HttpUtility.UrlEncode(client_status) + "\",";
                json = json + "\"client_status_text\":\"" + HttpUtility.UrlEncode(client_status_text) + "\",";
                json = json + "\"client_protect_status\":\"" + HttpUtility.UrlEncode(client_protect_status) + "\",";
                json = json + "\"client_protect_status_text\":\"" + HttpUtility.UrlEncode(client_protect_status_text) + "\",";
                json = json + "\"client_size\":\"" + HttpUtility.UrlEncode(row["client_size"].ToString()) + "\",";
                json = json + "\"client_operation\":\"" + HttpUtility.UrlEncode(row["client_operation"].ToString()) + "\",";
                json = json + "\"client_finances\":\"" + HttpUtility.UrlEncode(row["client_finances"].ToString()) + "\",";

                if (custom_fields + "CS" != "CS")
                {
                    // Splitting ",X1,DCS2" gives "", "X1" and "DCS2"; the leading empty entry is
                    // skipped by the check below.
                    foreach (string field_id in custom_fields.Split(','))
                    {
                        if (field_id + "CS" != "CS")
                        {
                            string field_value = row[field_id].ToString();
                            // Columns whose id starts with "DCS" are run through Common.DateFormat
                            // before encoding; all others are sent as stored.
                            if (Common.Left(field_id, 3) == "DCS")
                            {
                                field_value = Common.DateFormat(field_value);
                            }
                            json = json + "\"" + field_id + "\":\"" + HttpUtility.UrlEncode(field_value) + "\",";
                        }
                    }
                }

                // Every object ends with "}," including the last, and the trailing comma is
                // removed after the loop. edit_popedom is written as the text "0" or "1".
                json = json + "\"edit_popedom\":\"" + edit_popedom + "\"},";
            }
        }

        // Strips a leading comma. The objects never start with one, so in practice only the
        // trailing-comma branch below changes the text.
        if (json + "CS" != "CS" && Left(json, 1) == ",")
        {
            json = Right(json, json.Length - 1);
        }
        if (json + "CS" != "CS" && Right(json, 1) == ",")
        {
            json = Left(json, json.Length - 1);
        }
        if (json + "CS" != "CS")
        {
            result = json;
        }
        return result;
    }

    /// <summary>
    /// Returns the first `length` characters. An empty input returns "" for any length; otherwise
    /// length must not exceed the input's length, or Substring throws.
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
    /// Returns the last `length` characters, with the same empty-input and length rule as Left.
    /// Right(s, s.Length - 1) drops the first character.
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
    /// Reads only the first matching row. When no row is found, every field keeps its initial
    /// value, including the fallback position codes.
    /// </summary>
    private void get_user_info(string username)
    {
        string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlQuote(username) + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            if (user_position_all_code + "CS" == "CS")
            {
                user_position_all_code = "jalnevik2015";
            }
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    /// <summary>
    /// Returns 1 when the client row passes any one rule, else 0. The rules are: the client is
    /// unprotected; it is protected and the user owns it; the user or a position code is in the
    /// edit or check lists; or the owner's position code extends the user's.
    /// </summary>
    private int get_client_info_view_popedom(string client_id)
    {
        int popedom = 0;
        string user = SqlQuote(username);
        string position = SqlQuote(user_position_all_code);
        string assist_position = SqlQuote(user_assist_position_all_code);
        // The right outer joins keep the client row even when its owner has no userinf or
        // mis_position row; such a row can then pass only on the rules that read CRM_client
        // columns.
        string sql = "SELECT CRM_client.cid FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername where CRM_client.cid='" + SqlQuote(client_id)
            + "' and (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + user
            + "') or CRM_client.edit_username like '%," + user
            + ",%' or CRM_client.edit_position_code like '%," + position
            + ",%' or CRM_client.edit_position_code like '%," + assist_position
            + ",%' or CRM_client.check_username like '%," + user
            + ",%' or CRM_client.check_position_code like '%," + position
            + ",%' or CRM_client.check_position_code like '%," + assist_position
            + ",%' or mis_position.position_all_code like '" + position
            + "_%' or mis_position.position_all_code like '" + assist_position
            + "_%')";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt.Rows.Count > 0)
        {
            popedom = 1;
        }
        return popedom;
    }

    /// <summary>
    /// Uses the same query as the view check minus the check-list rules, so edit rights are never
    /// wider than view rights when both queries run.
    /// </summary>
    private int get_client_info_edit_popedom(string client_id)
    {
        int popedom = 0;
        string user = SqlQuote(username);
        string position = SqlQuote(user_position_all_code);
        string assist_position = SqlQuote(user_assist_position_all_code);
        string sql = "SELECT CRM_client.cid FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername where CRM_client.cid='" + SqlQuote(client_id)
            + "' and (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + user
            + "') or CRM_client.edit_username like '%," + user
            + ",%' or CRM_client.edit_position_code like '%," + position
            + ",%' or CRM_client.edit_position_code like '%," + assist_position
            + ",%' or mis_position.position_all_code like '" + position
            + "_%' or mis_position.position_all_code like '" + assist_position
            + "_%')";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt.Rows.Count > 0)
        {
            popedom = 1;
        }
        return popedom;
    }
}
