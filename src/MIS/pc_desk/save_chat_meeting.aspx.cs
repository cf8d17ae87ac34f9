/*
 * Saves one chat message posted to a meeting and writes a status string as the response. Page_Load
 * reads the request fields, filters some of them, checks the token user name and hardware value,
 * and URL-decodes the text as GB2312 before it calls save_msg. save_msg runs one batch that
 * inserts the message, marks the meeting unread for the other members and marks it read for the
 * sender. Before that batch runs, get_send_getui_stat decides whether push and pushlist notices go
 * out.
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
using System.Data.SqlClient;

public partial class MIS_pc_desk_save_chat_meeting : System.Web.UI.Page
{
    /// <summary>
    /// These fields carry request values from Page_Load to save_msg and get_send_getui_stat, so
    /// Page_Load must set them first.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string meeting_id = "";
    protected string meeting_name = "";
    protected string chat_username = "";
    protected string send_msg_content = "";
    protected string send_msg_content_clear_html = "";
    protected string unique_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {


        FilterWordNameSpace.FilterWord objNameSN2 = new FilterWordNameSpace.FilterWord();
        // Appending "" turns a missing parameter (null) into an empty string before it is
        // filtered.
        String send_voice = objNameSN2.GetFilterWord((Request["sendname"] + "") + "");
        String tokenusername = objNameSN2.GetFilterWord((Request["tokenusername"] + "") + "");
        String hardware = objNameSN2.GetFilterWord((Request["hardware"] + "") + "");
        unique_code = objNameSN2.GetFilterWord((Request["unique_code"] + "") + "");

        meeting_id = (objNameSN2.GetFilterWord(Request["meeting_id"]) + "") + "";

        meeting_name = (Request["meeting_name"] + "") + "";
        send_msg_content = (Request["send_msg_content"] + "") + "";
        send_msg_content_clear_html = (Request["send_msg_content_clear_html"] + "") + "";

        user_username = tokenusername;
        chat_username = send_voice;
        user_name = (Request["user_name"] + "") + "";
        // The user name and meeting name arrive URL-encoded in GB2312, not UTF-8.
        user_name = HttpUtility.UrlDecode(user_name, System.Text.Encoding.GetEncoding("GB2312"));
        meeting_name = HttpUtility.UrlDecode(meeting_name, System.Text.Encoding.GetEncoding("GB2312"));

        VerifyUserHardwareNamespace.VerifyUserHardware objVerifyUserHardware;
        int iverifyflag;
        // The test x + "CS" != "CS" is true only for a non-empty x. A 26-character token user name
        // therefore gets info_error without any verification call.
        if (((((tokenusername) + "CS") != "CS") && ((((hardware) + "CS") != "CS") && (((tokenusername).Length <= 25))))) {
            objVerifyUserHardware = new VerifyUserHardwareNamespace.VerifyUserHardware();
            iverifyflag = objVerifyUserHardware.GetVerifyUserHardware(tokenusername, hardware);
            // Only a verification result of exactly 1 lets the request continue.
            if ((iverifyflag != 1)) {
                Response.Write("info_error");
                Response.End();
            }
        } else {
            Response.Write("info_error");
            Response.End();
        }
        // Response.End stops the page here, so save_msg never runs with empty content.
        if ((((send_msg_content) + "CS") == "CS")) {
            Response.Write("content_error:" + send_msg_content);
            Response.End();
        } else {
            // Decoding happens only after the raw value has passed the emptiness check.
            send_msg_content = HttpUtility.UrlDecode(send_msg_content, System.Text.Encoding.GetEncoding("GB2312"));
            send_msg_content_clear_html = HttpUtility.UrlDecode(send_msg_content_clear_html, System.Text.Encoding.GetEncoding("GB2312"));
        }

        string svaeFlag = save_msg();

        Response.Write(svaeFlag);

    }
   
    /// <summary>
    /// Returns "send_sucess" without touching the database for empty content or for one exact
    /// marker value. Otherwise it returns "save_error" unless ExecSQL returns 0.
    /// </summary>
    private string save_msg() {

        string returnstr = "save_error";
        if ((((send_msg_content) + "CS") == "CS")) {
            returnstr = "send_sucess";
        } else if ((((send_msg_content) + "CS") == "\uFF06\uFFE57\uFFE5\uFF06br\uFF06\uFFE56\uFFE5\uFF06CS")) {
            returnstr = "send_sucess";
        } else {

            DbConnNameSpace.DbConn objnamesn11 = new DbConnNameSpace.DbConn();
            // Wrapping the sender in commas turns "alice" into ",alice,". The value goes into all
            // three reader columns, so the sender counts as having read the message.
            String user_read_flag = "," + user_username + ",";
            // Every occurrence of this marker sequence in the content is replaced by the longer
            // sequence before saving.
            if (send_msg_content.IndexOf("src\uFF06\uFFE51\uFFE5\uFF06\uFF06\uFFE512\uFFE5\uFF06files\uFF06\uFFE516\uFFE5\uFF06") > -1) {
                send_msg_content = send_msg_content.Replace("src\uFF06\uFFE51\uFFE5\uFF06\uFF06\uFFE512\uFFE5\uFF06files\uFF06\uFFE516\uFFE5\uFF06", "src\uFF06\uFFE51\uFFE5\uFF06\uFF06\uFFE512\uFFE5\uFF06\uFF06\uFFE516\uFFE5\uFF06files\uFF06\uFFE516\uFFE5\uFF06");
            }
            string sql = (("insert into msg (meeting_id,Send,content,DateAndTime,meeting_PC_reader,meeting_WEB_reader,meeting_APP_reader,unique_code) values ('" + SqlQuote(meeting_id) + "','" + SqlQuote(user_username) + "','" + SqlQuote(send_msg_content) + "',") + "getdate()") + ",'" + SqlQuote(user_read_flag) + "','" + SqlQuote(user_read_flag) + "','" + SqlQuote(user_read_flag) + "','" + SqlQuote(unique_code) + "');";
            // This resets the read flags for every member of the meeting except the sender.
            string sql1 = "update multi_meeting set read_flag=0,PCReadFlag=0,APPReadFlag=0 where meeting_id='" + SqlQuote(meeting_id) + "' and username<>'" + SqlQuote(user_username) + "';";
            string sql2 = "update multi_meeting set read_flag=1,PCReadFlag=1,APPReadFlag=1,last_read_time=getdate() where meeting_id='" + SqlQuote(meeting_id) + "' and username='" + SqlQuote(user_username) + "';";
            // The check runs before the insert, so it compares against the previous message's time
            // and not this one's.
            int push_stat = get_send_getui_stat();
            if (push_stat == 1) {
                // Turns an '@'-separated recipient list into a comma list and trims one leading
                // and one trailing comma. For example, "@bob@carol@" becomes ",bob,carol," and
                // then "bob,carol".
                string sendername1 = chat_username.Replace("@", ",");
                if ((Left(sendername1, 1) == ",")) {
                    sendername1 = Right(sendername1, (sendername1.Length - 1));
                }
                if ((Right(sendername1, 1) == ",")) {
                    sendername1 = Left(sendername1, (sendername1.Length - 1));
                }
                string wx_pushlist = sendername1;

                Send_getuiNamespace.Send_getui objnamesngetui11 = new Send_getuiNamespace.Send_getui();
                // The push text joins meeting name, sender name and the HTML-free content with
                // full-width colons.
                String push_content = meeting_name + "：" + user_name + "：" + send_msg_content_clear_html;
                objnamesngetui11.send_notice(sendername1, push_content);

                send_wx_sms_Namespace.send_wx_sms sendwechat = new send_wx_sms_Namespace.send_wx_sms();

                //send wechat sms
                sendwechat.saveToPushlist("newmsg$@$" + user_name + "发了新的消息", wx_pushlist);

            }
            // All three statements go in one call; only a return value of 0 counts as success.
            int iexec = objnamesn11.ExecSQL((sql + sql1) + sql2);

            if (0 == iexec) {
                returnstr = "send_sucess";
            }
        }
        return returnstr;
    }

    /// <summary>
    /// Returns 1 only when userinf_app has rows, the meeting already has a message, and the newest
    /// one is more than 60 seconds old. A message 90 seconds ago gives 1; one 30 seconds ago or no
    /// message at all gives 0.
    /// </summary>
    private int get_send_getui_stat() {

        int i_push_stat = 0;
        DbConnNameSpace.DbConn objnamesn11 = new DbConnNameSpace.DbConn();

        string strGet = "select id from userinf_app";
        DataSet dsPushuser = objnamesn11.GetDataSet(strGet, "setupTable");
        DataTable dtPushuser = dsPushuser.Tables["setupTable"];
        if (((dtPushuser) != null) && (dtPushuser.Rows.Count > 0)) {
            string str_get = "select top 1 DateAndTime from msg where meeting_id='" + SqlQuote(meeting_id) + "' order by DateAndTime desc";
            DataSet ds1 = objnamesn11.GetDataSet(str_get, "menuTable");
            DataTable dt1 = ds1.Tables["menuTable"];
            if (((dt1) != null) && (dt1.Rows.Count > 0)) {
                string last_DateAndTime = dt1.Rows[0]["DateAndTime"].ToString();
                // An empty time is replaced with now, so the difference is about 0 and no push is
                // sent.
                if ((((last_DateAndTime) + "CS") == "CS")) {
                    last_DateAndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                DateTime dt_last_DateAndTime = System.Convert.ToDateTime(last_DateAndTime);
                double diff_seconds = (System.DateTime.Now - dt_last_DateAndTime).TotalSeconds;

                if ((diff_seconds > 60)) {
                    i_push_stat = 1;

                }
            }
        }
        return i_push_stat;
    }

    /// <summary>
    /// Maps null to "" and doubles single quotes, so O'Neil becomes O''Neil inside the quoted
    /// literal.
    /// </summary>
    private string SqlQuote(string value) {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Returns "" for an empty string and otherwise the first length characters. save_msg passes
    /// either 1 or Length - 1.
    /// </summary>
    private string Left(string param, int length) {
        string result = "";
        if (param.Length > 0) {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Returns "" for an empty string and otherwise the last length characters, taken from index
    /// Length - length.
    /// </summary>
    private string Right(string param, int length) {
        string result = "";
        if (param.Length > 0) {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
