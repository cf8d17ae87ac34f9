/*
 * Starts a WeChat enterprise sign-in. Page_Load reads the openid, state, target page and flags
 * from the request into the page fields, which checkOpenid then reads. If the openid is bound to
 * an account in userinf_weixin, checkOpenid redirects to login_check_user.aspx with an encoded
 * parameter string. If openid or state is missing, the page writes an error when fromwx is "yes",
 * and otherwise redirects to weixin_redirect.aspx with a page key taken from curpg.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using Base64NameSpace;
using DbConnNameSpace;

public partial class MIS_weixin_oa_qiye_login_client : System.Web.UI.Page
{
    protected string openid = "",state = "",curpg="",clinf="",relogin = "",fromwx = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        openid = Common.FilterWord(Request["now_openid"] == null ? "" : Request["now_openid"]);
        // Appending "CS" and comparing to "CS" is true only for an empty string. If now_openid is
        // empty, the openid parameter is used instead.
        if (openid + "CS" == "CS") {
            openid = Common.FilterWord(Request["openid"] == null ? "" : Request["openid"]);
        }
        state =Common.FilterWord(Request["state"] == null ? "" : Request["state"]);
        curpg =Common.FilterWord(Request["curpg"] == null ? "" : Request["curpg"]);
        clinf =Common.FilterWord(Request["clinf"] == null ? "" : Request["clinf"]);
        relogin =Common.FilterWord(Request["relogin"] == null ? "" : Request["relogin"]);
        fromwx =Common.FilterWord(Request["fromwx"] == null ? "" : Request["fromwx"]);
        // clinf "yes" forces relogin, which skips the binding check below.
        if (clinf + "CS" == "yesCS") {
            relogin = "yes";
        }
        // Response.Redirect ends the response, so a bound openid never reaches the next block.
        // With no bound row, both values are non-empty and the page renders normally.
        if (openid + "CS" != "CS" && state + "CS" != "CS" && relogin + "CS" != "yesCS") {
            checkOpenid();//检查微信账号是否绑定过OA
        }
        if (openid + "CS" == "CS" || state + "CS" == "CS") {
            string gotopg = "";
            // For example, curpg "index_email" gives weixin_email_redirect, and any unknown or
            // empty value gives weixin_news_redirect.
            if (curpg == "index_mydesk") {
                gotopg = "weixin_mydesk_redirect";
            } else if (curpg == "index_email") {
                gotopg = "weixin_email_redirect";
            } else if (curpg == "index_newmsg") {
                gotopg = "weixin_news_redirect";
            } else if (curpg == "index_chatlist") {
                gotopg = "weixin_chat_redirect";
            } else if (curpg == "index_setting") {
                gotopg = "weixin_setup_redirect";
            } else {
                gotopg = "weixin_news_redirect";
            }
            if (fromwx == "yes") {
                Response.Write("从微信获取验证信息失败。id："+openid+";state："+state);
            } else {
                Response.Redirect("weixin_redirect.aspx?request_url="+gotopg);
            }
        }
    }
    private void checkOpenid() {
        if (curpg == "") {
            curpg = "index_newmsg";
        }
        // Single quotes are doubled so the openid stays inside the SQL literal. Only bindings with
        // platform weixin_qiye match, and only the first row is used.
        string sql = "select id, username from userinf_weixin where openid='"+openid.Replace("'", "''")+"' and platform='weixin_qiye'";
        
        DbConn conn = new DbConn();
        System.Data.DataTable dt = conn.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count>0) {
            string username = new Base64NameSpace.Base64().enCode_base64(dt.Rows[0]["username"].ToString());
            string enOpenid = new Base64NameSpace.Base64().enCode_base64(openid);
            string enState = new Base64NameSpace.Base64().enCode_base64(state);
            string enCurpg = new Base64NameSpace.Base64().enCode_base64(curpg);

            string param;
            // The username is separated by "csuncsun" but state and curpg only by "csun", so the
            // receiving page must split on these exact markers.
            string _sValid = username + "csuncsun" + enOpenid + "csuncsun" + enState + "csun" + enCurpg;
            _sValid = Common.HtmlToText(_sValid); //过滤html
            // The string is HTML-encoded, then URL-encoded, and becomes the whole query string
            // with no key name.
            param = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(_sValid));

            string redirectPath = "login_check_user.aspx?" + param;
            Response.Redirect(redirectPath);
        }
    }
}
