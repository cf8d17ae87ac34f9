/*
 * Answers every load of this page with one fixed text message and nothing else.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class MIS_app_msg_out_order_sign_ajax : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {


        // Request input is never read; only this literal goes out.
        Response.Write(@"页面已停用");


    }
}
