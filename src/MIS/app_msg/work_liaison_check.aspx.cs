/*
 * Answers every load of this page by writing one fixed text message to the response, with no other
 * processing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_msg_work_liaison_check : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on postbacks too, since IsPostBack is not checked.
        Response.Write("页面已停用");
    }
}
