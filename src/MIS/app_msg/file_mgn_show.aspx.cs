/*
 * Page whose load handler writes a fixed notice to the response, pointing users to the QR code in
 * OA for the app.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Drawing.Imaging;
public partial class MIS_app_msg_file_mgn_show : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request, postbacks included, because IsPostBack is not checked.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
 
}
