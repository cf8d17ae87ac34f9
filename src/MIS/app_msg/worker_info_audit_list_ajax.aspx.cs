/*
 * Answers every page load with only a fixed notice that the page is disabled.
 */
using System;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class MIS_app_msg_worker_info_audit_list_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
    }
}
