/*
 * Receives one chat message over HTTP and answers with a plain-text status. Page_Load reads the
 * sender, recipient, device token and message from the request, then checks the sender against the
 * device through the hardware verifier. It URL-decodes the names and content as GB2312 before
 * save_msg runs. save_msg stores the message and marks the recipient as having new messages. If
 * get_send_getui_stat allows it, save_msg also sends a push notice and queues a push-list entry.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;


/// <summary>
/// The page has session access but keeps its per-request values in the fields below, which
/// Page_Load fills before save_msg reads them.
/// </summary>
public class MIS_pc_desk_save_chat_msg : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected string user_username = "";

    protected string user_name = "";

    protected string chat_username = "";

    protected string chat_user_name = "";

    protected string send_msg_content = "";

    /// <summary>
    /// A plain-text form of the message, used only as the push notice text, while send_msg_content
    /// is what gets stored.
    /// </summary>
    protected string send_msg_content_clear_html = "";

    protected string unique_code = "";



    protected void Page_Load(object sender, System.EventArgs e)
    {
        FilterWordNameSpace.FilterWord myFilterWord = new FilterWordNameSpace.FilterWord();

        // "sendname" is the chat partner, so this value becomes the Receive column, not the
        // sender.
        string p_chat_username = myFilterWord.GetFilterWord(Request["sendname"] + "");

        string p_user_username = myFilterWord.GetFilterWord(Request["tokenusername"] + "");

        string p_user_hardware = myFilterWord.GetFilterWord(Request["hardware"] + "");

        unique_code = myFilterWord.GetFilterWord(Request["unique_code"] + "");

        // The content skips the word filter and stays URL-encoded until the non-empty check below
        // decodes it.
        send_msg_content = (Request["send_msg_content"] + "");

        send_msg_content_clear_html = (Request["send_msg_content_clear_html"] + "");

        user_username = p_user_username;

        chat_username = p_chat_username;



        user_name = (Request["user_name"] + "");

        chat_user_name = (Request["chat_user_name"] + "");

        user_name = System.Web.HttpUtility.UrlDecode(user_name, System.Text.Encoding.GetEncoding("GB2312"));

        chat_user_name = System.Web.HttpUtility.UrlDecode(chat_user_name, System.Text.Encoding.GetEncoding("GB2312"));



        // Appending "CS" and comparing to "CS" tests for a non-empty string, treating null as
        // empty. The username and hardware must both be present, and the username can be at most
        // 25 characters.
        if ((p_user_username + "CS" != "CS") && (p_user_hardware + "CS" != "CS") && (p_user_username.Length <= 25))
        {
            VerifyUserHardwareNamespace.VerifyUserHardware myVerifyUserHardware = new VerifyUserHardwareNamespace.VerifyUserHardware();

            int verify_flag = myVerifyUserHardware.GetVerifyUserHardware(p_user_username, p_user_hardware);

            if (verify_flag != 1)
            {
                Response.Write("info_error");

                // Response.End stops the request here, so a failed check never reaches saving.
                Response.End();
            }
        }
        else
        {
            Response.Write("info_error");

            Response.End();
        }



        if (send_msg_content + "CS" != "CS")
        {
            send_msg_content = System.Web.HttpUtility.UrlDecode(send_msg_content, System.Text.Encoding.GetEncoding("GB2312"));

            send_msg_content_clear_html = System.Web.HttpUtility.UrlDecode(send_msg_content_clear_html, System.Text.Encoding.GetEncoding("GB2312"));

        }



        // Content that is empty after decoding ends the request with "send_error" before anything
        // is stored.
        if (send_msg_content + "CS" == "CS")
        {
            Response.Write("send_error");

            Response.End();

        }

        string send_result_flag = save_msg();


        Response.Write(send_result_flag);

    }



    private string save_msg()
    {
        string returnvalue = "send_error";

        // Empty content, or content equal to that exact marker string, reports success without
        // writing anything.
        if (send_msg_content + "CS" == "CS" || send_msg_content + "CS" == "＆￥7￥＆br＆￥6￥＆CS") return "send_sucess";



        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        int send_getui_stat = 0;

        send_getui_stat = get_send_getui_stat();



        int this_readflag = 0;

        // A message sent to oneself is stored as already read (ReadFlag 1).
        if ((user_username + "CS") == (chat_username + "CS"))
        {
            this_readflag = 1;
        }

        // Every occurrence of the first path fragment inside a src attribute is rewritten to the
        // longer form before storing.
        if (send_msg_content.IndexOf("src＆￥1￥＆＆￥12￥＆files＆￥16￥＆") > -1)
        {
            send_msg_content = send_msg_content.Replace("src＆￥1￥＆＆￥12￥＆files＆￥16￥＆", "src＆￥1￥＆＆￥12￥＆＆￥16￥＆files＆￥16￥＆");
        }

        string sql1 = "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('" + SqlEscape(user_username) + "','" + SqlEscape(chat_username) + "','" + SqlEscape(send_msg_content) + "','" + this_readflag + "','" + SqlEscape(unique_code) + "');";

        string sql2 = "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username='" + SqlEscape(chat_username) + "';";



        // The insert and the recipient's flag update go out as one batch, and only a result of 0
        // is reported as "send_sucess".
        int iResult = myconn.ExecSQL(sql1 + sql2);

        if (iResult == 0)
        {
            returnvalue = "send_sucess";

        }



        // The push needs a recipient and a go-ahead from get_send_getui_stat. The notice reads
        // "sender name：plain text".
        if ((chat_username + "CS" != "CS") && (send_getui_stat == 1))
        {
            Send_getuiNamespace.Send_getui send_push_notice = new Send_getuiNamespace.Send_getui();

            string send_push_message = user_name + "：" + send_msg_content_clear_html;

            send_push_notice.send_notice(chat_username, send_push_message);

            send_wx_sms_Namespace.send_wx_sms mysend_wx_sms_Namespace = new send_wx_sms_Namespace.send_wx_sms();

            mysend_wx_sms_Namespace.saveToPushlist("newmsg$@$" + user_name + "发了新的消息", chat_username);
        }

        return returnvalue;

    }



    /// <summary>
    /// Returns 1 when the recipient has all alerts enabled in userinf_app. Otherwise it returns 1
    /// only when the newest read message between the two users is over 60 seconds old, and 0 if
    /// there is none.
    /// </summary>
    private int get_send_getui_stat()
    {
        int retValue = 0;



        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        string strSql = "select id from userinf_app where username='" + SqlEscape(chat_username) + "' and getui_all_alert_flag=1;";



        DataSet ds = myconn.GetDataSet(strSql, "setupTable");



        DataTable mydatatable = ds.Tables["setupTable"];



        if (mydatatable != null && mydatatable.Rows.Count > 0)
        {
            retValue = 1;
        }



        if (retValue == 0)
        {
            string tempsql = "select top 1 DateAndTime from msg where ((send='" + SqlEscape(user_username) + "' and receive='" + SqlEscape(chat_username) + "' and Sender_Flag=0 and meeting_id='both') or (send='" + SqlEscape(chat_username) + "' and receive='" + SqlEscape(user_username) + "' and Receiver_Flag=0 and meeting_id='both')) and ReadFlag=1 order by DateAndTime desc";

            DataSet mymenuds = myconn.GetDataSet(tempsql, "menuTable");

            DataTable mymenutempTable = mymenuds.Tables["menuTable"];



            if (mymenutempTable != null && mymenutempTable.Rows.Count > 0)
            {
                string my_DateAndTime = mymenutempTable.Rows[0]["DateAndTime"].ToString();

                // An empty timestamp becomes the current time, so the gap is about 0 seconds and
                // no push follows.
                if (my_DateAndTime + "CS" == "CS") my_DateAndTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                DateTime myDate = System.Convert.ToDateTime(my_DateAndTime);

                TimeSpan sendTimeSpan = (DateTime.Now - myDate);

                // For example, a last read message 90 seconds old gives 1, while one 30 seconds
                // old keeps 0.
                if (sendTimeSpan.TotalSeconds > 60)
                {
                    retValue = 1;
                }
            }

        }

        return retValue;

    }



    private string SqlEscape(string value)
    {
        // Doubles single quotes for SQL literals: O'Neil becomes O''Neil, and null becomes an
        // empty string.
        return (value ?? "").Replace("'", "''");
    }



    /// <summary>
    /// Left("abcdef", 3) gives "abc", and an empty input gives "".
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";

        if (param.Length > 0)
            result = param.Substring(0, length);
        return result;

    }



    /// <summary>
    /// Right("abcdef", 2) gives "ef", and an empty input gives "".
    /// </summary>
    private string Right(string param, int length)
    {

        string result = "";

        if (param.Length > 0)
            result = param.Substring(param.Length - length, length);

        return result;

    }

}
