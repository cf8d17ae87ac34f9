/*
 * Writes one fixed line of text on each load of this page, postbacks included, pointing users to
 * the app download.
 */
using System;
using System.Web.UI;

public class MIS_app_msg_file_mgn_show_content : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
