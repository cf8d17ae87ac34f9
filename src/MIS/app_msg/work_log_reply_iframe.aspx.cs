using System;

public partial class MIS_app_msg_work_log_reply_iframe : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each load writes this fixed notice that the page is disabled.
        Response.Write("页面已停用");
    }
}
