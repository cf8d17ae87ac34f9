/*
 * Answers every load of this page with one fixed notice that points users to the app download QR
 * code in OA.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing.Imaging;
using System.Data.SqlClient;

public partial class MIS_app_msg_news_ajax_show_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Nothing from the request is read, so every caller gets the same output.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
