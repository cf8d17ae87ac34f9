/*
 * Writes one fixed notice into each response, pointing users to the latest app through a QR code,
 * whatever the request carries.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
public class MIS_app_msg_contract_company_list_ajax : System.Web.UI.Page,IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Written during load, so this text comes ahead of any markup the page renders afterwards.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
