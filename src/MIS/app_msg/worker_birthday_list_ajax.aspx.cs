/*
 * Answers each request with a fixed text notice that the page is disabled, and reads no request
 * input.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class MIS_app_msg_worker_birthday_list_ajax : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Writes the same text on every load, postbacks included.
        Response.Write("页面已停用");
    }
}
