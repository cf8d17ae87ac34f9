/*
 * Handles a notice-sending callback. Page_Load passes send_code to Check_url, which accepts only
 * the lowercase SHA1 of a salted hour stamp for the previous, current or next hour. On a match,
 * send_content is percent-decoded as GB2312 and sent to audit_usernames through
 * Send_getui.send_notice on a task, and the page writes that result, "0" by default, or "timeout".
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Security;

using System.Text;
using System.Threading.Tasks;

public partial class MIS_app_callback_getui_send : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        string sendCode = Request["send_code"] == (null) ? "" : Request["send_code"];
        int code = Check_url(sendCode);
        if (code == 1)
        {
            string sendContent = Request["send_content"] == (null) ? "" : Request["send_content"];
            // Turns each _||_ back into % so UrlDecode sees percent escapes, e.g. _||_D6 becomes
            // %D6.
            string msg = sendContent.Replace("_||_", "%"); ;

         
            string msg_utf8 = System.Web.HttpUtility.UrlDecode(msg, System.Text.Encoding.GetEncoding("GB2312"));

            string auditUserName = Request["audit_usernames"] == (null) ? "" : Request["audit_usernames"];
            string checkstr = "0";

            Task task = new Task(() =>
            {
                checkstr = new Send_getuiNamespace.Send_getui().send_notice(auditUserName, msg_utf8).ToString();
            });

            task.Start();
            // Waits at most 5000 ms; if the send is still running, the reply is timeout instead of
            // its result.
            if (!task.Wait(5 * 1000))
            {
                checkstr = "timeout";
              
            }

            Response.Write(checkstr);
         
        }

    }

    protected int Check_url(string reg)
    {

        // This stamp is the hour before now, so a code made in an adjacent hour still passes.
        string nowTime = "<salt-prefix>" + DateTime.Now.AddHours(-1).ToString("yyyyMMddHH") + "<salt-suffix>";
        //标准加密url
        string nowTime_key = FormsAuthentication.HashPasswordForStoringInConfigFile(nowTime, "SHA1").ToLower();

        //当前时间
        string currentTime = "<salt-prefix>" + DateTime.Now.ToString("yyyyMMddHH") + "<salt-suffix>";
        //标准加密url
        string currentTime_key = FormsAuthentication.HashPasswordForStoringInConfigFile(currentTime, "SHA1").ToLower();

        string pastTime = "<salt-prefix>" + (DateTime.Now.AddHours(1)).ToString("yyyyMMddHH") + "<salt-suffix>";
        //标准加密url
        string pastTime_key = FormsAuthentication.HashPasswordForStoringInConfigFile(pastTime, "SHA1").ToLower();


        // Any other code, including the empty default for a missing parameter, gives 0, and
        // Page_Load then writes nothing.
        if (reg.Equals(nowTime_key) || reg.Equals(currentTime_key) || reg.Equals(pastTime_key))
        {
            return 1;
        }
        else {
            return 0;
        }
 
    }


}
