/*
 * Fills hidden inputs on this page when it loads. It copies the all_check_box_id request value and
 * four cookie values (user name, phone serial, login type and post URL) into the hidden fields.
 */
using System;
using System.Web;

using System.Data.SqlClient;


/// <summary>
/// Implementing IRequiresSessionState makes ASP.NET load session state for requests to this page.
/// </summary>
public class MIS_mb_app_crm_client_trace_log_add : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlInputHidden c_flow_id;
    protected System.Web.UI.HtmlControls.HtmlInputHidden cid;
    protected System.Web.UI.HtmlControls.HtmlInputHidden all_check_box_id;
    protected System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected System.Web.UI.HtmlControls.HtmlInputHidden login_type;
    protected System.Web.UI.HtmlControls.HtmlInputHidden post_url;
    protected System.Web.UI.HtmlControls.HtmlForm form2;
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // The Request indexer searches query string, form, cookies and server variables, so this
        // is null when no source has the key.
        string all_check_box_ids = Request["all_check_box_id"];
        // A missing cookie yields an empty string rather than null.
        string username = System.Web.HttpContext.Current.Request.Cookies["oabusyusername"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";
        string phone_sn = System.Web.HttpContext.Current.Request.Cookies["oabusyphonesn"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyphonesn"].Value : "";
        string login_type = System.Web.HttpContext.Current.Request.Cookies["oabusylogintype"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusylogintype"].Value : "";
        // Only the post URL cookie is URL-decoded, so "a%2Fb" becomes "a/b".
        string post_url = System.Web.HttpUtility.UrlDecode(System.Web.HttpContext.Current.Request.Cookies["oabusyposturl"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyposturl"].Value : "");
        // The locals share the fields' names, so "this." is needed to reach the hidden inputs.
        this.post_url.Value = post_url;
        this.login_type.Value = login_type;
        this.username.Value = username;
        this.phone_sn.Value = phone_sn;
        this.all_check_box_id.Value = all_check_box_ids;
       
    }
}
