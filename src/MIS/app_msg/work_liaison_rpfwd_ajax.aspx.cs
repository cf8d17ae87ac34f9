/*
 * Answers each request to this page with a fixed notice that the page is disabled.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_work_liaison_rpfwd_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
    }

}
