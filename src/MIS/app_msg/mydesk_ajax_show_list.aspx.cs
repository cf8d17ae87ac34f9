/*
 * Answers every load of this page with one fixed text message pointing users to the latest app,
 * and does nothing else.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;



public partial class MIS_app_msg_mydesk_ajax_show_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
        // Any code added below this return would never run.
        return;
    }
}
