/*
 * Writes a fixed notice on every load of this page, asking users to download the latest app, and
 * reads no request input.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_chat_ajax_meeting_history_message : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, before rendering, so the notice comes ahead of any markup the page
        // renders.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
