/*
 * Each page load writes one fixed message telling users to get the app.
 */
using System;
using System.Web;

public partial class MIS_app_msg_new_email_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Reads no request input, so the output never changes.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
