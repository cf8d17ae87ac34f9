/*
 * Saves a reply that the mobile app posts against a CRM visit record, then notifies the people the
 * reply is forwarded to. Page_Load rejects requests missing any of its four required values and
 * validates the page serial through check_pagesn. It then loads the caller's profile into the
 * protected fields with get_user_info before calling save_content, because save_content and
 * get_client_trace_view_popedom read those fields. save_content decodes the request values, checks
 * access, and builds and deduplicates the recipient and forward lists. It writes the reply, the
 * record update and an optional browse-log delete in one batch and, only if that batch reports no
 * error, sends mail, push and browse-log updates and writes an action-log row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Text;

public partial class MIS_app_callback_save_crm_client_trace_follow_up_feedback : System.Web.UI.Page
{
    /// <summary>
    /// Set from the request in Page_Load. It is used in the access query, as
    /// last_feedback_username, and to drop the caller from the mail and push recipient lists.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// This default stays when no profile row is found or the column comes back empty, so the
    /// position patterns in get_client_trace_view_popedom never receive an empty code.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";

    protected void Page_Load(object sender, EventArgs e)
    { 
        //检测参数-from app-s
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string rId = Request["rId"];
        user_username = username;
        // Appending "CS" and comparing to "CS" is true for both null and "", so a missing or empty
        // value ends the request with info_error before any database work. For example, with
        // phone_sn absent, null + "CS" is "CS".
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || rId + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }
        ////////////////验证
        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn_p = new CheckAppPagesnNamespace.CheckAppPagesn();//建立验证对像
        // A result of 1 means the serial passed. Any other value writes check_error and saves
        // nothing.
        int check_int = CheckAppPagesn_p.check_pagesn(username, phone_sn, page_sn);//调用验证函数，1为通过验证
        if (check_int == 1)
        {
            // This must come before save_content, which copies user_name and user_dept into the
            // stored reply and uses the position codes in the access check.
            get_user_info(username);

            string client_notify_result = "";//保存结果
            client_notify_result = save_content(username);
            // save_content returns a single JSON object, so the response body is, for example,
            // [{"exe_result":"0"}] or [{"exe_result":"error"}].
            Response.Write("[" + client_notify_result + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string save_content(string username)
    {
        string my_result = "";
        FilterWordNameSpace.FilterWord FilterWord_p = new FilterWordNameSpace.FilterWord();
        DbConnNameSpace.DbConn dbconn_p = new DbConnNameSpace.DbConn();
        HtmEndNameSpace.HtmEnd endhtm = new HtmEndNameSpace.HtmEnd();//实例化类
        ClearHttpNameSpace.ClearHttp chp = new ClearHttpNameSpace.ClearHttp();
        ClearHtmlNamespace.ClearHtml chl = new ClearHtmlNamespace.ClearHtml();
        HtmlToNtextNameSpace.HtmlToNtext httonext = new HtmlToNtextNameSpace.HtmlToNtext();

        //参数定义
        string r_state = Request["r_state"].ToString();//拜访记录状态
        if (r_state + "CS" != "CS")
        {
            // The app sends "%" as "_||_", which is restored before URL decoding. For example,
            // "a_||_2Cb" becomes "a%2Cb" and then "a,b". The same two steps are applied to every
            // decoded request value below.
            r_state = r_state.Replace("_||_", "%");
            r_state = HttpUtility.UrlDecode(r_state, Encoding.UTF8);
        }
        // A state of 1 closes the record. It adds the closing note, deletes every browse-log row
        // for the record, and changes the mail and push wording. Any other number is stored as
        // record_status as a normal reply.
        int r_int_state = Convert.ToInt32(r_state);
        string rId = Request["rId"];//客户编号
        if (rId + "CS" != "CS")
        {
            rId = rId.Replace("_||_", "%");
            rId = HttpUtility.UrlDecode(rId, Encoding.UTF8);
        }
        // The caller may save if it holds that popedom code or passes the record-level view check.
        // Otherwise the error object is returned and nothing is written or sent.
        if (new UserPopedomNameSpace.UserPopedom().AppGet_userpopedom(username, "19.101724") < 1 && get_client_trace_view_popedom(rId) != 1)
        {
            return "{\"exe_result\":\"error\"}";
        }
        string record_innerid = Request["record_innerid"];//拜访编号
        if (record_innerid + "CS" != "CS")
        {
            record_innerid = record_innerid.Replace("_||_", "%");
            record_innerid = HttpUtility.UrlDecode(record_innerid, Encoding.UTF8);
        }
        // Unlike the other values, this is read only from the posted form. It is used only in the
        // mail title, the mail body and the push text.
        string client_name = Request.Form["client_name"];//客户名称
        if (client_name + "CS" != "CS")
        {
            client_name = client_name.Replace("_||_", "%");
            client_name = HttpUtility.UrlDecode(client_name, Encoding.UTF8);
        }
        string scm_feedback_source_id = rId;
        string scm_feedback_source_sort = "CDM客户信息交互";
        string scm_feedback_feedbackor = user_name;
        string scm_feedback_feedback_dept = user_dept;
        // REMOTE_ADDR is used when the HTTP_VIA header is absent; otherwise Common.GetIP()
        // supplies the address.
        string scm_feedback_feedback_user_ip = Request.ServerVariables["HTTP_VIA"] == null ? Request.ServerVariables["REMOTE_ADDR"].ToString() : Common.GetIP();
        // One timestamp string is shared by feedback_time and last_feedback_time, so the reply row
        // and the record's last-reply fields match exactly.
        string scm_feedback_feedback_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string scm_feedback_feedback_content = Request["feedback_content"].ToString(); ;//回复内容
        if (scm_feedback_feedback_content + "CS" != "CS")
        {
            scm_feedback_feedback_content = scm_feedback_feedback_content.Replace("_||_", "%");
            scm_feedback_feedback_content = HttpUtility.UrlDecode(scm_feedback_feedback_content, Encoding.UTF8);
        }
        // Both branches strip HTTP content with GetClearHttp. Only a closing reply also gets the
        // caller's name and a closing note appended.
        if (r_int_state == 1)//结案时回复
        {
            scm_feedback_feedback_content = chp.GetClearHttp(scm_feedback_feedback_content);//清除HTTP
            scm_feedback_feedback_content = scm_feedback_feedback_content + "(" + user_name + "结案本拜访记录)";
        }
        else//正常回复
        {
            scm_feedback_feedback_content = chp.GetClearHttp(scm_feedback_feedback_content);//清除HTTP
        }
        string popedom_username = Request["popedom_username"];//标签授权用户账号添加用户列表
        if (popedom_username + "CS" != "CS")
        {
            popedom_username = popedom_username.Replace("_||_", "%");
            popedom_username = HttpUtility.UrlDecode(popedom_username, Encoding.UTF8);
        }
        string popedom_name = Request["popedom_name"];
        if (popedom_name + "CS" != "CS")
        {
            popedom_name = popedom_name.Replace("_||_", "%");
            popedom_name = HttpUtility.UrlDecode(popedom_name, Encoding.UTF8);
        }
        string zf_username_old = Request["zf_username_old"];
        if (zf_username_old + "CS" != "CS")
        {
            zf_username_old = zf_username_old.Replace("_||_", "%");
            zf_username_old = HttpUtility.UrlDecode(zf_username_old, Encoding.UTF8);
        }
        string zf_name_old = Request["zf_name_old"];
        if (zf_name_old + "CS" != "CS")
        {
            zf_name_old = zf_name_old.Replace("_||_", "%");
            zf_name_old = HttpUtility.UrlDecode(zf_name_old, Encoding.UTF8);
        }
        string send_username = Request["send_username"];
        if (send_username + "CS" != "CS")
        {
            send_username = send_username.Replace("_||_", "%");
            send_username = HttpUtility.UrlDecode(send_username, Encoding.UTF8);
        }
        string send_user = Request["send_user"];
        if (send_user + "CS" != "CS")
        {
            send_user = send_user.Replace("_||_", "%");
            send_user = HttpUtility.UrlDecode(send_user, Encoding.UTF8);
        }
        string rUsername = Request["rUsername"];
        if (rUsername + "CS" != "CS")
        {
            rUsername = rUsername.Replace("_||_", "%");
            rUsername = HttpUtility.UrlDecode(rUsername, Encoding.UTF8);
        }
        string rUser = Request["rUser"];
        if (rUser + "CS" != "CS")
        {
            rUser = rUser.Replace("_||_", "%");
            rUser = HttpUtility.UrlDecode(rUser, Encoding.UTF8);
        }
        // When the record owner differs from the caller, the owner is put first in both lists. For
        // example, rUsername "li" and send_username "wang" give ",li,wang". The ",," replace only
        // removes the doubled comma left when send_username was empty. The "CS" suffix makes a
        // null rUsername equal an empty caller name.
        if (rUsername + "CS" != user_username + "CS")
        {
            send_username = "," + rUsername + "," + send_username;
            send_user = rUser + "、" + send_user;
            send_username = send_username.Replace(",,", ",");
        }
        // Users granted label access are also put at the front of the send lists, ahead of the
        // owner if the owner was added.
        if (popedom_username + "CS" != "CS")
        {
            send_username = popedom_username + "," + send_username;
            send_user = popedom_name + "、" + send_user;
            send_username = send_username.Replace(",,", ",");
        }
        // The forward lists start as the send lists. When earlier forward lists exist, the old
        // entries are kept in front, so the record keeps everyone it was ever forwarded to.
        string zf_username = send_username;
        string zf_name = send_user;
        if (zf_username_old + "CS" != "CS")
        {
            zf_username = zf_username_old + "," + send_username;
            zf_name = zf_name_old + "、" + send_user;
            zf_username = zf_username.Replace(",,", ",");
        }

        // This keeps the first copy of each name and drops empty entries. For example,
        // ",li,wang,li" splits into "", "li", "wang", "li". The "" entry is skipped because ",,"
        // is found in ",,". Then "li" is added, "wang" is added, and the second "li" is found in
        // ",li,wang," and skipped, giving "li,wang".
        if (send_username + "CS" != "CS")
        {
            string send_username_all = "";//重新组合一个send_username
            string[] sState = send_username.Split(',');
            for (int i = 0; i < sState.Length; i++)
            {
                string tmp = "," + send_username_all + ",";
                if (tmp.IndexOf("," + sState[i] + ",") <= -1)
                {
                    send_username_all = send_username_all + "," + sState[i];
                    // Each append adds a leading separator, which is trimmed at once. Because of
                    // this, the working list never starts or ends with a comma between iterations.
                    if (send_username_all + "CS" != "CS" && Left(send_username_all, 1) == ",")
                    {
                        send_username_all = Right(send_username_all, send_username_all.Length - 1);
                    }
                    if (send_username_all + "CS" != "CS" && Right(send_username_all, 1) == ",")
                    {
                        send_username_all = Left(send_username_all, send_username_all.Length - 1);
                    }
                }
            }
            send_username = send_username_all;
        }
        // The display names get the same deduplication, split on "、" instead of commas.
        if (send_user + "CS" != "CS")
        {
            string send_user_all = "";
            string[] sState = send_user.Split('、');
            for (int i = 0; i < sState.Length; i++)
            {
                string tmp = "、" + send_user_all + "、";
                if (tmp.IndexOf("、" + sState[i] + "、") <= -1)
                {
                    send_user_all = send_user_all + "、" + sState[i];
                    if (send_user_all + "CS" != "CS" && Left(send_user_all, 1) == "、")
                    {
                        send_user_all = Right(send_user_all, send_user_all.Length - 1);
                    }
                    if (send_user_all + "CS" != "CS" && Right(send_user_all, 1) == "、")
                    {
                        send_user_all = Left(send_user_all, send_user_all.Length - 1);
                    }
                }
            }
            send_user = send_user_all;
        }

        if (zf_username + "CS" != "CS")
        {
            string zf_username_all = "";
            string[] sState = zf_username.Split(',');
            for (int i = 0; i < sState.Length; i++)
            {
                string tmp = "," + zf_username_all + ",";
                if (tmp.IndexOf("," + sState[i] + ",") <= -1)
                {
                    zf_username_all = zf_username_all + "," + sState[i];
                    if (zf_username_all + "CS" != "CS" && Left(zf_username_all, 1) == ",")
                    {
                        zf_username_all = Right(zf_username_all, zf_username_all.Length - 1);
                    }
                    if (zf_username_all + "CS" != "CS" && Right(zf_username_all, 1) == ",")
                    {
                        zf_username_all = Left(zf_username_all, zf_username_all.Length - 1);
                    }
                }
            }
            // The stored forward usernames are wrapped as ",a,b,". This lets
            // get_client_trace_view_popedom match a user with the pattern '%,user,%', including
            // the first and last names. The send lists and zf_name are not wrapped.
            zf_username_all = "," + zf_username_all + ",";
            zf_username = zf_username_all;
        }
        if (zf_name + "CS" != "CS")
        {
            string zf_name_all = "";
            string[] sState = zf_name.Split('、');
            for (int i = 0; i < sState.Length; i++)
            {
                string tmp = "、" + zf_name_all + "、";
                if (tmp.IndexOf("、" + sState[i] + "、") <= -1)
                {
                    zf_name_all = zf_name_all + "、" + sState[i];
                    if (zf_name_all + "CS" != "CS" && Left(zf_name_all, 1) == "、")
                    {
                        zf_name_all = Right(zf_name_all, zf_name_all.Length - 1);
                    }
                    if (zf_name_all + "CS" != "CS" && Right(zf_name_all, 1) == "、")
                    {
                        zf_name_all = Left(zf_name_all, zf_name_all.Length - 1);
                    }
                }
            }
            zf_name = zf_name_all;
        }
        if (send_user + "CS" != "CS")
        {
            // The forward note is added in HTML before the GetNtext conversion. The mail body
            // later turns the stored text back with GetHtml.
            scm_feedback_feedback_content = scm_feedback_feedback_content + "<br><br><font color=gray>（本回复由APP转发至：" + send_user + "）</font>";
        }
        scm_feedback_feedback_content = httonext.GetNtext(scm_feedback_feedback_content);
        ////针对拜访记录回复的扩展
        string get_scm_feedback_sql = "insert into scm_feedback (source_sort,source_id,feedbackor,feedback_dept,feedback_user_IP,feedback_time,feedback_content) values ('" + scm_feedback_source_sort + "','" + SqlText(scm_feedback_source_id) + "','" + SqlText(scm_feedback_feedbackor) + "','" + SqlText(scm_feedback_feedback_dept) + "','" + SqlText(scm_feedback_feedback_user_ip) + "','" + scm_feedback_feedback_time + "','" + SqlText(scm_feedback_feedback_content) + "');";
        string get_crm_records_sql = "";
        // The record is matched on both record_innerid and rid. It gets the merged forward lists,
        // the new status, and a copy of the stored reply with the caller as last replier.
        get_crm_records_sql = "update CRM_records set zf_username='" + SqlText(zf_username) + "',zf_name='" + SqlText(zf_name) + "',record_status='" + r_int_state + "',last_feedback_content='" + SqlText(scm_feedback_feedback_content) + "',last_feedback_username='" + SqlText(user_username) + "',last_feedback_user='" + SqlText(user_name) + "',last_feedback_time='" + scm_feedback_feedback_time + "' where record_innerid='" + SqlText(record_innerid) + "' and rid='" + SqlText(rId) + "';";
        string get_crm_file_brower_log = "";//结案时清空浏览记录
        // Closing a record empties its whole browse log in the same batch as the insert and
        // update.
        if (r_int_state == 1)
        {
            get_crm_file_brower_log = "delete from crm_file_brower_log where file_id='" + SqlText(record_innerid) + "';";
        }
        // The insert, update and optional delete are concatenated and run in one ExecSQL call.
        // Only a return of 0 leads to notifications and the action log; any other value returns
        // the error object.
        int my_num = dbconn_p.ExecSQL(get_scm_feedback_sql + get_crm_records_sql + get_crm_file_brower_log);
        if (my_num == 0)//SQL执行没有错误
        {
            Send_in_mailNamespace.Send_in_mail SendMail_p = new Send_in_mailNamespace.Send_in_mail();//是否自动发送站内信，是否发送邮件
            Send_getuiNamespace.Send_getui SendGetuiP = new Send_getuiNamespace.Send_getui();//是否自动发送APP消息
            Save_app_messageNamespace.Save_app_message SaveAppMessagep = new Save_app_messageNamespace.Save_app_message();//是否自动保存app消息
            AllAroundinfoNameSpace.AllAroundinfo Aaf = new AllAroundinfoNameSpace.AllAroundinfo();//发件邮箱
            // The name returned here is appended after "@" to every mail recipient below.
            string sender_name = Aaf.Get_allaroundinfo(100022, 0);//系统设置邮件发送人姓名
            string recipient_name = send_username;
            // Mail and the push-list entry are sent only when at least one send username remains
            // after deduplication.
            if (send_username + "CS" != "CS")//取客户经理的收件人姓名
            {
                if (recipient_name + "CS" != "CS" && Left(recipient_name, 1) == ",")
                {
                    recipient_name = Right(recipient_name, recipient_name.Length - 1);
                }
                if (recipient_name + "CS" != "CS" && Right(recipient_name, 1) == ",")
                {
                    recipient_name = Left(recipient_name, recipient_name.Length - 1);
                }
                recipient_name = recipient_name.Replace(",,", ",");
                // The caller is removed from the mail recipients. For example, with recipients
                // "li,me,wang" and caller "me", "li,me,wang," becomes "li,wang," and then
                // "li,wang" after trimming.
                string recipient_name_sms = recipient_name + ",";//重新取得收件人未进行替换的
                recipient_name_sms = recipient_name_sms.Replace(user_username + ",", "");
                if (recipient_name_sms + "CS" != "CS" && Left(recipient_name_sms, 1) == ",")
                {
                    recipient_name_sms = Right(recipient_name_sms, recipient_name_sms.Length - 1);
                }
                if (recipient_name_sms + "CS" != "CS" && Right(recipient_name_sms, 1) == ",")
                {
                    recipient_name_sms = Left(recipient_name_sms, recipient_name_sms.Length - 1);
                }
                string recipient_name_sms_1 = recipient_name_sms + ",";
                // Each recipient gets the sender suffix. For example, "li,wang" becomes
                // "li@S,wang@S,", where S is sender_name. The trailing comma stays.
                string recipient_name_s = recipient_name_sms_1.Replace(",", "@" + sender_name + ",");
                string title_in_mail = "";//邮件标题
                if (r_int_state == 1)
                {
                    title_in_mail = client_name + "的拜访记录已结案！";
                }
                else
                {
                    title_in_mail = client_name + "的最新拜访记录回复！";
                }
                // The client name and record number are HTML-encoded, and the record number is
                // also URL-encoded in the link. The stored reply is converted back with GetHtml
                // and stripped of HTTP again.
                string content_in_mail = user_name + "于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 对" + HttpUtility.HtmlEncode(client_name) + "的拜访记录进行了回复！<br><br>客户名称：" + HttpUtility.HtmlEncode(client_name) + "，拜访编号 ：<a href=\"/mis/crm/client_trace_follow_up_feedback.aspx?record_innerid=" + HttpUtility.HtmlEncode(HttpUtility.UrlEncode(record_innerid)) + "\" target=\"_blank\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + HttpUtility.HtmlEncode(record_innerid) + "</span></a><br>回复内容：<br>" + httonext.GetHtml(chp.GetClearHttp(scm_feedback_feedback_content)) + "<br><br><P align=right>点晴MIS系统管理员<br>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本信息为点晴MIS系统自动生成，请勿回复！</b></font></P>";
                SendMail_p.Send_mail(recipient_name_s, title_in_mail, content_in_mail);//发送站内信，发送邮件
                //企业微信提醒
                send_wx_sms_Namespace.send_wx_sms wxSms = new send_wx_sms_Namespace.send_wx_sms();
                // The title is prefixed with "client_mgn$@$". recipient_name here still includes
                // the caller, because only recipient_name_sms had the caller removed.
                wxSms.saveToPushlist("client_mgn$@$"+title_in_mail, recipient_name);
            }
            // recipient_name is non-empty only when send_username was non-empty, so the push and
            // browse-log steps run under the same condition as the mail.
            if (recipient_name + "CS" != "CS")//APP消息推送
            {
                string message_id = get_messageid(scm_feedback_source_id);//获取刚进入scm_feedback表中的feedback_id
                string recipient_name_temp = recipient_name + ",";
                // The caller is removed from the push recipients in the same way as for mail. The
                // result is written back to recipient_name, which the browse-log steps below then
                // use.
                recipient_name_temp = recipient_name_temp.Replace(user_username + ",", "");
                if (recipient_name_temp + "CS" != "CS" && Left(recipient_name_temp, 1) == ",")
                {
                    recipient_name_temp = Right(recipient_name_temp, recipient_name_temp.Length - 1);
                }
                if (recipient_name_temp + "CS" != "CS" && Right(recipient_name_temp, 1) == ",")
                {
                    recipient_name_temp = Left(recipient_name_temp, recipient_name_temp.Length - 1);
                }
                recipient_name = recipient_name_temp;
                if (recipient_name + "CS" != "CS" && Left(recipient_name, 1) == ",")
                {
                    recipient_name = Right(recipient_name, recipient_name.Length - 1);
                }
                if (recipient_name + "CS" != "CS" && Right(recipient_name, 1) == ",")
                {
                    recipient_name = Left(recipient_name, recipient_name.Length - 1);
                }
                recipient_name = recipient_name.Replace(",,", ",");
                string content_in_app = "";//APP消息内容
                if (r_int_state == 1)
                {
                    content_in_app = client_name + "的拜访记录已结案！";
                }
                else
                {
                    content_in_app = client_name + "的拜访记录已有新的回复！";
                }
                SendGetuiP.send_notice(recipient_name, content_in_app);//发送APP消息
                //下面是消息的浏览记录生成及更改
                string r_recipient_name = SqlText(recipient_name).Replace(",", "' or username='");
                string get_sql_crm_file_brower_log = "";
                // On closing, all browse-log rows for the record are deleted. Otherwise only the
                // caller's rows and the recipients' rows are deleted.
                if (r_int_state == 1)//关了拜访记录，清除浏览记录
                {
                    get_sql_crm_file_brower_log = "delete from crm_file_brower_log where file_id='" + SqlText(record_innerid) + "';";
                }
                else
                {
                    get_sql_crm_file_brower_log = "delete from crm_file_brower_log where file_id='" + SqlText(record_innerid) + "' and (username='" + SqlText(user_username) + "' or username='" + r_recipient_name + "');";//清除已有浏览记录
                }
                dbconn_p.ExecSQL(get_sql_crm_file_brower_log);
                // New browse-log entries are created for the recipients only while the record
                // stays open, so a closed record has no browse-log rows after this.
                if (r_int_state != 1)//还在跟进的拜访记录，要提醒
                {
                    SaveAppMessagep.Insert_crm_file_brower_log("follow_up_feedback", record_innerid, recipient_name);
                }
            }
            //记录分析记录
            string put_ip = Request.ServerVariables["HTTP_VIA"] == null ? Request.ServerVariables["REMOTE_ADDR"].ToString() : Common.GetIP();
            // The action-log row is keyed by record number and records the caller, department,
            // time, address and a text naming the record.
            string get_sql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('CRM操作','" + SqlText(record_innerid) + "','" + SqlText(username) + "','" + SqlText(user_dept) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(put_ip) + "','" + SqlText(user_name) + "APP回复拜访记录：" + SqlText(record_innerid) + "')";
            dbconn_p.ExecSQL(get_sql);
            // my_result starts empty, so the returned value is exactly one JSON object.
            my_result = my_result + "{\"exe_result\":\"0\"}";
        }
        else
        {
            my_result = my_result + "{\"exe_result\":\"error\"}";
        }
        return my_result;
    }

    ////////////SQL字符串中的单引号转义
    private string SqlText(string value)
    {
        // Single quotes are doubled so a value stays inside its SQL string literal. For example,
        // "O'Neil" becomes "O''Neil". Null is returned unchanged.
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }
    ////////////获取字段左侧字符串，长度为length
    private string Left(string param, int length)
    {
        string resultStr = "";
        // An empty input returns "". A length greater than the input's length would make Substring
        // throw, so callers pass only 1 or Length-1 after checking that the string is not empty.
        if (param.Length > 0)
        {
            resultStr = param.Substring(0, length);
        }
        return resultStr;
    }
    ///////////获取字段右侧字符串，长度为length
    private string Right(string param, int length)
    {
        string resultStr = "";
        if (param.Length > 0)
        {
            // This returns the last length characters, so Right("abc", 2) is "bc". Passing
            // Length-1 drops the first character, which is how leading separators are trimmed.
            resultStr = param.Substring(param.Length - length, length);
        }
        return resultStr;
    }
    ///获取拜访反馈编号
    private string get_messageid(string source_id)
    {
        string my_result = "";
        // A null or empty source id returns "" without querying.
        if (source_id + "CS" != "CS")
        {
            string sql_in = "select max(id) as max_id from scm_feedback where source_id='" + SqlText(source_id) + "'";
            DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
            DataSet ds = dbconn.GetDataSet(sql_in, "menuTable");
            DataTable dt_source = ds.Tables["menuTable"];
            if (dt_source != null && dt_source.Rows.Count > 0)
            {
                // A max() query yields one row, and the loop keeps the last value read. If no
                // reply exists for that source, max_id is null and converts to "".
                for (int j = 0; j < dt_source.Rows.Count; j++)
                {
                    my_result = dt_source.Rows[j]["max_id"].ToString();
                }
            }
        }
        return my_result;
    }
    //取得用户个人信息
    private void get_user_info(string username)
    {
        // Only the first matching profile row is used. If none matches, the fields keep their
        // initial values.
        string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
        DataSet ds = mydbconn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty code is replaced by the field default, so the LIKE patterns in the access
            // query never start from an empty code.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            if (user_position_all_code + "CS" == "CS")
            {
                user_position_all_code = "jalnevik2015";
            }
        }
    }

    ///取得客户拜访查看权限
    private int get_client_trace_view_popedom(string rid)
    {
        int re_int = 0;
        DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
        // A row is returned when the record with this rid matches any of these: the caller owns
        // the record; the caller is in the record's label or forward lists; the client is
        // unprotected ('0'); the client is protected and the caller is its owner; the caller or
        // one of the caller's position codes is in the client's edit or check lists; or the record
        // owner's position code starts with the caller's code plus at least one more character,
        // which is what "code_%" matches.
        string strsql = "select CRM_records.rid FROM CRM_client RIGHT OUTER JOIN CRM_records ON CRM_client.c_flow_id = CRM_records.client_flow_id LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_records.rusername = userinf.username where CRM_records.rid='" + SqlText(rid) + "' and (CRM_records.rusername='" + SqlText(user_username) + "' or (CRM_records.popedom_username like '%," + SqlText(user_username) + ",%') or (CRM_records.zf_username like '%," + SqlText(user_username) + ",%') or (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + SqlText(user_username) + "') or CRM_client.edit_username like '%," + SqlText(user_username) + ",%' or CRM_client.edit_position_code like '%," + SqlText(user_position_all_code) + ",%' or CRM_client.edit_position_code like '%," + SqlText(user_assist_position_all_code) + ",%' or CRM_client.check_username like '%," + SqlText(user_username) + ",%' or CRM_client.check_position_code like '%," + SqlText(user_position_all_code) + ",%' or CRM_client.check_position_code like '%," + SqlText(user_assist_position_all_code) + ",%' or mis_position.position_all_code like '" + SqlText(user_position_all_code) + "_%' or mis_position.position_all_code like '" + SqlText(user_assist_position_all_code) + "_%'))";
        DataSet ds = mydbconn.GetDataSet(strsql, "menuTable");
        DataTable dtlabelsel = ds.Tables["menuTable"];
        // Any returned row grants access (1). No rows gives 0.
        if (dtlabelsel.Rows.Count > 0)
        {
            re_int = 1;
        }
        return re_int;
    }
}
