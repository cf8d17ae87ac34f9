using System;
using Xunit;

[Collection("site")]
public class HrTests
{
    [Fact]
    public void App_contact_card_saves_each_field_and_preson_info_returns_them()
    {
        string u = AttendanceTestsHelp.NewUser("hrp");
        Db.Exec("insert into stafaddressinf(username) values('" + u + "')");
        var h = new Http();
        string q = Login.AppQuery(u);
        Assert.Equal("[{\"exe_result\":\"0\"}]", h.Get("/MIS/app_callback/preson_info_sex_save.aspx?" + q + "&sex_choose=0"));
        Assert.Contains("\"exe_result\":\"0\"", h.Get("/MIS/app_callback/preson_info_handset_save.aspx?" + q + "&handset=13800000001&sub_handset=13800000002"));
        Assert.Contains("\"exe_result\":\"0\"", h.Get("/MIS/app_callback/preson_info_companytel_save.aspx?" + q + "&companytel=0571-1&sub_companytel=801"));
        Assert.Contains("\"exe_result\":\"0\"", h.Get("/MIS/app_callback/preson_info_qq_save.aspx?" + q + "&qq=12345"));
        Assert.Contains("\"exe_result\":\"0\"", h.Get("/MIS/app_callback/preson_info_callset_save.aspx?" + q + "&callset=1"));
        Assert.Contains("\"exe_result\":\"0\"", h.Get("/MIS/app_callback/preson_info_fax_save.aspx?" + q + "&fax=0571-2"));
        Assert.Equal("男", Convert.ToString(Db.Scalar("select sex from stafaddressinf where username='" + u + "'")));
        Assert.Equal("13800000001", Convert.ToString(Db.Scalar("select handset from stafaddressinf where username='" + u + "'")));

        string card = h.Get("/MIS/app_callback/preson_info.aspx?" + q);
        Assert.StartsWith("[{\"id\":\"", card);
        Assert.Contains("\"companytel\":\"0571-1\"", card);
        Assert.Contains("\"sub_handset\":\"13800000002\"", card);
        Assert.Contains("\"QQ\":\"12345\"", card);
        Assert.Contains("\"callset\":\"1\"", card);
        Assert.Contains("\"fax\":\"0571-2\"", card);
    }

    [Fact]
    public void App_contact_saves_refuse_a_bad_page_sn_or_missing_fields()
    {
        var h = new Http();
        Assert.Equal("check_error", h.Get("/MIS/app_callback/preson_info_sex_save.aspx?username=nobody&phone_sn=x&page_sn=bad&sex_choose=1"));
        Assert.Equal("info_error", h.Get("/MIS/app_callback/preson_info_sex_save.aspx?username=nobody"));
        Assert.Equal("check_error", h.Get("/MIS/app_callback/preson_info.aspx?username=nobody&phone_sn=x&page_sn=bad"));
    }

    [Fact]
    public void Emp_work_arrange_saves_a_days_shifts_shows_them_and_deletes_them()
    {
        string u = AttendanceTestsHelp.NewUser("hra");
        AttendanceTestsHelp.Grant(u, "00.100185");
        var h = AttendanceTestsHelp.Web(u);
        string form = "save_arng=yes&save_date=2031-03-05&id20310305=0&check_typename20310305=" + Uri.EscapeDataString("早班")
            + "&time20310305_1=" + Uri.EscapeDataString("08:00～12:00") + "&time20310305_2=&time20310305_3="
            + "&dept_only20310305=D1&hidden_dept_only20310305=11&worker20310305=W&hidden_worker20310305=" + u
            + "&check_early20310305=5&check_delay20310305=10&work_day_time20310305=8&rest=1&redirect_date=2031-03-01,2031-03-31";
        string saved = h.Post("/MIS/hr/emp_work_arrange.aspx", form);
        Assert.Contains("保存成功", saved);
        Assert.Equal("08|00|12|00|" + u + "|1", Convert.ToString(Db.Scalar("select start_time_h1+'|'+start_time_m1+'|'+end_time_h1+'|'+end_time_m1+'|'+worker_username+'|'+rest from hr_class_arrange where check_date='2031-03-05'")));

        string page = h.Get("/MIS/hr/emp_work_arrange.aspx?hire_date_start=2031-03-05&hire_date_end=2031-03-05");
        Assert.Contains("value=\"早班\" name=\"check_typename20310305\"", page);
        Assert.Contains("value=\"08:00～12:00\"", page);

        // a user without the arranging right cannot delete the day
        AttendanceTestsHelp.Web(AttendanceTestsHelp.NewUser("hrv")).Get("/MIS/hr/emp_work_arrange.aspx?del_arng=yes&del_date=2031-03-05");
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from hr_class_arrange where check_date='2031-03-05'")));

        Assert.Contains("已删除2031-03-05的排班", h.Get("/MIS/hr/emp_work_arrange.aspx?del_arng=yes&del_date=2031-03-05"));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from hr_class_arrange where check_date='2031-03-05'")));

        // a shift name with quotes and '<' shows as typed, in its field and in the day's button handlers
        Db.Exec("delete from hr_class_arrange where check_date='2031-03-06'");
        Db.Exec("insert into hr_class_arrange(check_date,check_typename) values('2031-03-06','O''Neil \"A\" <8h>')");
        page = h.Get("/MIS/hr/emp_work_arrange.aspx?hire_date_start=2031-03-06&hire_date_end=2031-03-06");
        Assert.Contains("value=\"O&#39;Neil &quot;A&quot; &lt;8h&gt;\" name=\"check_typename20310306\"", page);
        Assert.Contains("open_clear_win('20310306','O\\u0027Neil \\&quot;A\\&quot; \\u003c8h\\u003e');", page);

        // batch arrange: the active staff of the chosen department get the chosen shift
        Db.Exec("insert into srrt_str(STR_CODE,str_name) values('" + u + "','S" + u + "')");
        Db.Exec("update srrt_str set dhorder=id where STR_CODE='" + u + "'");
        Db.Exec("insert into Hr_Employees(username,user_name,dept_only,status) values('" + u + "','E" + u + "','" + u + "',0)");
        Db.Exec("insert into hr_attendance_time_setting(attendance_name,state,attendance_begin_time_h_1,attendance_begin_time_m_1,attendance_end_time_h_1,attendance_end_time_m_1) values('B" + u + "',1,'09','00','18','00')");
        string sid = Convert.ToString(Db.Scalar("select attendance_id from hr_attendance_time_setting where attendance_name='B" + u + "'"));
        h.Post("/MIS/hr/emp_work_arrange.aspx", "save_multi=yes&month_arng=" + u + "&arrange_type_id=" + sid + "&hire_date_start=2031-03-07&hire_date_end=2031-03-07");
        Assert.Equal("B" + u + "|09|18|E" + u + "|S" + u + "|09:00:00|18:00:00", Convert.ToString(Db.Scalar("select check_typename+'|'+start_time_h1+'|'+end_time_h1+'|'+worker_name+'|'+dept_only_name+'|'+start_time+'|'+end_time from hr_class_arrange where check_date='2031-03-07'")));
        // the last of several chosen departments is arranged too
        h.Post("/MIS/hr/emp_work_arrange.aspx", "save_multi=yes&month_arng=zz," + u + "&arrange_type_id=" + sid + "&hire_date_start=2031-03-08&hire_date_end=2031-03-08");
        Assert.Equal("E" + u, Convert.ToString(Db.Scalar("select worker_name from hr_class_arrange where check_date='2031-03-08'")));
    }

    [Fact]
    public void My_schedule_and_the_print_notice_show_a_days_shift()
    {
        string w = AttendanceTestsHelp.NewUser("hrm");
        string admin = AttendanceTestsHelp.NewUser("hrn");
        AttendanceTestsHelp.Grant(admin, "00.100185");
        Db.Exec("update userinf set check_regular=1 where username='" + w + "'");
        Db.Exec("insert into hr_class_arrange(check_date,check_typename,start_time_h1,start_time_m1,end_time_h1,end_time_m1,dept_only,position,worker_username,worker_name,nowork_username,rest)"
            + " values('2032-05-06','夜班" + w + "','20','00','23','30','','','" + w + "','W" + w + "','','0')");
        string my = AttendanceTestsHelp.Web(w).Get("/MIS/hr/emp_work_arrange_my.aspx?hire_date_start=2032-05-05&hire_date_end=2032-05-07");
        Assert.Contains("夜班" + w, my);
        Assert.Contains("20:00～23:30", my);
        Assert.Contains("N" + w, my);

        string print = AttendanceTestsHelp.Web(admin).Get("/MIS/hr/emp_work_arrange_print.aspx?hire_date_start=2032-05-06&hire_date_end=2032-05-06&printall=yes");
        Assert.Contains("2032年5月6日", print);
        Assert.Contains("夜班" + w + "</span>（20:00～23:30）:<br>N" + w, print);
    }

    [Fact]
    public void The_print_notice_shows_only_staff_of_departments_granted_to_the_viewer()
    {
        string w = AttendanceTestsHelp.NewUser("hrw");
        string viewer = AttendanceTestsHelp.NewUser("hrx");
        string other = AttendanceTestsHelp.NewUser("hry");
        string d = AttendanceTestsHelp.Dept(w);
        Db.Exec("insert into popedom_user(Y_InterID,username,popedom) values('05.C" + d + "','" + other + "',1)");
        Db.Exec("insert into hr_class_arrange(check_date,check_typename,start_time_h1,start_time_m1,end_time_h1,end_time_m1,dept_only,position,worker_username,worker_name,nowork_username,rest)"
            + " values('2033-06-07','早班" + w + "','08','00','12','00','','','" + w + "','W" + w + "','','0')");
        string url = "/MIS/hr/emp_work_arrange_print.aspx?hire_date_start=2033-06-07&hire_date_end=2033-06-07";
        var h = AttendanceTestsHelp.Web(viewer);
        Assert.DoesNotContain("N" + w, h.Get(url));
        Db.Exec("insert into popedom_user(Y_InterID,username,popedom) values('05.C" + d + "','" + viewer + "',1)");
        Assert.Contains("早班" + w + "</span>（08:00～12:00）:<br>N" + w, h.Get(url));
    }

    [Fact]
    public void Shift_verify_reports_people_chosen_twice()
    {
        string u = AttendanceTestsHelp.NewUser("hrv");
        Db.Exec("update userinf set dept_inner_id='V" + u + "' where username='" + u + "'");
        var h = AttendanceTestsHelp.Web(u);
        // a department and a position as they are added (in use unless marked otherwise)
        string d = AttendanceTestsHelp.Dept();
        Db.Exec("insert into mis_position (inner_id,position_name) values ('Q" + d + "','P" + d + "')");
        string twice = h.Post("/MIS/hr/emp_work_arrange_verify.aspx", "send=yes&dept_like=&dept_only=" + d + "," + d + "&position_code=Q" + d + ",Q" + d + "&nowork=&worker=" + u + "," + u + "&fn=f1");
        Assert.Contains("校验未通过", twice);
        Assert.Contains("【人员】多次出现：N" + u, twice);
        Assert.Contains("【仅本部门】多次出现：D" + d, twice);
        Assert.Contains("【岗位】多次出现：P" + d, twice);
        Assert.Contains("var allow_send = \"0\";", twice);
        string once = h.Post("/MIS/hr/emp_work_arrange_verify.aspx", "send=yes&dept_like=&dept_only=&position_code=&nowork=&worker=" + u + "&fn=f1");
        Assert.Contains("校验已通过", once);
        Assert.Contains("var allow_send = \"1\";", once);
    }

    [Fact]
    public void Retired_hr_pages_print_their_notice()
    {
        var h = new Http();
        foreach (var p in new[] { "credential_list", "credential_list_ajax", "contract_company_list_ajax", "contract_company_list",
            "contract_worker_list_ajax", "contract_worker_list", "more_person_infoiframe", "more_person_upload", "more_person_info",
            "more_person_infoedit", "car_mgn_list_ajax", "car_mgn_remind" })
        {
            Assert.Contains("Please download the latest version of APP", h.Get("/MIS/app_msg/" + p + ".aspx"));
        }
        foreach (var p in new[] { "worker_info_audit_list", "worker_info_adtcfm_ajax", "worker_info_audit_page", "worker_info_audit_content",
            "worker_birthday_list_ajax", "worker_info_audit_list_ajax", "worker_birthday_list" })
        {
            Assert.Contains("页面已停用", h.Get("/MIS/app_msg/" + p + ".aspx"));
        }
    }
}
