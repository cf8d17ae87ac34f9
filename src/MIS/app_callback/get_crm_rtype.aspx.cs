/*
 * Serves a list of id and name pairs for one sort_id as a JSON-style array, once the request
 * passes check_pagesn. Page_Load requires four non-empty parameters, then calls get_rtype, which
 * builds comma-separated objects and trims stray commas with Left and Right. Page_Load wraps the
 * result in brackets. Failures write the plain text "info_error" or "check_error".
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_get_crm_rtype : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string user_name = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string sort_id = Request["sort_id"];
        // Appending "" turns a missing (null) parameter into an empty string, so absent and blank
        // values are both rejected before the check or any database work.
        if ((user_name + "") == "" || (phone_sn + "") == "" || (page_sn + "") == "" || (sort_id + "") == "")
        {
            Response.Write("info_error");
            return;
        }
        CheckAppPagesnNamespace.CheckAppPagesn papp = new CheckAppPagesnNamespace.CheckAppPagesn();
        int r = papp.check_pagesn(user_name, phone_sn, page_sn);
        if (r == 1)
        { 
            //校验通过
            string schedule_json_string = get_rtype(sort_id);
            // The brackets are added here, so a sort_id with no matching rows yields "[]".
            Response.Write("[" + schedule_json_string + "]");
        }
        else
        {
             Response.Write("check_error");
        }
    }
    private string get_rtype(string id)
    {
        string schedule_json_string = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sqlDef = "";
        // Single quotes in the id are doubled so it stays inside the SQL string literal.
        sqlDef = "select id,sort_content_name from priverio_base_inf where sort_id='" + (id + "").Replace("'", "''") + "'";
        string json_string = "";
        DataSet objDataSet = myconn.GetDataSet(sqlDef,"menuTable");
        DataTable myDataTable = objDataSet.Tables["menuTable"];
        if (myDataTable != null && myDataTable.Rows.Count > 0)
        {
            for (int i = 0; i < myDataTable.Rows.Count; i ++)
            {
                string id_string = myDataTable.Rows[i]["id"].ToString();
                string sort_content_name = myDataTable.Rows[i]["sort_content_name"].ToString();
                json_string = json_string + "{\"id\":\"" + id_string + "\",";
                // The name is URL-encoded, so clients must decode it, while id is written as-is.
                // Every object ends with a comma, so two rows give "{..},{..}," before trimming.
                json_string = json_string + "\"sort_content_name\":\"" + HttpUtility.UrlEncode(sort_content_name) + "\"},";
            }
        }
       
       
        if ((json_string + "") != "" && this.Left(json_string, 1) == ",")
        {
            json_string = this.Right(json_string, json_string.Length - 1);
        }
        // Drops the comma left after the last object.
        if ((json_string + "") != "" && this.Right(json_string, 1) == ",")
        {
            json_string = this.Left(json_string, json_string.Length - 1);
        }
        if ((json_string + "") != "")
        {
            schedule_json_string = json_string;
        }
        return schedule_json_string;
    }
    //取左字符串
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Substring throws if length exceeds param.Length, so callers must pass a length no
            // longer than the string; here they pass 1 or Length - 1.
            result = param.Substring(0, length);
        }

        return result;
    }
    //取右字符串
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Starts at Length - length, so it returns the last length characters.
            result = param.Substring(param.Length - length, length);
        }

        return result;
    }
}
