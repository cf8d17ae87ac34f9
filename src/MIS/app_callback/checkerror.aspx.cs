/*
 * Handles an app callback check: it reads one information record, writes an alert script saying
 * the server environment is fine (naming the record when one is found), then seeds a default
 * personal value row if it is missing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class MIS_app_callback_checkerror : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        DbConnNameSpace.DbConn s = new DbConnNameSpace.DbConn();
        string sql_select_data = "SELECT id,info_content_0 from all_around_information where interid='100024';";
        DataSet ds_data = s.GetDataSet(sql_select_data, "menuTable");
        DataTable dt_data = ds_data.Tables["menuTable"];
        string name;
        // Only the first row is read, and an empty or missing table gives the alert without a
        // name.
        if (dt_data != null && dt_data.Rows.Count > 0)
        {
            name = dt_data.Rows[0]["info_content_0"].ToString();
            Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('" + name + "的服务器环境检测正确，如果APP无法正常登陆，请联系管理员！');</script>");
        }
        else
            Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('服务器环境检测正确，如果APP无法正常登陆，请联系管理员！');</script>");

        //判断个性化值如果不存在的话,加入数据，避免个性化出问题
        string sql_insert_data = "if not exists (select N_value from all_personal_value where info_code='N100357') insert into all_personal_value(info_code,username,N_value)values('N100357','admin','1')";
        // This runs on every load, but the not-exists guard adds the N100357 row for admin only
        // once.
        s.ExecSQL(sql_insert_data);
    }
}
