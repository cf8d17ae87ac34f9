/*
 * Answers every load of this page, postbacks included, by writing one fixed text notice to the
 * response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_msg_work_log_sub : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The text is written unconditionally, without checking the request or any page state.
        Response.Write("页面已停用");
    }
}
