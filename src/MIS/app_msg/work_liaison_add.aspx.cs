/*
 * A page whose load handler only writes a fixed notice text to the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_msg_work_liaison_add : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, since nothing checks IsPostBack.
        Response.Write("页面已停用");
    }
}
