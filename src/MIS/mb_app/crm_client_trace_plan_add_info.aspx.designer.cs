public partial class MIS_mb_app_crm_client_trace_plan_add_info
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden cId;
    protected global::System.Web.UI.HtmlControls.HtmlInputText client_flow_id;
    protected global::System.Web.UI.HtmlControls.HtmlInputText client_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputText rUser;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rUsername;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden contact_count;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rtype_count;
    protected global::System.Web.UI.HtmlControls.HtmlSelect rKind;
}
