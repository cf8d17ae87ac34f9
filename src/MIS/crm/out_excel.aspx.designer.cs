public partial class MIS_crm_out_excel
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea textarea_content;
    protected global::System.Web.UI.WebControls.Label label_yyxx_day_content;
}
