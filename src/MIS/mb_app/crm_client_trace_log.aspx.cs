/*
 * Admits the request only with a valid WeChat or app session cookie, then fills hidden form fields
 * from cookies. Page_Load tries the WeChat cookie first and the app cookie second. With neither
 * cookie, or a failed check, it writes an error token and ends the response before any field is
 * set.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Data.SqlClient;

public class MIS_mb_app_crm_client_trace_log : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlInputText searchname;
    protected HtmlInputText rusername;
    protected HtmlInputHidden lookfor;
    protected HtmlInputHidden phone_sn;
    protected HtmlInputHidden username;
    protected HtmlInputHidden login_type;
    protected HtmlInputHidden post_url;

    protected string cid = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        //判断是微信还是APP
        string wxoa_openid = Common.GetCookie("oabusywxopenid");
        // Appending "CS" makes null and empty compare alike, so this branch runs only when the
        // cookie holds text.
        if (wxoa_openid + "CS" != "CS")
        {
            UserEfficacyNameSpace.UserEfficacy aa = new UserEfficacyNameSpace.UserEfficacy();
            int wx_checkresult = aa.wx_GetUserEfficacy();
            // Any positive result is treated as failure; zero or negative lets the page continue.
            if (wx_checkresult > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }
        else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
        {
            UserEfficacyNameSpace.UserEfficacy aa = new UserEfficacyNameSpace.UserEfficacy();
            int wx_checkresult = aa.AppXxt_GetUserEfficacy();
            if (wx_checkresult > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {
            Response.Write("info_error");
            Response.End();
        }

        cid = Common.getReqValue("cid", "text", 100, 0);
        string CookieUserName = Common.GetCookie("oabusyusername");
        // The same user name value fills both username and phone_sn below.
        string CookiePassWord = CookieUserName;

        string PostUrlCookie = "";
        string LoginTypeCookie = "";
        // post_url and login_type are always sent as empty strings.
        post_url.Value = PostUrlCookie;
        login_type.Value = LoginTypeCookie;
        username.Value = CookieUserName;
        phone_sn.Value = CookiePassWord;

    }
}
