/*
 * When the "cd" query value is non-empty, the page gets DingTalk app settings, an access token and
 * a JSAPI ticket from DDCommon, then signs the decoded "lnk" address with a timestamp and nonce;
 * the protected fields carry these values to the page markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
/// <summary>
///该页面作为分享页面嵌在左菜单分享信息页面
/// </summary>
public class MIS_dingding_oa_dd_share_iframe : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected string CorpId = "";
    protected string AgentId = "";
    protected string AppKey ="";
    protected string AppSecret ="";
    protected string AccessToken = "";
    protected string expires_in = "";
    protected string jsapi_ticket = "";
    protected string timestamp = "";
    protected string curUrl = "";
    /// <summary>
    /// The nonce is fixed and is part of the signed string, so the client must be given this same
    /// value.
    /// </summary>
    protected string noncestr = "cs";
    protected string signature = "";
    protected string code = "";
    protected string param = "";
    protected string title = "";
    protected string share_link = "";//要分享的地址
    protected void Page_Load(object sender, EventArgs e)
    {
        share_link = Request["lnk"] ?? "";  //分享的地址
        share_link = Server.UrlDecode(share_link); //解析编码的地址
        code = Request["cd"]??"";
        // The condition is true only when code is non-empty, so a missing or empty "cd" leaves
        // every signing field empty.
        if (code + "CS" != "CS")
        {
            getAppInf();
        }
    }

    //应用基础信息
    private void getAppInf()
    {
        DDCommon dd = new DDCommon();
        CorpId = dd.CorpId;
        AgentId = dd.AgentId;
        AppKey = dd.AppKey;
        AppSecret = dd.AppSecret;
        AccessToken = dd.GetDDAccessToken();
        // The ticket request needs the token, so these two calls must stay in this order.
        jsapi_ticket = dd.GetDDJsApiTicket(AccessToken);
        timestamp =GenerateTimeStamp() ;
        curUrl = share_link;
        // The keys are in alphabetical order and the URL is left unencoded.
        this.param = "jsapi_ticket=" + this.jsapi_ticket + "&noncestr=" + this.noncestr + "&timestamp=" + this.timestamp + "&url=" + this.curUrl + "";

        // SHA-1 as DingTalk's JSAPI signature is (HashPasswordForStoringInConfigFile takes only SHA1 and MD5: "SHA256" threw)
        this.signature = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(param, "SHA1");
        //转换为小写
        this.signature = signature.ToLower();
    }

    private string GenerateTimeStamp()
    {
        // Convert.ToInt64 rounds the fractional seconds, so 1.6 seconds past the epoch gives "2".
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return Convert.ToInt64(ts.TotalSeconds).ToString();
    }
}
