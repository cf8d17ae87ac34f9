/*
 * Answers every load of this page with one fixed text message and reads nothing from the request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_work_log_my_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written as-is, without HTML encoding.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
