// Base page of MIS_weixin_oa_index_mydesk, missing from the checkout: a WeChat OA page that
// checks the WeChat login like its sibling pages (wx_GetUserEfficacy, re-login alert) and gives the markup
// its send_content.
using System;

public class Subething_cs : System.Web.UI.Page
{
    protected string username = "";
    protected string send_content = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        int is_cookieBool = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        if (is_cookieBool != 0)
        {
            string reindex = new DDCommon().getReLoginIndex();
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reindex + "'</script>");
            try
            {
                Response.End();
            }
            catch (Exception)
            {
            }
        }
    }
}
