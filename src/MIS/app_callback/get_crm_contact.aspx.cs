/*
 * Answers an app callback with the active contacts of one client as a JSON array. Page_Load
 * requires four request values and passes username, phone serial and page serial to
 * CheckAppPagesn.check_pagesn. Only when that returns 1 does it call get_contact and wrap the
 * result in brackets; otherwise it writes info_error or check_error. get_contact selects contacts
 * with status '1', builds one object per row, then trims commas with the Left and Right helpers.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class MIS_app_callback_get_crm_contact : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string client_code = Request["c_flow_id"];

        // Appending "CS" and comparing catches both null and empty, since null concatenates as an
        // empty string.
        if (username + "CS" == "CS" ||
             phone_sn + "CS" == "CS" ||
             page_sn + "CS" == "CS" ||
                client_code + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn check_app_pagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int ipagesnchk = check_app_pagesn.check_pagesn(username, phone_sn, page_sn);
        if (ipagesnchk == 1)
        {
            //验证通过
            string contact = get_contact(client_code);
            Response.Write("[" + contact + "]");
            return;
        }

        Response.Write("check_error");
    }

    /// <summary>
    /// 获取联系人员列表
    /// </summary>
    private string get_contact(string client_code)
    {
        string RetStr = "";

        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();

        string sSQL = "";

        // Doubling single quotes keeps the client code inside the quoted SQL literal.
        sSQL = "select id,contact_flow_id,contact_name,contact_nick_name,contact_email from priverio_client_contact_inf where belong_client_flow_id='" + client_code.Replace("'", "''") + "' and contact_status='1'";
        string Json = "";

        DataSet ds = conn.GetDataSet(sSQL, "menuTable");

        DataTable TableMenu = ds.Tables["menuTable"];

        if (TableMenu != null && TableMenu.Rows.Count > 0)
        {

            for (int j = 0; j < TableMenu.Rows.Count; j++)
            {
                string id = TableMenu.Rows[j]["id"].ToString();
                string contact_flow_id = TableMenu.Rows[j]["contact_flow_id"].ToString();
                string contact_name = TableMenu.Rows[j]["contact_name"].ToString();

                Json = Json + "{\"id\":\"" + id + "\",";
                Json = Json + "\"contact_flow_id\":\"" + contact_flow_id + "\",";
                // Only the name is URL-encoded, and every object ends with a comma, so a non-empty
                // list ends with one.
                Json = Json + "\"contact_name\":\"" + HttpUtility.UrlEncode(contact_name) + "\"},";
            }
        }

        if (Json + "CS" != "CS" && Left(Json, 1) == ",")
        {
            Json = Right(Json, Json.Length - 1);
        }

        // For "{a},{b}," Right returns "," and Left with Length-1 keeps "{a},{b}". An empty list
        // stays "", so the caller writes "[]".
        if (Json + "CS" != "CS" && Right(Json, 1) == ",")
        {
            Json = Left(Json, Json.Length - 1);
        }


        if (Json + "CS" != "CS")
        {
            RetStr = Json;
        }

        return RetStr;
    }

    private string Left(string param, int length)
    {
        string result = "";
        // Empty input returns "" without calling Substring.
        if (param.Length > 0)
        {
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
}
