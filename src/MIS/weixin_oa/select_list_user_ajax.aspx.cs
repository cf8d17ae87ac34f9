/*
 * Gates the page on a login check: Page_Load uses the app-client check when the
 * "oabusyappverifycode" cookie is non-empty and the WeChat check otherwise, and ends the response
 * unless the chosen check returns 1. Both checks fill username from the "oabusyusername" cookie.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

public partial class MIS_weixin_oa_select_list_user_ajax : System.Web.UI.Page
{
    protected DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
    protected System.Data.DataTable datatb = new DataTable();
    /// <summary>
    /// Set by either check from the cookie, even when that check fails.
    /// </summary>
    protected string username = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        int checkCookieVal = 1;
        // An empty verify-code cookie sends the request to the WeChat check.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            checkCookieVal = checkXxtCookie();
        }
        else
        {
            checkCookieVal = checkCookie();
        }
        if (checkCookieVal != 1)
        {
            // Ends the response after the check's script, so the rest of the page is not rendered.
            Response.End();
        }
    }

    //消息通客户端登录获取校验 1：通过 0：不通过
    private int checkXxtCookie() {
        int checkCookieVal = 1;
        UserEfficacyNameSpace.UserEfficacy userEfficacyObj = new UserEfficacyNameSpace.UserEfficacy();
        int xxtUserEfficacy = userEfficacyObj.AppXxt_GetUserEfficacy(); //消息通用户验证
        username = Common.GetCookie("oabusyusername");
        // Only an efficacy result of 0 passes; any other value fails.
        if (xxtUserEfficacy != 0) {
            checkCookieVal = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }

        return checkCookieVal;
    }


    //如果cookie过期，跳转到登录页
    //检查COOKIE设置和验证 1：通过 0：不通过（返回登录页）
    private int checkCookie()
    {
        int checkCookieVal = 1;
        UserEfficacyNameSpace.UserEfficacy userEfficacyObj = new UserEfficacyNameSpace.UserEfficacy();
        int userEfficacy = userEfficacyObj.wx_GetUserEfficacy(); //微信用户验证
        username = Common.GetCookie("oabusyusername");
        DDCommon ddCommonObj = new DDCommon();
        string reLoginIndex = ddCommonObj.getReLoginIndex();

        if (userEfficacy != 0)
        {
            checkCookieVal = 0;
            // Unlike the app-client check, this also sends the browser to the re-login page.
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reLoginIndex + "'</script>");
        }

        return checkCookieVal;

    }
}
