using System;
using System.Web;
using QiyeWeixinHelperNameSpace;

/// <summary>
/// 钉钉公共函数：应用身份（appSettings DingTalkCorpId/DingTalkAgentId/DingTalkAppKey/DingTalkAppSecret）、
/// AccessToken、JsApiTicket、免登用户ID，以及移动端重新登录的入口地址。
/// 钉钉开放接口的地址取自 appSettings 的 DingTalkApiUrl（例如 https://oapi.dingtalk.com）。
/// </summary>
public class DDCommon
{
    public string CorpId { get; private set; }
    public string AgentId { get; private set; }
    public string AppKey { get; private set; }
    public string AppSecret { get; private set; }

    //钉钉接口地址
    private string ApiUrl = "";

    //缓存的AccessToken及取得时间（钉钉的AccessToken有效期7200秒）
    private static string cache_access_token = "";
    private static DateTime cache_access_time = DateTime.MinValue;

    public DDCommon()
    {
        CorpId = System.Configuration.ConfigurationManager.AppSettings["DingTalkCorpId"] ?? "";
        AgentId = System.Configuration.ConfigurationManager.AppSettings["DingTalkAgentId"] ?? "";
        AppKey = System.Configuration.ConfigurationManager.AppSettings["DingTalkAppKey"] ?? "";
        AppSecret = System.Configuration.ConfigurationManager.AppSettings["DingTalkAppSecret"] ?? "";
        ApiUrl = (System.Configuration.ConfigurationManager.AppSettings["DingTalkApiUrl"] ?? "").TrimEnd('/');
    }

    /// <summary>
    /// 移动端登录失效后重新登录的地址（按 cookie nowLoginThirdPlatform 区分钉钉、企业微信、微信）
    /// </summary>
    public string getReLoginIndex()
    {
        string platform = Common.GetCookie("nowLoginThirdPlatform");
        if (platform == "dingding")
        {
            return "/mis/dingding_oa/client_login.aspx?state=jalnevik_login&relogin=yes";
        }
        if (platform == "weixin_qiye")
        {
            return "/mis/weixin_oa_qiye/login_client.aspx";
        }
        return "/mis/weixin_oa/login_client.aspx";
    }

    /// <summary>
    /// 获取AccessToken，失败返回""
    /// </summary>
    public string GetDDAccessToken()
    {
        if (cache_access_token + "CS" != "CS" && (DateTime.Now - cache_access_time).TotalSeconds < 7000)
        {
            return cache_access_token;
        }
        string result = "";
        if (ApiUrl + "CS" == "CS")
        {
            return result;
        }
        string returnStr = QiyeWeixinHelper.HttpGet(ApiUrl + "/gettoken?appkey=" + HttpUtility.UrlEncode(AppKey) + "&appsecret=" + HttpUtility.UrlEncode(AppSecret), "GET");
        if (returnStr + "CS" != "CS")
        {
            result = QiyeWeixinHelper.GetJsonValue(returnStr, "access_token");
            if (result + "CS" != "CS")
            {
                cache_access_token = result;
                cache_access_time = DateTime.Now;
            }
        }
        return result;
    }

    /// <summary>
    /// 获取JsApiTicket，失败返回""
    /// </summary>
    public string GetDDJsApiTicket(string access_token)
    {
        string result = "";
        if (ApiUrl + "CS" == "CS")
        {
            return result;
        }
        string returnStr = QiyeWeixinHelper.HttpGet(ApiUrl + "/get_jsapi_ticket?access_token=" + HttpUtility.UrlEncode(access_token), "GET");
        if (returnStr + "CS" != "CS")
        {
            result = QiyeWeixinHelper.GetJsonValue(returnStr, "ticket");
        }
        return result;
    }

    /// <summary>
    /// 免登授权码换取钉钉用户ID，失败返回""
    /// </summary>
    public string GetDDUserID(string access_token, string code)
    {
        string result = "";
        if (ApiUrl + "CS" == "CS")
        {
            return result;
        }
        string returnStr = QiyeWeixinHelper.HttpGet(ApiUrl + "/user/getuserinfo?access_token=" + HttpUtility.UrlEncode(access_token) + "&code=" + HttpUtility.UrlEncode(code), "GET");
        if (returnStr + "CS" != "CS")
        {
            result = QiyeWeixinHelper.GetJsonValue(returnStr, "userid");
        }
        return result;
    }

    /// <summary>
    /// 发送工作通知（userid_list 为逗号分隔的钉钉用户ID），返回接口应答，失败返回""
    /// </summary>
    public string SendWorkMessage(string userid_list, string content)
    {
        if (ApiUrl + "CS" == "CS")
        {
            return "";
        }
        string access_token = GetDDAccessToken();
        System.Collections.Generic.Dictionary<string, object> text = new System.Collections.Generic.Dictionary<string, object>();
        text.Add("content", content ?? "");
        System.Collections.Generic.Dictionary<string, object> msg = new System.Collections.Generic.Dictionary<string, object>();
        msg.Add("msgtype", "text");
        msg.Add("text", text);
        System.Collections.Generic.Dictionary<string, object> post = new System.Collections.Generic.Dictionary<string, object>();
        post.Add("agent_id", AgentId);
        post.Add("userid_list", userid_list);
        post.Add("msg", msg);
        string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(post);
        return new QiyeWeixinHelper().HttpPostJson(ApiUrl + "/topapi/message/corpconversation/asyncsend_v2?access_token=" + HttpUtility.UrlEncode(access_token), json);
    }
}
