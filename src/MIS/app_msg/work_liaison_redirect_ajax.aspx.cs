/*
 * Each page load only writes a fixed text notice straight into the response.
 */
using System;

public partial class MIS_app_msg_work_liaison_redirect_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
    }
}
