public partial class MIS_weixin_oa_chat_group_select_member
{
    protected System.Web.UI.HtmlControls.HtmlSelect select_list_user_slcdept;
}
