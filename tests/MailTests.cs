using System;
using System.IO;
using System.Net.Mail;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

// Mail: [mail] in shared/JOBS.md. The outside mailboxes are Dovecot's on 127.0.0.1:1143 (any user name,
// password "oa-mail"); tests fill them by sending through Exim on 127.0.0.1:2525 (both started by ./start).
[Collection("site")]
public class MailTests
{
    // Mailboxes outlive the database (RESET_DB), so their names are unique per run.
    static readonly string Run = DateTime.Now.Ticks.ToString("x").Substring(7);
    static readonly string Pw64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("oa-mail"));

    // An IMAP user of this run with one mail per subject sent to it and delivered.
    static string Mailbox(string name, params string[] subjects)
    {
        string box = name + Run;
        using (var smtp = new SmtpClient("127.0.0.1", 2525))
            foreach (string s in subjects)
                smtp.Send(new MailMessage(new MailAddress("sender@outside.test", "Out Sender"), new MailAddress(box + "@localhost"))
                { Subject = s, Body = "body of " + s, SubjectEncoding = Encoding.UTF8 });
        for (int i = 0; i < 100 && !Imap(box, "STATUS INBOX (MESSAGES)").Contains("MESSAGES " + subjects.Length + ")"); i++) Thread.Sleep(100);
        return box;
    }

    // Runs one IMAP command as the user; returns the whole session's answer.
    static string Imap(string user, string command)
    {
        using (var tcp = new TcpClient("127.0.0.1", 1143))
        using (var s = tcp.GetStream())
        {
            byte[] w = Encoding.ASCII.GetBytes("a LOGIN " + user + " oa-mail\r\nb " + command + "\r\nc LOGOUT\r\n");
            s.Write(w, 0, w.Length);
            return new StreamReader(s).ReadToEnd();
        }
    }

    static string Domain()
    {
        if (Db.Scalar("SELECT domainname FROM hm_domains") == null) Db.Exec("insert into hm_domains (domainname) values ('mail.test')");
        return Db.Scalar("SELECT domainname FROM hm_domains").ToString();
    }

    // User u with an active company mailbox (hm_accounts, folder INBOX) allowed outside mail, and one enabled
    // outside IMAP setting for box; returns the setting id.
    static string Setup(string u, string box, out string accountid)
    {
        Login.User(u);
        Db.Exec("update userinf set dept_inner_id='100101' where username='" + u + "'");
        Db.Exec("insert into hm_accounts (accountaddress,accountusername,accountactive,allow_recieve_out_email) values ('" + u + "@" + Domain() + "','" + u + "',1,0)");
        accountid = Db.Scalar("select accountid from hm_accounts where accountusername='" + u + "'").ToString();
        Db.Exec("insert into hm_imapfolders (folderaccountid,foldername) values (" + accountid + ",'INBOX')");
        Db.Exec("insert into hm_outemail_setting (inputor,enable,addr_imap,port_imap,addr_smtp,port_smtp,email_username,email_pwd,ssl,pop_connect) values ('"
            + u + "',1,'127.0.0.1',1143,'127.0.0.1',2525,'" + box + "','" + Pw64 + "',0,0)");
        return Db.Scalar("select id from hm_outemail_setting where inputor='" + u + "'").ToString();
    }

    static int Count(string sql) { return Convert.ToInt32(Db.Scalar(sql)); }

    [Fact]
    public void MailTests_web_mail_fetch_files_new_outside_mail_once()
    {
        var http = new Http();
        Login.Web(http, "mt_by1");
        string box = Mailbox("mtby", "Hello one", "Hello two");
        string acc;
        string sid = Setup("mt_by1", box, out acc);

        string r = http.Get("/MIS/email/imap_get_list_byuser.ashx");
        Assert.Contains("您收到了 2 封邮件", r);
        Assert.Equal(2, Count("select count(*) from hm_messages where messageaccountid=" + acc + " and imap_email_addr='" + box + "' and imapsmtp_settid='" + sid + "'"));
        Assert.Equal("Out Sender", Db.Scalar("select Message_From from hm_messages where messageaccountid=" + acc + " and Message_Subject='Hello two'"));
        Assert.Equal("sender@outside.test", Db.Scalar("select messagefrom from hm_messages where messageaccountid=" + acc + " and Message_Subject='Hello one'"));

        Assert.Equal("[]", http.Get("/MIS/email/imap_get_list_byuser.ashx"));   // nothing new the second time
        Assert.Equal(2, Count("select count(*) from hm_messages where messageaccountid=" + acc));
    }

    [Fact]
    public void MailTests_background_job_files_mail_of_each_enabled_setting_and_notifies()
    {
        Assert.Equal("参数丢失。", new Http().Get("/MIS/email/imap_get_list.ashx"));

        string box = Mailbox("mtall", "Quarter report");
        string acc;
        string sid = Setup("mt_all1", box, out acc);
        string r = new Http().Get("/MIS/email/imap_get_list.ashx?listimap=yes");
        Assert.Contains("\"emailSubject\":\"Quarter report\"", r);
        Assert.Equal(1, Count("select count(*) from hm_messages where messageaccountid=" + acc + " and Message_Subject='Quarter report' and Message_From='Out Sender'"));
        Assert.Equal("1", Db.Scalar("select last_update_uid from hm_outemail_setting where id=" + sid).ToString());
        Assert.Equal(1, Count("select count(*) from msg where Receive='mt_all1' and content like '%Quarter report%'"));
    }

    [Fact]
    public void MailTests_background_job_disables_a_setting_it_cannot_log_in_with()
    {
        string acc;
        string sid = Setup("mt_all2", "mtbad" + Run, out acc);
        Db.Exec("update hm_outemail_setting set email_pwd='" + Convert.ToBase64String(Encoding.UTF8.GetBytes("wrong")) + "' where id=" + sid);
        new Http().Get("/MIS/email/imap_get_list.ashx?listimap=yes");
        Assert.Equal("0", Db.Scalar("select enable from hm_outemail_setting where id=" + sid).ToString());
        Assert.Contains("连接错误", Db.Scalar("select connect_failed_inf from hm_outemail_setting where id=" + sid).ToString());
    }

    [Fact]
    public void MailTests_unfinished_copy_prints_the_first_new_mail()
    {
        var http = new Http();
        Login.Web(http, "mt_by2");
        string acc;
        Setup("mt_by2", Mailbox("mtby2", "Probe mail"), out acc);
        Assert.Contains("ttl:Probe mail", http.Get("/MIS/email/imap_get_list_byuser2.ashx"));
        Assert.Contains("您收到了 1 封邮件", http.Get("/MIS/email/imap_get_list_byuser.ashx"));   // the copy files nothing, so the mail is still new
    }

    [Fact]
    public void MailTests_content_show_gives_only_the_users_own_mail_decoded()
    {
        var http = new Http();
        Login.Web(http, "mt_show1");
        Db.Exec("insert into hm_accounts (accountaddress,accountusername,accountactive) values ('mt_show1@x','mt_show1',1)");
        Db.Exec("insert into hm_accounts (accountaddress,accountusername,accountactive) values ('mt_show2@x','mt_show2',1)");
        Db.Exec("insert into hm_messages (messageaccountid,Message_Subject,Message_content,is_html) select accountid,'s1','a$01@b$19@c',0 from hm_accounts where accountusername='mt_show1'");
        Db.Exec("insert into hm_messages (messageaccountid,Message_Subject,Message_content,is_html) select accountid,'s2','other',0 from hm_accounts where accountusername='mt_show2'");
        string own = Db.Scalar("select messageid from hm_messages where Message_Subject='s1'").ToString();
        string other = Db.Scalar("select messageid from hm_messages where Message_Subject='s2'").ToString();

        Assert.Equal("a=b c", http.Get("/MIS/email/email_content_show.ashx?messageid=" + own));
        Assert.Equal("", http.Get("/MIS/email/email_content_show.ashx?messageid=" + other));
        Assert.Contains("身份验证信息失效", new Http().Get("/MIS/email/email_content_show.ashx?messageid=" + own));
    }

    [Fact]
    public void MailTests_delete_removes_rows_and_the_copy_on_the_imap_server()
    {
        string box = Mailbox("mtdel", "To be deleted");
        string acc;
        string sid = Setup("mt_del1", box, out acc);
        Db.Exec("insert into hm_messages (messageaccountid,messageuid,imapsmtp_settid,messagefilename,Message_Subject) values (" + acc + ",1,'" + sid + "','x.eml','mt_del1 mail')");
        string id = Db.Scalar("select messageid from hm_messages where Message_Subject='mt_del1 mail'").ToString();
        Db.Exec("insert into all_personal_value (info_code,N_value,username) values ('N100460',1,'mt_del1')");
        string sn;
        using (var sha = SHA1.Create())
            sn = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes("SHARED_KEY_PLACEHOLDER" + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HH")))).Replace("-", "").ToLower();

        Assert.Equal("ok", new Http().Get("/MIS/email/email_del.ashx?messageid=" + id + "&this_username=mt_del1&sn=bad"));
        Assert.Equal(1, Count("select count(*) from hm_messages where messageid=" + id));   // wrong sn: nothing done
        Assert.Equal("ok", new Http().Get("/MIS/email/email_del.ashx?messageid=" + id + "&this_username=mt_del3&sn=" + sn));
        Assert.Equal(1, Count("select count(*) from hm_messages where messageid=" + id));   // another user's mail: nothing done

        Assert.Equal("ok", new Http().Get("/MIS/email/email_del.ashx?messageid=" + id + "&this_username=mt_del1&sn=" + sn));
        Assert.Equal(0, Count("select count(*) from hm_messages where messageid=" + id));
        Assert.Contains("MESSAGES 0)", Imap(box, "STATUS INBOX (MESSAGES)"));
    }

    [Fact]
    public void MailTests_pop3_fetch_files_the_mail_and_delete_removes_it_from_the_server()
    {
        var http = new Http();
        Login.Web(http, "mt_pop1");
        string box = Mailbox("mtpop", "Pop one", "Pop two");
        string acc;
        string sid = Setup("mt_pop1", box, out acc);
        Db.Exec("update hm_outemail_setting set port_imap=1110,pop_connect=1 where id=" + sid);   // Dovecot's POP3

        Assert.Contains("您收到了 2 封邮件", http.Get("/MIS/email/imap_get_list_byuser.ashx"));
        Assert.Equal("Out Sender", Db.Scalar("select Message_From from hm_messages where messageaccountid=" + acc + " and Message_Subject='Pop two' and imapsmtp_settid='" + sid + "'"));
        string id = Db.Scalar("select messageid from hm_messages where messageaccountid=" + acc + " and Message_Subject='Pop one'").ToString();

        Db.Exec("insert into all_personal_value (info_code,N_value,username) values ('N100460',1,'mt_pop1')");
        string sn;
        using (var sha = SHA1.Create())
            sn = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes("SHARED_KEY_PLACEHOLDER" + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HH")))).Replace("-", "").ToLower();
        Assert.Equal("ok", new Http().Get("/MIS/email/email_del.ashx?messageid=" + id + "&this_username=mt_pop1&sn=" + sn));
        Assert.Equal(0, Count("select count(*) from hm_messages where messageid=" + id));
        string left = Imap(box, "EXAMINE INBOX\r\nd FETCH 1:* BODY[HEADER.FIELDS (SUBJECT)]");   // only "Pop one" left the server
        Assert.Contains("Pop two", left);
        Assert.DoesNotContain("Pop one", left);
    }

    [Fact]
    public void MailTests_client_gets_the_users_outside_mail_settings()
    {
        Login.User("mt_cli1");
        Db.Exec("update userinf set hardware_code='hw-mt_cli1' where username='mt_cli1'");
        string acc;
        string sid = Setup("mt_cli1", "mtcli" + Run, out acc);

        string r = new Http().Get("/MIS/email/client_get_outemail_setting_inf.ashx?this_username=mt_cli1&password=hw-mt_cli1");
        Assert.Contains("\"opstate\":\"ok\"", r);
        Assert.Contains("\\\"dbrowid\\\":\\\"" + sid + "\\\"", r);
        Assert.Contains("mtcli" + Run, r);
        Assert.Contains("\"opstate\":\"login_err\"", new Http().Get("/MIS/email/client_get_outemail_setting_inf.ashx?this_username=mt_cli1&password=wrong"));
    }

    [Fact]
    public void MailTests_folder_names_are_decoded_and_encoded()
    {
        Db.Exec("insert into hm_accounts (accountaddress,accountusername,accountactive) values ('mt_fold1@x','mt_fold1',1)");
        Db.Exec("insert into hm_imapfolders (folderaccountid,foldername) select accountid,'&UXZO1g-' from hm_accounts where accountusername='mt_fold1'");
        string fid = Db.Scalar("select folderid from hm_imapfolders where foldername='&UXZO1g-'").ToString();

        new Http().Get("/MIS/email/imap_update_foldername.ashx?gx=2&us=mt_fold1");
        Assert.Equal("其他", Db.Scalar("select folder_decode_name from hm_imapfolders where folderid=" + fid));

        Db.Exec("update hm_imapfolders set folder_decode_name='报告' where folderid=" + fid);
        new Http().Get("/MIS/email/imap_update_foldername.ashx?gx=1&fid=" + fid);
        Assert.Equal("&YqVUSg-", Db.Scalar("select foldername from hm_imapfolders where folderid=" + fid));
    }

    [Fact]
    public void MailTests_link_check_logs_in_to_imap_and_smtp()
    {
        var http = new Http();
        Login.Web(http, "mt_link1");
        string q = "/MIS/email/server_link_check.ashx?addr_imap=127.0.0.1&port_imap=1143&emailusername=mtlink" + Run
            + "&enable=1&addr_smtp=127.0.0.1&port_smtp=2525&emailpwd=";
        Assert.Equal("[{\"status\":\"save_ok\",\"key\":\"" + Pw64 + "\"}]", http.Get(q + "oa-mail"));
        Assert.DoesNotContain("save_ok", http.Get(q + "wrong"));
    }

    [Fact]
    public void MailTests_link_check_logs_in_to_pop3_only()
    {
        var http = new Http();
        Login.Web(http, "mt_link2");
        string q = "/MIS/email/server_link_check.ashx?addr_imap=127.0.0.1&port_imap=1110&pop_connect=1&emailusername=mtlink" + Run
            + "&enable=1&emailpwd=";   // no SMTP server given: POP3 accounts check no SMTP login
        Assert.Equal("[{\"status\":\"save_ok\",\"key\":\"" + Pw64 + "\"}]", http.Get(q + "oa-mail"));
        Assert.DoesNotContain("save_ok", http.Get(q + "wrong"));
    }

    [Fact]
    public void MailTests_sendmsg_hands_queued_notices_on_as_internal_messages()
    {
        Login.User("mt_q1");
        Db.Exec("insert into hm_sms_push_list (msg_title,msg_content,rec_username_list) values ('New <mail>','You have mail','mt_q1')");
        Assert.Contains("New &lt;mail&gt;", new Http().Get("/MIS/email/email_sendmsg.ashx"));
        Assert.Equal(0, Count("select count(*) from hm_sms_push_list"));
        Assert.Equal(1, Count("select count(*) from msg where Receive='mt_q1' and content='You have mail'"));
    }

    [Fact]
    public void MailTests_salary_import_saves_rows_and_tells_the_first_auditor()
    {
        var http = new Http();
        Login.Web(http, "mt_sal1");
        Login.User("mt_aud1");
        Db.Exec("update userinf set dept_inner_id='100101' where username='mt_aud1'");
        Db.Exec("insert into hr_salary_audit_sett (audit_step,audit_username,audit_pscode) values (1,'mt_aud1','')");
        string[] fields = { "@s_year@", "@s_month@", "@user_name@", "@user_dept@", "@user_code@", "F01" };
        for (int i = 0; i < fields.Length; i++)
            Db.Exec("insert into hr_salary_template_field (template_code,field_id,colindex) values ('MT1','" + fields[i] + "','" + i + "')");
        string form = "template_code=MT1&excel_data=" + Uri.EscapeDataString("[[\"2031\",\"5\",\"Ann\",\"Sales\",\"E01\",\"1000\"]]");

        Assert.Contains("02.100973", http.Post("/MIS/hr/salary_excel_save.ashx?save=yes", form));   // no right yet
        Db.Exec("insert into popedom_user (Y_InterID,username,popedom) values ('02.100973','mt_sal1',1)");
        Assert.Equal("save_ok", http.Post("/MIS/hr/salary_excel_save.ashx?save=yes", form));
        Assert.Equal(1, Count("select count(*) from hr_salary_detail where user_code='E01' and s_year=2031 and cur_auditor='mt_aud1' and inputor='mt_sal1'"));
        Assert.Equal(1, Count("select count(*) from hr_salary_template_fieldvalue where template_code='MT1' and field_id='F01' and field_value='1000'"));
        Assert.Equal(1, Count("select count(*) from msg where Receive='mt_aud1'"));

        Assert.Contains("已存在 2031 年 5 月", http.Post("/MIS/hr/salary_excel_save.ashx?save=yes", form));   // month already there

        // a template that lists a salary item before the year and month
        for (int i = fields.Length - 1; i >= 0; i--)
            Db.Exec("insert into hr_salary_template_field (template_code,field_id,colindex) values ('MT2','" + fields[i] + "','" + i + "')");
        Assert.Equal("save_ok", http.Post("/MIS/hr/salary_excel_save.ashx?save=yes", form.Replace("MT1", "MT2").Replace("2031", "2032")));
        Assert.Equal(1, Count("select count(*) from hr_salary_template_fieldvalue where template_code='MT2' and field_id='F01' and s_year='2032' and s_month='5'"));
    }

    [Fact]
    public void MailTests_retired_mail_pages_give_their_notice()
    {
        foreach (string p in new[] { "email_list", "new_email_list", "email_ajax_show_list" })
            Assert.Equal("Please download the latest version of APP through the QR code in the upper right corner of OA.",
                new Http().Get("/MIS/app_msg/" + p + ".aspx").Trim());
    }
}
