/*
 * Answers each load of this page with a fixed notice pointing the user to the app download,
 * without reading any request data.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_chat_ajax_meeting_send_msg : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written on every request, postbacks included, because Page_Load does not check
        // IsPostBack.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
