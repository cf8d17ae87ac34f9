/*
 * Answers every request to this page with a fixed text notice and performs no other work.
 */
using System;
using System.Data.Odbc;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_out_order_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on postbacks too, since nothing checks IsPostBack.
        Response.Write("页面已停用");
    }
}
