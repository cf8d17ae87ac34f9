/*
 * Each request to this page, postbacks included, gets one fixed notice in its response and nothing
 * else.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_app_msg_work_log_my : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written before the page renders, so the text comes ahead of any markup in the output.
        Response.Write("页面已停用");
    }
}
