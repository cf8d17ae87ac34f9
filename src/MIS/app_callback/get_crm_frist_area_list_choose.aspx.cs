/*
 * Returns the first-level areas from crm_area to an app caller as a bracketed list of objects,
 * after checking that username, phone_sn and page_sn are all present and that check_pagesn accepts
 * them. Missing parameters write "info_error", and any check result other than 1 writes
 * "check_error". get_frist_area builds the object text, and Left and Right trim the stray commas.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Data.SqlClient;

public partial class MIS_app_callback_get_crm_frist_area_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        // Appending "CS" and comparing with "CS" treats both null and empty parameters as missing,
        // since null + "CS" is "CS".
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }
       
        CheckAppPagesnNamespace.CheckAppPagesn aCheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_result = aCheckAppPagesn.check_pagesn(username, phone_sn, page_sn);

        if (check_result == 1)
        {

            string alltxt = "";
           
            string frist_list = get_frist_area();
            
            alltxt = frist_list;

            // When the query returns no rows, all_row stays empty and the response is "[]".
            Response.Write("["+alltxt+"]");

            return;

        }

      
        Response.Write("check_error");
    }

    private string get_frist_area()
    {
        string all_row = "";

        DbConnNameSpace.DbConn aDbConn = new DbConnNameSpace.DbConn();

        string SQLStr = "";
        SQLStr = "select area_all_code,area from crm_area where area_level=1 order by area_all_code";

        string json = "";
        System.Data.DataSet ds = aDbConn.GetDataSet(SQLStr, "menuTable");
        DataTable table = ds.Tables["menuTable"];
        if (table != null && table.Rows.Count > 0)
        {
          
                // A blank area entry comes before the real areas, but only when at least one row
                // exists.
                json += "{\"area\":\"" + "" + "\",";     
                json += "\"area_all_code\":\"" + "" + "\"},";          
           
            for (int i = 0; i < table.Rows.Count; i++)
            {
                string area= table.Rows[i]["area"].ToString();
                string area_all_code = table.Rows[i]["area_all_code"].ToString();
               
                // Values are URL-encoded rather than JSON-escaped, so the client must decode them.
                json += "{\"area\":\"" + HttpUtility.UrlEncode(area) + "\",";
                             
                json += "\"area_all_code\":\"" + HttpUtility.UrlEncode(area_all_code) + "\"},";
            }

        }

        if (json + "CS" != "CS" && Left(json, 1) == ",")
        {
            json = Right(json, (json.Length - 1));
        }
        // Every object ends with "},", so this drops the final comma: "{a},{b}," becomes
        // "{a},{b}".
        if (json + "CS" != "CS" && Right(json, 1) == ",")
        {
            json = Left(json, (json.Length - 1));
        }

        if (json + "CS" != "CS")
        {
            all_row = json;
        }

        return all_row;

    }
    /// <summary>
    /// 从左截取指定长度
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // The length must not exceed param.Length, or Substring throws.
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// 从右截取指定长度
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // For example, "abc" with length 1 starts at index 2 and gives "c".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

}
