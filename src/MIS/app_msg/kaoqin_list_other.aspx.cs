/*
 * Answers every request with one fixed notice telling users to get the newer app.
 */
using System;

public partial class MIS_app_msg_kaoqin_list_other : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
       
        // Runs on every load, since no request data is checked.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
