using System;

public partial class MIS_app_msg_email_ajax_show_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Every request, whatever its parameters, gets only this fixed text in the response body.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
        
    }
}
