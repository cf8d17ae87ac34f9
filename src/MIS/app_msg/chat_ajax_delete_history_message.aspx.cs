/*
 * Writes one fixed notice into the response whenever the page loads; it reads no request input and
 * touches no data.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_app_msg_chat_ajax_delete_history_message : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request, postbacks included, because nothing here checks IsPostBack.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
        
    }
}
