/*
 * Answers each request to this page by writing a fixed notice telling users to download the latest
 * app version.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_chat_meeting_edit_info : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, including postbacks, because no IsPostBack check guards it.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
