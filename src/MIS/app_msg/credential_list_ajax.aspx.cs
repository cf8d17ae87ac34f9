/*
 * Answers each load of this page with one fixed text message that points users to the app, without
 * reading any request input or querying data.
 */
using System;
using System.Data.Sql;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;

using System.Xml.XPath;


public partial class MIS_app_msg_credential_list_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during Page_Load, so this text lands in the response ahead of anything the page
        // renders later.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
