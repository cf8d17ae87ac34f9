/*
 * Every request to this page, postbacks included, gets the same fixed notice text written straight
 * into the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
public partial class MIS_app_msg_worker_info_audit_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
       
      // The notice is written before the page's own markup renders.
      Response.Write("页面已停用");

    }

}
