/*
 * Answers an app request with a JSON array of the level-2 entries under sort 1006 in
 * priverio_base_inf, ordered by sort_number. Page_Load checks the three request values, has
 * CheckAppPagesn verify them, and on success wraps the list from get_rresult in square brackets;
 * Left and Right trim commas from that list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using System.Security.Cryptography;

using DbConnNameSpace;
using CheckAppPagesnNamespace;

public partial class MIS_app_callback_get_crm_rresult : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        // Appending "CS" and comparing to "CS" is true for both null and empty values, so any
        // missing value ends the request with info_error.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        { 
            Response.Write("info_error");
            return;
        }

        CheckAppPagesn obj_pagesn = new CheckAppPagesn();
        int check_pagesn = obj_pagesn.check_pagesn(username, phone_sn, page_sn);

        // Only a result of exactly 1 passes; any other value gives check_error.
        if (check_pagesn == 1)
        {
            string get_string0 = get_rresult();
            Response.Write("[" + get_string0 + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_rresult()
    {
        string get_string = "";
        DbConn dbc = new DbConn();
        string sql = "";
        sql = "select id,sort_content_name from priverio_base_inf where sort_id='1006' and sort_level=2 order by sort_number asc";
        string json = "";

        DataSet ds = dbc.GetDataSet(sql, "menuTable");
        DataTable table = ds.Tables["menuTable"];
        if(table!=null && table.Rows.Count>0)
        {
            for(int i=0;i<table.Rows.Count;i++)
            {
                string id=table.Rows[i]["id"].ToString();
                string sort_content_name = table.Rows[i]["sort_content_name"].ToString();  
                json = json + "{\"id\":\"" + id + "\",";
                // Names are URL-encoded so quotes in them cannot break the hand-built JSON; ids
                // are written unchanged.
                json = json + "\"sort_content_name\":\"" + HttpUtility.UrlEncode(sort_content_name) + "\"},";
            }
        }
        if(json+"CS" != "CS" && Left(json,1) == ",")
        {
            json = Right(json,json.Length - 1);
        }
        // Each object ends with a comma, so two rows give "{...},{...}," and this drops the last
        // one; with no rows json stays empty and the caller writes "[]".
        if (json + "CS" != "CS" && Right(json, 1) == ",")
        {
            json = Left(json, json.Length - 1);
        }
        if (json + "CS" != "CS")
        {
            get_string = json;
        }   
        return get_string;
    }

    private string Left(string param, int length)
    {
        string result = "";
        // Empty input returns an empty string without calling Substring.
        if(param.Length>0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    private string Right(string param, int length)
    {
        string result = "";
        if(param.Length>0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
