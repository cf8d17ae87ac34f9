using System;
using System.Text;
using Xunit;
using static Hashes;

// [login] group: desktop-client identity endpoints, WeChat / WeChat Work logins and logouts, app logout.
[Collection("site")]
public class LoginTests
{
    [Fact]
    public void PcDeskTempCodeIsIssuedOnlyForTheBoundHardware()
    {
        var http = new Http();
        Login.Web(http, "lt_temp");
        string code = (string)Db.Scalar("select temp_code from userinf where username='lt_temp'");
        Assert.Matches("^[0-9]{18}$", code);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from userinf_temp_code where username='lt_temp' and temp_code='" + code + "'")));
        Assert.Equal("jalnevik", http.Get("/MIS/pc_desk/get_temp_code.aspx?username=lt_temp&hardware_code=other"));
    }

    [Fact]
    public void PcDeskGetUserCpuSnNeedsThePassword()
    {
        Login.User("lt_cpu");
        Db.Exec("update userinf set password='" + Sha1("secret1") + "',hardware_code='HW-CPU-1' where username='lt_cpu'");
        var http = new Http();
        Assert.Equal("HW-CPU-1", http.Get("/MIS/pc_desk/get_user_cpu_sn.aspx?username=lt_cpu&password=secret1"));
        Assert.Equal("jalnevik", http.Get("/MIS/pc_desk/get_user_cpu_sn.aspx?username=lt_cpu&password=wrong"));
    }

    [Fact]
    public void PcDeskGetUserPasswordNeedsTheSystemSecret()
    {
        Login.User("lt_pwd");
        Db.Exec("insert into all_around_information (interid,info_content_0) values (100276,'lt-system-secret')");
        var http = new Http();
        Assert.Equal(":OK:pw", http.Get("/MIS/pc_desk/get_user_passord.aspx?username=lt_pwd&password=lt-system-secret"));
        Assert.Equal(":error:", http.Get("/MIS/pc_desk/get_user_passord.aspx?username=lt_pwd&password=nope"));
    }

    [Fact]
    public void PcDeskSaveUserIpStoresTheLanIpOfTheBoundMachine()
    {
        Login.User("lt_ip");
        Db.Exec("update userinf set hardware_code='HW-IP' where username='lt_ip'");
        var http = new Http();
        Assert.Equal("save_ok", http.Get("/MIS/pc_desk/save_user_ip.aspx?tokenusername=lt_ip&hardware=HW-IP&fixed_ip_flag=1&user_ip=192.168.1.23"));
        Assert.Equal("192.168.1.23", Db.Scalar("select pc_user_ip from userinf where username='lt_ip'"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select fixed_ip_flag from userinf where username='lt_ip'")));
        Assert.Equal("save_error", http.Get("/MIS/pc_desk/save_user_ip.aspx?tokenusername=lt_ip&hardware=other&user_ip=1.2.3.4"));
    }

    [Fact]
    public void GetUserVerifyAcceptsTheHourlyToken()
    {
        Login.User("lt_verify");
        var http = new Http();
        string token = Sha1("pw" + DateTime.UtcNow.ToString("yyyyMMddHH"));
        Assert.Equal("success:loginOK.", http.Get("/MIS/pc_desk/getuserverify.ashx?UserName=lt_verify&Token=" + token));
        Assert.Equal("error1:password_error.", http.Get("/MIS/pc_desk/getuserverify.ashx?UserName=lt_verify&Token=" + Sha1("x")));
    }

    [Fact]
    public void WeixinLoginCheckCodeIsUsedOnce()
    {
        Db.Exec("insert into weixin_login_ajaxcheck (pwd,input_time) values ('91827',getdate())");
        var http = new Http();
        Assert.Equal("j91827('check_ok')", http.Get("/MIS/weixin_oa/login_check_code.aspx?callback=j91827"));
        Assert.Equal("j91827('check_false')", http.Get("/MIS/weixin_oa/login_check_code.aspx?callback=j91827"));
    }

    [Fact]
    public void WeixinLogoutDeletesTheBinding()
    {
        var http = new Http();
        Login.Wx(http, "lt_wxexit");
        Assert.Equal("success", http.Get("/MIS/weixin_oa/login_exit_user.aspx"));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from userinf_weixin where username='lt_wxexit'")));
    }

    [Fact]
    public void AppLogoutsMarkTheUserOfflineAndUnbindThePhone()
    {
        Login.AppQuery("lt_appexit");
        Db.Exec("insert into user_login_mac_table (username,mac) values ('lt_appexit','MAC-LT-1')");
        var http = new Http();
        Assert.Equal("{\"error\":\"execute_ok\"}", http.Get("/MIS/app_callback/login_out_refresh_online_time.aspx?ID_Card_old=MAC-LT-1"));
        Assert.Equal(DateTime.Today.AddDays(-8), (DateTime)Db.Scalar("select app_online_time from userinf where username='lt_appexit'"));
        Assert.Equal("{\"error\":\"username_error\"}", http.Get("/MIS/app_callback/login_out_refresh_online_time.aspx?ID_Card_old=MAC-NONE"));

        Assert.Equal("{\"execrs\":\"0\"}", http.Get("/MIS/app_callback/login_exit.ashx?phone_sn=phone-lt_appexit"));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from userinf_app where username='lt_appexit'")));
    }

    [Fact]
    public void AppGetUserinfGivesTheLicenceRefusal()
    {
        var http = new Http();
        Assert.Equal("getcell_error", http.Get("/MIS/app_callback/get_userinf.aspx?" + Login.AppQuery("lt_userinf")));
        Assert.Equal("check_error", http.Get("/MIS/app_callback/get_userinf.aspx?username=lt_userinf&phone_sn=x&page_sn=y"));
    }

    [Fact]
    public void GetRealIpResolvesTheTenantAndRecordsIt()
    {
        var http = new Http();
        Assert.StartsWith("http://127.0.0.1:8080@@", http.Get("/get_real_ip.aspx?pre_url=demo.example.com"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from company_info where login_ip='demo.example.com'")));
        Assert.Equal("ip_times_error", http.Get("/get_real_ip.aspx?pre_url=expired.example.com"));
        Assert.Equal("url_error", http.Get("/get_real_ip.aspx?pre_url=abc.localhost"));
        Assert.Equal("other.example.com@@2099-12-31", http.Get("/get_real_ip.aspx?pre_url=other.example.com"));
    }

    [Fact]
    public void WeixinQiyeLoginClientForwardsABoundOpenid()
    {
        Login.User("lt_qy");
        Db.Exec("insert into userinf_weixin (username,openid,platform) values ('lt_qy','qy-openid-1','weixin_qiye')");
        var http = new Http();
        http.Get("/MIS/weixin_oa_qiye/login_client.aspx?openid=qy-openid-1&state=12345678&curpg=index_newmsg");
        Assert.Equal(302, http.Status);
        Assert.Contains("login_check_user.aspx?", http.Location);
        // an unbound openid gets the login form, which posts to login_check_company with the openid
        string pass = http.PostForm("/MIS/weixin_oa_qiye/login_client.aspx?openid=qy-openid-new&state=12345678&curpg=index_newmsg", "username=lt_qy&password=pw&allaroundcode=c");
        Assert.StartsWith("pass{CS}", pass);
        Assert.Contains("csun" + Convert.ToBase64String(Encoding.UTF8.GetBytes("qy-openid-new")).TrimEnd('='), Uri.UnescapeDataString(Uri.UnescapeDataString(pass)));
        http.Get("/MIS/weixin_oa_qiye/login_client.aspx?curpg=index_newmsg");
        Assert.Equal(302, http.Status);
        Assert.Contains("weixin_redirect.aspx?request_url=", http.Location);
    }

    [Fact]
    public void WeixinLoginClientForwardsToTheCustomerOaOrUnbinds()
    {
        Db.Exec("insert into weixin_client (openid,status,username,oa_website) values ('lt-wc-openid',0,'lt_wc','http://oa.example/')");
        var http = new Http();
        http.Get("/MIS/weixin_oa/login_client.aspx?openid=lt-wc-openid&state=1&curpg=index_mydesk");
        Assert.Equal(302, http.Status);
        Assert.StartsWith("http://oa.example/mis/weixin_oa/login_check_user.aspx?", http.Location);
        http.Get("/MIS/weixin_oa/login_client.aspx?openid=lt-wc-openid&clinf=yes&curpg=index_mydesk");
        Assert.Equal(302, http.Status);
        Assert.EndsWith("weixin_redirect.aspx?request_url=weixin_mydesk_redirect", http.Location);
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from weixin_client where openid='lt-wc-openid'")));
    }

    [Fact]
    public void WeixinLoginCheckUserChecksTheEmployeePassword()
    {
        // fresh token and ticket rows, so the page does not go to WeChat Work for them
        Db.Exec("insert into hkqy_access_token (value,savetime) values ('tok',dateadd(hh,1,getdate()));insert into jsapi_ticket (ticket,savetime) values ('tic',dateadd(hh,1,getdate()))");
        Db.Exec("insert into empinf (am_id,einf_ts,pwd,state,status,lastlogtime,loginDefend) values ('lt_emp','0','right-pw','職員','在職',getdate(),0)");
        var http = new Http();
        Assert.Contains("alert('密码错误')", http.Get("/MIS/weixin_oa/login_check_user.aspx?state=lt_emp&curpg=index&info_pw=wrong"));
        string page = http.Get("/MIS/weixin_oa/login_check_user.aspx?state=lt_emp&curpg=index&info_pw=right-pw");
        Assert.DoesNotContain("alert(", page);
        Assert.Contains("value=\"lt_emp\"", page);
        Assert.Contains("window.location = '" + SiteFixture.Url + "/mis/weixin_oa/index_newmsg.aspx'", page);
        Assert.Equal("0,1", Db.Scalar("select min(login_flag)+','+max(login_flag) from emp_login_history where am_id='lt_emp'"));
    }

    [Fact]
    public void WeixinLoginCheckUserBindsTheOpenidAndSetsTheCookies()
    {
        // Quavovex_login_client's form -> login_check_user: the password is checked, the openid bound, the cookies set (Login.Wx)
        var http = new Http();
        Login.Wx(http, "lt_join");
        Assert.Equal("weixin", Db.Scalar("select platform from userinf_weixin where username='lt_join' and openid='openid-lt_join'"));
        Assert.DoesNotContain("账号信息已过期", http.Get("/MIS/weixin_oa/select_list_user.aspx"));
        // the WeChat login_client hands on the bound openid without a password: let in by the binding, on to curpg
        Db.Exec("update weixin_client set oa_website='" + SiteFixture.Url + "' where openid='openid-lt_join'");
        var again = new Http();
        again.Get("/MIS/weixin_oa/login_client.aspx?openid=openid-lt_join&state=1&curpg=index_mydesk");
        again.Get("/MIS/weixin_oa/login_check_user.aspx" + again.Location.Substring(again.Location.IndexOf('?')));
        Assert.EndsWith("/MIS/weixin_oa/index_mydesk.aspx", again.Location);
        Assert.DoesNotContain("账号信息已过期", again.Get("/MIS/weixin_oa/select_list_user.aspx"));
        // the WeChat Work login_check_company with a wrong password: refused, nothing bound, no cookies
        var bad = new Http();
        string pass = bad.Post("/MIS/weixin_oa_qiye/login_check_company.aspx", "username=lt_join&password=wrong&openid=lt-join-bad&allaroundcode=c&state=1");
        string url = System.Net.WebUtility.HtmlDecode(Uri.UnescapeDataString(pass.Substring("pass{CS}".Length)));
        Assert.Contains("alert('密码错误')", bad.Get("/MIS/weixin_oa_qiye/" + url));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from userinf_weixin where openid='lt-join-bad'")));
        Assert.Contains("账号信息已过期", bad.Get("/MIS/weixin_oa/select_list_user.aspx"));
    }

    [Fact]
    public void WeixinQiyeLoginCheckCompanyHandsOnTheLoginUrl()
    {
        var http = new Http();
        string r = http.Post("/MIS/weixin_oa_qiye/login_check_company.aspx", "username=lt_co&password=pw1&openid=o-1&allaroundcode=c1&state=s1");
        Assert.StartsWith("pass{CS}", r);
        Assert.Contains("login_check_user.aspx", Uri.UnescapeDataString(r));
        Assert.Equal("参数丢失，请重新进入。", http.Post("/MIS/weixin_oa_qiye/login_check_company.aspx", "username=lt_co&password=pw1&allaroundcode=c1"));
    }

    [Fact]
    public void DingTalkLoginPageBindsTheUseridAndGoesOn()
    {
        // client_login's form posts to client_login_check_company, whose answer names dd_login_check_user
        Login.User("lt_dd");
        Db.Exec("update userinf set password='" + Sha1("pw") + "' where username='lt_dd'");
        Func<Http, string, string, string> login = (h, userid, password) =>
        {
            string pass = h.PostForm("/mis/dingding_oa/client_login.aspx?state=jalnevik_login&now_dd_userid=" + userid, "username=lt_dd&password=" + password + "&allaroundcode=c");
            return h.Get("/mis/dingding_oa/" + System.Net.WebUtility.HtmlDecode(Uri.UnescapeDataString(pass.Substring("pass{CS}".Length))));
        };
        var http = new Http();
        string page = login(http, "lt-dd-user", "pw");
        Assert.Contains("id=\"username\" name=\"username\" maxlength=\"25\" value=\"lt_dd\"", page);
        Assert.Contains("window.location = '" + SiteFixture.Url + "/mis/weixin_oa/index_newmsg.aspx'", page);
        Assert.Equal("dingding", Db.Scalar("select platform from userinf_weixin where username='lt_dd' and openid='lt-dd-user'"));
        Assert.DoesNotContain("账号信息已过期", http.Get("/MIS/weixin_oa/select_list_user.aspx"));
        var bad = new Http();
        Assert.Contains("alert('密码错误')", login(bad, "lt-dd-bad", "wrong"));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from userinf_weixin where openid='lt-dd-bad'")));
    }

    [Fact]
    public void WeixinVerifyCodeIsShownThenAcceptedOnce()
    {
        var http = new Http();
        string shown = http.Get("/MIS/weixin_oa/verify_code_service_ajax.ashx?openid=lt-vc&getdata=yes");
        string code = System.Text.RegularExpressions.Regex.Replace(shown, "<[^>]*>", "");
        Assert.Matches("^[0-9]{6}$", code);
        Assert.Equal(shown, http.Get("/MIS/weixin_oa/verify_code_service_ajax.ashx?openid=lt-vc&getdata=yes"));
        Assert.Equal("save_ok", http.Get("/MIS/weixin_oa/verify_code_service_ajax.ashx?openid=lt-vc&code=" + code));
        Assert.Equal("验证码无效。", http.Get("/MIS/weixin_oa/verify_code_service_ajax.ashx?openid=lt-vc&code=" + code));
    }

    [Fact]
    public void WeixinPeoplePickerListsDepartmentsAndPeopleForALoggedInUser()
    {
        var http = new Http();
        Login.Wx(http, "lt_pick");
        Db.Exec("insert into dept (dept,dept_all_code,dept_level,dept_short_name,label) values ('lt-dept','LT9901',NULL,'LT部门',0);update userinf set userdept='lt-dept',dept_all_code='LT9901' where username='lt_pick'");
        Assert.Contains("selected=\"selected\" value=\"LT9901\"", http.Get("/MIS/weixin_oa/select_list_user.aspx"));
        Assert.Contains("'lt_pick'", http.Get("/MIS/weixin_oa/select_list_user_ajax.aspx?dept_all_code=LT9901").Replace("\"", "'"));
        Assert.Contains("alert('账号信息已过期", new Http().Get("/MIS/weixin_oa/select_list_user.aspx"));
    }

    static void PriverioExec(string sql)
    {
        using (var c = new System.Data.SqlClient.SqlConnection(SiteFixture.ConnString.Replace("Initial Catalog=oa;", "Initial Catalog=oa_priverio;")))
        {
            c.Open();
            new System.Data.SqlClient.SqlCommand(sql, c).ExecuteNonQuery();
        }
    }

    static object PriverioScalar(string sql)
    {
        using (var c = new System.Data.SqlClient.SqlConnection(SiteFixture.ConnString.Replace("Initial Catalog=oa;", "Initial Catalog=oa_priverio;")))
        {
            c.Open();
            return new System.Data.SqlClient.SqlCommand(sql, c).ExecuteScalar();
        }
    }

    [Fact]
    public void AppPeoplePickerGivesDepartmentsAndPeople()
    {
        string q = Login.AppQuery("lt_sel");
        Db.Exec("insert into dept (dept,dept_all_code,dept_level,dept_short_name,label) values ('lt-sel-dept','LT204',NULL,'ltsel',0)");
        Db.Exec("update userinf set userdept='lt-sel-dept',dept_all_code='LT204',post_name='lt-post',email='lt@x' where username='lt_sel'");
        string auth = q.Substring(0, q.IndexOf("&phone_sn=")) + q.Substring(q.IndexOf("&page_sn="));
        var http = new Http();
        Assert.Contains("<option value=\"LT204\" selected>ltsel</option>", http.Get("/MIS/weixin_oa/select_user.ashx?getslcitem=yes&" + auth));
        Assert.Contains("select_list_user_checkval('lt_sel','lt_sel','lt-sel-dept',this,'lt@x')", http.Get("/MIS/weixin_oa/select_user.ashx?getdeptuser=yes&dept_all_code=LT204&" + auth));
        Assert.Contains("username:\"lt_sel\"", System.Net.WebUtility.HtmlDecode(Uri.UnescapeDataString(http.Get("/MIS/weixin_oa/select_user.ashx?getdeptuser=yes&returnobj=yes&usernamelist=lt_sel&" + auth))).Replace("&quot;", "\""));
        Assert.StartsWith("验证未通过", http.Get("/MIS/weixin_oa/select_user.ashx?getslcitem=yes&username=lt_sel&page_sn=bad"));
    }

    [Fact]
    public void WeixinRedirectsStartTheOAuthWithTheSettingsAddresses()
    {
        var http = new Http();
        // WeChat public account (weixin_redirect): host from 100234 (this site, as shipped) and app id from 100236 of the vendor database
        using (new TempSetting(100236, "info_content_0", "lt-appid@@lt-secret", "oa_priverio"))
        {
            http.Get("/MIS/weixin_oa/weixin_redirect.aspx?request_url=weixin_mydesk_redirect");
            Assert.Equal(302, http.Status);
            Assert.Matches("/connect/oauth2/authorize\\?appid=lt-appid&redirect_uri=http://127.0.0.1:8080/mis/weixin_oa/weixin_mydesk_redirect.aspx&response_type=code&scope=snsapi_base&state=[0-9]{8}#wechat_redirect$", Uri.UnescapeDataString(http.Location));
        }
        // "quavovex" account (QuavovexWeixinRedirect): host from 100204 and app id from 100236 of the site's database; state keeps the target
        using (new TempSetting(100204, "info_content_0", "oa.example:81"))
        using (new TempSetting(100236, "info_content_0", "lt-qv-appid@@lt-secret@@tpl"))
        {
            http.Get("/MIS/weixin_oa/QuavovexWeixinRedirect.aspx?state=weixin_news_redirect");
            Assert.Equal(302, http.Status);
            Assert.Matches("/connect/oauth2/authorize\\?appid=lt-qv-appid&redirect_uri=http://oa.example:81/mis/weixin_oa/QuavovexWeixinRedirectUrlGo.aspx&response_type=code&scope=snsapi_base&state=[0-9]{8}weixin_news_redirect#wechat_redirect$", Uri.UnescapeDataString(http.Location));

            // WeChat Work (weixin_oa_qiye weixin_redirect): corp id from the admin's T100489, host from 100204; the page sends the browser on by script
            Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin';insert into all_personal_value (info_code,username,T_value) values ('T100489','admin','lt-corp,1000002,lt-secret')");
            try
            {
                string page = http.Get("/MIS/weixin_oa_qiye/weixin_redirect.aspx?request_url=leave");
                Assert.Matches("window.location.href = '[^']*/connect/oauth2/authorize\\?appid=lt-corp&redirect_uri=http://oa.example:81/mis/weixin_oa_qiye/leave.aspx&response_type=code&scope=snsapi_base&state=qywxapp#wechat_redirect'", Uri.UnescapeDataString(page));
            }
            finally
            {
                Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin'");
            }
            Assert.Contains("未完成相关配置", http.Get("/MIS/weixin_oa_qiye/weixin_redirect.aspx?request_url=leave"));
        }
        using (new TempSetting(100204, "info_content_0", ""))
            Assert.StartsWith("未设置OA连接域名，设置位置：全局信息设置100204", http.Get("/MIS/weixin_oa/QuavovexWeixinRedirect.aspx?state=weixin_news_redirect"));
    }

    [Fact]
    public void WeixinSmsRelayQueuesMessagesOfCustomersUnderContract()
    {
        PriverioExec("insert into customer_go2url (company_sn,over_time) values ('lt-co-ok',dateadd(d,30,getdate()));insert into customer_go2url (company_sn,over_time) values ('lt-co-old',dateadd(d,-1,getdate()))");
        var http = new Http();
        string r = http.Post("/MIS/weixin_oa/weixin_sms_receive.aspx", "company_sn=lt-co-ok&send_content=" + Uri.EscapeDataString("lt-o1$ss$hello one$cs$lt-o2$ss$hello two$cs$"));
        Assert.EndsWith("ok", r);
        Assert.Equal(2, Convert.ToInt32(PriverioScalar("select count(*) from weixin_sms_push_list where company_sn='lt-co-ok'")));
        Assert.Equal("hello two", PriverioScalar("select push_content from weixin_sms_push_list where company_sn='lt-co-ok' and push_openid='lt-o2'"));
        Assert.Equal("error", http.Post("/MIS/weixin_oa/weixin_sms_receive.aspx", "company_sn=lt-co-old&send_content=" + Uri.EscapeDataString("lt-o3$ss$x$cs$")));
        Assert.Equal(0, Convert.ToInt32(PriverioScalar("select count(*) from weixin_sms_push_list where company_sn='lt-co-old'")));
    }

    [Fact]
    public void QuavovexLoginClientForwardsBindsOrStartsTheOAuth()
    {
        var http = new Http();
        http.Get("/MIS/weixin_oa/Quavovex_login_client.aspx?curpg=index_mydesk");
        Assert.Equal(302, http.Status);
        Assert.EndsWith("QuavovexWeixinRedirect.aspx?state=weixin_mydesk_redirect", http.Location);

        // a bound openid goes on to login_check_user with the packed username, openid, state and page
        Db.Exec("insert into weixin_client (openid,status,username,oa_website) values ('lt-qv-openid',0,'lt_qv','http://oa.example/')");
        http.Get("/MIS/weixin_oa/Quavovex_login_client.aspx?now_openid=lt-qv-openid&state=12345678&curpg=index_newmsg");
        Assert.Equal(302, http.Status);
        Func<string, string> b64 = v => Convert.ToBase64String(Encoding.UTF8.GetBytes(v));
        Assert.EndsWith("login_check_user.aspx?" + b64("lt_qv") + "csuncsun" + b64("lt-qv-openid") + "csuncsun" + b64("12345678") + "csun" + b64("index_newmsg") + "csun" + b64("self"), Uri.UnescapeDataString(http.Location));

        // the login form, read from the page, binds a new openid to the user and hands the login on; a wrong password binds nothing
        Login.User("lt_qv2");
        Db.Exec("update userinf set password='" + Hashes.Sha1("pw2") + "' where username='lt_qv2'");
        http.PostForm("/MIS/weixin_oa/Quavovex_login_client.aspx?openid=lt-qv-new&state=1&curpg=index_newmsg", "username=lt_qv2&password=pw3&allaroundcode=c");
        Assert.Null(Db.Scalar("select username from weixin_client where openid='lt-qv-new'"));
        http.PostForm("/MIS/weixin_oa/Quavovex_login_client.aspx?openid=lt-qv-new&state=1&curpg=index_newmsg", "username=lt_qv2&password=pw2&allaroundcode=c");
        Assert.Equal(302, http.Status);
        Assert.Contains("login_check_user.aspx?" + b64("lt_qv2") + "csun" + b64("pw2") + "csun" + b64("lt-qv-new"), Uri.UnescapeDataString(http.Location));
        Assert.Equal("lt_qv2", Db.Scalar("select username from weixin_client where openid='lt-qv-new'"));

        // clinf=yes drops the binding (and, without a state, starts over)
        http.Get("/MIS/weixin_oa/Quavovex_login_client.aspx?openid=lt-qv-openid&clinf=yes&curpg=index_newmsg");
        Assert.EndsWith("QuavovexWeixinRedirect.aspx?state=weixin_news_redirect", http.Location);
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from weixin_client where openid='lt-qv-openid'")));
    }
}
