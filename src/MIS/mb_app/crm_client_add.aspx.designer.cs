public partial class MIS_mb_app_crm_client_add
{
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden post_url;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden login_type;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden page_sn;
    protected global::System.Web.UI.HtmlControls.HtmlInputText cCompany;
    protected global::System.Web.UI.HtmlControls.HtmlInputText cTel;
    protected global::System.Web.UI.HtmlControls.HtmlInputText cAddress;
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_property;
    protected global::System.Web.UI.HtmlControls.HtmlInputText cUser;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden cUsername;
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_status;
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_protect_status;
    protected global::System.Web.UI.HtmlControls.HtmlInputText cFax;
    protected global::System.Web.UI.HtmlControls.HtmlInputText client_post;
    protected global::System.Web.UI.HtmlControls.HtmlInputText cEmail;
    protected global::System.Web.UI.HtmlControls.HtmlInputText area_all_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden area_all_code;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden area_innerid;
    protected global::System.Web.UI.HtmlControls.HtmlInputText city_all_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden city_all_code;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden city_innerid;
    protected global::System.Web.UI.HtmlControls.HtmlInputText industry_all_name;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden industry_all_code;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden industry_innerid;
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_size;
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_operation;
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_finances;
    protected global::System.Web.UI.HtmlControls.HtmlInputText sendbtn;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden all_file_id;
}
