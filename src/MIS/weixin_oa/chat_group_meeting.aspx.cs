/*
 * On each page load, checks the WeChat user's login state and reads the user name from a cookie;
 * if the check fails, it sends back an alert script that redirects to the re-login page and ends
 * the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using UserEfficacyNameSpace;

public partial class MIS_weixin_oa_chat_group_meeting : System.Web.UI.Page
{
    protected string username = "";
    protected string page_content = "";
    protected string searchrs = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        checkCookie();
    }

    private int checkCookie()
    {
        int is_cookie = 1;
        int is_cookieBool = new UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string reindex = new DDCommon().getReLoginIndex();
        // Any nonzero result from wx_GetUserEfficacy counts as an expired login; zero lets the
        // page continue.
        if (is_cookieBool != 0)
        {
            is_cookie = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reindex + "'</script>");
            try
            {
                // Response.End stops the page by throwing an exception, which the empty catch
                // absorbs.
                Response.End();
            }
            catch (Exception err)
            {
            }
        }

        return is_cookie;
    }

}
