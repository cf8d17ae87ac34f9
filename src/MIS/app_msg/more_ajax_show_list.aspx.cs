/*
 * Writes a fixed message into each response of this page, asking users to download the latest app
 * version.
 */
using System;
using System.Web;
using System.Web.UI;

public partial class MIS_app_msg_more_ajax_show_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
        return;
    }
}
