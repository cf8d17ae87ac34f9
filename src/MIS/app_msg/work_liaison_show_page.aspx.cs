/*
 * Answers every request to this page by writing one fixed notice into the response and doing
 * nothing else.
 */
using System;


using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class MIS_app_msg_work_liaison_show_page : System.Web.UI.Page
{
    //此页停用
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, postbacks included, and nothing ends the response here, so normal
        // page rendering still follows this text.
        Response.Write("页面已停用");

    }
}
