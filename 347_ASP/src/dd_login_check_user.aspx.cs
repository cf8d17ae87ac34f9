// Base page of the compiled class ASP.mis_dingding_oa_dd_login_check_user_aspx (Compiled_source.cs).
// Its code-behind is not in the repository: this declares only the members the compiled class reads,
// with the types its sibling WeChat login check (146_part MIS_weixin_oa_login_check_user) gives them.
public class MIS_dingding_oa_dd_login_check_user : System.Web.UI.Page
{
    protected string info_us = "";
    protected string info_pw = "";
    protected string openid = "";
    protected string state = "";
    protected string curpg = "";
    protected string allaroundcode = "";
    protected string lookfor = "";
    protected int allowEnter = 0;
    protected string needchange_pwd = "0";
    protected string oa_url = "";
    protected int login_check_result = 0;
}
