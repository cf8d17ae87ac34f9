/*
 * Checks the user's validity status and the username cookie on each page load, sending an alert
 * and a redirect to the re-login page when the status is nonzero, then reads the id request value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_weixin_oa_kaoqin : System.Web.UI.Page
{
    protected string username = "";
    protected string id = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        checkCookie();

        // A missing id becomes an empty string instead of null.
        id = Request["id"] ?? "";
    }
    private int checkCookie()//查看信息是否存在
    {
        int code = 1;
        int efficacy_overdue = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        string ReLoginIndex = new DDCommon().getReLoginIndex();

        // Any nonzero result counts as expired, for example 1 or -1.
        if (efficacy_overdue != 0)
        {
            code = 0;

            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + ReLoginIndex + "'</script>");

            try
            {
                Response.End();
            }
            catch (Exception)
            {

            }
        }

        return code;
    }
}
