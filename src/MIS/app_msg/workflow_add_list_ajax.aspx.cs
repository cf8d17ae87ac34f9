/*
 * Answers every page load with a fixed text notice written straight to the response, and does
 * nothing else.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_workflow_add_list_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Writes the notice as the response text, before any other processing.
        Response.Write("页面已停用");
        return;
    }
}
