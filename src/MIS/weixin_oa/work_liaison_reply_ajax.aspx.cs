/*
 * Records a reply to a work liaison form from an AJAX post and notifies the people involved.
 * Page_Load first checks the session with one of two cookie checks. It then reads the form fields
 * and loads the current user's profile and the mail domain. When saveme is "yes", it inserts a
 * feedback row and sends mail and push notices to the flagged sender, main and copy lists. If
 * forward targets were posted, it appends them to the form's forward columns, logs the forward as
 * a second feedback row and notifies those targets. Every request that passes the session check
 * ends with a small JSON success array.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// Implementing IRequiresSessionState gives the page read and write access to session state, which
/// the user-efficacy checks may depend on.
/// </summary>
public class MIS_weixin_oa_work_liaison_reply_ajax : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// username is set from the oabusyusername cookie by whichever check runs. The user_* fields
    /// are then filled by get_user_info and stay empty when no user row matches.
    /// </summary>
    protected string username="";
    protected string user_id="";
    protected string user_name="";
    protected string user_dept="";
    protected string user_position_all_code="";
    protected string user_assist_position_all_code="";
    protected string user_level = "";
    protected string close_win_str="";
    protected string company_domain = "";
    /// <summary>
    /// Raw request values. The main and copy recipient lists are expected to start with a
    /// delimiter, because the notice blocks drop their first character before use.
    /// </summary>
    protected string list_id = "";
    protected string work_liaison_id = "";
    protected string id = "";
    protected string send_id = "";
    protected string title = "";
    protected string email_notice_fs = "";
    protected string email_notice_zs = "";
    protected string email_notice_cs = "";
    protected string sender = "";
    protected string sendto_zs_username = "";
    protected string sendto_cs_username = "";
    protected string sendto_zf = "";
    protected int checkresult = 1;

    /// <summary>
    /// Typed views of the request's profile and application objects, cast from the context and
    /// hiding the base members.
    /// </summary>
    new protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    new protected ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        int checkresult = 1;
        // A non-empty oabusyappverifycode cookie routes validation to the app check. Otherwise the
        // other check runs, which also sends the browser to the relogin page on failure.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            checkresult = checkXxtCookie();
        }
        else
        {
            checkresult = checkCookie();
        }
        // Response.End stops the page here, so an invalid session reads and writes no data, and
        // the alert script is the whole reply.
        if (checkresult != 1)
        {
            Response.End();
        }

        id = Request["id"] ?? "";
        work_liaison_id = Request["work_liaison_id"] ?? "";
        list_id = Request["list_id"] ?? "";
        // send_id repeats the id parameter. It becomes the send_id column of each feedback row and
        // the id in the mail links.
        send_id = Request["id"] ?? "";
        // The title arrives URL-encoded and HTML-escaped. Undoing both layers gives plain text,
        // which the subjects use as is and the mail link HTML-encodes again.
        title = HttpUtility.HtmlDecode(HttpUtility.UrlDecode((Request["title"] ?? "")));
        email_notice_fs = Request["email_notice_fs"] ?? "";
        email_notice_zs = Request["email_notice_zs"] ?? "";
        email_notice_cs = Request["email_notice_cs"] ?? "";
        sender = Request["sender"] ?? "";
        sendto_zs_username = Request["sendto_zs_username"] ?? "";
        sendto_cs_username = Request["sendto_cs_username"] ?? "";

        // This must follow the cookie check because username is set there. The domain lookup must
        // come before recipient building, which appends "@" + company_domain to each name.
        get_user_info(username);
        getCompanydomain();

        //回复
        if (Request["saveme"] + "CS" == "yesCS")
        {           
            string re_content = System.Web.HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request["re_content"] ?? ""));
            // Editor content is normalised so stored and mailed HTML carries no host prefix or
            // editor folder prefix, except for emoticon paths.
            re_content = clear_http(re_content);

            sendto_zf = Request["sendto_audit"] ?? "";
            sendto_zf = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(sendto_zf));

            string SQLStr;
            DbConnNameSpace.DbConn cn = new DbConnNameSpace.DbConn();

            // The reply row is written before any notice, so an error while mailing still leaves
            // the reply stored.
            SQLStr = "insert into work_liaison_feedback(send_id,work_liaison_id,feedback_content,feedback_name,feedback_dept)values('" + SqlSafe(send_id) + "','" + SqlSafe(work_liaison_id) + "','" + SqlSafe(re_content) + "','" + SqlSafe(user_name) + "','" + SqlSafe(user_dept) + "')";
            cn.ExecSQL(SQLStr);

            AllAroundinfoNameSpace.AllAroundinfo thisinfo = new AllAroundinfoNameSpace.AllAroundinfo();//获取全局
            string global_allaroundinfo;
            string receive_email_name_str;
            Send_in_mailNamespace.Send_in_mail thissendmail;
            string email_affairs_subject;
            string email_affairs_content;
            string receive_email_name_str2;
            Send_in_mailNamespace.Send_in_mail thissendmail2;
            string email_affairs_subject2;
            string email_affairs_content2;
            string receive_email_name_str3;
            Send_in_mailNamespace.Send_in_mail thissendmail3;
            string email_affairs_subject3;
            string email_affairs_content3;
            // Fetched once and placed in the footer of the three reply notices. The forward mail
            // further down builds its footer without it.
            global_allaroundinfo = thisinfo.Get_allaroundinfo(100024, 0);

            // Runs only when the sender flag is "yes" and sender is non-empty. The single username
            // becomes "sender@domain," and the trim leaves "sender@domain", which ClearAppUser may
            // then drop.
            if (email_notice_fs + "CS" == "yesCS" && sender + "CS" != "CS")
            {
                receive_email_name_str = "";
                receive_email_name_str = sender + "@" + company_domain + ",";

                //去掉末尾的逗号
                if (Right(receive_email_name_str, 1) == ",") receive_email_name_str = Left(receive_email_name_str, receive_email_name_str.Length - 1);

                //清理权限表
                if (receive_email_name_str + "CS" != "CS") receive_email_name_str = ClearAppUser(receive_email_name_str, "work_liaison");

                email_affairs_subject = user_name + "回复了工作联络单:" + title + "，请查看！";
                email_affairs_content = "“" + user_name + "”于 " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 回复了工作联络单，回复内容为：“" + re_content + "”。详情请点击查看：“<a href=\"/mis/work_liaison/work_liaison_detail_audit.asp?id=" + HttpUtility.UrlEncode(send_id) + "&work_liaison_id=\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + HttpUtility.HtmlEncode(work_liaison_id) + "：" + HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><P align=center><font color=red><b>本邮件为" + global_allaroundinfo + "点晴MIS系统自动生成，请勿回复！</b></font></P>";
                thissendmail = new Send_in_mailNamespace.Send_in_mail();
                thissendmail.Send_mail(receive_email_name_str, email_affairs_subject, email_affairs_content);
                new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("work_liaison$@$" + email_affairs_subject, sender.ToString());
            }
            // For example, with ",alice,bob," and current user alice: Substring gives
            // "alice,bob,", removal gives "bob,", the replace gives "bob@domain,", and the trim
            // leaves "bob@domain". The push list gets "bob," without the domain.
            if (email_notice_zs + "CS" == "yesCS" && sendto_zs_username + "CS" != "CS")
            {
                receive_email_name_str2 = "";
                sendto_zs_username = sendto_zs_username.Substring(1);
                sendto_zs_username = sendto_zs_username.Replace(username + ",", "");
                receive_email_name_str2 = sendto_zs_username.Replace(",", "@" + company_domain + ",");

                //去掉末尾的逗号
                if (Right(receive_email_name_str2, 1) == ",") receive_email_name_str2 = Left(receive_email_name_str2, receive_email_name_str2.Length - 1);

                //清理权限表
                if (receive_email_name_str2 + "CS" != "CS") receive_email_name_str2 = ClearAppUser(receive_email_name_str2, "work_liaison");

                email_affairs_subject2 = user_name + "回复了工作联络单:" + title + "，请查看！";
                email_affairs_content2 = "“" + user_name + "”于 " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 回复了工作联络单，回复内容为：“" + re_content + "”。详情请点击查看：“<a href=\"/mis/work_liaison/work_liaison_detail_audit.asp?id=" + HttpUtility.UrlEncode(send_id) + "&work_liaison_id=\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + HttpUtility.HtmlEncode(work_liaison_id) + "：" + HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><P align=center><font color=red><b>本邮件为" + global_allaroundinfo + "点晴MIS系统自动生成，请勿回复！</b></font></P>";
                thissendmail2 = new Send_in_mailNamespace.Send_in_mail();
                thissendmail2.Send_mail(receive_email_name_str2, email_affairs_subject2, email_affairs_content2);
                new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("work_liaison$@$" + email_affairs_subject2, sendto_zs_username);
            }
            // Same steps as the main-recipient block, applied to the copy list when its flag is
            // "yes".
            if (email_notice_cs + "CS" == "yesCS" && sendto_cs_username + "CS" != "CS")
            {
                receive_email_name_str3 = "";
                sendto_cs_username = sendto_cs_username.Substring(1);
                sendto_cs_username = sendto_cs_username.Replace(username + ",", "");
                receive_email_name_str3 = sendto_cs_username.Replace(",", "@" + company_domain + ",");

                //去掉末尾的逗号
                if (Right(receive_email_name_str3, 1) == ",") receive_email_name_str3 = Left(receive_email_name_str3, receive_email_name_str3.Length - 1);

                //清理权限表
                if (receive_email_name_str3 + "CS" != "CS") receive_email_name_str3 = ClearAppUser(receive_email_name_str3, "work_liaison");

                email_affairs_subject3 = user_name + "回复了工作联络单:" + title + "，请查看！";
                email_affairs_content3 = "“" + user_name + "”于 " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 回复了工作联络单，回复内容为：“" + re_content + "”。详情请点击查看：“<a href=\"/mis/work_liaison/work_liaison_detail_audit.asp?id=" + HttpUtility.UrlEncode(send_id) + "&work_liaison_id=\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + HttpUtility.HtmlEncode(work_liaison_id) + "：" + HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><P align=center><font color=red><b>本邮件为" + global_allaroundinfo + "点晴MIS系统自动生成，请勿回复！</b></font></P>";
                thissendmail3 = new Send_in_mailNamespace.Send_in_mail();
                thissendmail3.Send_mail(receive_email_name_str3, email_affairs_subject3, email_affairs_content3);
                new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("work_liaison$@$" + email_affairs_subject3, sendto_cs_username);
            }

            // sendto_zf is a comma list of colon-separated entries, and GetSendName splits it into
            // display names and usernames.
            if (sendto_zf + "CS" != "CS")//处理转发
            {  
                // For "7:Zhang:zhang,9:Li:li", type "1" gives "Zhang,Li," and type "2" gives
                // "zhang,li,". The leading comma makes the username list ",zhang,li,".
                string sendto_audit_name_str = GetSendName(sendto_zf, "1");
                string sendto_audit_username_str = "," + GetSendName(sendto_zf, "2");
                string sendto_zf_old = "";
                string sendto_zf_name_old = "";
                string sendto_zf_username_old = "";

                SQLStr = "select * from work_liaison where work_liaison_id='" + SqlSafe(work_liaison_id) + "' ";
                DataSet ds1 = cn.GetDataSet(SQLStr, "datatb1");
                DataTable dt1 = ds1.Tables["datatb1"];
                // If no form row matches, the old values stay empty and the appended lists start
                // from the new entries.
                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    sendto_zf_old = dt1.Rows[0]["sendto_zf"].ToString();
                    sendto_zf_name_old = dt1.Rows[0]["sendto_zf_name"].ToString();
                    sendto_zf_username_old = dt1.Rows[0]["sendto_zf_username"].ToString();
                } 
                                
                // Each column is appended to, never replaced. The raw list is joined to the old
                // value with a comma, the name list already ends in a comma, and the username list
                // brings its own leading comma.
                SQLStr = "update work_liaison set sendto_zf='" + SqlSafe(sendto_zf_old) + "," + SqlSafe(sendto_zf) + "', sendto_zf_name='" + SqlSafe(sendto_zf_name_old) + SqlSafe(sendto_audit_name_str) + "',sendto_zf_username='" + SqlSafe(sendto_zf_username_old) + SqlSafe(sendto_audit_username_str) + "' where work_liaison_id='" + SqlSafe(work_liaison_id) + "'";
                cn.ExecSQL(SQLStr);
                
                // A second feedback row logs who forwarded the form, when, and to which display
                // names, under the current user's name and department.
                SQLStr = "insert into work_liaison_feedback(send_id,work_liaison_id,feedback_content,feedback_name,feedback_dept)values('" + SqlSafe(send_id) + "','" + SqlSafe(work_liaison_id) + "','" + SqlSafe(user_name) + "于" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "转发给了" + SqlSafe(sendto_audit_name_str) + "','" + SqlSafe(user_name) + "','" + SqlSafe(user_dept) + "')";
                cn.ExecSQL(SQLStr);

                string email_name_str = "";
                // Tracing ",zhang,li," with current user zhang: the removal gives ",li,", the two
                // trims give "li", and the next line adds a comma back, giving "li,". That is the
                // form the push list receives.
                sendto_audit_username_str = sendto_audit_username_str.Replace("," + username, "");
                if (Left(sendto_audit_username_str, 1) == ",") sendto_audit_username_str = Right(sendto_audit_username_str, sendto_audit_username_str.Length - 1);
                if (Right(sendto_audit_username_str, 1) == ",") sendto_audit_username_str = Left(sendto_audit_username_str, sendto_audit_username_str.Length - 1);
                if (Right("CS" + sendto_audit_username_str, 1) != ",") sendto_audit_username_str = sendto_audit_username_str + ",";    
    
                // "li," becomes "li@domain," and the trim leaves "li@domain".
                email_name_str = sendto_audit_username_str.Replace(",", "@" + company_domain + ",");
                if (Right(email_name_str, 1) == ",") email_name_str = Left(email_name_str, email_name_str.Length - 1);

                //清理权限表
                if (email_name_str + "CS" != "CS") email_name_str = ClearAppUser(email_name_str, "work_liaison");

                string email_subject = user_name + "转发了工作联络单:" + title + "，请查看！";
                // The forward body repeats the reply text as the forwarded content and links to
                // the same detail page as the reply notices.
                string email_content = "“" + user_name + "”于 " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 转发了工作联络单给您，内容为：“" + re_content + "”。详情请点击查看：“<a href=\"/mis/work_liaison/work_liaison_detail_audit.asp?id=" + HttpUtility.UrlEncode(send_id) + "&work_liaison_id=\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + HttpUtility.HtmlEncode(work_liaison_id) + "：" + HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><P align=center><font color=red><b>本邮件为点晴MIS系统自动生成，请勿回复！</b></font></P>";
                Send_in_mailNamespace.Send_in_mail cs2_send_in_mail = new Send_in_mailNamespace.Send_in_mail();
                cs2_send_in_mail.Send_mail(email_name_str, email_subject, email_content);

                new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("work_liaison$@$" + email_subject, sendto_audit_username_str);
            }           
        }

        // This is written whenever the session check passed, even when saveme was not "yes" and
        // nothing was saved.
        Response.Write("[{\"save_success\":\"1\"}]");
    }
    
    /// <summary>
    /// Returns 1 when the app-side efficacy call returns 0, and 0 otherwise. In both cases it sets
    /// username from the cookie. On failure it writes only an alert, with no redirect.
    /// </summary>
    private int checkXxtCookie()
    {
        int result = 1;
        int UE_result = 1;
        UserEfficacyNameSpace.UserEfficacy UE = new UserEfficacyNameSpace.UserEfficacy();
        UE_result = UE.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        if (UE_result != 0)
        {  
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        } 
        return result;
    }

    /// <summary>
    /// Same contract as checkXxtCookie, using the other efficacy call. On failure the alert script
    /// also moves the window to the relogin URL from getReLoginIndex, which is looked up even when
    /// the check passes.
    /// </summary>
    private int checkCookie()
    {
        int result = 1;
        int UE_result = 1;

        UserEfficacyNameSpace.UserEfficacy UE = new UserEfficacyNameSpace.UserEfficacy();
        UE_result = UE.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        DDCommon dd = new DDCommon();
        string login_index = dd.getReLoginIndex();

        if (UE_result != 0)
        {
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + login_index + "'</script>");
        }
        return result;
    }

    /// <summary>
    /// Returns "" if either argument is empty. Otherwise it matches the list against
    /// all_personal_value rows with info_code T100101 whose T_value contains mould_name. For "a,b"
    /// the condition is username='a' or username='b'. Only the first returned username is removed,
    /// as a whole comma-bounded entry, and the outer commas are then trimmed.
    /// </summary>
    private string ClearAppUser(string usernames_value,string mould_name)
    {
        string return_username = "";
        if (usernames_value + "CS" != "CS" && mould_name + "CS" != "CS")
        {
            string receive_username = "," + usernames_value + ",";
            string usernames_value2 = SqlSafe(usernames_value).Replace(",", "' or username='");
            string SQLStr = "select username from all_personal_value where info_code='T100101' and T_value like '%" + SqlSafe(mould_name) + "%' and (username='" + usernames_value2 + "')";
            DbConnNameSpace.DbConn thiscn = new DbConnNameSpace.DbConn();
            DataSet ds = thiscn.GetDataSet(SQLStr, "datatb");
            DataTable dt = ds.Tables["datatb"];
            if (dt != null && dt.Rows.Count > 0)
            {
                receive_username = receive_username.Replace("," + dt.Rows[0]["username"].ToString() + ",", ",");
            }
            //去掉首尾的逗号
            if (receive_username + "CS" != "CS" && Left(receive_username, 1) == ",") receive_username = Right(receive_username, receive_username.Length - 1);
            if (receive_username + "CS" != "CS" && Right(receive_username, 1) == ",") receive_username = Left(receive_username, receive_username.Length - 1);
            return_username = receive_username;
        }
        return return_username;
    }

    private string clear_http(string content)
    {
        if (content + "CS" == "CS")
        {
            content = "";
        }
        else
        {
            content = content.Replace("http://" + Request.ServerVariables["http_host"], "");
            content = content.Replace("/mis/simple_editor/emot/", "/mis_bak/simple_editor/emot/");
            content = content.Replace("/mis/simple_editor/", "");
            content = content.Replace("/mis_bak/simple_editor/emot/","/mis/simple_editor/emot/");
        }
        return content;
    }

    /// <summary>
    /// Looks up the given username in userinf_view and copies the first row into the user_* fields.
    /// An empty assistant position code is replaced with a fixed placeholder string.
    /// </summary>
    private void get_user_info(string str1)
    {
        string SQLStr;
        SQLStr = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SqlSafe(str1) + "'";
        DbConnNameSpace.DbConn thiscn = new DbConnNameSpace.DbConn();
        DataSet ds1 = thiscn.GetDataSet(SQLStr, "menuTable");
        DataTable dt1 = ds1.Tables["menuTable"];
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            user_id = dt1.Rows[0]["ID"].ToString();
            user_name = dt1.Rows[0]["name"].ToString();
            user_dept = dt1.Rows[0]["userdept"].ToString();
            user_position_all_code = dt1.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt1.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS") user_assist_position_all_code = "jalnevik2015";
            user_level = dt1.Rows[0]["userlevel"].ToString();
        };
    }

    /// <summary>
    /// Takes domainname from the first row of hm_domains. If the table is empty, company_domain
    /// stays "" and addresses end in a bare "@".
    /// </summary>
    private void getCompanydomain()
    {
        string SQLStr = "SELECT domainname FROM hm_domains";
        DbConnNameSpace.DbConn thiscn = new DbConnNameSpace.DbConn();
        DataSet ds1 = thiscn.GetDataSet(SQLStr, "datatb");
        DataTable dt1 = ds1.Tables["datatb"];
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            company_domain = dt1.Rows[0]["domainname"].ToString();
        }
    }

    /// <summary>
    /// Splits on commas, then splits each entry on colons and collects field 0, 1 or 2 of every
    /// entry, each followed by a comma. number_type "0", "1" or "2" picks which list comes back,
    /// and any other value returns "". An entry with fewer fields simply adds nothing to the later
    /// lists.
    /// </summary>
    private string GetSendName(string string_name, string number_type)// 0为users_id 1为名字 2为username,
    {
        string username_id = "";

        string t = string_name;
        string[] arry = t.Split(',');
        int sum = arry.Length;        
        string str_true = string_name.Replace(",", "");
        int num = string_name.Length;
        string num_true = str_true.Length.ToString();
              
        string arry_part = "";
        string asign_userid = "";
        string asign_username = "";
        string asign_dept = "";
        for (int i = 0; i < sum; i++)
        {
            arry_part = arry[i];
            string[] arry2 = arry_part.Split(':');
            int sum2 = arry2.Length;
            string dept_part = "";
            string name_part = "";
            string asign_dept_sub = "";
            for (int j = 0; j < sum2; j++)
            {
                if (j == 0)
                {
                    string c = arry2[j];
                    asign_dept_sub = c + ",";
                    asign_userid += asign_dept_sub;
                }
                if (j == 1)
                {
                    string a = arry2[j];
                    asign_dept_sub = a + ",";
                    asign_username += asign_dept_sub;
                }
                if (j == 2)
                {
                    string b = arry2[j];
                    name_part = b + ",";
                    asign_dept += name_part;
                }
            }
        }

        if (number_type + "CS" == "0CS")
        {
            username_id = asign_userid;
        }

        if (number_type + "CS" == "1CS")
        {
            username_id = asign_username;
        }

        if (number_type + "CS" == "2CS")
        {
            username_id = asign_dept;
        }
        return username_id;
    }

    /// <summary>
    /// Both return "" for an empty string. Otherwise they call Substring, so length must not exceed
    /// param.Length or an ArgumentOutOfRangeException is thrown. For example, Right("ab,", 1) is
    /// "," and Left("ab,", 2) is "ab".
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    /// <summary>
    /// Maps null to "" and doubles each single quote, so "O'Neil" becomes "O''Neil" inside the
    /// quoted SQL literals built above.
    /// </summary>
    private string SqlSafe(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

}
