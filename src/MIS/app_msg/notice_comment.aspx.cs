/*
 * Answers every request to this page with a fixed notice telling users to get the latest app
 * through the QR code in OA.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.Script.Serialization;

public partial class MIS_app_msg_notice_comment : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, postbacks included, and reads no query string or form data.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
