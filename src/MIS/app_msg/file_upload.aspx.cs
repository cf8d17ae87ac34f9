/*
 * Answers every load of this page with one fixed notice that points users to the QR code in OA for
 * the latest app, and does no other work.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Net.Mail;
using System.Data.SqlClient;

public partial class MIS_app_msg_file_upload : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request, postbacks included, and reads nothing from it, so any posted form
    /// data or files are ignored.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
