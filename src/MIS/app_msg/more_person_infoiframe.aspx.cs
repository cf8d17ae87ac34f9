/*
 * Answers each request with a fixed text pointing users to the app download QR code.
 */
using System;
using System.Web.SessionState;

public partial class MIS_app_msg_more_person_infoiframe : System.Web.UI.Page, IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Nothing from the request or session is used, so this text is identical every time.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
