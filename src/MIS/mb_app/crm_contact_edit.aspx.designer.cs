public partial class MIS_mb_app_crm_contact_edit
{
    protected System.Web.UI.HtmlControls.HtmlInputText belong_client_name;
    protected System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected System.Web.UI.HtmlControls.HtmlInputHidden cid;
    protected System.Web.UI.HtmlControls.HtmlInputHidden client_contact_id;
    protected System.Web.UI.HtmlControls.HtmlForm form2;
}
