/*
 * Forwards the user to login_client.aspx after a redirect that supplies a code and a state. When
 * both are present, the helper resolves a user ID, which is sent on together with the state.
 * Otherwise the page writes an error and ends the response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


public partial class MIS_weixin_oa_qiye_weixin_news_redirect : System.Web.UI.Page
{
    protected string slide_li = "", slide_pic = "", product_sort_pic = "";
    protected string AppID = "", AppSecret = ""; 
    protected string Muban = "";
    protected string now_openid = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        int k = 0;
        string code = Request.QueryString["code"] ?? "";
        string state = Request.QueryString["state"] ?? "";
        // Appending "CS" and comparing works as a non-empty test. Both code and state need at
        // least one character, or k becomes 1 and the error is shown.
        if (code+"CS" != "CS" && state+"CS" != "CS")
        {
            k = get_openid(code, state);
        }
        else
        {
            k = 1;
        }
        if (k == 0)
        {
            // Both values are URL-encoded, so an & or = inside them cannot break the query string.
            Response.Redirect("login_client.aspx?curpg=index_newmsg&now_openid=" + HttpUtility.UrlEncode(now_openid ?? "") + "&state=" + HttpUtility.UrlEncode(state) + "&fromwx=yes");
        }
        else
        {
            Response.Write("openid参数无法获取。");
            Response.End();
        }
    }

    private int get_openid(string code, string state)
    {
        int k = 0;
        string accessToken = "";
        
        QiyeWeixinHelperNameSpace.QiyeWeixinHelper helper =  new QiyeWeixinHelperNameSpace.QiyeWeixinHelper();
        string app_inf = helper.getAppInf();
        // For an app_inf of "a,b,c", AppID is "a" and AppSecret is "c". With fewer than three
        // fields, AppSecret stays empty.
        string[] app_infs = app_inf.Split(',');
        AppID = app_infs.Length>-1 ? app_infs[0] : "";
        AppSecret = app_infs.Length > 2 ? app_infs[2] : "";
        // The access token is fetched first because GetUserID needs it to turn the code into a
        // user ID.
        accessToken = helper.GetAccessToken(AppID, AppSecret);

        now_openid = helper.GetUserID(accessToken, code);

        // k is never changed here, so Page_Load always redirects after this call.
        return k;
    }
}
