public partial class MIS_mb_app_crm_client_trace_add
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected System.Web.UI.HtmlControls.HtmlInputHidden post_url;
    protected System.Web.UI.HtmlControls.HtmlInputHidden login_type;
}
