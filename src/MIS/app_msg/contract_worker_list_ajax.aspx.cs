/*
 * Answers each load of this page by writing one fixed notice into the response, reading no request
 * parameters.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Newtonsoft.Json;

public partial class MIS_app_msg_contract_worker_list_ajax : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request, postback or not, with no branching.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
