/*
 * Answers every request to this page with one fixed text message and does nothing else.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class MIS_app_msg_work_liaison_add_s_ajax : System.Web.UI.Page
{
    /**
     * 工作联络单 提交状态更新
     * ----------------------------------
     */
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written whatever the query or form input, so nothing is read or updated.
        Response.Write("页面已停用");
    }
}
