using System;
using Xunit;

// Helpers for the attendance and HR tests: a fresh user and a right; logins come from Login (tests/Site.cs).
public static class AttendanceTestsHelp
{
    static int seq;

    // A fresh user (unique name) in department code 001; returns the username.
    public static string NewUser(string prefix)
    {
        string u = prefix + DateTime.Now.ToString("HHmmssfff") + (seq++);
        Db.Exec("insert into userinf(username,name,forbid,userdept,dept_all_code,position_all_code) values('" + u + "','N" + u + "','no','D1','001','001')");
        return u;
    }

    public static void Grant(string u, string code)
    {
        Db.Exec("insert into popedom_user(Y_InterID,username,popedom) values('" + code + "','" + u + "',3)");
    }

    // A department with a numeric inner_id (the settings page keys on it); puts the users in it; returns its inner_id.
    public static string Dept(params string[] users)
    {
        string id = (700000000 + (DateTime.Now.Ticks / 10000) % 100000000 + seq++).ToString();
        Db.Exec("insert into dept(inner_id,dept,dept_all_code,dept_level,dept_short_name,label) values('" + id + "','D" + id + "','C" + id + "',1,'S" + id + "',0)");
        foreach (var u in users) Db.Exec("update userinf set dept_inner_id='" + id + "',dept_all_code='C" + id + "' where username='" + u + "'");
        return id;
    }

    // A punch as save_kaoqin writes it; returns its id.
    public static int Punch(string u, string address)
    {
        Db.Exec("insert into hr_attendance_time_list(attendance_code,AttendanceTime,inputor,longitude,latitude,address,type) values('" + u + "',getdate(),'" + u + "','120.5','30.5','" + address + "',1)");
        return Convert.ToInt32(Db.Scalar("select max(id) from hr_attendance_time_list where inputor='" + u + "'"));
    }

    public static void Priverio(string sql)
    {
        using (var c = new System.Data.SqlClient.SqlConnection(SiteFixture.ConnString.Replace("Initial Catalog=oa;", "Initial Catalog=oa_priverio;")))
        {
            c.Open();
            new System.Data.SqlClient.SqlCommand(sql, c).ExecuteNonQuery();
        }
    }

    public static Http Web(string u) { var h = new Http(); Login.Web(h, u); return h; }

    public static Http Wx(string u) { var h = new Http(); Login.Wx(h, u); return h; }
}

[Collection("site")]
public class AttendanceTests
{
    [Fact]
    public void SaveKaoqin_records_an_app_punch_and_the_list_returns_it()
    {
        string u = AttendanceTestsHelp.NewUser("kq");
        AttendanceTestsHelp.Grant(u, "00.101895");
        var h = new Http();
        string body = h.Get("/MIS/app_callback/save_kaoqin.aspx?" + Login.AppQuery(u)
            + "&get_address=Road_||_201&user_longitude=120.1&user_latitude=30.2&coordsType=gcj02");
        Assert.Equal("[{\"exe_result\":\"0\"},]", body);
        Assert.Equal("Road 1", Convert.ToString(Db.Scalar("select address from hr_attendance_time_list where inputor='" + u + "'")));
        Assert.Equal(u, Convert.ToString(Db.Scalar("select attendance_code from hr_attendance_time_list where inputor='" + u + "'")));
        // an empty timecard number is filled with the username
        Assert.Equal(u, Convert.ToString(Db.Scalar("select timecard_no from userinf where username='" + u + "'")));

        string list = h.Get("/MIS/app_callback/get_kaoqin_list.aspx?" + Login.AppQuery(u));
        Assert.StartsWith("[{\"id\":\"", list);
        Assert.Contains("\"longitude\":\"120.1\"", list);

        // a clock-in photo older than the kept days (N100596, 365 by default) is cleared by the next look-up
        Db.Exec("insert into hr_attendance_kqimg (username,T_value,input_time) values ('" + u + "','/old.jpg','2012-01-01')");
        string last = h.Get("/MIS/app_callback/get_last_kaoqin.aspx?" + Login.AppQuery(u));
        Assert.StartsWith("[{\"address\":\"Road+1\",", last);
        Assert.Contains("\"jd\":\"120.1\"", last);
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from hr_attendance_kqimg where username='" + u + "'")));

        // the next page below an id: the punch is below id+1, nothing is below it
        int id = Convert.ToInt32(Db.Scalar("select id from hr_attendance_time_list where inputor='" + u + "'"));
        Assert.StartsWith("[{\"id\":\"" + id + "\"", h.Get("/MIS/app_callback/get_kaoqin_list_more.aspx?" + Login.AppQuery(u) + "&min_id=" + (id + 1)));
        Assert.Equal("[]", h.Get("/MIS/app_callback/get_kaoqin_list_more.aspx?" + Login.AppQuery(u) + "&min_id=" + id));
    }

    [Fact]
    public void Attendance_data_input_saves_a_days_status_for_a_department_editor()
    {
        string editor = AttendanceTestsHelp.NewUser("ade");
        string worker = AttendanceTestsHelp.NewUser("adw");
        string worker2 = AttendanceTestsHelp.NewUser("adx");
        string dept = AttendanceTestsHelp.Dept(editor, worker, worker2);
        Db.Exec("insert into all_personal_value(info_code,username,T_value,N_value) values('T100267','jalnevik','x，" + editor + "'," + dept + ")");
        var h = AttendanceTestsHelp.Web(editor);
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        string body = h.Post("/MIS/hr/attendance_data_input.aspx", "att_date=" + today + "&dept_all_code=C" + dept + "&saveflag=yes&att_user=" + worker + "&att_status=1&remark=sick");
        Assert.Contains("保存成功", body);
        Assert.Contains("N" + worker + "<input type=\"hidden\" name=\"att_user\" value=\"" + worker + "\"", body);
        Assert.Contains("name=\"remark\" value=\"sick\"", body);
        Assert.Equal("1|sick|" + editor, Convert.ToString(Db.Scalar("select cast(att_status as nvarchar(10))+'|'+remark+'|'+inputor from attendance_data_mgn where username='" + worker + "'")));
        // saving again updates the day's row
        h.Post("/MIS/hr/attendance_data_input.aspx", "att_date=" + today + "&dept_all_code=C" + dept + "&saveflag=yes&att_user=" + worker + "&att_status=4&remark=x");
        Assert.Equal("4", Convert.ToString(Db.Scalar("select cast(att_status as nvarchar(10)) from attendance_data_mgn where username='" + worker + "'")));
        // each row's remark stays with its user, spaces and commas kept
        h.Post("/MIS/hr/attendance_data_input.aspx", "att_date=" + today + "&dept_all_code=C" + dept + "&saveflag=yes&att_user=" + worker + "&att_user=" + worker2 + "&att_status=1&att_status=2&remark=" + Uri.EscapeDataString("late, 10 min") + "&remark=ok");
        Assert.Equal("late, 10 min|ok", Convert.ToString(Db.Scalar("select (select remark from attendance_data_mgn where username='" + worker + "')+'|'+(select remark from attendance_data_mgn where username='" + worker2 + "')")));
        // a user outside the editor's departments is not saved
        h.Post("/MIS/hr/attendance_data_input.aspx", "att_date=" + today + "&dept_all_code=C" + dept + "&saveflag=yes&att_user=admin&att_status=3&remark=x");
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from attendance_data_mgn where username='admin'")));
        // a past day needs the back-entry right (T100268); a future day is refused to everyone
        string past = DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd");
        Assert.Contains("您没有" + past + "的补录权限", h.Post("/MIS/hr/attendance_data_input.aspx", "att_date=" + past + "&dept_all_code=C" + dept));
        Assert.Contains("只允许录入当天或补录以往的考勤信息", h.Post("/MIS/hr/attendance_data_input.aspx", "att_date=2099-01-01&dept_all_code=C" + dept));
        // someone who is not an editor of the department cannot enter today
        Assert.Contains("您无该部门的录入权限", AttendanceTestsHelp.Web(worker).Post("/MIS/hr/attendance_data_input.aspx", "att_date=" + today + "&dept_all_code=C" + dept));
    }

    [Fact]
    public void Attendance_data_setting_saves_editors_per_department_for_the_admin_only()
    {
        string admin = AttendanceTestsHelp.NewUser("ads");
        AttendanceTestsHelp.Grant(admin, "00.100185");
        string dept = "3" + AttendanceTestsHelp.Dept();   // past int's range: the page reads the id as a long
        Db.Exec("update dept set inner_id='" + dept + "',dept_short_name='S" + dept + "' where inner_id='" + dept.Substring(1) + "'");
        var h = AttendanceTestsHelp.Web(admin);
        string form = "saveflag=yes&dept_innerid=" + dept + "&hidden_alloweditor=e1&alloweditor=E1&hidden_alloweditor_add=b1&alloweditor_add=B1";
        Assert.Contains("保存成功", h.Post("/MIS/hr/attendance_data_setting.aspx", form));
        h.Post("/MIS/hr/attendance_data_setting.aspx", form.Replace("=e1", "=e2"));
        Assert.Equal("e2|E1", Convert.ToString(Db.Scalar("select cast(T_value as nvarchar(100))+'|'+cast(M_value as nvarchar(100)) from all_personal_value where info_code='T100267' and N_value=" + dept)));
        Assert.Equal("b1", Convert.ToString(Db.Scalar("select cast(T_value as nvarchar(100)) from all_personal_value where info_code='T100268' and N_value=" + dept)));
        string list = h.Get("/MIS/hr/attendance_data_setting.aspx");
        Assert.Contains("S" + dept + "<input type=\"hidden\" name=\"dept_innerid\" value=\"" + dept + "\"", list);
        Assert.Contains("name=\"hidden_alloweditor\" value=\"e2\"", list);
        Assert.Contains("仅网管使用，您无权访问。", AttendanceTestsHelp.Web(AttendanceTestsHelp.NewUser("adn")).Get("/MIS/hr/attendance_data_setting.aspx"));
    }

    [Fact]
    public void Attendance_data_look_shows_a_day_and_a_range_for_the_department()
    {
        string viewer = AttendanceTestsHelp.NewUser("adl");
        string worker = AttendanceTestsHelp.NewUser("adx"), ranked = AttendanceTestsHelp.NewUser("ady");
        string dept = AttendanceTestsHelp.Dept(worker, ranked);
        Db.Exec("insert into mis_position(inner_id,pri) values('P" + dept + "',1); update userinf set position_inner_id='P" + dept + "' where username='" + ranked + "'");
        string id = Convert.ToString(Db.Scalar("select id from userinf where username='" + worker + "'"));
        Db.Exec("insert into attendance_data_mgn(att_date,username,name,att_status,remark,userinfid) values('2030-06-01','" + worker + "','N" + worker + "',1,'trip1'," + id + ")");
        Db.Exec("insert into attendance_data_mgn(att_date,username,name,att_status,remark,userinfid) values('2030-06-02','" + worker + "','N" + worker + "',4,'',"  + id + ")");
        var h = AttendanceTestsHelp.Web(viewer);
        string day = h.Get("/MIS/hr/attendance_data_look.aspx?att_date=2030-06-01&dept_all_code=C" + dept);
        Assert.Contains("N" + worker, day);
        Assert.Contains("请假", day);
        Assert.Contains("trip1", day);
        string range = h.Get("/MIS/hr/attendance_data_look.aspx?att_date=2030-06-01&att_date_end=2030-06-03&dept_all_code=C" + dept);
        Assert.Contains("6月3日", range);
        Assert.InRange(range.IndexOf("N" + worker), 0, range.IndexOf("N" + ranked));   // by position rank, none (NULL) first
        // per day: status and remark; then the counts of present, leave and absent days
        Assert.Contains("<td>请假</td><td>trip1</td><td>旷工</td><td></td><td>&nbsp;</td><td></td><td>0</td><td>1</td><td>1</td>",
            System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(range, "<td[^>]*>", "<td>"), "\\s+", ""));
        // filtered by status: only people with a leave day (1) stay
        Assert.DoesNotContain("N" + worker, h.Get("/MIS/hr/attendance_data_look.aspx?att_date=2030-06-01&dept_all_code=C" + dept + "&att_status=0"));
    }

    [Fact]
    public void Attendance_shell_pages_answer_a_logged_in_user_and_turn_away_others()
    {
        string u = AttendanceTestsHelp.NewUser("adh");
        string dept = AttendanceTestsHelp.Dept(u);
        var h = AttendanceTestsHelp.Web(u);
        var stale = new Http();
        stale.Cookies.Add(new Uri(SiteFixture.Url), new System.Net.Cookie("oabusyusername", u));
        foreach (var p in new[] { "/MIS/hr/attendance_data_add.aspx", "/MIS/hr/attendance_data_today.aspx" })
        {
            string page = h.Get(p);
            Assert.Contains("window.top.show_loading()", page);
            Assert.Contains("name=\"dept_all_code\" value=\"C" + dept + "\"", page);   // the form for the frame starts at the user's department
            Assert.Contains("账号信息已过期", stale.Get(p));
        }
    }

    [Fact]
    public void SaveKaoqin_refuses_without_right_token_or_fields()
    {
        string u = AttendanceTestsHelp.NewUser("kqn");
        var h = new Http();
        Assert.Equal("[{\"exe_result\":\"error2\"},]", h.Get("/MIS/app_callback/save_kaoqin.aspx?" + Login.AppQuery(u)));
        Assert.Equal("check_error", h.Get("/MIS/app_callback/save_kaoqin.aspx?username=" + u + "&phone_sn=x&page_sn=bad"));
        Assert.Equal("info_error", h.Get("/MIS/app_callback/save_kaoqin.aspx?username=" + u));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from hr_attendance_time_list where inputor='" + u + "'")));
    }

    [Fact]
    public void Wechat_attendance_pages_turn_away_a_caller_without_the_wechat_login()
    {
        string u = AttendanceTestsHelp.NewUser("kqw");
        var anon = new Http();
        var wx = AttendanceTestsHelp.Wx(u);
        foreach (var p in new[] { "/MIS/weixin_oa/kaoqin_list.aspx", "/MIS/weixin_oa/kaoqin_list_other.aspx", "/MIS/weixin_oa/kaoqin.aspx" })
        {
            Assert.Contains("账号信息已过期", anon.Get(p));
            Assert.Contains("var username = \"" + u + "\";", wx.Get(p));
        }
        Assert.Contains("身份验证信息失效", anon.Get("/MIS/weixin_oa/kaoqin_list_other_weui.aspx"));
        Assert.Contains("var username = \"" + u + "\";", wx.Get("/MIS/weixin_oa/kaoqin_list_other_weui.aspx"));
        // the clock-in pages hand the user and the punch id to their script
        foreach (var p in new[] { "/MIS/weixin_oa/kaoqin.aspx", "/MIS/weixin_oa/kaoqin_weui.aspx" })
        {
            string page = wx.Get(p + "?id=7");
            Assert.Contains("var username = \"" + u + "\";", page);
            Assert.Contains("var id = \"7\";", page);
        }
    }

    [Fact]
    public void App_attendance_list_shell_checks_username_and_page_sn()
    {
        string u = AttendanceTestsHelp.NewUser("kqa");
        var h = new Http();
        Assert.Contains("var checkresult = 1;", h.Get("/MIS/app_msg/kaoqin_list.aspx?" + Login.AppQuery(u)));
        Assert.Contains("var checkresult = 6;", h.Get("/MIS/app_msg/kaoqin_list.aspx?username=" + u + "&page_sn=bad"));
        Assert.Contains("var checkresult = 5;", h.Get("/MIS/app_msg/kaoqin_list.aspx?username=nobody" + u + "&page_sn=bad"));
        Assert.Contains("var checkresult = 2;", h.Get("/MIS/app_msg/kaoqin_list.aspx?page_sn=x"));
    }

    [Fact]
    public void Other_staff_punches_are_listed_to_a_superior_and_paged_by_id()
    {
        string boss = AttendanceTestsHelp.NewUser("kqb");
        string worker = AttendanceTestsHelp.NewUser("kqs");
        string other = AttendanceTestsHelp.NewUser("kqo");
        string pos = "PC" + boss;
        Db.Exec("update userinf set position_all_code='" + pos + "' where username='" + boss + "'");
        Db.Exec("insert into mis_position(inner_id,position_name,position_all_code) values('PI" + worker + "','P','" + pos + "01')");
        Db.Exec("update userinf set position_inner_id='PI" + worker + "',timecard_no='" + worker + "' where username='" + worker + "'");
        int first = AttendanceTestsHelp.Punch(worker, "A1");
        int second = AttendanceTestsHelp.Punch(worker, "A2");
        var h = new Http();
        string list = h.Get("/MIS/app_callback/kaoqin_other_user_list.aspx?" + Login.AppQuery(boss));
        Assert.Contains("{\"id\":\"" + second + "\",\"user\":\"N" + boss + "\",\"kaoqin_name\":\"N" + worker + "\",", list);
        Assert.Contains("\"address\":\"A1\"", list);
        string more = h.Get("/MIS/app_callback/kaoqin_other_user_list_more.aspx?" + Login.AppQuery(boss) + "&min_id=" + second);
        Assert.Contains("\"id\":\"" + first + "\"", more);
        Assert.DoesNotContain("\"id\":\"" + second + "\"", more);
        // someone outside the position tree sees nothing of the worker, until given right 00.100199
        Assert.DoesNotContain("N" + worker, h.Get("/MIS/app_callback/kaoqin_other_user_list.aspx?" + Login.AppQuery(other)));
        AttendanceTestsHelp.Grant(other, "00.100199");
        Assert.Contains("N" + worker, h.Get("/MIS/app_callback/kaoqin_other_user_list.aspx?" + Login.AppQuery(other)));
        Assert.Equal("check_error", h.Get("/MIS/app_callback/kaoqin_other_user_list_more.aspx?username=" + boss + "&phone_sn=x&page_sn=bad&min_id=9"));
    }

    [Fact]
    public void Wechat_local_server_punch_goes_through_save_kaoqin_and_the_page_shows_it()
    {
        string u = AttendanceTestsHelp.NewUser("kql");
        AttendanceTestsHelp.Grant(u, "00.101895");
        Db.Exec("insert into user_login_mac_table(mac,username) values('" + u + "','" + u + "')");
        var wx = AttendanceTestsHelp.Wx(u);
        Assert.Contains("账号信息已过期", new Http().Get("/MIS/weixin_oa/kaoqin_wx_localserver_save.ashx?open_id=o"));
        Assert.Contains("参数丢失", wx.Get("/MIS/weixin_oa/kaoqin_wx_localserver_save.ashx"));
        wx.Get("/MIS/weixin_oa/kaoqin_wx_localserver_save.ashx?open_id=o&get_address=Lane%269&user_longitude=121.5&user_latitude=31.2");
        Assert.Equal(302, wx.Status);
        Assert.StartsWith("/MIS/app_callback/save_kaoqin.aspx?wx_aliyun=1&username=" + u + "&phone_sn=" + u + "&page_sn=", wx.Location);
        Assert.Equal("[{\"exe_result\":\"0\"},]", wx.Get(wx.Location));
        Assert.Equal("121.5|31.2", Convert.ToString(Db.Scalar("select longitude+'|'+latitude from hr_attendance_time_list where inputor='" + u + "' and address like 'Lane_9'")));

        string page = wx.Get("/MIS/weixin_oa/kaoqin_wx_localserver.aspx?open_id=o");
        Assert.Contains("上次考勤地点：Lane＆9", page);
        Assert.Contains("账号信息已过期", new Http().Get("/MIS/weixin_oa/kaoqin_wx_localserver.aspx?open_id=o"));
    }

    [Fact]
    public void Wechat_cloud_relay_records_the_punch_on_the_customer_site()
    {
        string u = AttendanceTestsHelp.NewUser("kqc");
        AttendanceTestsHelp.Grant(u, "00.101895");
        Db.Exec("insert into user_login_mac_table(mac,username) values('" + u + "','" + u + "')");
        AttendanceTestsHelp.Priverio("insert into weixin_client(openid,status,username,company_all_name) values('oc" + u + "',0,'" + u + "','Co" + u + "')");
        AttendanceTestsHelp.Priverio("insert into customer_go2url(company_name,oa_website) values('Co" + u + "','" + SiteFixture.Url + "/')");
        var h = new Http();
        Assert.Equal("[{\"exe_result\":\"0\"},]", h.Get("/MIS/weixin_oa/kaoqin_wx_aliyun_save.ashx?open_id=oc" + u + "&get_address=Cloud%261&user_longitude=122.1&user_latitude=32.1"));
        // the address keeps its '&' (stored full-width, as save_kaoqin filters it)
        Assert.Equal("122.1|32.1", Convert.ToString(Db.Scalar("select longitude+'|'+latitude from hr_attendance_time_list where inputor='" + u + "' and address like 'Cloud_1'")));
        Assert.Contains("账号验证信息失效", h.Get("/MIS/weixin_oa/kaoqin_wx_aliyun_save.ashx?open_id=unknown" + u));
    }

    [Fact]
    public void Wechat_clock_in_page_saves_punches_through_save_kaoqin_and_reads_the_last()
    {
        string u = AttendanceTestsHelp.NewUser("kqd");
        var wx = AttendanceTestsHelp.Wx(u);
        string api = "/MIS/API/GD/API_weixin_daily.aspx?action=";
        string punch = "[{\"empno\":\"" + u + "\",\"addressname\":\"当前坐标：120.1,30.2\",\"lat\":\"30.2\",\"addressdetail\":\"D1\",\"lng\":\"120.1\",\"type\":\"1\",\"content\":\"c\"}]";
        Assert.Equal("{\"code\":0,\"msg\":\"您没有考勤权限\"}", wx.Post(api + "addkaoqin", punch));
        Assert.Contains("未找到", wx.Get(api + "getkaoqin&phone_sn=" + u + "&id="));
        AttendanceTestsHelp.Grant(u, "00.101895");
        Assert.Equal("{\"code\":1}", wx.Post(api + "addkaoqin", punch));
        Assert.Equal("120.1|30.2", Convert.ToString(Db.Scalar("select longitude+'|'+latitude from hr_attendance_time_list where inputor='" + u + "' and address='当前坐标：120.1,30.2'")));
        // the page's second way: a picture key first (no picture is sent), then the punch with its address in addressdetail
        Assert.Equal("[]", wx.Post(api + "addimg_v2&id=15667", "[{\"key\":\"taskid_N" + u + "\",\"fileName\":\"paizhao.jpg\"}]"));
        Assert.Equal("{\"code\":1}", wx.Post(api + "addkaoqin_v2", punch.Replace("当前坐标：120.1,30.2", "").Replace("D1", "Lane 7")));
        Assert.Contains("\"addressname\":\"Lane 7\",\"empname\":\"N" + u + "\"", wx.Get(api + "getkaoqin&phone_sn=" + u + "&id="));
        int first = Convert.ToInt32(Db.Scalar("select min(id) from hr_attendance_time_list where inputor='" + u + "'"));
        Assert.Contains("\"addressname\":\"当前坐标：120.1,30.2\"", wx.Get(api + "getkaoqin&phone_sn=" + u + "&id=" + first));
        Assert.Contains("账号信息已过期", new Http().Post(api + "addkaoqin", punch));
    }

    [Fact]
    public void Wechat_clock_in_map_page_gets_the_last_punch_and_its_photos()
    {
        string u = AttendanceTestsHelp.NewUser("kqm");
        var wx = AttendanceTestsHelp.Wx(u);
        Assert.Equal("[{\"id\":null,\"kaoqintime\":null,\"address\":null,\"longitude\":null,\"latitude\":null}]", wx.Post("/MIS/weixin_oa/kaoqin_AjaxService.aspx", "option=getKaoqinLocation&username=" + u));
        int id = AttendanceTestsHelp.Punch(u, "Map1");
        Db.Exec("insert into hr_attendance_kqimg(username,T_value,D_value) values('" + u + "','/files/attmgn/kq" + u + ".jpg',getdate())");
        string last = wx.Post("/MIS/weixin_oa/kaoqin_AjaxService.aspx", "option=getKaoqinLocation&username=" + u);
        Assert.StartsWith("[{\"id\":" + id + ",\"kaoqintime\":\"" + DateTime.Now.ToString("yyyy-MM-dd "), last);
        Assert.EndsWith("\"address\":\"Map1\",\"longitude\":\"120.5\",\"latitude\":\"30.5\"}]", last);
        string imgs = wx.Get("/MIS/weixin_oa/getImgs.aspx?username=" + u + "&date=" + DateTime.Now.ToString("yyyy-MM-dd") + "&id=" + id + "&serverid=serverid0");
        Assert.StartsWith("{\"imgs\":\"<attachments><attachment><filename>kq" + u + ".jpg</filename><src>http://127.0.0.1", imgs);
        Assert.EndsWith("/files/attmgn/kq" + u + ".jpg</src></attachment></attachments>\"}", imgs);
    }

    [Fact]
    public void Retired_attendance_pages_print_their_notice()
    {
        var h = new Http();
        foreach (var p in new[] { "/MIS/app_msg/kaoqin_showlog.aspx", "/MIS/app_msg/kaoqin_list_other.aspx" })
        {
            Assert.Contains("Please download the latest version of APP", h.Get(p));
            Assert.Equal(200, h.Status);
        }
    }
}
