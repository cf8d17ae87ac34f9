/*
 * Page whose only work is to write a fixed notice pointing users to download the app through a QR
 * code in OA.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// 协议外用工列表
/// </summary>
public class MIS_app_msg_contract_worker_list : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The same text is written on every load, since no request, session or postback value is
        // checked.
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
