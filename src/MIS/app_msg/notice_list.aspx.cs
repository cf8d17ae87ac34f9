/*
 * ASP.NET page whose load handler answers each request with a fixed text saying the page is
 * disabled.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_notice_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // There is no IsPostBack check, so postbacks get the same text.
        Response.Write("页面已停用");
    }
}
