/*
 * Every load of this page writes a fixed notice directing users to download the latest app.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_chat_meeting_add_joiner : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written on every load, postbacks included, because nothing checks IsPostBack.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
