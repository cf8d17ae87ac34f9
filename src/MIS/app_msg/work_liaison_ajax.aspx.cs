/*
 * Answers every page load with only a fixed notice that the page is disabled, and does no other
 * work.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Profile;
using System.Web.SessionState;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Web.Configuration;

public partial class MIS_app_msg_work_liaison_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
        // The handler ends right after writing the notice.
        return;
    }
}
