/*
 * On every page load, writes one fixed notice asking users to download the latest app.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_app_msg_file_mgn_list_ajax : System.Web.UI.Page {
    protected void Page_Load(object sender, EventArgs e) {
        // No request parameters are read here.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
