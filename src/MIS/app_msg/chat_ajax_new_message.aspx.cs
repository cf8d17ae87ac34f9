/*
 * Answers every page load with one fixed notice pointing users to the latest app; it reads no
 * request, session or message data.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

public class MIS_app_msg_chat_ajax_new_message : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each request, repeated polls included, gets this same text as its whole response body.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
