/*
 * Calls QiyeWeixinHelper.sendmsg with two fixed strings and writes its returned text, or the
 * exception message if it throws, to the HTTP response.
 */
using System;
using System.Web;
using System.Web.SessionState;
using QiyeWeixinHelperNameSpace;

public class sendmsg : IHttpHandler
{
    public void ProcessRequest(HttpContext context) {
        string returnText = "";
        try
        {
            returnText = new QiyeWeixinHelper().sendmsg("测试企业微信提醒", "SampleUser");
        }
        catch (Exception ex)
        {
            context.Response.Write(ex.Message);
        }
        // Also runs after an exception, when returnText is still empty.
        context.Response.Write("\r\n" + returnText);
    }

    public bool IsReusable
    {
        get
        {
            // ASP.NET does not reuse this handler instance for later requests.
            return false;
        }
    }
}
