/*
 * Writes a fixed text message into the response on each page load.
 */
using System;

public partial class MIS_app_msg_work_liaison_show_content : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
    }
}
