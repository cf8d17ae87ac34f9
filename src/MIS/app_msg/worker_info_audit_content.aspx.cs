/*
 * An ASP.NET page whose load handler writes a fixed notice that the page is disabled and does
 * nothing else.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// The marker interface turns on session state for the request, though nothing here reads it.
/// </summary>
public class MIS_app_msg_worker_info_audit_content : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected void Page_Load(System.Object sender, System.EventArgs e) {
        Response.Write("页面已停用");
    }
}
