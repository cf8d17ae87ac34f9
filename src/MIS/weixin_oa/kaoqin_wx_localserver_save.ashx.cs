/*
 * Handles an attendance check-in request: it rejects requests without an open_id, checks the
 * user's login through UserEfficacy and the oabusyusername cookie, then redirects to
 * save_kaoqin.aspx with the username, a SHA1 signature scoped to the current hour, and the
 * URL-encoded address and coordinates. checkCookie must run before the signature is built, because
 * it fills oa_username.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Web.Security;
using DbConnNameSpace;
using UserEfficacyNameSpace;

public class kaoqin_wx_localserver_save : IHttpHandler
{
    protected HttpContext hc;
    protected string openid = "";
    protected string client_server_url = "";
    protected string oa_username = "";
    protected string company_all_name = "";


    public void ProcessRequest(HttpContext context)
    {
        hc = context;

        openid = hc.Request["open_id"] ?? "";
        // Null has already become an empty string, so this is true only when open_id is empty.
        if (openid + "CS" == "CS")
        {
            hc.Response.Write("参数丢失，请重新登录");
            hc.Response.End();
            return;
        }
        // checkCookie returns 0 only after it has written a re-login script, so the response just
        // ends here.
        if (checkCookie() == 0)
        {
            hc.Response.End();
            return;
        }

        string source_username = oa_username;
        string source_address = (hc.Request["get_address"]  + "") ?? "";
        string source_user_lng = (hc.Request["user_longitude"] + "") ?? "";
        string source_user_lat = (hc.Request["user_latitude"] + "") ?? "";

        string source_date, source_gettime, newversion_source, newversion_sign, sign;
        source_date = DateTime.Now.ToString("yyyyMMdd");
        source_gettime = DateTime.Now.ToString("HH");

        // source_username equals oa_username, so the name appears twice, followed by the yyyyMMdd
        // date and the two-digit hour; the signature therefore changes every hour.
        newversion_source = oa_username + source_username + source_date + source_gettime;
        newversion_sign = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(newversion_source, "SHA1").ToLower();
        
        sign = newversion_sign; //保证不刷

        hc.Response.Redirect("/MIS/app_callback/save_kaoqin.aspx?wx_aliyun=1&username="+oa_username+"&phone_sn=" + oa_username + "&page_sn=" + sign + "&get_address=" + HttpUtility.UrlEncode(source_address) + "&user_longitude=" + HttpUtility.UrlEncode(source_user_lng) + "&user_latitude=" + HttpUtility.UrlEncode(source_user_lat));

    }
    int checkCookie()
    {
        int back = 1;

        UserEfficacy user_efficacy = new UserEfficacy();
        int user_efficacy_res = user_efficacy.wx_GetUserEfficacy();

        oa_username = Common.GetCookie("oabusyusername");

        DDCommon dd = new DDCommon();
        string retelIUrl = dd.getReLoginIndex();
        
        // Any non-zero result counts as expired and sends the browser to the re-login page.
        if (user_efficacy_res != 0)
        {
            back = 0;
            hc.Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + retelIUrl + "'</script>");
        }
        return back;
    }

    void getDomainName()
    {
        DbConn Dc = new DbConn();
        string CmdStr = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100204'";
        DataSet ds = Dc.GetDataSet(CmdStr, "urlTable");
        DataTable dt = ds.Tables["urlTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            client_server_url = dt.Rows[0]["info_content_0"].ToString();

            if (!client_server_url.Contains("http://") && !client_server_url.Contains("https://"))
            {
                client_server_url = "http://" + client_server_url;
            }

        }

    }

    /// <summary>
    /// false makes ASP.NET use a new handler instance for each request, which matters because the
    /// fields hold per-request state.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

}
