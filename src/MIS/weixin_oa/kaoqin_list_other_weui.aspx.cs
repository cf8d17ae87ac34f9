/*
 * Each load checks the user's identity and, if the check passes, copies the user name from a
 * cookie into the protected username field.
 */
using System;

public partial class MIS_weixin_oa_kaoqin_list_other_weui : System.Web.UI.Page
{
    protected string username = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        checkCookie();
    }

    /// <summary>
    /// 检查cookie是否合法
    /// </summary>
    /// <returns>1 成功 0 失败</returns>
    int checkCookie()
    {
        int result = 1;
        //数据效验
        int result2 = new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy();
        // Any nonzero check result counts as failure, and Response.End stops the request, so
        // username is never read.
        if (result2 != 0)
        {
            result = 0;
            Response.Write("身份验证信息失效，请重新登录。");
            Response.End();
        }
        username = Common.GetCookie("oabusyusername");
        return result;
    }
}
