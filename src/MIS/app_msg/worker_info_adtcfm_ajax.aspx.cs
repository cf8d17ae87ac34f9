/*
 * On every load, Page_Load writes a fixed Chinese notice that the page is disabled.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class MIS_app_msg_worker_info_adtcfm_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks get the same notice, since IsPostBack is not checked.
        Response.Write("页面已停用");
    }
}
