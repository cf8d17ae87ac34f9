/*
 * Each load of this page writes a notice asking users to get the latest app version.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_uploadfile_chat_sendinfo : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, so it comes before any rendered page markup.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
