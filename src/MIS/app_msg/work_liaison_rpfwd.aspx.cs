/*
 * Answers each request to this page by writing one fixed text message, doing no data access or
 * postback handling.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class MIS_app_msg_work_liaison_rpfwd : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, so this text precedes whatever markup the page later renders.
        Response.Write("页面已停用");
        
    }
}
