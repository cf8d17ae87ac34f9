/*
 * Writes a fixed text message into the response on each request to this page, telling the caller
 * to get a newer app version.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_chat_ajax_send_msg : System.Web.UI.Page
{
    /// <summary>
    /// No query or form values are read, so every request gets the same text.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // 因为该接口已不用 直接返回
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
