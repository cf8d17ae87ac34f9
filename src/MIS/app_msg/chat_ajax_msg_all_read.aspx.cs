/*
 * Answers every request with a fixed notice to update the mobile app, ignoring any query or form
 * values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_chat_ajax_msg_all_read : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every load, postbacks included, because IsPostBack is never checked.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
