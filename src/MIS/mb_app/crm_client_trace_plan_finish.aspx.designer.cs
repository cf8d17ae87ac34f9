public partial class MIS_mb_app_crm_client_trace_plan_finish
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form2;
    protected global::System.Web.UI.HtmlControls.HtmlInputText client_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden c_flow_id;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden cid;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden all_check_box_id;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden rId;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden login_type;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden post_url;
    protected global::System.Web.UI.HtmlControls.HtmlInputText cUser;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden cUsername;
}
