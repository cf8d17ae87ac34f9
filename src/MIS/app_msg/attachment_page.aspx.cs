/*
 * Answers every request to this page with one fixed text message, ignoring any query or form
 * input.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_msg_attachment_page : System.Web.UI.Page
{
    /// <summary>
    /// No IsPostBack check, so postbacks get the same text as first loads.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
