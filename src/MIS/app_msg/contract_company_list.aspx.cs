/*
 * Answers every load of this page by writing a fixed text notice, ignoring any request data.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_contract_company_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, so this text comes before any markup the page renders.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
