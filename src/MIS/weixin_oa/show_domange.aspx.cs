/// <summary>
/// 微信“我的桌面”的督办：我发起、还在审批中的工作流（“我的工作流申请”），条目 id 为 domangeDoto_序号。
/// </summary>
public class MIS_weixin_oa_show_domange : MIS_weixin_oa_show_doto
{
    public MIS_weixin_oa_show_domange()
    {
        list_id = "domangeDoto";
        page_no_name = "domangePageNo";
        list_where = "input_username=@username";
        link_page = "/mis/mb_app/workflow_listmywork_wxoa.asp";
    }
}
