/*
 * Writes a fixed text notice into the response on every page load instead of returning any chat
 * history.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_msg_chat_ajax_history_message : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // No request input is read, so postbacks and any query parameters get the same message.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
