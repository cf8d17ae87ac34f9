/*
 * Handles an app callback that marks item N100136 as set for one user. Page_Load reads username,
 * phone_sn and page_sn from the request, answers info_error if any is empty, and passes them to
 * CheckAppPagesn for validation. Only a check result of 1 runs update_result, which upserts the
 * user's all_personal_value row; the page then writes its JSON inside brackets, and any other
 * result writes check_error.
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

using DbConnNameSpace;

using CheckAppPagesnNamespace;


public partial class MIS_app_callback_update_N100136 : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        //验证页面合法性
        string username = Common.FilterWord(Request["username"]==null?"":Request["username"]);
        string phone_sn = Common.FilterWord(Request["phone_sn"] == null ? "" : Request["phone_sn"]);
        string page_sn = Common.FilterWord(Request["page_sn"] == null ? "" : Request["page_sn"]);

        // Appending "CS" and comparing to "CS" is true only for an empty string, including one
        // left empty after filtering.
        if (username+"CS" == "CS" ||
            phone_sn + "CS" == "CS" ||
            page_sn + "CS" == "CS" 
            )
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesn check_Ap_sn = new CheckAppPagesn();
        int check_r = check_Ap_sn.check_pagesn(username, phone_sn, page_sn);

        if (check_r == 1)
        {
            string result = update_result(username);


            Response.Write("[" + result + "]");



        }
        else
        {
            Response.Write("check_error");
        }


    }

    private string update_result(string username)
    {
        string info_code = "N100136";
        string msg = "";
        // Single quotes are doubled so the name fits inside the quoted SQL literal, e.g. O'Neil
        // becomes O''Neil.
        string safe_username = username.Replace("'", "''");

        DbConn Dc = new DbConn();
        //定义SQL语句
        string StrSql = "";
        StrSql = "select id from all_personal_value where username='" + safe_username + "' and info_code='" + info_code + "'";
        string result = "";

        DataSet ds = Dc.GetDataSet(StrSql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];

        // A matching row is updated in place, otherwise a new one is inserted.
        if (dt != null && dt.Rows.Count > 0)
        {

            string uid = dt.Rows[0]["id"].ToString();

            // N_value is set to '1' and D_value gets the server's current time as yyyy-MM-dd
            // HH:mm:ss.
            string sqlstr = "update all_personal_value set N_value='1',D_value='" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + safe_username + "' and info_code = '" + info_code + @"';";

            Dc.ExecSQL(sqlstr);

        }
        else
        {

            string sqlstr = "insert into all_personal_value (info_code,username,N_value,D_value) values ('" + info_code + @"','" + safe_username + "','1','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "');";

            Dc.ExecSQL(sqlstr);

        }

        result += "{\"update_info\":\"ok\"}";




        // result was just set above, so msg always becomes the ok object.
        if (result + "CS" != "CS")
        {

            msg = result;
        }

        return msg;
    }
}
