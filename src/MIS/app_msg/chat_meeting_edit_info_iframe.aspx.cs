/*
 * On each load, the page writes a fixed notice telling the user to get the newer app.
 */
using System;

public partial class MIS_app_msg_chat_meeting_edit_info_iframe : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
