/*
 * Answers each request to this page with one fixed text message saying the page is disabled.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class MIS_app_msg_notice_show_content : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, postbacks included, because no condition guards it.
        Response.Write("页面已停用");
    }
}
