/*
 * Runs a login check on each page load: if the account has not passed verification, it writes an
 * alert-and-redirect script to a relogin address and ends the response, and otherwise keeps the
 * cookie username in a protected field.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class MIS_weixin_oa_kaoqin_list : System.Web.UI.Page
{
    /// <summary>
    /// Set from the "oabusyusername" cookie whenever checkCookie runs; empty before that.
    /// </summary>
    protected string username = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        checkCookie();
    }
    private int checkCookie()
    {
        int flag = 1;
        UserEfficacyNameSpace.UserEfficacy ues = new UserEfficacyNameSpace.UserEfficacy();
        int resu = ues.wx_GetUserEfficacy();   //0表示账号被登录验证过
        username = Common.GetCookie("oabusyusername");
        DDCommon ddc = new DDCommon();
        string loginUrl = ddc.getReLoginIndex();
        // Any nonzero result counts as expired, and the redirect happens in the browser through
        // the written script.
        if (resu != 0)
        {
            flag = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + loginUrl + "'</script>");
            try
            {
                // Ends the response so nothing more of the page is rendered; any exception it
                // throws is swallowed.
                Response.End();
            }
            catch (System.Exception) {
            }
        }
        // Returns 1 when verified and 0 when expired, though Page_Load ignores it.
        return flag;
    }
}
