/*
 * Checks on load whether the visitor's login is still valid, choosing one of two checks by whether
 * the "oabusyappverifycode" cookie is non-empty. Each check reads "oabusyusername" into username,
 * leaves checkresult at 1 when its call returns 0, and otherwise sets 0 and writes an alert
 * script.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_weixin_oa_official_document_list : System.Web.UI.Page
{

    protected string username = "";
    protected string page_content = "";
    protected string searchcount = "0";
    /// <summary>
    /// Starts at 1, and Page_Load always overwrites it with the chosen check's result.
    /// </summary>
    protected int checkresult = 1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            //验证掌心通行证
            checkresult = checkXxtCookie();
            // Returning here stops the second check from also running and overwriting checkresult.
            return;
        }
        //验证钉钉
        checkresult = checkCookie();
    }

    #region 验证登录信息
    /// <summary>
    /// 掌心通行证验证方法
    /// </summary>
    int checkXxtCookie()
    {
        int t_returnvalue = 1;
        int checkcoder = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();

        username = Common.GetCookie("oabusyusername");

        if (checkcoder != 0)
        {
            t_returnvalue = 0;

            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }

        return t_returnvalue;
    }

    /// <summary>
    /// 钉钉验证方法
    /// </summary>
    int checkCookie()
    {

        int t_returnvalue = 1;
        int checkcoder = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();

        username = Common.GetCookie("oabusyusername");

        // Fetched before the test so that, unlike the other path, the expiry alert can redirect
        // the browser to this address.
        string reloginindex = new DDCommon().getReLoginIndex();
        
        if (checkcoder != 0)
        {
            t_returnvalue = 0;

            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reloginindex + "'</script>");
        }

        return t_returnvalue;

    }


    #endregion



}
