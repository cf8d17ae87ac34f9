/*
 * Writes small script blocks into the current HTTP response that show a browser alert, then either
 * go back in history, redirect to a URL, or do nothing more. Each method skips the write when the
 * message is null or empty. Each one passes its text through JavaScriptStringEncode before placing
 * it inside single-quoted script strings. The methods that call Response.End stop the response
 * there, so no later page output reaches the browser.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Net.Mail;
using System.Security.Cryptography;

namespace HtmEndNameSpace
{
    public class HtmEnd
    {

        public void GetHtmEnd(string info)
        {
            if (info + "CS" != "CS")
            {
                HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('" + HttpUtility.JavaScriptStringEncode(info) + "');history.back();</script>");
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Unlike the other methods, this one leaves the response open, so the page keeps rendering
        /// after the alert script.
        /// </summary>
        public void GetAlert(string info)
        {
            if (info + "CS" != "CS")
            {
                HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('" + HttpUtility.JavaScriptStringEncode(info) + "');</script>");
            }
        }
        public void GetAlertEnd(string info)
        {
            if (info + "CS" != "CS")
            {
                HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('" + HttpUtility.JavaScriptStringEncode(info) + "');</script>");
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// 弹出报警模块并转向指定的模块
        /// </summary>
        /// <param name="info">报警信息</param>
        /// <param name="url">转向的模块名称</param>
        public void GetAlertUrl(string info,string url)
        {
            // Only info is checked, so an empty message also skips the redirect even when url is
            // set.
            if (info + "CS" != "CS")
            {
                HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('" + HttpUtility.JavaScriptStringEncode(info) + "');window.location.href ='"+HttpUtility.JavaScriptStringEncode(url)+"';</script>");
                HttpContext.Current.Response.End();
            }
        }
    }

}
