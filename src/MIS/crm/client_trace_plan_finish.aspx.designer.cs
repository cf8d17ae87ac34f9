public partial class MIS_crm_client_trace_plan_finish
{
    protected global::System.Web.UI.HtmlControls.HtmlInputText client_flow_id;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden cId;
    protected global::System.Web.UI.HtmlControls.HtmlInputText client_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputText follow_up_time;
    protected global::System.Web.UI.HtmlControls.HtmlSelect rKind;
    protected global::System.Web.UI.HtmlControls.HtmlInputText rUser;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rUsername;
    protected global::System.Web.UI.WebControls.Label rDone;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_name_list;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden contact_flow_id_list;
    protected global::System.Web.UI.WebControls.Label rContent;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rContent_old;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden checked_rtype_list;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rtype_count;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden contact_code;
    protected global::System.Web.UI.HtmlControls.HtmlInputButton finish_button;
    protected global::System.Web.UI.HtmlControls.HtmlInputButton delete_button;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
