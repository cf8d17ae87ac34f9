/*
 * Accepts a request carrying a time-derived code. When the code matches, it decodes the message
 * text and passes it, with the recipient names, to send_dingding_sms.sendmsg, then writes the
 * result back. Check_url accepts the code for the previous, current or next clock hour.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Web.Services;
using send_dingding_sms_Namespace;
public partial class MIS_dingding_oa_dd_send_msg : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string send_code = Request["send_code"] ?? "";
        int check_check = Check_url(send_code);
        // When the code fails, nothing is written here.
        if (check_check == 1)
        {
            string send_content = Request["send_content"] ?? "";
            // Percent signs arrive as _||_; restoring them lets UrlDecode read the GB2312 escapes,
            // so _||_20 becomes %20, a space.
            string send_content1 = send_content.Replace("_||_", "%");
            string send_content11 = System.Web.HttpUtility.UrlDecode(send_content1, System.Text.Encoding.GetEncoding("GB2312"));

            string audit_usernames = Request["audit_usernames"] ?? "";

            string send_result = "0";
            send_result = new send_dingding_sms_Namespace.send_dingding_sms().sendmsg(send_content11, audit_usernames);
            Response.Write(send_result);
        }
    }
    protected int Check_url(string reg)
    {
        //当前时间前一个小时
        string TimeSpan_s = "SECRET_PREFIX" + DateTime.Now.AddHours(-1).ToString("yyyyMMddHH") + "SECRET_SUFFIX";
        // The yyyyMMddHH stamp has ten digits, so each hash changes once per hour.
        string md5_1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(TimeSpan_s, "SHA1").ToLower();
        //当前时间
        string TimeSpan_0 = "SECRET_PREFIX" + DateTime.Now.ToString("yyyyMMddHH") + "SECRET_SUFFIX";
        string md5_0 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(TimeSpan_0, "SHA1").ToLower();
        //当前时间后一个小时
        string TimeSpan_2 = "SECRET_PREFIX" + DateTime.Now.AddHours(1).ToString("yyyyMMddHH") + "SECRET_SUFFIX";
        string md5_2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(TimeSpan_2, "SHA1").ToLower();

        // Hashes are lowercase hex and Equals is case-sensitive, so an uppercase code fails.
        if (reg.Equals(md5_1) || reg.Equals(md5_0) || reg.Equals(md5_2))
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
