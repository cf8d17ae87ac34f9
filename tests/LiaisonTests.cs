using System;
using System.Net;
using Xunit;

// Work liaison ([liaison]): WeChat/app pages (cookies of the WeChat login) and app callbacks (username + page_sn).
[Collection("site")]
public class LiaisonTests
{
    static string U(string p) { return p + Guid.NewGuid().ToString("N").Substring(0, 8); }

    static string E(string s) { return WebUtility.UrlEncode(s); }

    // A liaison from `sender` to `to`, optionally pending the audit of `auditor`; returns its id.
    static int Liaison(string sender, string to, string auditor, string title)
    {
        string wlid = "MIS-T-" + title;
        Db.Exec("insert into work_liaison (work_liaison_id,sendnumber_no,title,type_name,content,sender,sender_name,sendto_zs_name,sendto_zs_username,sendto_cs_username,audit_user_name,state,input_time) values ('"
            + wlid + "',1,'" + title + "','业务联络','body','" + sender + "','" + sender + "','" + to + "',',"  + to + ",',',','"
            + (auditor == null ? "" : "," + auditor + ",") + "','" + (auditor == null ? "已送达" : "审核中") + "',getdate())");
        int id = Convert.ToInt32(Db.Scalar("select max(id) from work_liaison where work_liaison_id='" + wlid + "'"));
        if (auditor != null)
            Db.Exec("insert into work_liaison_audit (send_id,work_liaison_id,audit_state,auditor,audit_name) values (" + id + ",'" + wlid + "','待审','" + auditor + "','" + auditor + "')");
        return id;
    }

    [Fact]
    public void LiaisonTests_add_form_lists_types_and_number_prefix()
    {
        var http = new Http();
        string user = U("la"), dept = U("dept");
        Login.Wx(http, user);
        Db.Exec("update userinf set userdept='" + dept + "' where username='" + user + "'");
        Db.Exec("insert into dept (dept,deptcode) values ('" + dept + "','DX')");
        string page = http.Get("/MIS/weixin_oa/work_liaison_add.aspx");
        Assert.Equal(200, http.Status);
        Assert.Contains("MIS-DX-" + DateTime.Now.ToString("yy-MM") + "-", page);
        Assert.Contains("<option", page);
        Assert.True(Convert.ToInt32(Db.Scalar("select count(*) from texttype where delflag=0")) > 0);
    }

    [Fact]
    public void LiaisonTests_add_s_saves_liaison_readers_and_auditors()
    {
        var http = new Http();
        string user = U("ls"), to = U("lt"), cc = U("lc"), aud = U("lu"), pri = "MIS-" + U("P") + "-";
        Login.Wx(http, user);
        // Without audit: delivered, one readable row per main/cc receiver.
        string body = "title=" + E("联络一") + "&type_name=" + E("业务联络") + "&work_liaison_id_pri=" + pri + "&content=" + E("内容")
            + "&sendto_zhusong=" + E("d:To:" + to) + "&sendto_chaosong=" + E("d:Cc:" + cc) + "&auditornot=" + E("不要") + "&feedback=" + E("不要");
        string answer = http.Post("/MIS/weixin_oa/work_liaison_add_s.aspx", body);
        Assert.True(answer == "save_ok", answer);
        Assert.Equal("已送达", Db.Scalar("select state from work_liaison where work_liaison_id='" + pri + "1'"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from work_liaison_readable where work_liaison_id='" + pri + "1' and work_readable_user_name in ('" + to + "','" + cc + "') and readable=0")));
        // With audit: the next number, pending, one 待审 row for the auditor.
        body = "title=" + E("联络二") + "&work_liaison_id_pri=" + pri + "&sendto_zhusong=" + E("d:To:" + to) + "&auditornot=" + E("要")
            + "&sendto_audit=" + E("d:Aud:" + aud) + "&audit_types=1";
        answer = http.Post("/MIS/weixin_oa/work_liaison_add_s.aspx", body);
        Assert.True(answer == "save_ok", answer);
        Assert.Equal("审核中", Db.Scalar("select state from work_liaison where work_liaison_id='" + pri + "2'"));
        Assert.Equal("待审", Db.Scalar("select audit_state from work_liaison_audit where work_liaison_id='" + pri + "2' and auditor='" + aud + "'"));
        // Without a main receiver: saved, one readable row for the cc receiver.
        body = "title=" + E("联络三") + "&work_liaison_id_pri=" + pri + "&sendto_chaosong=" + E("d:Cc:" + cc) + "&auditornot=" + E("不要");
        answer = http.Post("/MIS/weixin_oa/work_liaison_add_s.aspx", body);
        Assert.True(answer == "save_ok", answer);
        Assert.Equal(cc, Db.Scalar("select work_readable_user_name from work_liaison_readable where work_liaison_id='" + pri + "3'"));
    }

    [Fact]
    public void LiaisonTests_add_s_refuses_without_login()
    {
        var http = new Http();
        Assert.Contains("check_error", http.Post("/MIS/weixin_oa/work_liaison_add_s.aspx", "title=x"));
    }

    [Fact]
    public void LiaisonTests_audit_ajax_approves_and_delivers()
    {
        var http = new Http();
        string aud = U("aa"), title = U("T");
        Login.Wx(http, aud);
        int id = Liaison(U("s"), U("r"), aud, title);
        string answer = http.Post("/MIS/weixin_oa/work_liaison_audit_ajax.aspx", "id=" + id + "&send_id=" + id + "&work_liaison_id=MIS-T-" + title
            + "&audit_result=" + E("同意") + "&re_content=ok&audit_y=yes");
        Assert.Contains("save_success", answer);
        Assert.Equal("已审", Db.Scalar("select audit_state from work_liaison_audit where send_id=" + id));
        Assert.Equal("已送达", Db.Scalar("select state from work_liaison where id=" + id));
    }

    [Fact]
    public void LiaisonTests_audit_ajax_rejection_stops_liaison()
    {
        var http = new Http();
        string aud = U("ab"), title = U("T");
        Login.Wx(http, aud);
        int id = Liaison(U("s"), U("r"), aud, title);
        http.Post("/MIS/weixin_oa/work_liaison_audit_ajax.aspx", "id=" + id + "&send_id=" + id + "&work_liaison_id=MIS-T-" + title
            + "&audit_result=" + E("不同意") + "&audit_y=yes");
        Assert.Equal("已中止", Db.Scalar("select state from work_liaison where id=" + id));
    }

    [Fact]
    public void LiaisonTests_app_feeds_check_list_more_and_follow()
    {
        string user = U("lf"), title1 = U("C"), title2 = U("M"), title3 = U("F");
        string q = Login.AppQuery(user);
        int pending = Liaison(U("s"), U("r"), user, title1);   // waiting for user's audit
        int sent = Liaison(user, U("r"), null, title2);        // sent by user
        int received = Liaison(U("s"), user, null, title3);    // user is a main receiver
        var http = new Http();
        Assert.Contains(title1, http.Get("/MIS/app_callback/work_liaison_check_list.aspx?" + q + "&max_id=" + (pending - 1)));
        Assert.Contains(title2, http.Get("/MIS/app_callback/work_liaison_list_more.aspx?" + q + "&min_id=" + (sent + 1)));
        Assert.Contains(title3, http.Get("/MIS/app_callback/work_liaison_follow_list.aspx?" + q + "&max_id=" + (received - 1)));
        Assert.Equal("check_error", http.Get("/MIS/app_callback/work_liaison_check_list.aspx?username=" + user + "&phone_sn=x&page_sn=bad&max_id=0"));
        Assert.Equal("info_error", http.Get("/MIS/app_callback/work_liaison_list_more.aspx?username=" + user));
    }

    [Fact]
    public void LiaisonTests_detail_audit_and_reply_pages_show_liaison()
    {
        var http = new Http();
        string aud = U("ad"), title = U("T");
        Login.Wx(http, aud);
        int id = Liaison(U("s"), aud, aud, title);
        Assert.Contains(title, http.Get("/MIS/weixin_oa/work_liaison_detail_audit.aspx?id=" + id + "&work_liaison_id=MIS-T-" + title));
        Assert.Contains(title, http.Get("/MIS/weixin_oa/work_liaison_detail_reply.aspx?id=" + id));
    }

    [Fact]
    public void LiaisonTests_detail_audit_halts_liaison_rejected_by_another_auditor()
    {
        var http = new Http();
        string aud = U("ah"), title = U("T");
        Login.Wx(http, aud);
        int id = Liaison(U("s"), U("r"), aud, title);
        Db.Exec("insert into work_liaison_audit (send_id,work_liaison_id,audit_state,auditor,audit_result) values (" + id + ",'MIS-T-" + title + "','已审','other','不同意')");
        http.Get("/MIS/weixin_oa/work_liaison_detail_audit.aspx?id=" + id + "&work_liaison_id=MIS-T-" + title);
        Assert.Equal("已中止", Db.Scalar("select state from work_liaison where id=" + id));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from work_liaison_audit where send_id=" + id + " and audit_state='待审'")));
        // opened with the id alone
        title = U("T");
        id = Liaison(U("s"), U("r"), aud, title);
        Db.Exec("insert into work_liaison_audit (send_id,work_liaison_id,audit_state,auditor,audit_result) values (" + id + ",'MIS-T-" + title + "','已审','other','不同意')");
        http.Get("/MIS/weixin_oa/work_liaison_detail_audit.aspx?id=" + id);
        Assert.Equal("已中止", Db.Scalar("select state from work_liaison where id=" + id));
    }

    [Fact]
    public void LiaisonTests_reply_ajax_stores_reply()
    {
        var http = new Http();
        string user = U("lr"), title = U("T");
        Login.Wx(http, user);
        int id = Liaison(U("s"), user, null, title);
        string answer = http.Post("/MIS/weixin_oa/work_liaison_reply_ajax.aspx", "saveme=yes&id=" + id + "&work_liaison_id=MIS-T-" + title
            + "&re_content=" + E("收到"));
        Assert.True(answer.Contains("save_success"), answer);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from work_liaison_feedback where send_id=" + id + " and feedback_content like '收到%'")));
    }

    [Fact]
    public void LiaisonTests_list_shell_gives_type_filter()
    {
        var http = new Http();
        string user = U("ll"), type = U("ty");
        Login.Wx(http, user);
        Db.Exec("insert into texttype (typename,delflag) values ('" + type + "',0)");
        string page = http.Get("/MIS/weixin_oa/work_liaison_list.aspx");
        Assert.Contains("<option value=\"" + type + "\">", page);
        Assert.Contains("page_lv1", page);
    }

    [Fact]
    public void LiaisonTests_show_gives_liaison_with_replies_to_its_receiver()
    {
        var http = new Http();
        string user = U("lw"), title = U("T"), reply = U("R");
        Login.Wx(http, user);
        Db.Exec("insert into popedom_user (username,Y_InterID,popedom) values ('" + user + "','5102',3)");
        int id = Liaison(U("s"), user, null, title);
        Db.Exec("insert into work_liaison_feedback (send_id,work_liaison_id,feedback_content,feedback_name) values (" + id + ",'MIS-T-" + title + "','" + reply + "','" + user + "')");
        string page = http.Get("/MIS/weixin_oa/work_liaison_show.aspx?id=" + id);
        Assert.Equal(200, http.Status);
        Assert.Contains(title, page);
        Assert.Contains(reply, page);
        Assert.Contains("work_liaison_detail_reply.aspx?id=" + id, page);
    }

    [Fact]
    public void LiaisonTests_show_without_function_right_goes_to_no_auth()
    {
        var http = new Http();
        Login.Wx(http, U("ln"));
        http.Get("/MIS/weixin_oa/work_liaison_show.aspx?id=1");
        Assert.Equal(302, http.Status);
        Assert.Contains("no_auth.aspx", http.Location);
        http.Get("/MIS/weixin_oa/no_auth.aspx");
        Assert.Equal(200, http.Status);
    }

    [Fact]
    public void LiaisonTests_retired_app_msg_pages_give_their_notice()
    {
        var http = new Http();
        foreach (var p in new[] { "work_liaison_show_content", "work_liaison_detail_audit", "work_liaison_ajax", "work_liaison_show_page",
            "work_liaison_audit_ajax", "work_liaison_add_s_ajax", "work_liaison_add", "work_liaison_rpfwd_ajax", "work_liaison_check",
            "work_liaison_rpfwd", "work_liaison_redirect_ajax" })
            Assert.Contains("页面已停用", http.Get("/MIS/app_msg/" + p + ".aspx"));
    }
}
