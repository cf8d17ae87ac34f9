/*
 * Answers every request with a fixed text notice and reads no request or database data.
 */
using System;
using System.Xml.XPath;

using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

public partial class MIS_app_msg_chat_ajax_meeting_history_info : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // No condition guards this write, so it runs on every load, postbacks included.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
