/*
 * Reads a URL-encoded share link and a code from the query string. Only when the code is
 * non-empty, it gets an access token, then a JS ticket from the helper, and signs the ticket,
 * fixed nonce, current timestamp and decoded link with SHA-1. The protected fields carry these
 * values to the page markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Profile;

public partial class MIS_weixin_oa_qiye_wxqy_share_iframe : System.Web.UI.Page
{
    protected string CorpId = "";
    protected string AgentId = "";
    protected string AppKey = "";
    protected string AppSecret = "";
    protected string AccessToken = "";
    protected string expires_in = "";
    protected string jsapi_ticket = "";
    protected string timestamp = "";
    protected string curUrl = "";
    protected string noncestr = "cs";
    protected string signature = "";
    protected string code = "";
    protected string param = "";
    protected string title = "";
    protected string share_link = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        share_link = Request["lnk"] ?? "";
        share_link = Server.UrlDecode(share_link);
        code = Request["cd"] ?? "";
        // True only for a non-empty code; otherwise every signing field stays an empty string.
        if (code + "CS" != "CS")
        {
            getAppInf();
        }
    }
    private void getAppInf()
    {
        QiyeWeixinHelperNameSpace.QiyeWeixinHelper qywxHelper = new QiyeWeixinHelperNameSpace.QiyeWeixinHelper();
        CorpId = qywxHelper.CorpId;
        AgentId = qywxHelper.AgentId;
        AppSecret = qywxHelper.AppSecret;
        AccessToken = qywxHelper.GetAccessToken(CorpId, AppSecret);
        jsapi_ticket = qywxHelper.GetJsTicket(AccessToken);
        timestamp = GenerateTimeStamp();
        curUrl= share_link;
        // Keys appear in alphabetical order, with the decoded link placed unchanged.
        param = "jsapi_ticket=" + jsapi_ticket + "&noncestr=" + noncestr + "&timestamp=" + timestamp + "&url=" + curUrl;
        signature = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(param, "SHA1");
        // The hash call returns uppercase hex, so it is lowercased here.
        signature = signature.ToLower();
    }
    private string GenerateTimeStamp()
    {
        // Whole seconds since the Unix epoch in UTC, rounded by the conversion.
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
    }
}
