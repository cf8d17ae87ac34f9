using System;
using System.Text;
using Xunit;
using static Hashes;

// [misc] group: cloud-print client handlers, app callbacks, retired and placeholder pages.
[Collection("site")]
public class MiscTests
{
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
        Assert.Contains("document.getElementById(\"submit_str\").value=type;", page);
        string js = http.Get("/js/main.js");
        foreach (var f in new[] { "checkNeed", "selectRow", "myTrim" }) Assert.Contains("function " + f + "(", js);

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

    [Fact]
    public void AbnormalOrderNoticeGoesFromThePollerThroughTheSenderToTheCollector()
    {
        // poll_ten_seconds -> abnormal_order_notice_post (at <100204>) -> abnormal_order_notice_get (at setting
        // abnormal_notice_get_url), all with the hourly token of setting abnormal_notice_salt
        string tag = "mtab" + DateTime.Now.Ticks;
        Db.Exec("update mis_client_abnormal_log set post_flag=1 where post_flag=0");
        Db.Exec("insert into mis_client_abnormal_log (abnormal_type,abnormal_content,input_time,post_flag) values ('mt-type','" + tag + "',getdate(),0)");
        string token = Sha1("click" + DateTime.UtcNow.ToString("yyyyMMddHH") + "local-abnormal-notice-salt").ToUpper();
        using (new TempSetting(100204, "info_content_0", "127.0.0.1:8080"))
        {
            var http = new Http();
            Assert.Equal("BADCS", http.Get("/MIS/poll_service/poll_ten_seconds.ashx?post_password=BAD"));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("select post_flag from mis_client_abnormal_log where abnormal_content like '" + tag + "'")));
            Assert.Contains("/mis/poll_service/abnormal_order_notice_post.ashx?post_password=", http.Get("/MIS/poll_service/poll_ten_seconds.ashx?post_password=" + token));
        }
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select post_flag from mis_client_abnormal_log where abnormal_content like '" + tag + "'")));
        Assert.Equal(5, Convert.ToInt32(Db.Scalar("select count(*) from msg where Send='admin' and content like '%mt-type%" + tag + "%'")));
    }

    [Fact]
    public void AssetImportValidatesAndNumbersRowsPerAssetClass()
    {
        var http = new Http();
        Login.Web(http, "mt_asset");
        Db.Exec("insert into dept (dept,inner_id,dept_all_code,dept_level,dept_short_name,label) values ('mt-asset-dept','mt-ad-1','MT005',1,'mtad',0)");
        Db.Exec("update userinf set userdept='mt-asset-dept',dept_inner_id='mt-ad-1' where username='mt_asset'");
        Db.Exec("insert into mis_capital_assets_sort (sort,sort_name,sort_code,flow_rule,flow_year,flow_month,flow_num) values ('1','mt-pc','mtpc','113','','',0)");
        string head = "[\"资产类别\",\"资产编码\",\"资产名称\",\"购买日期\",\"使用年限\",\"生产厂家\",\"资产规格\",\"存放地点\",\"资产价值\",\"资产数量\",\"归属部门(完整简称)\",\"使用人账号名\",\"开始时间\",\"结束时间\",\"备注\"]";
        Func<string, string, string> row = (sort, code) => ",[\"" + sort + "\",\"" + code + "\",\"laptop\",\"2024-01-15\",\"5\",\"maker\",\"14in\",\"room 1\",\"6000\",\"1\",\"mt-asset-dept\",\"mt_asset\",\"2024-01-16\",\"2026-01-16\",\"note\"]";
        string form = "excel_data=" + Uri.EscapeDataString("[" + head + row("mt-pc", "") + row("mt-pc", "") + "]");
        Assert.Equal("save_ok", http.Post("/MIS/capital_assets/assets/add_excel_in.aspx?save=yes", form));
        string yymm = DateTime.Now.ToString("yyMM");
        // (a row with its own code writes flow_num '' into the int column, which SQL Server takes as 0 and the stand-in refuses)
        Assert.Equal("MTPC" + yymm + "001,MTPC" + yymm + "002", Db.Scalar("select min(case when flow_num=1 then code end)+','+min(case when flow_num=2 then code end) from mis_capital_assets where gtype='mt-pc'"));
        Assert.Equal("mt-ad-1,mt-asset-dept,mt_asset", Db.Scalar("select top 1 gdept+','+gudept+','+gusername from mis_capital_assets where code='MTPC" + yymm + "002'"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from mis_capital_assets_users where guser='mt_asset'")));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select flow_num from mis_capital_assets_sort where sort_name='mt-pc'")));

        // an unknown class, a code already in the database: nothing is written
        Db.Exec("insert into mis_capital_assets (code,gtype) values ('MT-OWN-1','mt-other')");
        Assert.Equal("【资产类别】：第2行值不存在于OA的现有资产类别中|1,0", http.Post("/MIS/capital_assets/assets/add_excel_in.aspx?save=yes", "excel_data=" + Uri.EscapeDataString("[" + head + row("mt-none", "") + "]")));
        Assert.Equal("【资产编码】：MT-OWN-1 在数据库中出现重复|", http.Post("/MIS/capital_assets/assets/add_excel_in.aspx?save=yes", "excel_data=" + Uri.EscapeDataString("[" + head + row("mt-pc", "MT-OWN-1") + "]")));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from mis_capital_assets where gtype='mt-pc'")));
    }

    [Fact]
    public void AppDeptListCountsUsersAndOnlineUsers()
    {
        string q = Login.AppQuery("mt_dl1");
        Login.User("mt_dl2");
        Login.User("mt_dl3");
        Db.Exec("insert into dept (dept,inner_id,dept_all_code,dept_level,dept_short_name,label) values ('mt-dl-dept','mt-dl','MT102',1,'mtdl',0)");
        Db.Exec("insert into userlevel (userlevel,pri) values (7102,1);insert into mis_position (inner_id,pri) values ('mt-dl-pos',3)");
        Db.Exec("update userinf set userdept='mt-dl-dept',dept_inner_id='mt-dl',userlevel=7102,position_inner_id='mt-dl-pos',online_time=getdate(),hide_login='n' where username in ('mt_dl1','mt_dl2','mt_dl3')");
        Db.Exec("update userinf set online_time=dateadd(n,-30,getdate()) where username='mt_dl2';update userinf set hide_login='y' where username='mt_dl3'");
        var http = new Http();
        using (new TempSetting(100087, "info_content_0", "10"))   // minutes that still count as online
        using (new TempSetting(100074, "info_content_2", "5"))    // level pri above which hidden users show
        {
            // the hidden user shows only to a caller whose position pri is not above the hidden user's level pri
            Assert.Contains("{\"dept_all_code_i\":\"MT102\",\"dept_short_name_i\":\"mtdl\",\"dept_user_online_count_i\":\"1\",\"dept_user_count_i\":\"3\"}", http.Get("/MIS/app_callback/get_dept_list.aspx?" + q));
            Db.Exec("update mis_position set pri=1 where inner_id='mt-dl-pos'");
            Assert.Contains("\"dept_all_code_i\":\"MT102\",\"dept_short_name_i\":\"mtdl\",\"dept_user_online_count_i\":\"2\"", http.Get("/MIS/app_callback/get_dept_list.aspx?" + q));
        }
        Assert.Equal("check_error", http.Get("/MIS/app_callback/get_dept_list.aspx?username=mt_dl1&phone_sn=x&page_sn=y"));
    }

    [Fact]
    public void WarehouseAppOtherOutboundScanRendersTheStockLine()
    {
        Db.Exec("insert into scm_stock_allocation (sid,name) values ('mt177','mt-store')");
        Db.Exec("insert into scm_product_list (product_code,product_name,product_unit,period_of_validity,y_height,coiled_material,coiled_material_type) values ('MT-P177','mt-film','KG','365','0.01','0','0')");
        Db.Exec("insert into scm_product_stock_list (product_code,product_name,quantity,produce_time,stock_width,stock_length,quality_status,operating_center_inner_id,batch_no,roll_no,split_roll_no) values ('MT-P177','mt-film',5,'2024-01-10','0.5','100','0','mt177','B177','3','0')");
        string id = Db.Scalar("select id from scm_product_stock_list where batch_no='B177'").ToString();
        var http = new Http();
        string page = http.Get("/MIS/app_ywt_android/other_out_material_stock_order_iframe.aspx?barcode_content=KCBQ" + id + "&operating_center_inner_id=mt177&tr_num=0");
        Assert.Contains("mt-store", page);
        Assert.Contains("name=\"product_code_0\" value=\"MT-P177\"", page);
        Assert.Contains("name=\"stock_id_0\" value=\"" + id + "\"", page);
        Assert.Contains("id=\"consignment_quantity_0\"", page);
        Assert.Contains("value=\"B177\"", page);
        Assert.Contains("找不到该标签对应的库存信息", http.Get("/MIS/app_ywt_android/other_out_material_stock_order_iframe.aspx?barcode_content=KCBQ" + id + "&operating_center_inner_id=other&tr_num=0"));
        Db.Exec("insert into scm_client_order_contract_list_locked_info (lock_source_order_id,product_code,batch_no,roll_no,split_roll_no) values ('SO-177','MT-P177','B177','3','0')");
        string locked = http.Get("/MIS/app_ywt_android/other_out_material_stock_order_iframe.aspx?barcode_content=KCBQ" + id + "&operating_center_inner_id=mt177&tr_num=0");
        Assert.Contains("SO-177", locked);
        Assert.DoesNotContain("product_code_0", locked);
    }

    [Fact]
    public void GlobalGateLogsAndStopsAnInjectionPattern()
    {
        string tag = "mtgate" + DateTime.Now.Ticks;
        var http = new Http();
        Assert.Contains("当前账号疑似非法攻击", http.Get("/MIS/app_callback/check_url_stauts.aspx?q=" + tag + Uri.EscapeDataString("' or 1=1")));
        Assert.Equal("0", Db.Scalar("select invade_type_id from mis_invade_record where invade_qstring like '" + tag + "%'").ToString());
        Assert.Equal("info_ok", http.Get("/MIS/app_callback/check_url_stauts.aspx?q=" + tag));
        // a built-in name in the login cookie, with no login behind it, does not keep the address off the blacklist
        var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(SiteFixture.Url + "/MIS/app_callback/check_url_stauts.aspx?q=" + tag + Uri.EscapeDataString("' or 1=1"));
        req.Headers["X-Forwarded-For"] = "10.9.8.6";
        req.Headers["Cookie"] = "oabusyusername=admin";
        using (req.GetResponse()) { }
        Assert.Equal("1", Db.Scalar("select count(*) from mis_black_list where IP='10.9.8.6'").ToString());
        Db.Exec("delete from mis_black_list where IP='10.9.8.6'");
    }
}
