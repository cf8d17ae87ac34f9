/*
 * Code-behind with no server logic: requests render only the page markup, as the load handler does
 * nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// 页面已作废
/// </summary>
public partial class MIS_crm_client_info_view_order : System.Web.UI.Page
{
    /// <summary>
    /// Postbacks and first loads behave the same here.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
