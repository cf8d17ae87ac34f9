/*
 * Page whose load handler writes a fixed notice pointing users to the app download.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_email_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, because nothing checks IsPostBack.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
