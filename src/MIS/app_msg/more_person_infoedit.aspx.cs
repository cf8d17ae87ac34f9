/*
 * Answers every load of this page by writing a fixed notice that points users to a QR code in OA
 * for the latest app.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;





using System.Web.SessionState;




public partial class MIS_app_msg_more_person_infoedit : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{



    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during Page_Load, so this text reaches the response ahead of anything the page
        // renders later.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");

    }

}
