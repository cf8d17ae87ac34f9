/*
 * Each request to this handler logs the visit, then stores a blacklist entry through SqlKey
 * holding the caller's IP, its first three octets, a looked-up address and the request URL.
 */
using System;
using System.Web;

public class upload : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        SqlKey SK = new SqlKey();
        SK.saveSQLlog("5", "访问了app_callback/upload.ashx黑名单文件", 0);
        string strUrl, new_ip_address, param;
        string warn_ip = Common.GetIp().ToString();
        string warn_ip_segment = "0.0.0";
        string currentIp = warn_ip;
        string[] ips = currentIp.Split('.');
        if (ips.Length > 3)
        {
            warn_ip_segment = ips[0] + "." + ips[1] + "." + ips[2];
        }

        new_ip_address = SK.get_ip_address(warn_ip);
        strUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
        param = "[.NET]自动增加黑名单IP封锁：" + warn_ip + "，URL：" + strUrl + "，攻击参数：";
        SK.add_mis_black_list("0", warn_ip, warn_ip_segment, new_ip_address, param);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
