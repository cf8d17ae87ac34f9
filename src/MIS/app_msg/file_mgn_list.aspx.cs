/*
 * Every request to this page gets back a fixed notice telling users to download the app through
 * the QR code in OA.
 */
using System;

public partial class MIS_app_msg_file_mgn_list : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on every load, postbacks included, because IsPostBack is never checked.
        Response.Write("Please download the latest version of " + "APP through the QR code in the upper right corner of OA.");
    }
}
