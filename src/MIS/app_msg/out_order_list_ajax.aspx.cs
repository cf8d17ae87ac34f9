/*
 * Answers each page load by writing a fixed Chinese text notice.
 */
using System;
using System.Web.UI;

public partial class MIS_app_msg_out_order_list_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
    }
}
