/*
 * Answers an app request with a bracketed, JSON-style list of area records whose full code starts
 * with a search value. Page_Load reads username, phone_sn, page_sn and search_value from the
 * request and answers "info_error" if any of the three identifiers is null or empty. Otherwise it
 * passes them to CheckAppPagesn, and only a result of 1 leads on to get_area_list. get_area_list
 * queries crm_area and builds one object per row, and the Left and Right helpers trim the trailing
 * comma.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DbConnNameSpace;

public partial class MIS_app_callback_get_crm_area_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string user_username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        string search_value = Request["search_value"];
        // Each "_||_" becomes "%" before URL decoding, so "a_||_20b" turns into "a%20b" and then
        // decodes to "a b".
        string search_value_format = search_value.Replace("_||_", "%");
        string search_value_decode_gb2312 = HttpUtility.UrlDecode(search_value_format, System.Text.Encoding.UTF8);

        // A value plus "CS" equals "CS" only when the value is null or empty, because null
        // concatenates as an empty string.
        if ((user_username + "CS") == "CS" || (phone_sn + "CS") == "CS" || (page_sn + "CS") == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn check_app_pagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_result = check_app_pagesn.check_pagesn(user_username, phone_sn, page_sn);
        if (check_result == 1)
        {
            string area_list_str = get_area_list(user_username, search_value_decode_gb2312);
            // An empty result from get_area_list still yields the valid empty array "[]".
            Response.Write("[" + area_list_str + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
        }
    }

    /*
     * 获取地区列表
     */
    private string get_area_list(string user_username, string search_value)
    {
        string return_info = "";
        // A null or empty search returns "" without querying the database.
        if ((search_value + "CS") != "CS")
        {
            DbConn dbh = new DbConn();

            // Doubling single quotes keeps the search value inside the SQL literal, and the
            // trailing "%" makes LIKE match every code that starts with it, ordered by that code.
            string tag_sql = "select id,area,area_all_code,area_level,inner_id from crm_area where area_all_code like '" + search_value.Replace("'", "''") + "%' order by area_all_code";
            string where_str = "";
            string munu_sql = tag_sql + where_str;
            string menu_str = "";

            DataSet ds = dbh.GetDataSet(munu_sql, "menuTable");

            //表格转化菜单
            DataTable menuTable = ds.Tables["menuTable"];
            if (menuTable != null && menuTable.Rows.Count > 0)
            {
                for (int i = 0; i < menuTable.Rows.Count; i++)
                {
                    String menu_id = menuTable.Rows[i]["id"].ToString();
                    String menu_area = menuTable.Rows[i]["area"].ToString();
                    String menu_area_level = menuTable.Rows[i]["area_level"].ToString();
                    String menu_innerid = menuTable.Rows[i]["inner_id"].ToString();
                    String menu_area_all_code = menuTable.Rows[i]["area_all_code"].ToString();

                    // Every object ends with "}," so the string always ends with a comma, which is
                    // removed after the loop. The area name and code are URL-encoded, while id,
                    // inner_id and level are written as they are.
                    menu_str = menu_str + "{\"id\":\"" + menu_id + "\",";
                    menu_str = menu_str + "\"area\":\"" + HttpUtility.UrlEncode(menu_area) + "\",";
                    menu_str = menu_str + "\"area_innerid\":\"" + menu_innerid + "\",";
                    menu_str = menu_str + "\"area_level\":\"" + menu_area_level + "\",";
                    menu_str = menu_str + "\"area_all_code\":\"" + HttpUtility.UrlEncode(menu_area_all_code) + "\"},";

                }
            }

            //去左边的逗号
            if ((menu_str + "CS") != "CS" && Left(menu_str, 1) == ",")
            {
                menu_str = Right(menu_str, menu_str.Length - 1);
            }

            //去右边的逗号
            if ((menu_str + "CS") != "CS" && Right(menu_str, 1) == ",")
            {
                menu_str = Left(menu_str, menu_str.Length - 1);
            }

            if ((menu_str + "CS") != "CS")
            {
                return_info = menu_str;
            }
        }
        return return_info;
    }

    /// <summary>
    /// Returns the first length characters, or "" for an empty string. Substring throws if length
    /// exceeds the string's length.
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
    /// Returns the last length characters, taken from index Length minus length, or "" for an empty
    /// string.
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
}
