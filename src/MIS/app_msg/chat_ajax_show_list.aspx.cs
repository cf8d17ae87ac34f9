/*
 * Answers each request to this ASP.NET page with one fixed notice telling the user to download a
 * newer app, whatever the request carries.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.Net.Sockets;

/// <summary>
/// IRequiresSessionState makes ASP.NET load the session with read-write access for each request to
/// this page.
/// </summary>
public class MIS_app_msg_chat_ajax_show_list : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during Page_Load, so the text goes out before any markup the page renders.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
