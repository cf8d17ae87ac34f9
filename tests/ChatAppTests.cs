using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// Chat for the mobile app (/MIS/app_callback/chat_*, /MIS/app_msg/*.ashx): [chat-app] in shared/JOBS.md.
// The app signs each call with page_sn = SHA1(username + phone_sn + yyyyMMdd + HH); the .ashx handlers
// take phone_sn from the user's userinf_app row (check_pagesn_db).
[Collection("site")]
public class ChatAppTests
{
    static int seq;

    // A unique user with a registered app device "P" + name.
    static string User(string tag)
    {
        string u = tag + DateTime.Now.ToString("HHmmss") + System.Threading.Interlocked.Increment(ref seq);
        Db.Exec("insert into userinf (username,name,inner_id,userdept,post_name,forbid,label,new_msg,app_new_msg) values ('" + u + "','N" + u + "','I" + u + "','D1','P1','no',0,1,1)");
        Db.Exec("insert into userinf_app (username,phone_sn) values ('" + u + "','P" + u + "')");
        return u;
    }

    static string Sn(string u)
    {
        using (var sha = SHA1.Create())
        {
            var sb = new StringBuilder();
            foreach (var b in sha.ComputeHash(Encoding.UTF8.GetBytes(u + "P" + u + DateTime.Now.ToString("yyyyMMddHH")))) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }

    static string App(string u) { return "username=" + u + "&phone_sn=P" + u + "&page_sn=" + Sn(u); }

    static object Q(string sql) { return Db.Scalar(sql); }
    static string S(string sql) { return Convert.ToString(Db.Scalar(sql)); }
    static int N(string sql) { return Convert.ToInt32(Db.Scalar(sql)); }

    static int Msg(string from, string to, string content, string meeting)
    {
        return Convert.ToInt32(Db.Scalar("insert into msg (Send,Receive,Content" + (meeting == null ? "" : ",meeting_id") + ") values ('" + from + "','" + to + "','" + content + "'" + (meeting == null ? "" : ",'" + meeting + "'") + ");select @@IDENTITY"));
    }

    static void Member(string meeting, string u, int userFlag)
    {
        Db.Exec("insert into multi_meeting (meeting_id,meeting_subject,description,username,name,userdept,user_flag,enter_flag) values ('" + meeting + "','S" + meeting + "','Desc','" + u + "','N" + u + "','D1'," + userFlag + ",0)");
    }

    [Fact]
    public void SendMessage_to_person_and_to_group()
    {
        string a = User("csa"), b = User("csb");
        Db.Exec("update userinf set dept_inner_id='100101' where username='" + b + "'");
        Db.Exec("insert into userinf_weixin (username,openid) values ('" + b + "','o" + b + "')");
        var h = new Http();
        string r = h.Post("/MIS/app_msg/chat_send_msg.ashx", "username=" + a + "&page_sn=" + Sn(a) + "&chat_username=" + b + "&send_msg_content=hello" + b);
        Assert.StartsWith("save_success$", r);
        int id = int.Parse(r.Substring(13));
        Assert.Equal(b, S("select Receive from msg where Id=" + id));
        Assert.Equal("hello" + b, S("select content from msg where Id=" + id));
        Assert.Equal("both", S("select meeting_id from msg where Id=" + id));
        Assert.Equal(1, N("select new_msg from userinf where username='" + b + "'"));
        Assert.Equal(1, N("select count(*) from weixin_sms_push_list where push_openid='o" + b + "'"));
        // b has read the chat within the last 30 seconds: the next message is pushed no more
        Db.Exec("update msg set ReadFlag=1 where Id=" + id);
        Assert.StartsWith("save_success$", h.Post("/MIS/app_msg/chat_send_msg.ashx", "username=" + a + "&page_sn=" + Sn(a) + "&chat_username=" + b + "&send_msg_content=again"));
        Assert.Equal(1, N("select count(*) from weixin_sms_push_list where push_openid='o" + b + "'"));

        string m = "m" + a;
        Member(m, a, 0); Member(m, b, 1);
        r = h.Post("/MIS/app_msg/chat_send_msg.ashx", "username=" + a + "&page_sn=" + Sn(a) + "&meeting_id=" + m + "&send_msg_content=toall");
        Assert.StartsWith("save_success$", r);
        Assert.Equal("toall", S("select content from msg where meeting_id='" + m + "'"));
        Assert.Equal(0, N("select read_flag from multi_meeting where meeting_id='" + m + "' and username='" + b + "'"));
        Assert.Equal(1, N("select apply_flag from multi_meeting where meeting_id='" + m + "' and username='" + b + "'"));
        Assert.StartsWith("验证未通过", h.Post("/MIS/app_msg/chat_send_msg.ashx", "username=" + a + "&page_sn=bad&chat_username=" + b + "&send_msg_content=x"));
    }

    [Fact]
    public void ChatTest_sends_a_picture_message()
    {
        string a = User("cta"), b = User("ctb");
        var h = new Http();
        Assert.Equal("{\"send_sucess\":\"1\"}", h.Get("/MIS/app_callback/chat_test.aspx?" + App(a) + "&chat_username=" + b + "&send_msg_content=picname$p1"));
        Assert.Contains("/Files/upload/image/p1.jpg", S("select content from msg where Send='" + a + "'"));
        Assert.Equal("check_error", h.Get("/MIS/app_callback/chat_test.aspx?username=" + a + "&phone_sn=x&page_sn=bad&chat_username=" + b + "&send_msg_content=x"));
    }

    [Fact]
    public void HistoryInfo_lists_last_messages_and_marks_them_read()
    {
        string a = User("cha"), b = User("chb");
        Msg(a, b, "<img src=\"/Files/upload/image/p" + a + ".jpg\">", null);
        int id = Msg(a, b, "hi there", null);
        Msg(a, User("chc"), "other chat", null);
        string r = new Http().Get("/MIS/app_callback/chat_history_info.aspx?" + App(b) + "&chat_username=" + a);
        Assert.StartsWith("[{\"id\":\"" + id + "\",\"send\":\"" + a + "\"", r);
        Assert.Contains("hi%20there", r);
        // image links get this site's host (setting 100204)
        Assert.Contains("src%3d%22http%3a%2f%2f127.0.0.1%3a8080%2fFiles%2fupload%2fimage%2fp" + a + ".jpg", r);
        Assert.DoesNotContain("other", r);
        Assert.Equal(1, N("select ReadFlag from msg where Id=" + id));
        Assert.Equal(0, N("select app_new_msg from userinf where username='" + b + "'"));
        Assert.Equal("info_error", new Http().Get("/MIS/app_callback/chat_history_info.aspx?username=" + b));
    }

    [Fact]
    public void HistoryMessage_loads_older_and_NewMessage_polls_newer()
    {
        string a = User("cna"), b = User("cnb");
        int old = Msg(a, b, "old one", null), mid = Msg(b, a, "middle", null), neu = Msg(a, b, "new one", null);
        string older = new Http().Get("/MIS/app_callback/chat_history_message.aspx?" + App(b) + "&chat_username=" + a + "&min_id=" + mid);
        Assert.Contains("\"id\":\"" + old + "\"", older);
        Assert.DoesNotContain("\"id\":\"" + neu + "\"", older);
        string newer = new Http().Get("/MIS/app_callback/chat_new_message.aspx?" + App(b) + "&chat_username=" + a + "&max_id=" + mid);
        Assert.Contains("\"id\":\"" + neu + "\"", newer);
        Assert.DoesNotContain("\"id\":\"" + old + "\"", newer);
        Assert.Equal(1, N("select ReadFlag from msg where Id=" + neu));
        Assert.Equal(0, N("select new_msg from userinf where username='" + b + "'"));
    }

    [Fact]
    public void Favorites_add_list_and_delete()
    {
        string a = User("cfa"), b = User("cfb");
        var h = new Http();
        Assert.Equal("{\"send_sucess\":\"1\"}", h.Get("/MIS/app_callback/chat_add_favorites.aspx?" + App(a) + "&chat_username=" + b));
        Assert.Equal(1, N("select count(*) from Onlineuser_Favorites where myname='" + a + "' and username='" + b + "'"));
        // already in the list
        Assert.Equal("{\"send_sucess\":\"3\"}", h.Get("/MIS/app_callback/chat_add_favorites.aspx?" + App(a) + "&chat_username=" + b));
        Assert.Contains("\"chat_username\":\"" + b + "\"", h.Get("/MIS/app_callback/chat_favorites_list.aspx?" + App(a)));
        Assert.Contains("N" + b, h.Get("/MIS/app_callback/onlineuser_favorites_user.aspx?" + App(a)));
        Assert.Equal("{\"send_sucess\":\"1\"}", h.Get("/MIS/app_callback/chat_delete_favorites.aspx?" + App(a) + "&chat_username=" + b));
        Assert.Equal(0, N("select count(*) from Onlineuser_Favorites where myname='" + a + "'"));
        Assert.Equal("check_error", h.Get("/MIS/app_callback/chat_favorites_list.aspx?username=" + a + "&phone_sn=x&page_sn=bad"));
    }

    [Fact]
    public void Meeting_create_add_members_list_and_info()
    {
        string a = User("cma"), b = User("cmb");
        var h = new Http();
        string subject = "Subj" + a;
        Assert.Equal("{\"send_sucess\":\"1\"}", h.Get("/MIS/app_callback/chat_add_meeting.aspx?" + App(a) + "&meeting_subject=" + subject + "&description=About"));
        string m = S("select meeting_id from multi_meeting where meeting_subject='" + subject + "'");
        Assert.StartsWith(a, m);
        Assert.Equal(1, N("select count(*) from mis_action_log where inputor='" + a + "'"));
        // a meeting with the subject of another meeting is refused
        Member("x" + a, b, 0);
        Assert.Equal("{\"send_sucess\":\"0\"}", h.Get("/MIS/app_callback/chat_add_meeting.aspx?" + App(a) + "&meeting_subject=Sx" + a));

        Assert.Equal("{\"send_sucess\":\"1\"}", h.Get("/MIS/app_callback/chat_meeting_joiner_add.aspx?" + App(a) + "&meeting_id=" + m + "&checked_username_list=" + b));
        Assert.Equal(1, N("select user_flag from multi_meeting where meeting_id='" + m + "' and username='" + b + "'"));
        string list = h.Get("/MIS/app_callback/chat_meeting_user_list.aspx?" + App(a) + "&meeting_id=" + m);
        Assert.Contains("\"meeting_username\":\"" + a + "\"", list);
        Assert.Contains("\"meeting_username\":\"" + b + "\"", list);
        string info = h.Get("/MIS/app_callback/chat_meeting_info.aspx?" + App(b) + "&meeting_id=" + m);
        Assert.Contains("\"meeting_info\":\"0\"", info);
        Assert.Contains("\"meeting_add_username\":\"" + a + "\"", info);
        Assert.Contains("{\"meeting_info\":\"1\"}", h.Get("/MIS/app_callback/chat_meeting_info.aspx?" + App(b) + "&meeting_id=none" + a));
        // someone outside the meeting sees neither its members nor its subject
        string c = User("cmc");
        Assert.Equal("[]", h.Get("/MIS/app_callback/chat_meeting_user_list.aspx?" + App(c) + "&meeting_id=" + m));
        Assert.Contains("{\"meeting_info\":\"1\"}", h.Get("/MIS/app_callback/chat_meeting_info.aspx?" + App(c) + "&meeting_id=" + m));
    }

    [Fact]
    public void Meeting_history_older_and_new_messages()
    {
        string a = User("cga"), b = User("cgb"), c = User("cgc");
        string m = "g" + a;
        Member(m, a, 0); Member(m, b, 1);
        int m1 = Msg(a, "@" + b + "@", "first", m), m2 = Msg(a, "@" + b + "@", "second", m), m3 = Msg(a, "@" + b + "@", "third", m);
        Db.Exec("update multi_meeting set read_flag=0 where meeting_id='" + m + "'");
        var h = new Http();
        string hist = h.Get("/MIS/app_callback/chat_meeting_history_info.aspx?" + App(b) + "&meeting_id=" + m);
        Assert.StartsWith("[{\"id\":\"" + m3 + "\"", hist);
        Assert.Contains("\"id\":\"" + m1 + "\"", hist);
        Assert.Equal(1, N("select read_flag from multi_meeting where meeting_id='" + m + "' and username='" + b + "'"));
        string older = h.Get("/MIS/app_callback/chat_meeting_history_message.aspx?" + App(b) + "&meeting_id=" + m + "&min_id=" + m2);
        Assert.Contains("\"id\":\"" + m1 + "\"", older);
        Assert.DoesNotContain("\"id\":\"" + m3 + "\"", older);
        string newer = h.Get("/MIS/app_callback/chat_meeting_new_message.aspx?" + App(b) + "&meeting_id=" + m + "&max_id=" + m2);
        Assert.Contains("\"id\":\"" + m3 + "\"", newer);
        Assert.DoesNotContain("\"id\":\"" + m1 + "\"", newer);
        // not a member
        Assert.Equal("no_meeting_popedom", h.Get("/MIS/app_callback/chat_meeting_history_info.aspx?" + App(c) + "&meeting_id=" + m));
    }

    [Fact]
    public void Meeting_remove_member_and_close()
    {
        string a = User("cda"), b = User("cdb");
        string m = "d" + a;
        Member(m, a, 0); Member(m, b, 1);
        var h = new Http();
        // only the host removes members
        Assert.Equal("{\"send_sucess\":\"0\"}", h.Get("/MIS/app_callback/chat_meeting_delete_user.aspx?" + App(b) + "&meeting_id=" + m + "&chat_username=" + a));
        Assert.Equal(1, N("select count(*) from multi_meeting where meeting_id='" + m + "' and username='" + a + "'"));
        Assert.Equal("{\"send_sucess\":\"1\"}", h.Get("/MIS/app_callback/chat_meeting_delete_user.aspx?" + App(a) + "&meeting_id=" + m + "&chat_username=" + b));
        Assert.Equal(0, N("select count(*) from multi_meeting where meeting_id='" + m + "' and username='" + b + "'"));
        Assert.Contains("N" + b, S("select Content from msg where meeting_id='" + m + "'"));
        // only the host closes the meeting
        Assert.Equal("{\"send_sucess\":\"0\"}", h.Get("/MIS/app_callback/chat_meeting_delete.aspx?" + App(b) + "&meeting_id=" + m + "&chat_username=" + b));
        Assert.Equal(0, N("select count(*) from multi_meeting where meeting_id='" + m + "' and over_flag=4"));
        Assert.Equal("{\"send_sucess\":\"1\"}", h.Get("/MIS/app_callback/chat_meeting_delete.aspx?" + App(a) + "&meeting_id=" + m + "&chat_username=" + a));
        Assert.Equal(4, N("select over_flag from multi_meeting where meeting_id='" + m + "'"));
    }

    [Fact]
    public void UploadImage_saves_the_base64_body_under_files_attmgn()
    {
        string a = User("cua");
        // a 1x1 PNG
        string png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";
        var h = new Http();
        string r = h.Send("POST", "/MIS/app_callback/uploadimg_chat_sendinfo.aspx?username=" + a + "&page_sn=" + Sn(a) + "&imgstream=1&sort=kaoqin",
            Uri.EscapeDataString("data:image/png;base64," + png) + "\r\n", "text/plain");
        Assert.StartsWith("save_ok{cs}http://127.0.0.1:8080/files/", r);
        Assert.Contains("/files/attmgn/" + DateTime.Now.Year + "/" + DateTime.Now.Month + "/", r);
        Assert.EndsWith(a + ".png", r);
        string rel = r.Substring(r.IndexOf("/files/"));
        string file = Path.Combine(SiteFixture.Repo, "web") + rel;
        Assert.True(File.Exists(file), file);
        File.Delete(file);
        Assert.Equal(rel, S("select T_value from hr_attendance_kqimg where username='" + a + "'"));
        string name = rel.Substring(rel.LastIndexOf('/') + 1);
        Assert.Equal(1, N("select count(*) from upload_file_backup_list where file_name='" + name + "'"));
        Assert.Equal("check_error", h.Send("POST", "/MIS/app_callback/uploadimg_chat_sendinfo.aspx?username=" + a + "&page_sn=bad&imgstream=1", "x", "text/plain"));
    }

    [Fact]
    public void Retired_pages_print_their_notice()
    {
        string[] pages = { "chat_meeting_edit_info", "chat_preson_info", "chat_ajax_history_message", "chat_ajax_show_list",
            "chat_ajax_msg_all_read", "chat_ajax_meeting_send_msg", "chat_ajax_history_info", "chat_meeting_deptuser_ajax",
            "chat_ajax_new_message", "chat_ajax_send_msg", "chat_meeting_edit_info_iframe", "chat_ajax_meeting_history_info",
            "chat_meeting_add_joiner", "chat_ajax_meeting_history_message", "chat_ajax_uploading_pic", "chat_meeting_info",
            "uploadfile_chat_sendinfo", "chat_ajax_uploading_mp3", "chat_ajax_uploading_file", "chat_ajax_delete_history_message",
            "chat_search_user_list" };
        var h = new Http();
        foreach (string p in pages)
            Assert.StartsWith("Please download the latest version of APP", h.Get("/MIS/app_msg/" + p + ".aspx"));
        // the disabled voice upload answers nothing
        Assert.Equal("", h.Get("/MIS/app_callback/uploadpm3_chat_sendinfo.aspx?username=x&mp3_name=y"));
    }

    [Fact]
    public void Licence_checked_handlers_refuse_without_a_registration()
    {
        string a = User("cla");
        string q = "username=" + a + "&page_sn=" + Sn(a);
        var h = new Http();
        foreach (string p in new[] { "chat_fav_list.ashx", "chat_group_meeting_history.ashx?meeting_id=x", "chat_group_meeting_inf.ashx?meeting_id=x",
            "chat_person_history.ashx?chat_username=x", "search_person.ashx?sendcontent=x" })
            Assert.Equal("注册码过期或者超出人数", h.Get("/MIS/app_msg/" + p + (p.Contains("?") ? "&" : "?") + q));
        Assert.Equal("getcell_error", h.Get("/MIS/app_callback/chat_online_user_count.aspx?" + App(a)));
    }

    [Fact]
    public void DeptOnlineCount_counts_staff_and_lists_them()
    {
        string a = User("coa"), b = User("cob");
        string code = "9" + a, dept = "DX" + a;
        Db.Exec("insert into dept (inner_id,dept,dept_all_code,dept_level,dept_short_name,label) values ('DI" + a + "','" + dept + "','" + code + "',1,'" + dept + "',0)");
        string pos = (DateTime.Now.Ticks % 90000000 + 10000000).ToString();
        Db.Exec("insert into mis_position (inner_id,pri,userlevel) values ('" + pos + "',5,0)");
        Db.Exec("IF NOT EXISTS (select * from userlevel where userlevel=0) insert into userlevel (userlevel,pri) values (0,0)");
        Db.Exec("update userinf set dept_inner_id='DI" + a + "',userdept='" + dept + "',position_inner_id='" + pos + "',userlevel=0 where username in ('" + a + "','" + b + "')");
        var h = new Http();
        string up = h.Get("/MIS/app_callback/chat_dept_online_user_count.aspx?" + App(a) + "&dept_all_code=" + code + "&get_inf=up");
        Assert.Contains("\"dept_total_users\":\"2\"", up);
        // the caller's app time is stamped, so the caller counts as online
        Assert.Contains("\"dept_online_user_number\":\"1\"", up);
        Assert.NotNull(Q("select app_online_time from userinf where username='" + a + "'") as DateTime?);
        Assert.Contains("\"username_i\":\"" + b + "\"", h.Get("/MIS/app_callback/chat_dept_online_user_count.aspx?" + App(a) + "&dept_all_code=" + code + "&get_inf=down"));
        // a department without a level is read as level 1
        Db.Exec("update dept set dept_level=NULL where dept_all_code='" + code + "'");
        Assert.Contains("\"dept_level\":\"1\"}", h.Get("/MIS/app_callback/chat_dept_online_user_count.aspx?" + App(a) + "&dept_all_code=" + code + "&get_inf=up"));
    }

    [Fact]
    public void ContactCard_and_PersonInfo_show_a_colleague()
    {
        string a = User("cpa"), b = User("cpb");
        Db.Exec("update userinf set companytel='T" + b + "' where username='" + b + "'");
        Db.Exec("insert into stafaddressinf (username,companytel,QQ) values ('" + b + "','T" + b + "','Q" + b + "')");
        Db.Exec("insert into Onlineuser_Favorites (myname,username) values ('" + a + "','" + b + "')");
        var h = new Http();
        string card = h.Get("/MIS/app_msg/chat_person_inf.ashx?username=" + a + "&page_sn=" + Sn(a) + "&chat_username=" + b);
        Assert.Contains("N" + b, card);
        Assert.Contains("T" + b, card);
        Assert.Contains("移出常用联系人", card);
        string info = h.Get("/MIS/app_callback/chat_preson_info.aspx?" + App(a) + "&chat_username=" + b);
        Assert.Contains("\"QQ\":\"Q" + b + "\"", info);
        Assert.Contains("\"favorites\":\"1\"", info);
        Assert.Equal("check_error", h.Get("/MIS/app_callback/chat_preson_info.aspx?username=" + a + "&phone_sn=x&page_sn=bad&chat_username=" + b));
    }

    [Fact]
    public void SearchUserList_finds_colleagues_by_name()
    {
        string a = User("cra"), b = User("crb");
        string r = new Http().Get("/MIS/app_callback/chat_search_user_list.aspx?" + App(a) + "&search_value=N" + b);
        Assert.Contains("\"chat_username\":\"" + b + "\"", r);
        Assert.DoesNotContain("\"chat_username\":\"" + a + "\"", r);
    }

    [Fact]
    public void UpdateDownPicUser_records_the_caller()
    {
        string a = User("cpd"), b = User("cpe");
        Db.Exec("update userinf_app set down_pic_user=',' where username='" + b + "'");
        Assert.Equal("{\"send_sucess\":\"1\"}", new Http().Get("/MIS/app_callback/chat_update_down_pic_user.aspx?" + App(a) + "&chat_username=" + b));
        Assert.Equal(",," + a + ",", S("select down_pic_user from userinf_app where username='" + b + "'"));
    }

    [Fact]
    public void GroupAdd_creates_a_group_lists_and_removes_members()
    {
        string a = User("cja"), b = User("cjb");
        // a creator whose name has an apostrophe
        Db.Exec("update userinf set name='O''N" + a + "' where username='" + a + "'");
        string q = "/MIS/app_msg/chat_group_add.ashx?username=" + a + "&page_sn=" + Sn(a);
        var h = new Http();
        Assert.Equal("save_ok", h.Get(q + "&save=yes&mtname=G" + a + "&mtjoiner=D1:N" + b + ":" + b));
        string m = S("select meeting_id from multi_meeting where username='" + a + "' and meeting_subject='G" + a + "'");
        Assert.StartsWith(a, m);
        Assert.Equal(1, N("select user_flag from multi_meeting where meeting_id='" + m + "' and username='" + b + "'"));
        Assert.Contains("O'N" + a, S("select Content from msg where meeting_id='" + m + "'"));
        Assert.Contains("N" + b, S("select Content from msg where meeting_id='" + m + "'"));
        Assert.Contains("cbxval_username=\"" + b + "\"", h.Get(q + "&save=getexistmember&meeting_id=" + m));
        Assert.Equal("save_ok", h.Get(q + "&save=removemember&meeting_id=" + m + "&mtjoiner=D1:N" + b + ":" + b));
        Assert.Equal(0, N("select count(*) from multi_meeting where meeting_id='" + m + "' and username='" + b + "'"));
    }
}
