/*
 * On every load, writes a fixed notice that this page is disabled.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_weixin_oa_memo_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, so it appears ahead of any markup the page renders.
        Response.Write("页面已停用");
    }
}
