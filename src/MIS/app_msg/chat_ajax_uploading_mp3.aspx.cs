/*
 * Replies to each request with one fixed text asking the user to get the newer app.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_chat_ajax_uploading_mp3 : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Nothing from the request, including any posted file, is read before writing.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
