/*
 * Answers each load of this page by writing a fixed notice asking users to download the app.
 */
using System;
using System.Web.UI;

public partial class MIS_app_msg_credential_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on postbacks too, as IsPostBack is not checked.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
