// Base page of the compiled class ASP.mis_dingding_oa_dd_login_check_user_aspx (src/ASP/dd_login_check_user.aspx.cs).
// Its code-behind is not in the repository: this declares the members the compiled class reads,
// with the types its sibling WeChat login check (MIS_weixin_oa_login_check_user) gives them,
// and a Page_Load that checks the login the way the WeChat login check does for the packed login.
using System;
using System.Data;
using System.Web;
using DbConnNameSpace;

public class MIS_dingding_oa_dd_login_check_user : System.Web.UI.Page
{
    protected string info_us = "";
    protected string info_pw = "";
    protected string openid = "";
    protected string state = "";
    protected string curpg = "";
    protected string allaroundcode = "";
    protected string lookfor = "";
    protected int allowEnter = 0;
    protected string needchange_pwd = "0";
    protected string oa_url = "";
    protected int login_check_result = 0;

    //client_login_check_company sends Base64 parts joined by "csun": username, password, DingTalk userid, allaroundcode, state, curpg;
    //the password (CSHash, as userinf keeps it) or an existing binding lets the user in: binds the userid, sets the cookies, the markup goes on
    protected void Page_Load(object sender, EventArgs e)
    {
        string[] packed = Common.TextToHtml(HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request.RawUrl.Substring(Request.RawUrl.IndexOf('?') + 1)))).Split(new string[] { "csun" }, StringSplitOptions.None);
        if (packed.Length < 6)
        {
            return;
        }
        Base64NameSpace.Base64 b = new Base64NameSpace.Base64();
        info_us = b.deCode_base64(packed[0]);
        info_pw = b.deCode_base64(packed[1]);
        openid = b.deCode_base64(packed[2]);
        allaroundcode = b.deCode_base64(packed[3]);
        state = b.deCode_base64(packed[4]);
        curpg = b.deCode_base64(packed[5]);
        oa_url = System.Configuration.ConfigurationManager.ConnectionStrings["arnie_DB"].ConnectionString;

        DbConn conn = new DbConn();
        string[,] args = { { "username", info_us }, { "openid", openid }, { "password", new CSHashNamespace.CSHash().GetCSHash(info_pw) } };
        bool bound = conn.GetDataSet("select id from userinf_weixin where username=@username and openid=@openid", "dt", args).Tables["dt"].Rows.Count > 0;
        if ((!bound || info_pw != "") && conn.GetDataSet("select id from userinf where username=@username and password=@password and forbid='no'", "dt", args).Tables["dt"].Rows.Count == 0)
        {
            Response.Write("<script>alert('密码错误')</script>");
            return;
        }
        if (!bound)
        {
            conn.ExecSQL("insert into userinf_weixin(username,openid,platform) values(@username,@openid,'dingding')", args);
        }
        Common.SaveCookie("oabusyusername", info_us);
        Common.SaveCookie("oabusywxopenid", openid);
        Common.SaveCookie("nowLoginThirdPlatform", "dingding");
        allowEnter = 1;
    }
}
