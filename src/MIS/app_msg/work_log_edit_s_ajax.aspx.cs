/*
 * Answers every request to this page with one fixed message asking the user to update the app.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_msg_work_log_edit_s_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on each load; no query or form values are read.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
