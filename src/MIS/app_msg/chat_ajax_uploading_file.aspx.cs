/*
 * Replies to each load of this page with one fixed text message, reading nothing from the request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class MIS_app_msg_chat_ajax_uploading_file : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");  
    }
}
