using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using static Hashes;

// Desk, messages, polling and app settings: [desk] in shared/JOBS.md.
[Collection("site")]
public class DeskTests
{
    // Mobile-app token as CheckAppPagesn checks it: SHA1(username + phone_sn + yyyyMMdd + HH), local time.
    public static string PageSn(string u, string phoneSn)
    {
        using (var sha = SHA1.Create())
        {
            var b = sha.ComputeHash(Encoding.UTF8.GetBytes(u + phoneSn + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HH")));
            return BitConverter.ToString(b).Replace("-", "");
        }
    }

    // A user with one app device row (phone_sn "ph" + name); returns the query string the app sends.
    public static string App(string u)
    {
        Db.Exec("insert into userinf_app (username,phone_sn,getui_all_alert_flag) values ('" + u + "','ph" + u + "',0)");
        return "username=" + u + "&phone_sn=ph" + u + "&page_sn=" + PageSn(u, "ph" + u);
    }

    // Gives a test user a department and a position (PopedomSql reads their levels).
    public static void Staff(string u)
    {
        string n = (800000 + new Random().Next(100000)).ToString();
        Db.Exec("insert into dept (inner_id,dept,dept_all_code,dept_level,dept_short_name,label) values ('" + n + "','D" + n + "','C" + n + "',1,'S" + n + "',0)");
        Db.Exec("insert into mis_position (inner_id,position_name,position_all_code,position_level,pri) values ('" + n + "','P','C" + n + "',1,1)");
        Db.Exec("update userinf set dept_inner_id='" + n + "',dept_all_code='C" + n + "',position_inner_id='" + n + "',position_all_code='C" + n + "' where username='" + u + "'");
    }

    [Fact]
    public void PollMailsDueWorkflowReminder()
    {
        string u = ChatWebTests.User("dkp");
        string today = DateTime.Now.ToString("yyMMdd");
        Db.Exec("delete from all_personal_value where info_code in ('M100232','T100233','T100292')");
        Db.Exec("insert into all_personal_value (info_code,M_value) values ('M100232','100101," + today + "')");
        Db.Exec("insert into all_personal_value (info_code,T_value,M_value) values ('T100233','00:00-23:59:59','00:00-23:59:59')");
        Db.Exec("insert into all_personal_value (info_code,N_value,D_value) values ('T100292',60,'2010-01-01')");
        // mails go to <user>@<first hm_domains row>; Send_in_mail stores those of the 100022 mail suffix as internal messages
        if (Db.Scalar("SELECT domainname FROM hm_domains") == null) Db.Exec("insert into hm_domains (domainname) values ('desk.test')");
        string domain = Db.Scalar("SELECT domainname FROM hm_domains").ToString();
        Db.Exec("IF NOT EXISTS (select id from all_around_information where interid=100022) insert into all_around_information (interid,info_content_0) values (100022,'" + domain + "')");
        Db.Exec("update all_around_information set info_content_0='" + domain + "' where interid=100022");
        Db.Exec("insert into mis_workflow_forms_list (flow_order_id,apply_state) values ('wf" + u + "',0)");
        Db.Exec("insert into mis_workflow_step (flow_order_id,audit_username,audit_state,next_alert_time) values ('wf" + u + "','" + u + "',0,dateadd(hour,-2,getdate()))");

        string page = new Http().Get("/MIS/app_msg/poll.aspx");
        Assert.Contains("本页面为系统预置轮询页面。", page);
        string mail = (string)Db.Scalar("select content from msg where Send='admin' and Receive='" + u + "'");
        Assert.Contains("有 1 条需审批的新工作流，请跟进！", mail);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select new_msg from userinf where username='" + u + "'")));
        // the step is stamped: a second poll within the interval sends nothing more
        Assert.NotEqual("2010-01-01", Convert.ToDateTime(Db.Scalar("select D_value from all_personal_value where info_code='T100292'")).ToString("yyyy-MM-dd"));
        new Http().Get("/MIS/app_msg/poll.aspx");
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg where Send='admin' and Receive='" + u + "'")));
    }

    [Fact]
    public void AppVersionChecks()
    {
        var h = new Http();
        Assert.Equal("{\"update_info\":\"no_version\",\"version_code\":\"A16.0201A\"}", h.Get("/MIS/app_callback/check_app_update.aspx?version_code=A16.0201A"));
        Assert.Equal("{\"update_info\":\"new_version\",\"version_code\":\"A16.0201A\"}", h.Get("/MIS/app_callback/check_app_update.aspx?version_code=A15"));
        Assert.Equal("{\"update_info\":\"no_version\",\"version_code\":\"P17.1029A\"}", h.Get("/MIS/app_callback/check_mb_pms_update.aspx?version_code=P17.1029A"));
        Assert.Equal("{\"update_info\":\"new_version\",\"version_code\":\"P17.1029A\"}", h.Get("/MIS/app_callback/check_mb_pms_update.aspx?version_code=P1"));
    }

    [Fact]
    public void RetiredPagesGiveNotice()
    {
        foreach (var p in new[] { "/MIS/app_msg/mydesk_ajax_show_list.aspx", "/MIS/app_msg/more_ajax_show_list.aspx" })
            Assert.Equal("Please download the latest version of APP through the QR code in the upper right corner of OA.", new Http().Get(p));
    }

    [Fact]
    public void AppStoresPaddingAndAlertFlag()
    {
        string u = ChatWebTests.User("dka");
        string q = App(u);
        var h = new Http();
        Assert.Equal("", h.Get("/MIS/app_callback/update_padding_top_value.ashx?" + q + "&padding_top=24"));
        Assert.Equal("24", Db.Scalar("select padding_top from userinf_app where username='" + u + "'"));
        Assert.Equal("info_error2", h.Get("/MIS/app_callback/update_padding_top_value.ashx?username=" + u + "&phone_sn=ph" + u + "&page_sn=bad&padding_top=1"));
        Assert.Equal("[{\"update_info\":\"ok\"}]", h.Get("/MIS/app_callback/more_update_getui_all_alert_flag.aspx?" + q + "&all_alert_flag=1"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select getui_all_alert_flag from userinf_app where username='" + u + "'")));
        Assert.Equal("check_error", h.Get("/MIS/app_callback/more_update_getui_all_alert_flag.aspx?username=" + u + "&phone_sn=x&page_sn=bad&all_alert_flag=0"));
    }

    [Fact]
    public void AppStoresPushClientIdPastLicence()
    {
        string u = ChatWebTests.User("dks");
        string q = App(u);
        Db.Exec("update userinf_app set app_status=1 where username='" + u + "'");
        var h = new Http();
        Assert.Equal("info_ok", h.Get("/MIS/app_msg/main_sett.aspx?" + q + "&updt_push=yes&clientid=cid42"));
        Assert.Equal("cid42", Db.Scalar("select getui_cid_v2 from userinf_app where username='" + u + "'"));
        Assert.Equal("注册码过期或者超出人数", h.Get("/MIS/app_msg/main_sett.aspx?" + q + "&ck7=yes"));
    }

    // No licence can be registered here (AppCellPopedom.GetCell refuses), so the app desk pages give their refusal.
    [Fact]
    public void AppDeskPagesRefuseWithoutLicence()
    {
        string u = ChatWebTests.User("dkl");
        string q = App(u);
        var h = new Http();
        Assert.Equal("getcell_error", h.Get("/MIS/app_callback/get_mydesk_module_info.aspx?" + q));
        Assert.Equal("check_error", h.Get("/MIS/app_callback/get_mydesk_module_info.aspx?username=" + u + "&phone_sn=ph" + u + "&page_sn=bad"));
        foreach (var p in new[] { "/MIS/app_msg/main_mydesk.aspx", "/MIS/app_msg/main_newmsg.aspx", "/MIS/app_msg/main_newmsg_list_del.ashx", "/MIS/app_msg/main_sett.aspx" })
            Assert.StartsWith("注册码过期或者超出人数", h.Get(p + "?" + q));
        Assert.Equal("参数错误", h.Get("/MIS/app_msg/main_newmsg.aspx?username=" + u));
    }

    // Getui push service stand-in: the site posts to GetuiPushUrl (web/Web.config, 127.0.0.1:17091); this records one post.
    [Fact]
    public void GetuiSendPushesToRegisteredDevices()
    {
        string u = ChatWebTests.User("dkg");
        Db.Exec("insert into userinf_app (username,phone_sn,app_status,getui_cid_v2) values ('" + u + "','p1',1,'cid" + u + "')");
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:17091/getui/");
        listener.Start();
        string posted = null;
        var served = new Thread(() =>
        {
            try
            {
                var ctx = listener.GetContext();
                posted = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var ok = Encoding.UTF8.GetBytes("{\"code\":0}");
                ctx.Response.OutputStream.Write(ok, 0, ok.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        });
        served.Start();
        try
        {
            string code = Sha1("<salt-prefix>" + DateTime.Now.ToString("yyyyMMddHH") + "<salt-suffix>");
            Assert.Equal("1", new Http().Get("/MIS/app_callback/getui_send.aspx?send_code=" + code + "&audit_usernames=" + u + "&send_content=hello"));
            served.Join(5000);
            Assert.Contains("cid" + u, posted);
            Assert.Contains("hello", posted);
            Assert.Equal("", new Http().Get("/MIS/app_callback/getui_send.aspx?send_code=bad&audit_usernames=" + u + "&send_content=x"));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void AbnormalReportBecomesStaffMessagesAndFollowUp()
    {
        string tag = "ab" + DateTime.Now.Ticks;
        string token = Sha1("click" + DateTime.UtcNow.ToString("yyyyMMddHH") + "local-abnormal-notice-salt", false); // appSettings abnormal_notice_salt
        string content = "HTTP500 " + tag + " URL：http://x/" + tag + ".aspx File：y";
        string r = new Http().Post("/MIS/poll_service/abnormal_order_notice_get.ashx", "post_password=" + token + "&client_name=c1&abnormal_type=t1&abnormal_content=" + Uri.EscapeDataString(content));
        // the reply "...CALNEMEX-OK" follows the WeChat push list (send_wx_sms), whose 'dept_inner_id<>100001' the stand-in cannot run yet (citext <> integer)
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("select count(*) from msg where Send='admin' and content like '%" + tag + "%'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg where Receive='staff_e' and content like '%" + tag + "%'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg_abnormal_follow_up where unique_url like '%" + tag + "%'")));
        Assert.Equal("", new Http().Post("/MIS/poll_service/abnormal_order_notice_get.ashx", "post_password=BAD&client_name=c1&abnormal_type=t1&abnormal_content=" + tag));
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("select count(*) from msg where Send='admin' and content like '%" + tag + "%'")));

        // the other team's receiver: the same token, its own monitor users
        string tag2 = tag + "yf";
        string token2 = token;
        new Http().Post("/MIS/poll_service/abnormal_order_notice_get_yf.ashx", "post_password=" + token2 + "&client_name=c2&abnormal_type=t2&abnormal_content=" + tag2);
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("select count(*) from msg where Send='admin' and content like '%" + tag2 + "%'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg where Receive='selnovia' and content like '%" + tag2 + "%'")));
    }

    [Fact]
    public void MobileDeskDisplaySetupSavesModuleLists()
    {
        string u = ChatWebTests.User("dkd");
        Db.Exec("insert into all_personal_value (info_code,username,T_value,M_value) values ('T100182','" + u + "','x','y')");
        var h = new Http();
        h.Cookies.Add(new Cookie("oabusyusername", u, "/", "127.0.0.1"));
        h.Get("/MIS/mb_app/iframe_mydesk_display_setup.aspx?save_checkbox_base=,m1,m2,&save_old_checkbox_base=,m3,");
        Assert.Equal(200, h.Status);
        Assert.Equal("m1,m2", Db.Scalar("select T_value from all_personal_value where info_code='T100182' and username='" + u + "'"));
        Assert.Equal("m3", Db.Scalar("select M_value from all_personal_value where info_code='T100182' and username='" + u + "'"));
    }

    [Fact]
    public void WeixinDeskPages()
    {
        string u = ChatWebTests.User("dkw");
        var h = ChatWebWeixinTests.Wx(u);
        string desk = h.Get("/MIS/weixin_oa/index_mydesk.aspx");
        Assert.Contains("show_doto.aspx", desk);
        Assert.DoesNotContain("账号信息已过期", desk);
        Assert.Contains("账号信息已过期", new Http().Get("/MIS/weixin_oa/index_mydesk.aspx"));
        Assert.Contains("注册码过期或者超出人数", h.Get("/MIS/weixin_oa/index_setting.aspx"));
        Assert.Equal("openid参数无法获取。", new Http().Get("/MIS/weixin_oa/weixin_mydesk_redirect.aspx"));
    }

    // The desk's script asks show_doto (workflows waiting for my approval) and show_domange (my own workflows
    // still in approval) for the page count (dosum), then for each page's items (dolist, ids normalDoto_N / domangeDoto_N).
    [Fact]
    public void WeixinDeskListsToDoAndOverseenWorkflows()
    {
        string u = ChatWebTests.User("dkd");
        var h = ChatWebWeixinTests.Wx(u);
        for (int i = 1; i <= 3; i++)
            Db.Exec("insert into mis_workflow_forms_list (flow_order_id,subject,inputor,input_username,current_auditor,apply_state,input_time) values ('W" + u + i + "','请审" + u + i + "','张三','other',',x," + u + ",',0,dateadd(mi," + i + ",getdate()))");
        Db.Exec("insert into mis_workflow_forms_list (flow_order_id,subject,inputor,input_username,current_auditor,apply_state) values ('D" + u + "','已结" + u + "','张三','other',',"  + u + ",',1)");
        Db.Exec("insert into mis_workflow_forms_list (flow_order_id,subject,inputor,input_username,current_auditor,apply_state) values ('M" + u + "','我的" + u + "','N" + u + "','" + u + "',',y,',0)");
        Assert.Equal("2", h.Post("/MIS/weixin_oa/show_doto.aspx?act_type=dosum", "RowPage=4&doLimit=2&normalPageNo=1&i_person_id="));
        string p2 = h.Post("/MIS/weixin_oa/show_doto.aspx?act_type=dolist", "RowPage=4&doLimit=2&normalPageNo=2&i_person_id=");
        Assert.Contains("id=\"normalDoto_3\"", p2);
        Assert.Contains("请审" + u + "1", p2);
        Assert.DoesNotContain("请审" + u + "3", p2);
        Assert.DoesNotContain("已结" + u, h.Post("/MIS/weixin_oa/show_doto.aspx?act_type=dolist", "RowPage=4&doLimit=15&normalPageNo=1&i_person_id="));
        Assert.Equal("1", h.Post("/MIS/weixin_oa/show_domange.aspx?act_type=dosum", "RowPage=4&doLimit=15&domangePageNo=1&i_person_id="));
        string m = h.Post("/MIS/weixin_oa/show_domange.aspx?act_type=dolist", "RowPage=4&doLimit=15&domangePageNo=1&i_person_id=");
        Assert.Contains("id=\"domangeDoto_1\"", m);
        Assert.Contains("我的" + u, m);
        Assert.Equal("", new Http().Post("/MIS/weixin_oa/show_doto.aspx?act_type=dosum", "doLimit=15"));
        string desk = h.Get("/MIS/weixin_oa/index_mydesk.aspx");   // the desk holds both lists and asks for them on load
        Assert.Contains("id=\"normalDoto\"", desk);
        Assert.Contains("id=\"domangeDoto\"", desk);
        Assert.Contains("normalDOSum();", desk);
        Assert.Contains("domangeDOSum();", desk);
        foreach (var js in new[] { "jquery-2.1.4.js|jQuery JavaScript Library v2.1.4", "weui.min.js|topTips" })
            Assert.Contains(js.Split('|')[1], h.Get("/MIS/weixin_oa/js/" + js.Split('|')[0]));
    }

    [Fact]
    public void AppDeskNewMessagesListsPendingMemo()
    {
        string u = ChatWebTests.User("dkm");
        Staff(u);
        string q = App(u);
        Db.Exec("insert into new_memo (username,title,wait_deal,memo_type,memo_sort,input_time) values ('" + u + "','memo" + u + "','1','0','s',getdate())");
        var h = new Http();
        string r = h.Get("/MIS/app_callback/get_mydesk_new_messages.aspx?" + q + "&mydesk_menu=");
        Assert.Contains("\"sub_sort\":\"memo_list\"", r);
        Assert.Contains("memo" + u, r);
        Assert.True(Convert.ToInt32(Db.Scalar("select count(*) from app_menu_flag where username='" + u + "'")) > 0);
        Assert.Equal("check_error", h.Get("/MIS/app_callback/get_mydesk_new_messages.aspx?username=" + u + "&phone_sn=ph" + u + "&page_sn=bad"));
    }

    [Fact]
    public void AppDeskNewMessagesListsOnlyMeetingsTheUserAttends()
    {
        string u = ChatWebTests.User("dka");
        Staff(u);
        string q = App(u);
        Db.Exec("insert into meetingsummary (meetingname,dept_short_name,popedom,inputor_username,popedom_user,attendstuff3) values ('mine" + u + "','D','1','x','','y," + u + "')");
        Db.Exec("insert into meetingsummary (meetingname,dept_short_name,popedom,inputor_username,popedom_user,attendstuff3) values ('other" + u + "','D','1','x','','y," + u + "2')");
        string r = new Http().Get("/MIS/app_callback/get_mydesk_new_messages.aspx?" + q + "&mydesk_menu=");
        Assert.Contains("mine" + u, r);
        Assert.DoesNotContain("other" + u, r);
    }

    [Fact]
    public void BusinessCardListAndDetail()
    {
        string u = ChatWebTests.User("dkb");
        Db.Exec("insert into business_card_inf (inputor,cname,ccompany,cmobile,input_time) values ('" + u + "','Zed" + u + "','Acme','138',getdate())");
        string id = Convert.ToString(Db.Scalar("select id from business_card_inf where inputor='" + u + "'"));
        var h = new Http();
        h.Cookies.Add(new Cookie("oabusyusername", u, "/", "127.0.0.1"));
        Assert.Contains("Zed" + u, h.Get("/MIS/mb_app/mb_list_data.ashx?ajax_page=1"));
        Assert.Contains("Zed" + u, h.Get("/MIS/mb_app/mb_list_data.ashx?sort=detail&id=" + id));
        Assert.Equal("info_error", new Http().Get("/MIS/mb_app/mb_list_data.ashx"));
    }

    [Fact]
    public void WeixinNewMessagesHomeShowsLatestChat()
    {
        string a = ChatWebTests.User("dkn"), b = ChatWebTests.User("dko");
        Staff(a);
        Db.Exec("insert into msg (Send,Receive,content) values ('" + b + "','" + a + "','nm" + a + "')");
        // a notice for everyone, to a user without joindate (the notice's date is compared with '')
        Db.Exec("insert into newnotice (title,noticedate,popedom,readuserid,input_time) values ('nt" + a + "',getdate(),'0','',getdate())");
        var h = ChatWebWeixinTests.Wx(a);
        string shell = h.Get("/MIS/weixin_oa/index_newmsg.aspx");   // the home shows its loading bubble, then asks for the list
        Assert.Contains("数据加载中，请稍候...", shell);
        Assert.Contains("\"index_newmsg.aspx?refresh=yes&timestamp=\"", shell);
        string r = h.Get("/MIS/weixin_oa/index_newmsg.aspx?refresh=yes");
        Assert.True(r.Contains("refresh_newmsg()") && r.Contains("N" + b) && r.Contains("nt" + a), System.Text.RegularExpressions.Regex.Replace(r, "<[^>]*>", " "));
    }
}
