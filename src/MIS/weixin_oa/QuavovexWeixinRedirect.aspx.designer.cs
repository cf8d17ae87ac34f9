public partial class MIS_weixin_oa_QuavovexWeixinRedirect
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
