/*
 * Builds the signature parameters for a WeChat JS-SDK config on the page's share link. Page_Load
 * reads the decoded link from "lnk" and runs getAppInf only when "cd" is non-empty. getAppInf
 * loads the app credentials from one database row, gets an access token and then a jsapi ticket,
 * and hashes the signed string with SHA1. The results are kept in protected fields for the page to
 * use.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.XPath;

public partial class MIS_weixin_oa_weixin_share_iframe : System.Web.UI.Page
{
    protected string AppID = "";
    protected string AppSecret = "";
    protected string Muban = "";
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

        // The link is URL-decoded next, so the decoded form is what goes into the signed string.
        share_link = Request["lnk"] ?? "";

        share_link = Server.UrlDecode(share_link);

        code = Request["cd"] ?? "";
        // Prefixing "" turns null into empty; without "cd", every computed field stays empty.
        if ("" + code != "")
        {
            //生成JSSDK权限验证的参数
            getAppInf();

            
        }
    }
    private void getAppInf()
    {
        WeixinfuwuNameSpace.Weixinfuwu cc = new WeixinfuwuNameSpace.Weixinfuwu();
        DbConnNameSpace.DbConn cn = new DbConnNameSpace.DbConn();
        string sql_str = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='" + "100236" + "'";
        DataTable TabInfo = cn.GetDataSet(sql_str, "dt").Tables["dt"];
        if (TabInfo != null && TabInfo.Rows.Count > 0)
        {
            string dtstr = TabInfo.Rows[0]["info_content_0"].ToString();
            if ("" + dtstr != "")
            {
                // The row holds "@@"-separated values read as AppID, AppSecret and Muban, so fewer
                // than three parts throws IndexOutOfRangeException.
                string[] arr_info = System.Text.RegularExpressions.Regex.Split(dtstr, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                AppID = arr_info[0];
                AppSecret = arr_info[1];
                Muban = arr_info[2];
                if ("" + AppID != "" && "" + AppSecret != "")
                {    //通过appid，appsecret获取公众号的accesstoken
                    AccessToken = cc.GetAccessToken(AppID, AppSecret);
                    // With an empty token, jsapi_ticket stays empty but the timestamp and
                    // signature are still computed.
                    if ("" + AccessToken != "")
                    {
                        //获取jsapi_ticket（验证JSSDK权限）
                        jsapi_ticket = cc.GetJsapi_Ticket(AccessToken);
                    }
                    //以下4个参数是调用JSSDK接口中config参数的配置内容
                    //①生成时间戳
                    timestamp = GenerateTimeStamp();

                    curUrl = share_link;
                    // Keys are in alphabetical order and values are left unescaped; for example,
                    // ticket T and timestamp 100 give
                    // "jsapi_ticket=T&noncestr=cs&timestamp=100&url=<link>".
                    param = "jsapi_ticket=" + jsapi_ticket + "&noncestr=" + noncestr + "&timestamp=" + timestamp + "&url=" + curUrl;

                    //④通过SHA1 Hash 计算签名signature，签名算法以HEX方式
                    signature = FormsAuthentication.HashPasswordForStoringInConfigFile(param, "SHA1");
                    // The helper returns uppercase hex, so this lowercases the signature.
                    signature = signature.ToLower();

                  

                    

                }

            }
        }
        
    }
    /// <summary>  
    ///  生成时间戳  
    /// </summary>  
    /// <returns></returns>  
    private string GenerateTimeStamp()
    {
        // Seconds since the Unix epoch in UTC; Convert.ToInt64 rounds the fractional part to the
        // nearest whole second rather than truncating it.
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return Convert.ToInt64(ts.TotalSeconds).ToString();
    }
}
