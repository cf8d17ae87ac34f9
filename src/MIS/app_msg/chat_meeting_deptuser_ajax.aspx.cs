/*
 * Answers every request with a fixed text message pointing users to a newer app version instead of
 * returning any data.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class MIS_app_msg_chat_meeting_deptuser_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // No request input is read, so every call gets this same response.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
