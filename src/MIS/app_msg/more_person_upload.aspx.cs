/*
 * ASP.NET page that, on each load, writes a fixed notice telling users to get the app through OA.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_more_person_upload : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs unconditionally, postbacks included, and the text precedes any markup the page
        // renders.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
