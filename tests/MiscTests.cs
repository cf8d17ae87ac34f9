using System;
using System.Text;
using Xunit;

// [misc] group: cloud-print client handlers, app callbacks, retired and placeholder pages.
[Collection("site")]
public class MiscTests
{
    static string Sha1(string s)
    {
        using (var sha = System.Security.Cryptography.SHA1.Create())
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLower();
    }

    // the cloud-print client's hourly token: lower SHA1(userinf.password + UTC yyyyMMddHH)
    static string Token() { return Sha1("pw" + DateTime.UtcNow.ToString("yyyyMMddHH")); }

    [Fact]
    public void CloudPrinterClientUploadsItsPrintersAndFetchesTasks()
    {
        Login.User("mt_print");
        string pc = Sha1("mt-pc-1"), auth = "UserName=mt_print&Token=" + Token() + "&computerSN=" + pc;
        var http = new Http();
        Assert.Equal("success:PrinterSite_not_exist.", http.Get("/MIS/pc_desk/getprinterinfo.ashx?act=checkmul&PrinterName=P1&PrinterSite=mt-site-1&" + auth));
        Assert.Equal("success:Printer_update_OK.", http.Get("/MIS/pc_desk/getprinterinfo.ashx?act=update&PrinterName1=P1&PrinterSite1=mt-site-1&PrinterStat1=" + Uri.EscapeDataString("在线") + "&" + auth));
        int printer = Convert.ToInt32(Db.Scalar("select id from cloud_printer_list where computerSN='" + pc + "' and PrinterName='P1' and PrinterSite='mt-site-1'"));
        Assert.Equal("error4:PrinterSite_already_exist.", http.Get("/MIS/pc_desk/getprinterinfo.ashx?act=checkmul&PrinterName=P2&PrinterSite=mt-site-1&" + auth));
        Assert.Equal("error1:password_error.", http.Get("/MIS/pc_desk/getprinterinfo.ashx?act=checkmul&PrinterName=P1&PrinterSite=x&UserName=mt_print&Token=" + Sha1("x") + "&computerSN=" + pc));

        Db.Exec("insert into cloud_print_task_list (printer_id,computerSN,PrinterName,print_sort,inputor,input_time) values (" + printer + ",'" + pc + "','P1','order','mt_print',getdate())");
        string tasks = http.Get("/MIS/pc_desk/getprinttasklist.ashx?" + auth);
        Assert.StartsWith("success:|", tasks);
        Assert.Contains("%2corder%2cp1%2c", tasks.ToLower());

        Db.Exec("update cloud_printer_list set PrintTaskStatus=1,PrintTaskUpdateTime=getdate() where computerSN='" + pc + "'");
        Assert.Equal("printing:not_get_data.", http.Get("/MIS/pc_desk/getprinttasklist.ashx?" + auth));
        Assert.Equal("success:already_modify_print_status.", http.Get("/MIS/pc_desk/cloudprinterreset.ashx?" + auth));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select PrintTaskStatus from cloud_printer_list where id=" + printer)));
    }

    [Fact]
    public void AppHistoryListIsReadOnce()
    {
        string q = Login.AppQuery("mt_hist");
        Db.Exec("insert into file_edit_log (username,file_sort,file_sub_sort,file_id,action_type,file_info_0) values ('mt_hist','doc','notice','77','edit','a b')");
        var http = new Http();
        string json = http.Get("/MIS/app_callback/del_app_history_list.aspx?" + q);
        Assert.Contains("\"file_id\":\"77\"", json);
        Assert.Contains("\"file_sub_sort\":\"notice\"", json);
        Assert.Equal("[]", http.Get("/MIS/app_callback/del_app_history_list.aspx?" + q));
        Assert.Equal("check_error", http.Get("/MIS/app_callback/del_app_history_list.aspx?username=mt_hist&phone_sn=x&page_sn=y"));
    }

    [Fact]
    public void AppUpdateN100136SetsThePersonalFlag()
    {
        var http = new Http();
        Assert.Equal("[{\"update_info\":\"ok\"}]", http.Get("/MIS/app_callback/update_N100136.aspx?" + Login.AppQuery("mt_n136")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select N_value from all_personal_value where username='mt_n136' and info_code='N100136'")));
        Assert.Equal("info_error", http.Get("/MIS/app_callback/update_N100136.aspx?username=mt_n136"));
    }

    [Fact]
    public void RetiredAndPlaceholderPagesGiveTheirNotice()
    {
        var http = new Http();
        Assert.Contains("页面已停用", http.Get("/MIS/app_msg/out_order_sign_ajax.aspx"));
        Assert.Contains("页面已停用", http.Get("/MIS/app_msg/out_order_list.aspx"));
        Assert.Contains("页面已停用", http.Get("/MIS/app_msg/out_order_list_ajax.aspx"));
        Assert.Contains("APP", http.Get("/MIS/app_msg/error_redirect.aspx"));
        Assert.Equal("", http.Get("/EmptyHttpHandler.ashx"));
        Assert.Equal(200, http.Status);
        Assert.Contains("25.03", http.Get("/MIS/app_msg/tst.aspx"));
    }

    [Fact]
    public void LoadGoodsTimeSlotsAreListedAddedAndVoided()
    {
        var http = new Http();
        Login.Web(http, "mt_slot");
        Db.Exec("update userinf set operating_center_inner_id='100001' where username='mt_slot';insert into popedom_user (Y_InterID,username,popedom) values ('24.102174','mt_slot',1)");
        Db.Exec("insert into wxyy_load_goods_time (operating_center_inner_id,time_name,max_car_number,time_sort,time_state) values ('100001','mt-morning',2,1,0)");
        string page = http.Get("/SELREVO/system_setup/load_goods_time.aspx");
        Assert.Contains("mt-morning", page);
        Assert.Contains("天津", page);

        string vs = System.Text.RegularExpressions.Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
        string form = "__VIEWSTATE=" + Uri.EscapeDataString(vs) + "&submit_str=add&time_name=mt-evening&max_car_number=3&time_sort=2";
        Assert.Contains("信息保存成功", http.Post("/SELREVO/system_setup/load_goods_time.aspx", form));
        string id = Db.Scalar("select id from wxyy_load_goods_time where time_name='mt-evening' and operating_center_inner_id='100001' and inputor='mt_slot'").ToString();
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from mis_action_log where inputor='mt_slot(mt_slot)'")));

        form = "__VIEWSTATE=" + Uri.EscapeDataString(vs) + "&submit_str=delete&info_id=" + id + "&time_name=mt-evening&max_car_number=3";
        Assert.Contains("信息作废成功", http.Post("/SELREVO/system_setup/load_goods_time.aspx", form));
        Assert.Equal(4, Convert.ToInt32(Db.Scalar("select time_state from wxyy_load_goods_time where id=" + id)));

        Db.Exec("delete from popedom_user where username='mt_slot'");
        Assert.Contains("24.102174", http.Get("/SELREVO/system_setup/load_goods_time.aspx"));
    }
}
