/*
 * Each page load writes a fixed notice saying the page is disabled.
 */
using System;
using System.Web.UI;

public partial class MIS_app_msg_work_liaison_audit_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
    }
}
