/*
 * Each request to this page gets one fixed text reply pointing users to the newest app via the QR
 * code in OA.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Data.SqlClient;

public partial class MIS_app_msg_car_mgn_remind : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

      // The text goes straight into the response body without HTML markup or any data lookup.
      Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");

     

    }


}
