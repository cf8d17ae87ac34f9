/*
 * Replies to each page load with one fixed text notice, ignoring request input, directing users to
 * download the app.
 */
using System;
using System.Data.SqlClient;
 

public partial class MIS_app_msg_notice_comment_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
 
}
