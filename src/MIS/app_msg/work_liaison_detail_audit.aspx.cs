/*
 * Serves an ASP.NET page whose load handler does nothing but write one fixed text message to the
 * response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public class MIS_app_msg_work_liaison_detail_audit : System.Web.UI.Page
{
	protected void Page_Load(object sender, EventArgs e)
	{
        // Written during load, this text goes out ahead of any markup the page renders afterwards.
        Response.Write("页面已停用");
    }
}
