/*
 * Reads four login values from cookies and copies each into the Value of a page control with the
 * same name.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_mb_app_crm_client_trace_add : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on postbacks too, so the cookie values overwrite the controls' Values on every
        // request.
        string username = Common.GetCookie("oabusyusername");
        string phone_sn = Common.GetCookie("oabusyphonesn");
        string login_type = Common.GetCookie("oabusylogintype");
        string post_url = Common.GetCookie("oabusyposturl");

        // The locals share the controls' names, so this. is needed to reach the controls.
        this.post_url.Value = post_url;
        this.login_type.Value = login_type;
        this.username.Value = username;
        this.phone_sn.Value = phone_sn;
    }
}
