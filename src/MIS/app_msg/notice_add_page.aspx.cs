/*
 * Writes a fixed message on every load of this page, directing the user to download the app
 * through a QR code.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class MIS_app_msg_notice_add_page : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, so this text comes before anything the page's markup renders later.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
