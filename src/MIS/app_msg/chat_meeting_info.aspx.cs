/*
 * Writes a fixed notice into the response on each page request, pointing users to the latest app
 * download.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
public partial class MIS_app_msg_chat_meeting_info : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during Page_Load, so the text appears before any markup the page renders later.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
