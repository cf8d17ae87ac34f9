/*
 * Web Forms page whose load handler only writes a fixed notice, saying the page is disabled, into
 * the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.UI.WebControls.Expressions;

public partial class MIS_app_msg_work_log_edit : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
        // Ends the handler right after the notice, so any code added below this return would never
        // run.
        return;
    }
}
