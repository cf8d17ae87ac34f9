/*
 * Answers an app request for a city list. Page_Load first requires username, phone_sn and page_sn,
 * then asks CheckAppPagesn.check_pagesn to validate them. Only then does get_frist_city read the
 * non-deleted address rows with pid=1, ordered by sid, and build JSON objects that Page_Load wraps
 * in brackets and writes out.
 */
using System;
using System.Data;
using System.Web;
using DbConnNameSpace;
public partial class MIS_app_callback_get_crm_frist_city_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        // If any of the three parameters is missing or empty, the request stops with the
        // "info_error" text and no database query runs.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(phone_sn) || string.IsNullOrEmpty(page_sn))
        {
            Response.Write("info_error");//传递参数错误
            return;
        }
        else
        {
            CheckAppPagesnNamespace.CheckAppPagesn checkAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            int return_val = checkAppPagesn.check_pagesn(username, phone_sn, page_sn);
            // Only a return value of exactly 1 lets the request through. Any other value writes
            // "check_error".
            if (return_val == 1)
            {
                string return_json = "";
                string menu_json = get_frist_city();
                return_json = menu_json ;
                // When no rows are found, get_frist_city returns "", so the response is "[]".
                Response.Write("[" + return_json + "]");
            }
            else
            {
                Response.Write("check_error");//未授权处理错误
                return;
            }   
          
        }   
       
    }

    private string get_frist_city()
    {
        
        
        string return_menu_json = "";
        DbConn conn = new DbConn();
        string sql = "";

        sql = "select all_name,all_code,sid from address where pid=1 and deleted<1 order by sid";

        string menu_json = "";
        DataSet ds = conn.GetDataSet(sql, "menuTable");
        DataTable per_tab = ds.Tables["menuTable"];
        if (per_tab != null && per_tab.Rows.Count > 0)
        {
            // A blank city entry comes first, but only when at least one row exists.
            menu_json += "{\"city\":\"\",";
            menu_json += "\"city_innerid\":\"\"},";
            for (int i = 0; i < per_tab.Rows.Count; i++)
            {
                string city = per_tab.Rows[i]["all_name"].ToString();
                string city_innerid = per_tab.Rows[i]["sid"].ToString();
                string city_code = per_tab.Rows[i]["all_code"].ToString();
                // The name and sid are URL-encoded, so a quote in the data cannot end the JSON
                // string early.
                menu_json += "{\"city\":\"" + HttpUtility.UrlEncode(city) + "\",";
                menu_json += "\"city_innerid\":\"" + HttpUtility.UrlEncode(city_innerid) + "\"},";
               

            }
        }
        
        if (menu_json != "" && Left(menu_json, 1) == ",")
        {
            menu_json = Right(menu_json, menu_json.Length - 1);
        }
        // Each object ends with ",", so the last comma is cut off. For example, "{a},{b}," becomes
        // "{a},{b}".
        if (menu_json != "" && Right(menu_json, 1) == ",")
        {
            menu_json = Left(menu_json, menu_json.Length - 1);
        }

        if (menu_json != "")
        {
            return_menu_json = menu_json;
        }
        return return_menu_json;

    }
    /// <summary>
    /// Returns the first length characters, or "" for an empty param. Substring throws if length
    /// exceeds param.Length.
    /// </summary>
    private String Left(String param, int length)
    {
        String result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }

        return result;
    }
    /// <summary>
    /// Returns the last length characters, using Substring from param.Length - length.
    /// </summary>
    private String Right(String param, int length)
    {
        String result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }

        return result;
    }
   
}
