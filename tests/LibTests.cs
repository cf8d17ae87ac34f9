using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Hashes;

// Library jobs of the shared classes that no page calls: called straight from Site.dll.
[Collection("site")]
public class LibTests
{
    // DbConn and the EDI parsers read appSettings connString (tests/App.config). Under Mono, the first
    // use of System.Web (HttpUtility, or DbConn itself) switches ConfigurationManager to the (empty) web
    // configuration, so that switch is made here first and the setting put into it.
    public LibTests()
    {
        System.Web.HttpUtility.HtmlDecode("");
        var settings = System.Configuration.ConfigurationManager.AppSettings;
        if (settings["connString"] == null) settings["connString"] = SiteFixture.ConnString;
        if (settings["WeixinApiUrl"] == null) settings["WeixinApiUrl"] = WeixinApi + "weixin";
        if (settings["QiyeWeixinApiUrl"] == null) settings["QiyeWeixinApiUrl"] = WeixinApi + "qyweixin";
    }

    // WeChat's API as WeixinApiUrl / QiyeWeixinApiUrl (tests/App.config) address it: answered inside the test.
    const string WeixinApi = "http://127.0.0.1:17192/";

    sealed class FakeApi : IDisposable
    {
        readonly System.Net.HttpListener listener = new System.Net.HttpListener();
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> Bodies = new List<string>();

        public FakeApi(Func<string, string> answer)
        {
            listener.Prefixes.Add(WeixinApi);
            listener.Start();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    while (listener.IsListening)
                    {
                        System.Net.HttpListenerContext c = listener.GetContext();
                        string posted = new System.IO.StreamReader(c.Request.InputStream, System.Text.Encoding.UTF8).ReadToEnd();
                        lock (Requests) { Requests.Add(c.Request.RawUrl); Bodies.Add(posted); }
                        byte[] body = System.Text.Encoding.UTF8.GetBytes(answer(c.Request.RawUrl + " " + posted));
                        c.Response.ContentType = "application/json";
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            });
        }

        public void Dispose() { listener.Close(); }
    }

    // Runs code that writes into the current Response, inside a stand-in request; returns what it wrote.
    // (Under Mono, settings are read inside it only once the application path is set: done here.)
    static string InPage(Action code)
    {
        if (AppDomain.CurrentDomain.GetData(".appPath") == null)
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }
        var output = new System.IO.StringWriter();
        System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("lib.aspx", "http://127.0.0.1/lib.aspx", ""), new System.Web.HttpResponse(output));
        try { code(); }
        catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
        finally { System.Web.HttpContext.Current = null; }
        return output.ToString();
    }

    [Fact]
    public void Text_helpers_format_numbers_cut_strings_and_neutralise_markup()
    {
        var zf = new ZeroFormatNamespace.ZeroFormat();
        Assert.Equal("25.03", zf.GetZeroFormat("0025.0300"));
        Assert.Equal("0.12345679", zf.GetZeroFormat(".123456789"));
        Assert.Equal("0", zf.GetZeroFormat("12a"));
        Assert.Equal("def", RightStrNameSpace.RightStr.Right("abcdef", 3));
        Assert.Equal("a；b’＜c＞——", new FormatHtmlNamespace.FormatHtml().GetFormatHtml("a;b'<c>--CHR(10)"));
        var branches = new SELREVOOperatingNamespace.SELREVOOperatingInf().return_arry();
        Assert.Equal("100000", branches[0, 0]);
    }

    [Fact]
    public void Sign_is_md5_of_values_in_key_order_with_secret()
    {
        var p = new Dictionary<string, string> { { "b", "2" }, { "a", "1" }, { "sign", "x" } };
        Assert.Equal(Calvovik.Api.Helper.SignUtils.MD5Encrypt32("1:2:s"), Calvovik.Api.Helper.SignUtils.buildCurrentSign(p, "s"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Calvovik.Api.Helper.SignUtils.MD5Encrypt32("abc"));

        var api = Calvovik.Api.Param.ApiCommonParam.NewApiCommon();
        var values = new Dictionary<string, string> {
            { "appKey", api.appKey }, { "version", api.version }, { "ownerCompanyCode", api.ownerCompanyCode },
            { "operateCompanyCode", api.operateCompanyCode }, { "timestamps", api.timestamps.ToString() } };
        Assert.Equal(Calvovik.Api.Helper.SignUtils.buildCurrentSign(values, Calvovik.Api.ApiGlobal.signConst.appSecret), api.sign);
        Assert.True(Math.Abs(api.timestamps - Calvovik.Api.Helper.SignUtils.GetTimestamp(DateTime.Now)) < 60);
    }

    [Fact]
    public void D95B_parser_saves_interchange_message_segments_containers_and_locations()
    {
        string fileId = Db.Scalar("insert into ng_download_ftp_files (file_name) values ('lib-coparn.edi'); select SCOPE_IDENTITY()").ToString();
        string edi = "UNB+UNOA:2+SENDERX+RECVY+260101:1200+REF77'" +
            "UNH+MSG1+COPARN:D:95B:UN'BGM+11+BK1+9'RFF+BN:BOOK123'TDT+20+V042E+1++CA1:172:20+++VSL01:103::EVER GIVEN'" +
            "NAD+CA+CAR1:160:20'DTM+133:202601150800:203'LOC+9+CNSHA:139:6'LOC+11+USLAX:139:6'" +
            "EQD+CN++22G1:102:5+2+2+5'FTX+AAA+++TOYS'UNT+12+MSG1'UNZ+1+REF77'";
        var r = new EDIParser.D95BParser().ParseAndSave(fileId, edi, "lib-coparn.edi");

        Assert.Equal("Success", r.Status);
        Assert.Equal(1, r.SuccessCount);
        Assert.Equal("SENDERX", Db.Scalar("select SenderCode from ng_download_ftp_EDI_Interchange where download_file_id='" + fileId + "'"));
        Assert.StartsWith("UNB+", Db.Scalar("select file_content from ng_download_ftp_files where id=" + fileId).ToString());
        Assert.Equal("BOOK123|V042E|VSL01|EVER GIVEN|CAR1|CNSHA|USLAX|TOYS|2026-01-15 08:00",
            Db.Scalar("select BookingNote+'|'+VoyageNo+'|'+VesselCode+'|'+ShipName+'|'+CarrierCode+'|'+LoadPortCode+'|'+DischargePortCode+'|'+GoodsDescription from ng_download_ftp_EDI_Message where download_file_id='" + fileId + "'")
            + "|" + ((DateTime)Db.Scalar("select ETD from ng_download_ftp_EDI_Message where download_file_id='" + fileId + "'")).ToString("yyyy-MM-dd HH:mm"));
        Assert.Equal("22G1|102", Db.Scalar("select ContainerType+'|'+SizeType from ng_download_ftp_EDI_Container where download_file_id='" + fileId + "'"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from ng_download_ftp_EDI_Location where download_file_id='" + fileId + "'")));
        Assert.Equal(9, Convert.ToInt32(Db.Scalar("select count(*) from ng_download_ftp_EDI_Segment where download_file_id='" + fileId + "'")));
    }

    [Fact]
    public void EIR_parser_saves_header_and_each_receipt_and_logs_the_counts()
    {
        string fileId = Db.Scalar("insert into ng_download_ftp_files (file_name) values ('lib-eir.xml'); select SCOPE_IDENTITY()").ToString();
        string xml = "<EIR><Header><MSG_TYPE>EIR</MSG_TYPE><SENDER_ID>LIBSND</SENDER_ID><BATCH_ID>B9</BATCH_ID></Header><Body><eirList>" +
            "<edieirs><eirNO>E1</eirNO><cntrNo>ABCU1234567</cntrNo><isSoc>true</isSoc><weight>12.5</weight><creatDt>2026-01-02 03:04:05</creatDt></edieirs>" +
            "<edieirs><eirNO>E2</eirNO><cntrNo>ABCU7654321</cntrNo></edieirs></eirList></Body></EIR>";
        var r = new EDIParser.EIRXMLParser().ParseAndSave(fileId, xml, "lib-eir-" + fileId + ".xml");

        Assert.Equal("Success", r.Status);
        Assert.Equal(2, r.SuccessCount);
        Assert.Equal("LIBSND", Db.Scalar("select SenderID from ng_download_ftp_EDI_EIR_Header where download_file_id='" + fileId + "'"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from ng_download_ftp_EDI_EIR_Detail where download_file_id='" + fileId + "'")));
        Assert.Equal(12.5m, Convert.ToDecimal(Db.Scalar("select Weight from ng_download_ftp_EDI_EIR_Detail where download_file_id='" + fileId + "' and EirNO='E1'")));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select TotalMessages from ng_download_ftp_EDI_ParseLog where FileName='lib-eir-" + fileId + ".xml'")));
    }
    [Fact]
    public void External_user_level_is_the_highest_of_user_and_role_rows_over_the_item_and_its_parents()
    {
        Db.Exec("insert into out_userinf (username,role_name) values ('lib_out1','lib_role')");
        Db.Exec("insert into out_popedom_table (S_InterID,Y_InterID) values ('LIBP1','LIBP0')");
        Db.Exec("insert into out_popedom_user (username,role_name,Y_InterID,popedom) values ('lib_out1','','LIBP1',1)");
        Db.Exec("insert into out_popedom_user (username,role_name,Y_InterID,popedom) values ('','lib_role','LIBP0',3)");
        var p = new OutUserPopedomNameSpace.OutUserPopedom();
        Assert.Equal(3, p.AppGet_userpopedom("lib_out1", "LIBP1"));
        Assert.Equal(0, p.AppGet_userpopedom("lib_out1", "LIBP9"));
    }

    [Fact]
    public void Gate_opens_for_a_white_listed_truck_and_for_a_driver_report_and_marks_the_delivery_out()
    {
        string cam = Db.Scalar("insert into ng_car_camera_list (camera_ipaddr,pass_flag) values ('10.9.9.1','0'); select SCOPE_IDENTITY()").ToString();
        Db.Exec("insert into ng_car_white_list (car_number,start_time,end_time,camera_id_array) values ('LIB-W1',getdate()-1,getdate()+1,'," + cam + ",')");
        Assert.Equal("OK|2", PMSCommon.gate_open("LIB-W1", "10.9.9.1", "blue"));

        string detail = Db.Scalar("insert into ng_tr_delivery_order_detail (car_number,ht_out) values ('LIB-D1','0'); select SCOPE_IDENTITY()").ToString();
        Db.Exec("insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,report_state,delivery_id,delivery_id_2) values ('LIB-D1','ABCU1','1','0','" + detail + "','')");
        Assert.Equal("OK|3", PMSCommon.gate_open("LIB-D1", "10.9.9.1", "blue"));
        Assert.Equal("1", Db.Scalar("select report_state from ng_car_driver_report where car_number='LIB-D1'"));
        Assert.Equal("2", Db.Scalar("select ht_out from ng_tr_delivery_order_detail where id=" + detail));

        Assert.Equal("Error|1", PMSCommon.gate_open("LIB-X9", "10.9.9.1", "blue"));
    }

    [Fact]
    public void App_messages_go_to_listed_users_with_an_active_app_and_browse_log_rows_to_every_listed_user()
    {
        Login.User("lib_app1");
        Login.User("lib_app2");
        Db.Exec("insert into userinf_app (username,phone_sn,app_status) values ('lib_app1','ph1','1')");
        var s = new Save_app_messageNamespace.Save_app_message();
        Assert.Equal(1, s.Insert_app_message("crm", "trace", "77", "ORD-77", ",lib_app1,lib_app2,", "boss", "2026-01-01", "visit it's due",
            "i1", "", "", "", "", "", "", "", "i9"));
        Assert.Equal("visit it's due|i9", Db.Scalar("select content_subject+'|'+info_9 from app_message where username='lib_app1' and message_id='77'"));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from app_message where username='lib_app2'")));

        Assert.Equal(1, s.Insert_crm_file_brower_log("lib_sort", "88", "lib_app1,lib_app2"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from crm_file_brower_log where file_sort='lib_sort' and file_id='88'")));
    }

    [Fact]
    public void Stock_in_writes_the_ledger_with_running_balance_the_stock_total_and_a_lot()
    {
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Db.Exec("insert into scm_stock_allocation (sid,name,all_code) values ('9101','lib shelf','000100777001')");
        for (int i = 1; i <= 2; i++)
            Assert.Equal(0, erp.erp_stock_running_in_insert(100777, "lib center", 9101, "LIB-P1", "lib paper", "采购入库", "PO-LIB" + i, "1",
                "B" + i, 1, 0, 5m * i, "lib_user", "lib name", 1.2m, 100m, 0, "", "", "lib remark", "scm_purchase_order", 2.5m, ""));
        Assert.Equal(15m, Convert.ToDecimal(Db.Scalar("select sum_quantity from scm_product_stock where operating_center_inner_id='100777' and product_code='LIB-P1'")));
        Assert.Equal("5.00000000|15.00000000", Convert.ToDecimal(Db.Scalar("select begin_quantity from scm_product_running_list where order_code='PO-LIB2'")).ToString("0.00000000")
            + "|" + Convert.ToDecimal(Db.Scalar("select end_quantity from scm_product_running_list where order_code='PO-LIB2'")).ToString("0.00000000"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from scm_product_stock_list where product_code='LIB-P1' and warehouse_inner_id='9101'")));
    }

    [Fact]
    public void Reload_in_transit_sums_open_purchase_production_and_outsourcing_quantities()
    {
        Db.Exec("insert into scm_product_stock (operating_center_inner_id,product_code,into_quantity) values ('100778','LIB-R1',99)");
        Db.Exec("insert into scm_purchase_order (order_id) values ('LIB-PO1')");
        Db.Exec("insert into scm_purchase_order_list (order_ID,product_code,operating_center_inner_id,order_quantity,delete_order_quantity,into_stock_quantity,return_order_quantity,orderstat) values ('LIB-PO1','LIB-R1','100778',10,1,3,0,0)");
        Db.Exec("insert into scm_purchase_order_list (order_ID,product_code,operating_center_inner_id,order_quantity,orderstat) values ('LIB-PO1','LIB-R1','100778',50,1)");
        Db.Exec("insert into scm_produce_plan_order (order_id) values ('LIB-PP1')");
        Db.Exec("insert into scm_produce_plan_order_list (order_ID,product_code,order_quantity,into_stock_quantity,orderstat) values ('LIB-PP1','LIB-R1',5,1,0)");
        Db.Exec("insert into scm_consigned_processing (order_id) values ('LIB-CP1')");
        Db.Exec("insert into scm_consigned_processing_list (order_ID,product_code,order_quantity,into_stock_quantity,orderstat) values ('LIB-CP1','LIB-R1',2,0,0)");

        Assert.Equal(0, new ErpReloadStockNameSpace.ErpReloadStock().erp_reload_stock_into_quantity("100778", "&|&LIB-R1&|&"));
        Assert.Equal(12m, Convert.ToDecimal(Db.Scalar("select into_quantity from scm_product_stock where operating_center_inner_id='100778' and product_code='LIB-R1'")));
    }

    [Fact]
    public void Wechat_push_queue_gets_one_row_per_bound_active_user()
    {
        Login.User("lib_wx1");
        Db.Exec("update userinf set dept_inner_id='100002' where username='lib_wx1'");
        Db.Exec("insert into userinf_weixin (username,openid,platform) values ('lib_wx1','lib-openid-1','weixin')");
        new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("lib push title", ",lib_wx1,lib_nobody,");
        Assert.Equal("lib push title", Db.Scalar("select push_content from weixin_sms_push_list where push_openid='lib-openid-1'"));
    }

    [Fact]
    public void Wechat_sign_in_codes_are_exchanged_at_the_configured_api_for_openid_and_work_user_id()
    {
        using (var api = new FakeApi(url =>
            url.StartsWith("/weixin/sns/oauth2/access_token?appid=APP1&secret=SEC1&code=C1") ? "{\"access_token\":\"AT\",\"openid\":\"OPENID-1\",\"scope\":\"snsapi_base\"}"
            : url.StartsWith("/qyweixin/cgi-bin/user/getuserinfo?access_token=TK&code=C2") ? "{\"errcode\":0,\"errmsg\":\"ok\",\"UserId\":\"lib_qy1\",\"DeviceId\":\"\"}"
            : "{\"errcode\":40029,\"errmsg\":\"invalid code\"}"))
        {
            Assert.Equal("OPENID-1", new WeixinfuwuNameSpace.Weixinfuwu().GetWebOpenid("APP1", "SEC1", "C1"));
            Assert.Equal("OPENID-1", new DorviVia.BeldeliaCommon().GetWebOpenid("APP1", "SEC1", "C1"));
            Assert.Equal("", new WeixinfuwuNameSpace.Weixinfuwu().GetWebOpenid("APP1", "SEC1", "BAD"));
            Assert.Equal("lib_qy1", new QiyeWeixinHelperNameSpace.QiyeWeixinHelper().GetUserID("TK", "C2"));
            Assert.Equal(4, api.Requests.Count);
        }
    }

    [Fact]
    public void Chart_page_renders_an_img_whose_src_streams_the_chart_for_every_chart_type()
    {
        foreach (string type in new[] { "Bar", "Pie", "Pie3D", "PieCirque3D", "Zline" })
        {
            var http = new Http();
            string html = http.Get("/examples/chart_report.aspx?type=" + type);
            Assert.Equal(200, http.Status);
            var m = System.Text.RegularExpressions.Regex.Match(html, "<img [^>]*src=\"([^\"]+)\"[^>]*id=\"Chart1\"");
            Assert.True(m.Success, html);
            string src = System.Web.HttpUtility.HtmlDecode(m.Groups[1].Value);
            Assert.Contains("uniqueIDChart1=1", src);

            var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(SiteFixture.Url + src);
            using (var resp = (System.Net.HttpWebResponse)req.GetResponse())
            using (var ms = new System.IO.MemoryStream())
            {
                resp.GetResponseStream().CopyTo(ms);
                byte[] png = ms.ToArray();
                Assert.Equal("image/png", resp.ContentType);
                Assert.Equal(0x89, png[0]);
                Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
                Assert.Equal(400, (png[18] << 8) | png[19]);   // IHDR width and height
                Assert.Equal(300, (png[22] << 8) | png[23]);
                Assert.True(png.Length > 1000);
            }
        }
    }

    [Fact]
    public void Order_numbers_start_a_new_sort_then_count_up_with_prefix_date_part_and_padding()
    {
        Login.User("lib_flow1");
        var f = new OrderFlowIdNameSpace.OrderFlowId();
        // an unknown sort gets its row, then a reload script goes to the Response (none outside a request)
        Assert.Throws<NullReferenceException>(() => f.Get_flow_id("lib_flow1", "lib_sort_new"));
        string prefix = Db.Scalar("select order_prefix from mis_order_flow_id where order_sort='lib_sort_new' and order_serial=0 and order_serial_mode='2' and order_serial_len=3").ToString();
        Assert.Matches("^CS[0-9][0-9]$", prefix);
        string day = DateTime.Now.ToString("yyMMdd");
        Assert.Equal(prefix + day + "001", f.Get_flow_id("lib_flow1", "lib_sort_new"));
        Assert.Equal(prefix + day + "002", f.Get_flow_id("lib_flow1", "lib_sort_new"));

        // mode 0 (yearly) restarts in a new year; mode 1 (monthly) goes on within the month
        Db.Exec("insert into mis_order_flow_id (order_sort,order_serial,order_prefix,order_serial_mode,order_serial_len,order_year,order_month,order_day) values ('lib_sort_y',41,'LY','0',4,'2001','1','1')");
        Assert.Equal("LY" + DateTime.Now.ToString("yy") + "0001", f.Get_flow_id("lib_flow1", "lib_sort_y"));
        Db.Exec("insert into mis_order_flow_id (order_sort,order_serial,order_prefix,order_serial_mode,order_serial_len,order_year,order_month,order_day) values ('lib_sort_m',7,'LM','1',2,'"
            + DateTime.Now.Year + "','" + DateTime.Now.Month + "','1')");
        Assert.Equal("LM" + DateTime.Now.ToString("yyMM") + "08", f.Get_flow_id("lib_flow1", "lib_sort_m"));
    }

    [Fact]
    public void Sqlkey_app_token_check_takes_the_hourly_sha1_of_user_and_given_device_in_either_case()
    {
        string hour = DateTime.Now.ToString("yyyyMMddHH");
        var k = new SqlKey();
        Assert.Equal(0, k.checkPagesn("lib_any", Sha1("lib_anyph9" + hour).ToUpper(), "ph9"));
        Assert.Equal(0, k.checkPagesn("lib_any", Sha1("lib_anyph9" + hour), "ph9"));
        Assert.Equal(2, k.checkPagesn("lib_any", Sha1("lib_anyph8" + hour), "ph9"));
    }

    [Fact]
    public void Black_ip_state_tells_blocked_unlisted_and_exempt_addresses()
    {
        Db.Exec("insert into mis_black_list (IP,banner_name,banner_username) values ('10.77.1.5','lib','lib')");
        var k = new SqlKey();
        Assert.Equal(1, k.check_black_ip_state("10.77.1.5", 1));
        Assert.Equal(4, k.check_black_ip_state("10.77.1.5", 0));
        Assert.Equal(0, k.check_black_ip_state("10.77.1.6", 1));
        Assert.Equal(4, k.check_black_ip_state("127.0.0.1", 1));
    }

    [Fact]
    public void Extension_list_check_gives_each_extension_neither_configured_nor_always_allowed()
    {
        string[] exts = { ".JPG", "xyz", "Docx", "qq" };
        Assert.Equal(",xyz,qq", new CheckFileExtnamespace.CheckFileExt().CheckErrorFileExt(exts));
        Assert.Equal("jpg", exts[0]);
    }

    [Fact]
    public void Alert_scripts_carry_the_escaped_message_and_nothing_is_written_for_an_empty_one()
    {
        var h = new HtmEndNameSpace.HtmEnd();
        Assert.Contains("alert('it\\u0027s');history.back();</script>", InPage(() => h.GetHtmEnd("it's")));
        Assert.Contains("alert('a\\\"b');</script>", InPage(() => h.GetAlert("a\"b")));
        Assert.Contains("alert('done');</script>", InPage(() => h.GetAlertEnd("done")));
        Assert.Contains("alert('go');window.location.href ='/x.aspx?a=1\\u0027';</script>", InPage(() => h.GetAlertUrl("go", "/x.aspx?a=1'")));
        Assert.Equal("", InPage(() => { h.GetHtmEnd(""); h.GetAlertEnd(null); }));
    }

    [Fact]
    public void System_messages_reach_each_listed_user_and_with_pushing_on_also_queue_a_wechat_push()
    {
        Login.User("lib_msg1");
        Login.User("lib_msg2");
        Db.Exec("update userinf set dept_inner_id='100002' where username='lib_msg1'");
        Db.Exec("insert into userinf_weixin (username,openid,platform) values ('lib_msg1','lib-openid-m1','weixin')");
        object old = Db.Scalar("select info_content_2 from all_around_information where interid=100241");
        Db.Exec("IF NOT EXISTS (select id from all_around_information where interid=100241) insert into all_around_information (interid) values (100241)");
        Db.Exec("update all_around_information set info_content_2='1' where interid=100241");
        try
        {
            Assert.Equal(0, new send_msg_Namespace.send_msg().Send_mail(",lib_msg1, lib_msg2,", "lib title", "it's here"));
        }
        finally
        {
            Db.Exec("update all_around_information set info_content_2=" + (old == null || old is DBNull ? "NULL" : "'" + old.ToString().Replace("'", "''") + "'") + " where interid=100241");
        }
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from msg where Send='admin' and content='it''s here' and (Receive='lib_msg1' or Receive='lib_msg2')")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select app_new_msg from userinf where username='lib_msg2'")));
        Assert.Equal("newmsg$@$lib title", Db.Scalar("select push_content from weixin_sms_push_list where push_openid='lib-openid-m1'"));
    }

    [Fact]
    public void Site_error_handler_files_a_server_alarm_with_the_url()
    {
        string tag = "lib_err" + DateTime.Now.Ticks;
        new Http().Get("/MIS/" + tag + ".aspx");
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from mis_client_abnormal_log where abnormal_type='星云MIS服务器报警' and abnormal_content like '%" + tag + "%'")));
        Db.Exec("delete from mis_black_list where IP='127.0.0.1'");
    }

    [Fact]
    public void Client_address_behind_the_local_proxy_is_the_last_forwarded_entry()
    {
        // the tests reach the site from 127.0.0.1, as a proxy on the same machine would: the logged address is the
        // forwarded-for entry that proxy appended, the last one
        Func<string> logged = () => Db.Scalar("select count(*) from mis_invade_record where invade_ip='10.9.8.7' and invade_qstring like '%upload.ashx黑名单文件%'").ToString();
        string before = logged();
        try
        {
            var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(SiteFixture.Url + "/MIS/app_callback/upload.ashx");
            req.Headers["X-Forwarded-For"] = "192.168.5.7, 10.9.8.7";
            using (req.GetResponse()) { }
            Assert.Equal((int.Parse(before) + 1).ToString(), logged());
        }
        finally
        {
            Db.Exec("delete from mis_black_list where IP='10.9.8.7' or IP='127.0.0.1'");
        }
    }

    [Fact]
    public void Stock_out_writes_the_ledger_lowers_the_total_and_the_stock_on_hand_or_for_a_sale_the_ordered_quantity()
    {
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Db.Exec("insert into scm_product_stock (operating_center_inner_id,product_code,able_quantity,sum_quantity,out_quantity) values ('100779','LIB-O1',10,10,3)");
        Assert.Equal(0, erp.erp_stock_running_out_insert(100779, "lib center", 100779, "LIB-O1", "lib paper", "领料出库", "OUT-LIB1", "1",
            "B1", 1, 0, 4m, "lib_user", "lib name", 1.2m, 100m, 0, "", "", "", "scm_other_out_order", 0, 2.5m, ""));
        Assert.Equal(0, erp.erp_stock_running_out_insert(100779, "lib center", 100779, "LIB-O1", "lib paper", "销售出库", "OUT-LIB2", "1",
            "B1", 1, 0, 1m, "lib_user", "lib name", 1.2m, 100m, 0, "", "", "", "scm_deliver_goods_order", 1, 2.5m, ""));
        Assert.Equal("5|6|2", string.Join("|", new[] { "sum_quantity", "able_quantity", "out_quantity" }.Select(c =>
            Convert.ToDecimal(Db.Scalar("select " + c + " from scm_product_stock where operating_center_inner_id='100779' and product_code='LIB-O1'")).ToString("0"))));
        Assert.Equal("0|10|6", Convert.ToInt32(Db.Scalar("select running_type from scm_product_running_list where order_code='OUT-LIB1'"))
            + "|" + Convert.ToDecimal(Db.Scalar("select begin_quantity from scm_product_running_list where order_code='OUT-LIB1'")).ToString("0")
            + "|" + Convert.ToDecimal(Db.Scalar("select end_quantity from scm_product_running_list where order_code='OUT-LIB1'")).ToString("0"));
        Assert.Equal(-4m, Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where soruce='OUT-LIB1'")));
    }

    [Fact]
    public void Truck_registered_without_container_is_let_out_by_hand_closing_its_report_and_the_delivery_return()
    {
        Assert.Equal("OK|0", PMSCommon.send_carid("LIB-C1", "0"));
        Assert.Equal("1|0", Db.Scalar("select trans_type+'|'+report_state from ng_car_driver_report where car_number='LIB-C1'"));
        string detail = Db.Scalar("insert into ng_tr_delivery_order_detail (car_number,ht_return) values ('LIB-C1','0'); select SCOPE_IDENTITY()").ToString();
        Db.Exec("update ng_car_driver_report set delivery_id='" + detail + "',delivery_id_2='' where car_number='LIB-C1'");
        PMSCommon.allow_open("LIB-C1");
        Assert.Equal("1", Db.Scalar("select report_state from ng_car_driver_report where car_number='LIB-C1'"));
        Assert.Equal("2", Db.Scalar("select ht_return from ng_tr_delivery_order_detail where id=" + detail));
    }

    [Fact]
    public void Reload_out_quantity_is_what_open_client_orders_still_want_and_the_rest_is_available()
    {
        Db.Exec("insert into scm_product_stock (operating_center_inner_id,product_code,sum_quantity) values ('100780','LIB-S1',30)");
        Db.Exec("insert into scm_client_order_contract (contract_id) values ('LIB-CC1')");
        Db.Exec("insert into scm_client_order_contract_list (contract_id,product_code,operating_center_inner_id,order_quantity,finished_order_quantity,delete_order_quantity,return_order_quantity,orderstat) values ('LIB-CC1','LIB-S1','100780',20,5,1,2,0)");
        Db.Exec("insert into scm_client_order_contract_list (contract_id,product_code,operating_center_inner_id,order_quantity,orderstat) values ('LIB-CC1','LIB-S1','100780',50,1)");

        Assert.Equal(0, new ErpReloadStockNameSpace.ErpReloadStock().erp_reload_stock_out_quantity("100780", "&|&LIB-S1&|&"));
        Assert.Equal("16|14", Convert.ToDecimal(Db.Scalar("select out_quantity from scm_product_stock where operating_center_inner_id='100780' and product_code='LIB-S1'")).ToString("0")
            + "|" + Convert.ToDecimal(Db.Scalar("select able_quantity from scm_product_stock where operating_center_inner_id='100780' and product_code='LIB-S1'")).ToString("0"));
    }

    [Fact]
    public void Reload_delivery_quantity_resets_and_adds_the_unsent_delivery_lines_to_stock_and_order_line()
    {
        Db.Exec("insert into scm_product_stock (operating_center_inner_id,product_code,delivery_order_quantity) values ('100781','LIB-D1',99)");
        string line = Db.Scalar("insert into scm_client_order_contract_list (contract_id,product_code,operating_center_inner_id,delivery_order_quantity) values ('LIB-CC2','LIB-D1','100781',50); select SCOPE_IDENTITY()").ToString();
        Db.Exec("insert into scm_deliver_goods_order (order_id,operating_center_inner_id,send_operating_center_inner_id) values ('LIB-DG1','100781','0')");
        Db.Exec("insert into scm_deliver_goods_order_list (order_id,product_code,pre_quantity,contract_sub_id,orderstat,sended) values ('LIB-DG1','LIB-D1',7," + line + ",0,0)");
        Db.Exec("insert into scm_deliver_goods_order_list (order_id,product_code,pre_quantity,contract_sub_id,orderstat,sended) values ('LIB-DG1','LIB-D1',3," + line + ",1,0)");

        Assert.Equal(0, new ErpReloadStockNameSpace.ErpReloadStock().erp_reload_stock_delivery_order_quantity("LIB-D1", ""));
        Assert.Equal("7|7", Convert.ToDecimal(Db.Scalar("select delivery_order_quantity from scm_product_stock where product_code='LIB-D1'")).ToString("0")
            + "|" + Convert.ToDecimal(Db.Scalar("select delivery_order_quantity from scm_client_order_contract_list where id=" + line)).ToString("0"));
    }

    [Fact]
    public void Batch_stock_in_files_lots_and_batches_then_fifo_out_takes_the_oldest_lot_first_and_out_by_id_takes_from_the_named_lot()
    {
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Db.Exec("insert into scm_stock_allocation (sid,name,all_name,all_code) values ('9182','lib shelf 2','lib shelf 2','000100782001')");
        foreach (var lot in new[] { "LA&|&3&|&2026-01-01", "LB&|&5&|&2026-01-05" })
        {
            var v = lot.Split(new[] { "&|&" }, StringSplitOptions.None);
            Assert.Equal(0, erp.erp_stock_running_stock_in("LIB-B1&|&lib roll&|&9182&|&" + v[1] + "&|&0&|&" + v[0] + "&|&1&|&0&|&1.2&|&100&|&0&|&" + v[2] + "&|&&|&SUP1&|&lib supplier&|&2.5",
                "0&|&IN-" + v[0] + "&|&0&|&&|&&|&采购入库&|&scm_purchase_order&|&", "lib name&|&lib_user", "", ""));
        }
        Func<string, string> stock = c => Convert.ToDecimal(Db.Scalar("select " + c + " from scm_product_stock where operating_center_inner_id='100782' and product_code='LIB-B1'")).ToString("0");
        Assert.Equal("8|8", stock("sum_quantity") + "|" + stock("able_quantity"));
        Assert.Equal("lib supplier|3", Db.Scalar("select producer_supplier from scm_product_batch_no_inf where product_code='LIB-B1' and batch_no='LA'")
            + "|" + Convert.ToDecimal(Db.Scalar("select quantity from scm_product_batch_no_inf where product_code='LIB-B1' and batch_no='LA'")).ToString("0"));

        Assert.Equal(0, erp.erp_stock_running_out_fifo("0&|&LIB-B1&|&4&|&000100782", "0&|&OUT-F1&|&0&|&&|&&|&领料出库&|&scm_other_out_order&|&", "lib name&|&lib_user", "", ""));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from scm_product_stock_list where product_code='LIB-B1' and batch_no='LA'")));
        Assert.Equal("4", Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where product_code='LIB-B1' and batch_no='LB'")).ToString("0"));
        Func<string, string> ledger = batch => string.Join(":", new[] { "quantity", "begin_quantity", "end_quantity" }.Select(c =>
            Convert.ToDecimal(Db.Scalar("select " + c + " from scm_product_running_list where order_code='OUT-F1' and batch_no='" + batch + "'")).ToString("0")));
        Assert.Equal("3:8:5|1:5:4", ledger("LA") + "|" + ledger("LB"));
        Assert.Equal("1|3", Db.Scalar("select out_stock_flag from scm_product_batch_no_inf where product_code='LIB-B1' and batch_no='LA'")
            + "|" + Convert.ToDecimal(Db.Scalar("select out_stock_quantity from scm_product_batch_no_inf where product_code='LIB-B1' and batch_no='LA'")).ToString("0"));

        string lb = Db.Scalar("select id from scm_product_stock_list where product_code='LIB-B1' and batch_no='LB'").ToString();
        Assert.Equal(0, erp.erp_stock_running_out_sent_id("," + lb + ":1,", "0&|&OUT-S1&|&0&|&&|&&|&领料出库&|&scm_other_out_order&|&", "lib name&|&lib_user", "", ""));
        Assert.Equal("3|3|3", Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where id=" + lb)).ToString("0") + "|" + stock("sum_quantity") + "|" + stock("able_quantity"));
        Assert.Equal("出库ID：" + lb, Db.Scalar("select running_remark from scm_product_running_list where order_code='OUT-S1'"));
    }

    [Fact]
    public void Stock_out_checks_pass_when_the_allowed_rows_cover_the_quantities_and_stop_the_request_when_short()
    {
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Db.Exec("insert into scm_stock_allocation (sid,name,all_name,all_code) values ('9183','lib shelf 3','lib shelf 3','000100783001')");
        string lot1 = Db.Scalar("insert into scm_product_stock_list (product_code,warehouse_inner_id,quantity,produce_time) values ('LIB-K1','9183',3,'2026-01-01'); select SCOPE_IDENTITY()").ToString();
        string lot2 = Db.Scalar("insert into scm_product_stock_list (product_code,warehouse_inner_id,quantity,produce_time) values ('LIB-K1','9183',5,'2026-01-05'); select SCOPE_IDENTITY()").ToString();

        // FIFO: 4 takes all of the older row and 1 of the newer in the user's working copy
        Assert.Equal(0, erp.erp_stock_check_fifo("LIB-K1&|&4&|&000100783", "lib_chk1"));
        Assert.Equal(lot2 + ":4", Db.Scalar("select id from scm_product_stock_list_temporary where inputor='lib_chk1'") + ":"
            + Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list_temporary where inputor='lib_chk1'")).ToString("0"));
        // short: the refusal goes to the Response (none outside a request)
        Assert.Throws<NullReferenceException>(() => erp.erp_stock_check_fifo("LIB-K1&|&9&|&000100783", "lib_chk1"));

        Assert.Equal(0, erp.erp_stock_check_sent_list("," + lot1 + ":3," + lot2 + ":2,", "lib_chk2"));
        Assert.Equal("3", Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list_temporary where inputor='lib_chk2'")).ToString("0"));
        Assert.Throws<NullReferenceException>(() => erp.erp_stock_check_sent_list("," + lot1 + ":4,", "lib_chk2"));
    }

    [Fact]
    public void Stock_row_out_by_part_out_whole_and_back_in_each_write_the_ledger_and_move_the_totals()
    {
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Db.Exec("insert into scm_stock_allocation (sid,name,all_name,all_code) values ('9184','lib shelf 4','lib shelf 4','000100784001')");
        Db.Exec("insert into scm_product_stock (operating_center_inner_id,product_code,able_quantity,sum_quantity) values ('100784','LIB-U1',10,10)");
        int r1 = Convert.ToInt32(Db.Scalar("insert into scm_product_stock_list (product_code,warehouse_inner_id,quantity) values ('LIB-U1','9184',4); select SCOPE_IDENTITY()"));
        int r2 = Convert.ToInt32(Db.Scalar("insert into scm_product_stock_list (product_code,warehouse_inner_id,quantity) values ('LIB-U1','9184',6); select SCOPE_IDENTITY()"));
        Func<string> totals = () => string.Join("|", new[] { "sum_quantity", "able_quantity" }.Select(c =>
            Convert.ToDecimal(Db.Scalar("select " + c + " from scm_product_stock where operating_center_inner_id='100784' and product_code='LIB-U1'")).ToString("0")));

        Assert.Equal(0, erp.erp_stock_running_out_update(0, 9184, "LIB-U1", "领料出库", "OUT-U1", "0", "", 0, 0, 2m, "lib_user", "lib name", 0, 0, 0, r2, "", "", "", "scm_other_out_order", 0, 1m));
        Assert.Equal("4|8|8", Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where id=" + r2)).ToString("0") + "|" + totals());
        Assert.Equal("100784|10|8", Db.Scalar("select operating_center_inner_id from scm_product_running_list where order_code='OUT-U1'")
            + "|" + Convert.ToDecimal(Db.Scalar("select begin_quantity from scm_product_running_list where order_code='OUT-U1'")).ToString("0")
            + "|" + Convert.ToDecimal(Db.Scalar("select end_quantity from scm_product_running_list where order_code='OUT-U1'")).ToString("0"));

        Assert.Equal(0, erp.erp_stock_running_out_del(0, 9184, "LIB-U1", "领料出库", "OUT-U2", "0", "", 0, 0, 4m, "lib_user", "lib name", 0, 0, 0, r1, "", "", "", "scm_other_out_order", 0, 1m));
        Assert.Equal("0|4|4", Db.Scalar("select count(*) from scm_product_stock_list where id=" + r1) + "|" + totals());

        Assert.Equal(0, erp.erp_stock_running_in_update(0, 9184, "LIB-U1", "退料入库", "IN-U3", "0", "", 0, 0, 3m, "lib_user", "lib name", 0, 0, 0, r2, "", "", "", "scm_other_in_order", 1m));
        Assert.Equal("7|IN-U3|7|7", Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where id=" + r2)).ToString("0")
            + "|" + Db.Scalar("select soruce from scm_product_stock_list where id=" + r2) + "|" + totals());
        Assert.Equal("1", Db.Scalar("select running_type from scm_product_running_list where order_code='IN-U3'").ToString());
    }

    [Fact]
    public void Reload_purchase_order_sums_its_receipts_and_returns_into_each_line_and_sets_line_and_order_states()
    {
        Db.Exec("insert into scm_purchase_order (order_id) values ('LIB-PR1')");
        string l1 = Db.Scalar("insert into scm_purchase_order_list (order_ID,order_quantity) values ('LIB-PR1',10); select SCOPE_IDENTITY()").ToString();
        string l2 = Db.Scalar("insert into scm_purchase_order_list (order_ID,order_quantity) values ('LIB-PR1',5); select SCOPE_IDENTITY()").ToString();
        Db.Exec("insert into scm_materiel_into_stock_order (order_id,order_sort) values ('LIB-MR1','MR')");
        Db.Exec("insert into scm_materiel_into_stock_order (order_id,order_sort) values ('LIB-TH1','TH')");
        Db.Exec("insert into scm_materiel_into_stock_order_list (order_id,purchase_order_sub_id,orderstat,receive_quantity,into_stock_weight) values ('LIB-MR1'," + l1 + ",1,4,2.5)");
        Db.Exec("insert into scm_materiel_into_stock_order_list (order_id,purchase_order_sub_id,orderstat,consignment_quantity) values ('LIB-MR1'," + l1 + ",0,3)");
        Db.Exec("insert into scm_materiel_into_stock_order_list (order_id,purchase_order_sub_id,orderstat,receive_quantity) values ('LIB-MR1'," + l2 + ",1,5)");
        Db.Exec("insert into scm_materiel_into_stock_order_list (order_id,purchase_order_sub_id,orderstat,receive_quantity) values ('LIB-TH1'," + l1 + ",1,1)");

        InPage(() => Assert.Equal(0, new ErpReloadStockNameSpace.ErpReloadStock().erp_reload_stock_purchase_order_quantity("LIB-PR1")));
        Func<string, string> line = id => string.Join("|", new[] { "into_stock_quantity", "return_order_quantity", "delivery_order_quantity", "into_stock_quantity_weight", "orderstat" }.Select(c =>
            Convert.ToDecimal(Db.Scalar("select " + c + " from scm_purchase_order_list where id=" + id)).ToString("0.#")));
        Assert.Equal("4|-1|3|2.5|2", line(l1));
        Assert.Equal("5|0|0|0|1", line(l2));
        Assert.Equal("2", Db.Scalar("select orderstat from scm_purchase_order where order_id='LIB-PR1'").ToString());
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from mis_action_log where source_id='LIB-PR1'")));
    }

    [Fact]
    public void Yard_control_cell_is_drawn_storey_by_storey_from_the_containers_and_saved_with_its_history()
    {
        Db.Exec("insert into ng_storage_yard_design_to_yard (design_area_code,design_row,design_col,yard_all_code,yard_row,yard_col,yard_col2,yard_col3) values ('LIBY','1','2','LIBY','5','3','4','')");
        Db.Exec("insert into ng_storage_yard_design (yard_all_code,row_no,col_2) values ('LIBY','1','d_3')");
        Db.Exec("insert into ng_yard_stock_center_control_inf (yard_all_code,row_no) values ('LIBY','1')");
        Db.Exec("insert into ng_yard_stock (y_area_code,y_column,y_location,y_storey,y_nei_wai,container_code,container_type,size_number) values ('LIBY','003','005','001','0','ABCU9','重柜','20GP')");

        PMSCommon.update_yard_center_control("LIBY", "1", "2", "lib name", "lib_user");
        string cell = Db.Scalar("select col_2 from ng_yard_stock_center_control_inf where yard_all_code='LIBY' and row_no='1'").ToString();
        var ids = System.Text.RegularExpressions.Regex.Matches(cell, "id=\"([^\"]+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value);
        Assert.Equal("design_1_2_3_l,design_1_2_3_r,design_1_2_2_l,design_1_2_2_r,ABCU9_1_2_1_l_20_z_n,design_1_2_1_r", string.Join(",", ids));
        Assert.Equal(cell, Db.Scalar("select design_content from ng_yard_stock_center_control_running where yard_all_code='LIBY' and design_col='2' and inputor='lib_user'"));
        Assert.Equal(0, PMSCommon.update_yard_center_control("LIBY", "1", "2;drop", "lib name", "lib_user"));
    }

    [Fact]
    public void Stock_rows_alike_are_merged_into_the_oldest_row()
    {
        Db.Exec("insert into scm_stock_allocation (sid,name,all_name,all_code) values ('9185','lib shelf 5','lib shelf 5','000100785001')");
        Func<string, string, int> row = (roll, qty) => Convert.ToInt32(Db.Scalar("insert into scm_product_stock_list (operating_center_inner_id,warehouse_inner_id,product_code,quality_status,produce_time,batch_no,roll_no,split_roll_no,quantity) values ('100785','9185','LIB-H1','0','2026-01-01','HB1','" + roll + "','0'," + qty + "); select SCOPE_IDENTITY()"));
        int a = row("2", "3"), b = row("2", "4"), c = row("3", "1");
        Assert.Equal(0, new ErpStockRunningNameSpace.ErpStockRunning().erp_stock_running_stock_list_hebing("LIB-H1"));
        Assert.Equal("7|0|1", Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where id=" + a)).ToString("0")
            + "|" + Db.Scalar("select count(*) from scm_product_stock_list where id=" + b)
            + "|" + Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where id=" + c)).ToString("0"));
    }

    [Fact]
    public void Max_roll_and_split_roll_numbers_are_the_highest_used_for_the_batch_over_every_label_and_stock_table()
    {
        Db.Exec("insert into scm_purchase_order_batch_list (batch_no,roll_no,split_roll_no) values ('LIB-MX','3','2')");
        Db.Exec("insert into scm_produce_order_cp_batch_list (materiel_batch_no,materiel_roll_no,materiel_split_roll_no) values ('LIB-MX','7','1')");
        Db.Exec("insert into scm_product_running_list (batch_no,roll_no,split_roll_no) values ('LIB-MX','3','5')");
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Assert.Equal(7, erp.get_purchase_max_roll_no("LIB-MX"));
        Assert.Equal(5, erp.get_purchase_max_split_roll_no("LIB-MX", "3"));
        Assert.Equal(0, erp.get_purchase_max_roll_no("LIB-MX-NONE"));
    }

    [Fact]
    public void Stock_check_logs_totals_that_differ_from_the_rows_and_the_last_ledger_balance_and_alerts_the_page()
    {
        Db.Exec("insert into scm_product_stock (operating_center_inner_id,product_code,sum_quantity) values ('100000','LIB-CK1',10)");
        Db.Exec("insert into scm_product_stock_list (operating_center_inner_id,product_code,quantity) values ('100000','LIB-CK1',7)");
        Db.Exec("insert into scm_product_running_list (operating_center_inner_id,product_code,end_quantity) values ('100000','LIB-CK1',9)");
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Assert.Contains("库存及流水发生逻辑错误", InPage(() => erp.erp_stock_running_list_check("&|&LIB-CK1&|&")));
        Assert.Contains("库存及流水发生逻辑错误", InPage(() => erp.erp_stock_running_list_check("LIB-CK1", "lib page")));
        Assert.Equal("；APP物料：LIB-CK1，库存总数：10，明细总数：7；APP物料：LIB-CK1，库存总数：10，流水最后期末值：9",
            Db.Scalar("select abnormal_content from mis_client_abnormal_log where abnormal_type='ERP流水库存错误' and abnormal_content like '；APP物料：LIB-CK1%'"));
        Assert.Equal("；物料：LIB-CK1，库存总数：10，明细总数：7；物料：LIB-CK1，库存总数：10，流水最后期末值：9，lib page",
            Db.Scalar("select abnormal_content from mis_client_abnormal_log where abnormal_type='ERP流水库存错误' and abnormal_content like '；物料：LIB-CK1%'"));
    }

    [Fact]
    public void Weight_stock_in_and_out_calls_move_quantity_and_weight_on_the_row_the_totals_and_the_ledger()
    {
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        Db.Exec("insert into scm_stock_allocation (sid,name,all_name,all_code) values ('9186','lib shelf 6','lib shelf 6','000100786001')");
        Db.Exec("insert into scm_product_stock (operating_center_inner_id,product_code,able_quantity,sum_quantity) values ('100786','LIB-W1',10,10)");
        Assert.Equal(0, erp.erp_stock_running_weight_in_insert(0, "lib center", 9186, "LIB-W1", "lib paper", "采购入库", "IN-W1", "0", "WB", 1, 0, 5m, "lib_user", "lib name", 0, 0, 0, "", "", "", "scm_purchase_order", 1m, "", 2.5m));
        int row = Convert.ToInt32(Db.Scalar("select id from scm_product_stock_list where soruce='IN-W1'"));
        Assert.Equal(0, erp.erp_stock_running_weight_in_update(0, 9186, "LIB-W1", "退料入库", "IN-W2", "0", "", 0, 0, 1m, "lib_user", "lib name", 0, 0, 0, row, "", "", "", "scm_other_in_order", 1m, "", 0.5m));
        Assert.Equal(0, erp.erp_stock_running_weight_out_update(0, 9186, "LIB-W1", "领料出库", "OUT-W3", "0", "", 0, 0, 2m, "lib_user", "lib name", 0, 0, 0, row, "", "", "", "scm_other_out_order", 0, 1m, "", 1m));
        Func<string, string> rowv = c => Convert.ToDecimal(Db.Scalar("select " + c + " from scm_product_stock_list where id=" + row)).ToString("0.#");
        Assert.Equal("4|2|IN-W2", rowv("quantity") + "|" + rowv("stock_weight") + "|" + Db.Scalar("select soruce from scm_product_stock_list where id=" + row));
        Assert.Equal(0, erp.erp_stock_running_weight_out_insert(0, "lib center", 9186, "LIB-W1", "lib paper", "领料出库", "OUT-W4", "0", "", 0, 0, 1m, "lib_user", "lib name", 0, 0, 0, "", "", "", "scm_other_out_order", 0, 1m, "", 0.5m));
        Assert.Equal("-1|-0.5", Convert.ToDecimal(Db.Scalar("select quantity from scm_product_stock_list where soruce='OUT-W4'")).ToString("0.#")
            + "|" + Convert.ToDecimal(Db.Scalar("select stock_weight from scm_product_stock_list where soruce='OUT-W4'")).ToString("0.#"));
        Assert.Equal(0, erp.erp_stock_running_weight_out_del(0, 9186, "LIB-W1", "领料出库", "OUT-W5", "0", "", 0, 0, 4m, "lib_user", "lib name", 0, 0, 0, row, "", "", "", "scm_other_out_order", 0, 1m, "", 2m));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from scm_product_stock_list where id=" + row)));
        Assert.Equal("9|9", string.Join("|", new[] { "sum_quantity", "able_quantity" }.Select(c =>
            Convert.ToDecimal(Db.Scalar("select " + c + " from scm_product_stock where operating_center_inner_id='100786' and product_code='LIB-W1'")).ToString("0"))));
        Assert.Equal("IN-W1:1:15:2.5,IN-W2:1:16:0.5,OUT-W3:0:14:1,OUT-W4:0:13:0.5,OUT-W5:0:9:2", string.Join(",", new[] { "IN-W1", "IN-W2", "OUT-W3", "OUT-W4", "OUT-W5" }.Select(o =>
            o + ":" + Db.Scalar("select running_type from scm_product_running_list where order_code='" + o + "'")
            + ":" + Convert.ToDecimal(Db.Scalar("select end_quantity from scm_product_running_list where order_code='" + o + "'")).ToString("0")
            + ":" + Convert.ToDecimal(Db.Scalar("select running_weight from scm_product_running_list where order_code='" + o + "'")).ToString("0.#"))));
    }

    [Fact]
    public void Label_scan_gives_type_id_batch_roll_and_split_roll_from_the_label_row_or_the_scanned_text_and_refuses_an_unknown_label()
    {
        var erp = new ErpStockRunningNameSpace.ErpStockRunning();
        string id = Db.Scalar("insert into scm_other_return_batch_list (batch_no,roll_no,split_roll_no) values ('LIB-QB','4','1'); select SCOPE_IDENTITY()").ToString();
        string r = null;
        InPage(() => r = erp.erp_lable_qrcode_batch_info("QTTL" + id));
        Assert.Equal("QTTL," + id + ",LIB-QB,4,1", r);
        Assert.Equal(",88,LIB-FB,3,2", erp.erp_lable_qrcode_batch_info("88;a;b;c;LIB-FB;3;x;y;2"));
        Assert.Equal("PLID,12,,,", erp.erp_lable_qrcode_batch_info("PLID12"));
        Assert.Contains("找不到QTTL999999999对应的QTTL标签信息", InPage(() => erp.erp_lable_qrcode_batch_info("QTTL999999999")));
    }

    [Fact]
    public void Template_messages_are_posted_to_the_configured_api_with_the_stored_template_and_a_wechat_error_is_reported()
    {
        object old = Db.Scalar("select info_content_0 from all_around_information where interid=100236");
        Db.Exec("IF NOT EXISTS (select id from all_around_information where interid=100236) insert into all_around_information (interid) values (100236)");
        Db.Exec("update all_around_information set info_content_0='APPW@@SECW@@TPL-LIB' where interid=100236");
        Db.Exec("delete from all_personal_value where info_code='T100123'");
        try
        {
            using (var api = new FakeApi(req =>
                req.StartsWith("/weixin/cgi-bin/token?grant_type=client_credential&appid=APPW&secret=SECW") ? "{\"access_token\":\"TKW\",\"expires_in\":7200}"
                : req.Contains("\"touser\":\"OPEN-NONE\"") ? ""
                : req.StartsWith("/weixin/cgi-bin/message/template/send?access_token=TKW ") && !req.Contains("\"touser\":\"OPEN-BAD\"") ? "{\"errcode\":0,\"errmsg\":\"ok\"}"
                : "{\"errcode\":40003,\"errmsg\":\"invalid openid\"}"))
            {
                var w = new WeixinfuwuNameSpace.Weixinfuwu();
                var b = new DorviVia.BeldeliaCommon();
                var got = new List<string>();
                string page = InPage(() =>
                {
                    got.Add(w.SendWexinMsg("lib first", "lib second", "OPEN-1", "http://x/1"));
                    got.Add(w.SendWexinMsgNew("f", "k1", "k2", "k3", "rm", "OPEN-1", "http://x/2"));
                    got.Add(w.SendWexinMsgNew2("f", "k1", "k2", "rm", "OPEN-1", "http://x/3"));
                    got.Add(b.SendWexinMsg("lib first", "lib second", "OPEN-1", "http://x/1"));
                    got.Add(b.SendWexinMsgNew("f", "k1", "k2", "k3", "rm", "OPEN-1", "http://x/2"));
                    got.Add(b.SendWexinMsgNew2("f", "k1", "k2", "rm", "OPEN-1", "http://x/3"));
                    got.Add(w.SendWexinMsgNew("f", "k1", "k2", "k3", "rm", "OPEN-BAD", "http://x/4"));
                    got.Add(b.SendWexinMsg("lib first", "lib second", "OPEN-BAD", "http://x/1"));
                    // no reply to the post is a failure too
                    got.Add(w.SendWexinMsgNew2("f", "k1", "k2", "rm", "OPEN-NONE", "http://x/6"));
                    got.Add(b.SendWexinMsgNew("f", "k1", "k2", "k3", "rm", "OPEN-NONE", "http://x/6"));
                });
                Assert.Equal("发送成功！|0|0|发送成功！|0|0|1||1|1", string.Join("|", got));
                Assert.Equal("微信模板消息发送失败，请重试！", page);
                List<string> sent;
                lock (api.Requests) sent = api.Bodies.Where((x, i) => api.Requests[i].StartsWith("/weixin/cgi-bin/message/template/send?access_token=TKW")).ToList();
                Assert.Equal(10, sent.Count);
                Assert.All(sent, x => Assert.Contains("\"template_id\":\"TPL-LIB\"", x));
                Assert.Contains("lib first", sent[0]);
                Assert.Contains("k3", sent[1]);
                // a remark with double quotes stays one JSON string
                InPage(() => { w.SendWexinMsgNew("f", "k1", "k2", "k3", "the \"Q1\" plan", "OPEN-1", "http://x/5"); b.SendWexinMsgNew("f", "k1", "k2", "k3", "the \"Q1\" plan", "OPEN-1", "http://x/5"); });
                lock (api.Requests) Assert.Equal(2, api.Bodies.Count(x => x.Contains("\"remark\": {\"value\":\"the \\\"Q1\\\" plan\",")));
            }
        }
        finally
        {
            Db.Exec("update all_around_information set info_content_0=" + (old == null || old is DBNull ? "NULL" : "'" + old.ToString().Replace("'", "''") + "'") + " where interid=100236");
        }
    }

    [Fact]
    public void App_page_sign_of_the_ywt_and_rc_apps_is_the_hourly_lower_sha1_of_user_and_the_stored_device()
    {
        Db.Exec("insert into userinf_app_ywt (username,phone_sn) values ('lib_ywt1','ph-y')");
        Db.Exec("insert into out_userinf_app_rc (username,phone_sn) values ('lib_rc1','ph-r')");
        string hour = DateTime.Now.ToString("yyyyMMddHH");
        var c = new CheckAppPagesnNamespace.CheckAppPagesn();
        var got = new List<int>();
        InPage(() =>
        {
            got.Add(c.check_pagesn_ywt("lib_ywt1", Sha1("lib_ywt1ph-y" + hour)));
            got.Add(c.check_pagesn_ywt("lib_ywt1", Sha1("lib_ywt1ph-y" + hour).ToUpper()));
            got.Add(c.check_pagesn_rc("lib_rc1", Sha1("lib_rc1ph-r" + hour)));
            got.Add(c.check_pagesn_rc("lib_rc1", Sha1("lib_rc1ph-y" + hour)));
        });
        Assert.Equal("1,0,1,0", string.Join(",", got));
    }
}
