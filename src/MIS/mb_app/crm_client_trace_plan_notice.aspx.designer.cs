public partial class MIS_mb_app_crm_client_trace_plan_notice
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rDone;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl content_list;
}
