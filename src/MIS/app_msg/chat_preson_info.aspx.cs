/*
 * Every request to this page gets the same fixed text, and no request data is read.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_chat_preson_info : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Writes the text straight into the response; nothing else is rendered.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
