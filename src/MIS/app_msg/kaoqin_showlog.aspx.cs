/*
 * Answers each request to this page with one fixed notice and does no other processing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class MIS_app_msg_kaoqin_showlog : System.Web.UI.Page
{
    protected string username = "";
    protected string id = "";
    protected int checkresult;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, so the notice goes out regardless of request parameters.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
