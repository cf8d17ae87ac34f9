/*
 * Writes one fixed text message into the response on every page load and reads no request input.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_app_msg_chat_ajax_history_info : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs before rendering, so the text precedes any markup the page produces.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
