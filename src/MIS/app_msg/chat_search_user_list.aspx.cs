/*
 * An ASP.NET page that answers every request with one fixed text message, reading no input.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_msg_chat_search_user_list : System.Web.UI.Page
{
    /// <summary>
    /// Runs on both first loads and postbacks, since no IsPostBack check is made.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
