/*
 * Records a WeChat attendance check-in by forwarding it to the company's own OA server.
 * ProcessRequest reads the open_id and calls checkOpenid, which looks up the bound OA user, the
 * company and the company's OA site address. Those values are stored in the instance fields.
 * ProcessRequest then sends the user's address and coordinates, with an hourly SHA1 token, to that
 * site's save_kaoqin.aspx and writes the remote reply back to the caller.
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
using System.Net;
using System.Text;
using System.IO;

public class kaoqin_wx_aliyun_save : IHttpHandler {
    protected HttpContext hc;
    protected string openid = "";
    protected string client_server_url = "";
    protected string oa_username = "";
    protected string company_all_name = "";

    public void ProcessRequest(HttpContext context) {
        hc = context;
        openid = hc.Request["open_id"] ?? "";
        // The test is true only when openid is empty; Response.End then stops the request before
        // any lookup.
        if (openid + "CS" == "CS") {
            hc.Response.Write("参数丢失，请重新登录");
            hc.Response.End();
        }
        // Must run after openid is set, because it fills oa_username and client_server_url, which
        // the rest of this method reads.
        checkOpenid();
        string username = oa_username;
        string get_address = hc.Request["get_address"] ?? "";
        string user_longitude = hc.Request["user_longitude"] ?? "";
        string user_latitude = hc.Request["user_latitude"] ?? "";

        string username_th;
        string strDebug, strDebugAfter;
        string strDebugMD5, sJm;
        DateTime der = DateTime.Now;
        strDebug = der.ToString("yyyyMMdd");
        username_th = System.DateTime.Now.ToString("HH");
        strDebugAfter = oa_username + username + strDebug + username_th;
        // Because username equals oa_username, the name appears twice. For user "li" at hour 09,
        // the hashed text is "li" + "li" + the eight-digit date + "09". The token is the lowercase
        // 40-character hex digest and changes every hour.
        strDebugMD5 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(strDebugAfter, "SHA1").ToLower();
        sJm = strDebugMD5;
        string strSRARA = "";
        try {
            string sRangeDate;
            // Only the three location values are URL-encoded; username and phone_sn both carry
            // oa_username as is.
            sRangeDate = client_server_url + "/MIS/app_callback/save_kaoqin.aspx?wx_aliyun=1&username=" + oa_username + "&phone_sn=" + oa_username + "&page_sn=" + sJm + "&get_address=" + HttpUtility.UrlEncode(get_address) + "&user_longitude=" + HttpUtility.UrlEncode(user_longitude) + "&user_latitude=" + HttpUtility.UrlEncode(user_latitude);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sRangeDate);
            request.Method = "GET";
            request.ContentType = "text/html;charset=gb2312";
            // After 3000 ms the call fails with a WebException, which the catch below handles.
            request.Timeout = 3000;
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream myResponseStream = response.GetResponseStream();
            // The reply is decoded with Encoding.Default, the system's ANSI code page.
            StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.Default);
            strSRARA = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();
        } catch (WebException) {
            strSRARA = "无法访问 " + client_server_url;
        }
        hc.Response.Write(strSRARA);
    }
    private void checkOpenid() {

        string openid_sql;
        // Single quotes are doubled before the open id is placed in the SQL text; only rows with
        // status 0 match.
        openid_sql = "select top 1 * from weixin_client where openid='" + openid.Replace("'", "''") + "' and status=0";
        DbconnPriverioNameSpace.DbconnPriverio myDbconn_check_openid = new DbconnPriverioNameSpace.DbconnPriverio();
        DataTable openid_sql_dt;
        openid_sql_dt = myDbconn_check_openid.GetDataSet(openid_sql, "dt").Tables["dt"];
        if (openid_sql_dt.Rows.Count > 0) {
            oa_username = openid_sql_dt.Rows[0]["username"].ToString();
            company_all_name = openid_sql_dt.Rows[0]["company_all_name"].ToString();
            string go2url_sql;
            go2url_sql = "select top 1 go2url,oa_website,over_time FROM customer_go2url WHERE company_name='" + company_all_name.Replace("'", "''") + "'";
            DbconnPriverioNameSpace.DbconnPriverio myDbconn_go2url = new DbconnPriverioNameSpace.DbconnPriverio();
            DataTable dt_go2url;
            dt_go2url = myDbconn_go2url.GetDataSet(go2url_sql, "dt2").Tables["dt2"];
            if (dt_go2url != null && dt_go2url.Rows.Count > 0) {
                string go2url_overtime = dt_go2url.Rows[0]["over_time"].ToString();
                client_server_url = dt_go2url.Rows[0]["oa_website"].ToString().TrimEnd('/');
                if (!client_server_url.Contains("http://") && !client_server_url.Contains("https://")) {
                    client_server_url = "http://" + client_server_url;
                }
            }
        } else {
            // Runs when no active binding exists for this open id.
            Common.HtmEnd("账号验证信息失效，请重新登录");
        }
    }
    public bool IsReusable {
        get {
            // Returns false because the fields hold per-request state.
            return false;
        }
    }
}
