/*
 * Answers each request to this page with a fixed notice telling the user to download the latest
 * app version.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_error_redirect : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, so it comes before any markup the page renders.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
