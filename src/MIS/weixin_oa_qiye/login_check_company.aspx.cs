/*
 * Handles a posted login form: Page_Load reads and filters the request values into the page
 * fields, writes a message for each failed check, and calls goInsideServer only when every check
 * passes. goInsideServer then encodes those same fields into a query string for
 * login_check_user.aspx and writes it back, prefixed with "pass{CS}".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_weixin_oa_qiye_login_check_company : System.Web.UI.Page
{
    protected string username = "",password = "";
    protected string company_name = "",allaroundcode = "";
    protected string openid = "";
    protected string state = "";
    protected string send = "";
    
    protected string oa_url="",oa_website = "", tryflag = "",curpg = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        send = Request["send"];
        string username_rec = Request["username"] == null ? "" : Request["username"];
        string password_rec = Request["password"] == null ? "" : Request["password"];
        username = Common.FilterWord(username_rec);
        password = Common.FilterWord(password_rec);
        company_name = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request["company_name"] == null ? "" : Request["company_name"]));
        openid = Request.Form["openid"] == null ? "" : Request.Form["openid"];
        state = Common.FilterWord(Request.Form["state"] == null ? "" : Request.Form["state"]);
        curpg = "newmsg";
        allaroundcode = Request.Form["allaroundcode"] == null ? "" : Request.Form["allaroundcode"];
        bool goin = true;
        // FilterWord's output is compared with the raw input, so any change it makes rejects the
        // login instead of silently using altered credentials.
        if ((password != password_rec) || (username != username_rec))
        {
            Response.Write("用户名或密码存在特殊字符！");
            goin = false;
        }
        // Checks run independently rather than returning early, so one response can hold several
        // of these messages.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password) || allaroundcode =="")
        {
            Response.Write("请将表单补充完整。");
            goin = false;
        }
        if (openid == "")
        {
            Response.Write("参数丢失，请重新进入。");
            goin = false;
        }
        if (goin)
        {
            goInsideServer();
        }

    }

    private void goInsideServer()
    {
        // Each value is Base64-encoded separately, so values can be told apart from the "csun"
        // separators.
        Base64NameSpace.Base64 b = new Base64NameSpace.Base64();
        string username_s = b.enCode_base64(username);
        string password_s = b.enCode_base64(password);
        string openid_s = b.enCode_base64(openid);
        string allaroundcode_s = b.enCode_base64(allaroundcode);
        string state_s = b.enCode_base64(state);
        string curpg_s = b.enCode_base64(curpg);
        string transfer;

        // The field order is username, password, openid, allaroundcode, state, curpg; changing it
        // moves values between positions in the joined string.
        transfer = username_s + "csun" + password_s  + "csun" + openid_s  + "csun" + allaroundcode_s + "csun" + state_s + "csun" + curpg_s;
        transfer = Common.HtmlToText(transfer);
        transfer = HttpUtility.HtmlEncode(transfer);
        transfer = HttpUtility.UrlEncode(transfer);
        string url = "login_check_user.aspx?" + transfer;
        // The URL is HTML-encoded and then URL-encoded again, and "+" is replaced by "%20", so
        // spaces are written as "%20".
        Response.Write("pass{CS}" + HttpUtility.UrlEncode(HttpUtility.HtmlEncode(url)).Replace("+", "%20"));
    }
}
