/*
 * Each load of this page writes the fixed text info_ok into the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_callback_check_url_stauts : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // No input is read, so every request gets the same text.
        Response.Write("info_ok");
    }
}
