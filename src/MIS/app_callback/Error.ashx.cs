/*
 * Returns an HTML page confirming the server check, naming the company from the first matching
 * all_around_information row if one exists, then adds a default admin row to all_personal_value if
 * none with that info_code is present.
 */
using System.Web;
using System.Data;

public class chkerror : IHttpHandler {

    public void ProcessRequest (HttpContext context) {
        context.Response.ContentType = "text/html";
        DbConnNameSpace.DbConn patrolDbConn = new DbConnNameSpace.DbConn();
        string sql = "SELECT id,info_content_0 from all_around_information where interid='100024';";
        DataSet ds = patrolDbConn.GetDataSet(sql,"menuTable");
        DataTable dt = ds.Tables["menuTable"];
        string company;
        // A missing or empty table falls back to the generic message with no company name.
        if (dt!=null && dt.Rows.Count > 0)
        {
            company = dt.Rows[0]["info_content_0"].ToString();
            System.Web.HttpContext.Current.Response.Write("<p align=\"center\">Congratulation: The server .Net Framework check has passed.<br><br>恭喜："+company+"的服务器环境检测正确，如果APP无法正常登陆，请联系管理员！</p>");
        }
        else
        {
            System.Web.HttpContext.Current.Response.Write("<p align=\"center\">Congratulation: The server .Net Framework check has passed.<br><br>恭喜：服务器环境检测正确，如果APP无法正常登陆，请联系管理员！</p>");
        }
        // The existence check and the insert run as one SQL statement, so once the row exists,
        // later requests leave it unchanged.
        string sqlstr = "if not exists (select N_value from all_personal_value where info_code='N100357') insert into all_personal_value(info_code,username,N_value)values('N100357','admin','1')";
        patrolDbConn.ExecSQL(sqlstr);

    }

    /// <summary>
    /// Returning false tells ASP.NET not to reuse this handler instance for other requests.
    /// </summary>
    public bool IsReusable {
        get {
            return false;
        }
    }

}
