/*
 * Guards a page behind login cookies: a WeChat openid or an app verification code must be present,
 * and its permission check must not return a positive value, or an error token is written and the
 * response ends. When the checks pass, the username cookie fills the username and phone serial
 * hidden fields, and the post URL field is left empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile; 
public partial class MIS_mb_app_crm_client_trace_follow_up_feedback : System.Web.UI.Page
{
    protected HtmlInputHidden phone_sn;
    protected HtmlInputHidden username;
    protected HtmlInputHidden login_type;
    protected HtmlInputHidden post_url;
    protected DefaultProfile Profile
    {
        get
        {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        //身份验证与权限判断
        string phoneSn = Common.GetCookie("oabusyusername");
        string username = phoneSn;
        // Appending "CS" makes a null cookie and an empty one both equal "CS", so either counts as
        // absent.
        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")
        {//微信openid
            int intUserWxPermit = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy(); //用户微信权限
            // A positive result means denial; this WeChat branch wins when both cookies exist.
            if (intUserWxPermit > 0)
            {
                Response.Write("info_error_wxoa");
                // Ending the response here stops the page before the hidden fields below are
                // filled.
                Response.End();
            }
        }
        else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
        {
            int intUserAppPermit = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
            if (intUserAppPermit > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {
            Response.Write("info_error");
            Response.End();//退出
        }
        string postWebUrl = "";

        post_url.Value = postWebUrl;
        this.username.Value = username;
        this.phone_sn.Value = phoneSn;
    }
}
