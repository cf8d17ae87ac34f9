/*
 * Answers each request to this page by writing one fixed text message, with no other work.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

public partial class MIS_app_msg_work_log_reply : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, postbacks included, without checking the request or its parameters.
        Response.Write("页面已停用");
    }
}
