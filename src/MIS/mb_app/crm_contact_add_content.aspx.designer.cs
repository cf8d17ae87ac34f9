public partial class MIS_mb_app_crm_contact_add_content
{
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden post_url;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden login_type;
    protected global::System.Web.UI.HtmlControls.HtmlInputText own_id;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden belong_client_flow_id;
    protected global::System.Web.UI.HtmlControls.HtmlInputText belong_client_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden cid;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_nick_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_position;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_tel;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_fax;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_mobile;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_email;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_qq;
    protected global::System.Web.UI.HtmlControls.HtmlInputText contact_weixin;
    protected global::System.Web.UI.HtmlControls.HtmlInputText sendbtn;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden submit_check;
}
