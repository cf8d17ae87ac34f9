/*
 * Answers every load of this page with one fixed notice telling users to get the latest app.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
public partial class MIS_app_msg_more_person_info : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // Written straight into the response, ahead of anything the page renders afterwards.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
