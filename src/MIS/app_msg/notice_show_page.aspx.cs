/*
 * Answers each request to this page with one fixed text message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_notice_show_page : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // No IsPostBack check, so postbacks get the same text.
        Response.Write("页面已停用");   
    }
}
