using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Pages whose jobs reach outside services (WeChat, WeChat Work, DingTalk, SMS centre, card OCR, vendor hosts): each
// service is an HttpListener at the address of its Web.config setting (WeixinApiUrl / QiyeWeixinApiUrl 17092,
// BusinessCardRecognitionUrl 17095, SmsCenterUrl 17096, DingTalkApiUrl 17097, PmsSaveCarNumberUrl 17098).
[Collection("site")]
public class OutsideTests
{
    // A stand-in service: answers each request with answer(path) and records "METHOD path?query" + "\n" + body.
    // It closes each connection, so that the site keeps no pooled connection to a listener a later test has closed.
    sealed class Service : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<string> got = new List<string>();

        public Service(string prefix, Func<string, string> answer)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new System.Threading.Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { return; }
                    string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    try { body = Regex.Unescape(body); } catch (ArgumentException) { }
                    lock (got) got.Add(c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + "\n" + body);
                    byte[] bytes = Encoding.UTF8.GetBytes(answer(c.Request.Url.AbsolutePath));
                    c.Response.KeepAlive = false;
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        // the first recorded request whose first line contains part ("" if none)
        public string Find(string part)
        {
            lock (got) return got.Find(r => r.Split('\n')[0].Contains(part)) ?? "";
        }

        public void Dispose() { listener.Close(); }
    }

    // WeChat and WeChat Work APIs (one listener for both settings), with the token/ticket caches of all_personal_value cleared
    static Service Weixin()
    {
        Db.Exec("delete from all_personal_value where info_code in ('T100123','T100125','T100488')");
        return new Service("http://127.0.0.1:17092/", path =>
            path.EndsWith("/token") || path.EndsWith("/gettoken") ? "{\"errcode\":0,\"access_token\":\"wx-token\",\"expires_in\":7200}"
            : path.EndsWith("ticket") ? "{\"errcode\":0,\"ticket\":\"wx-ticket\",\"expires_in\":7200}"
            : path.EndsWith("/access_token") ? "{\"access_token\":\"web-token\",\"openid\":\"wx-openid-7\"}"
            : "{\"errcode\":0,\"errmsg\":\"ok\"}");
    }

    static Service DingTalk()
    {
        return new Service("http://127.0.0.1:17097/dingtalk/", path =>
            path.EndsWith("/gettoken") ? "{\"errcode\":0,\"access_token\":\"dd-token\"}"
            : path.EndsWith("/get_jsapi_ticket") ? "{\"errcode\":0,\"ticket\":\"dd-ticket\"}"
            : path.EndsWith("/getuserinfo") ? "{\"errcode\":0,\"userid\":\"dd-user-9\"}"
            : "{\"errcode\":0,\"errmsg\":\"ok\",\"task_id\":1}");
    }

    static string Hash(string algorithm, string s)
    {
        using (var h = System.Security.Cryptography.HashAlgorithm.Create(algorithm))
            return BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLower();
    }

    // the hourly send_code of the server-to-server senders (dd_send_msg, wxqy_send_msg)
    static string SendCode()
    {
        return Hash("SHA1", "SECRET_PREFIX" + DateTime.Now.ToString("yyyyMMddHH") + "SECRET_SUFFIX");
    }

    // a share iframe signs "jsapi_ticket=..&noncestr=cs&timestamp=..&url=.." and prints tp:<timestamp> and sg:<signature>
    static void AssertSigned(string page, string algorithm, string ticket, string link)
    {
        string tp = Regex.Match(page, "tp:([0-9]+)").Groups[1].Value;
        Assert.NotEqual("", tp);
        Assert.Contains("sg:" + Hash(algorithm, "jsapi_ticket=" + ticket + "&noncestr=cs&timestamp=" + tp + "&url=" + link), page);
    }

    static void Priverio(string sql)
    {
        using (var c = new System.Data.SqlClient.SqlConnection(SiteFixture.ConnString.Replace("Initial Catalog=oa;", "Initial Catalog=oa_priverio;")))
        {
            c.Open();
            new System.Data.SqlClient.SqlCommand(sql, c).ExecuteNonQuery();
        }
    }

    static void QiyeUser(string username, string openid)
    {
        Login.User(username);
        Db.Exec("update userinf set dept_inner_id='100002' where username='" + username + "'");
        Db.Exec("insert into userinf_weixin (username,openid,platform) values ('" + username + "','" + openid + "','weixin_qiye')");
    }

    const string Link = "http://127.0.0.1:8080/mis/share.aspx?id=5";

    [Fact]
    public void DdSendMsgSendsAWorkMessageToTheBoundDingTalkUsers()
    {
        Login.User("os_dd");
        Db.Exec("insert into userinf_weixin (username,openid,platform) values ('os_dd','dd-user-1','dingding')");
        using (var dd = DingTalk())
        {
            var http = new Http();
            Assert.Equal("", http.Get("/MIS/dingding_oa/dd_send_msg.aspx?send_code=bad&audit_usernames=os_dd&send_content=x"));
            Assert.Equal("", dd.Find("asyncsend_v2"));
            // the caller sends GB2312 percent-encoded text with each '%' written as "_||_"
            Assert.Equal("ok", http.Get("/MIS/dingding_oa/dd_send_msg.aspx?send_code=" + SendCode() + "&audit_usernames=os_dd&send_content=" + Uri.EscapeDataString("_||_C4_||_E3_||_BA_||_C3 dd")));
            string sent = dd.Find("/dingtalk/topapi/message/corpconversation/asyncsend_v2?access_token=dd-token");
            Assert.Contains("\"userid_list\":\"dd-user-1\"", sent);
            Assert.Contains("\"agent_id\":\"1000001\"", sent);
            Assert.Contains("你好 dd", sent);
        }
    }

    [Fact]
    public void DdShareIframeSignsTheLinkWithTheDingTalkTicket()
    {
        using (var dd = DingTalk())
        {
            string page = new Http().Get("/MIS/dingding_oa/dd_share_iframe.aspx?cd=1&lnk=" + Uri.EscapeDataString(Link));
            Assert.Contains("jt:dd-ticket", page);
            Assert.Contains("var CorpId= \"local-dingtalk-corpid\"", page);
            AssertSigned(page, "SHA1", "dd-ticket", Link);
            Assert.NotEqual("", dd.Find("/dingtalk/get_jsapi_ticket?access_token=dd-token"));
        }
    }

    [Fact]
    public void DingTalkUserIdInfoResolvesTheAuthCode()
    {
        using (var dd = DingTalk())
        {
            Assert.Equal("dd-user-9", new Http().Get("/client_login/userid_info_ajax.ashx?access_token=at-1&code=c-1"));
            Assert.NotEqual("", dd.Find("/dingtalk/user/getuserinfo?access_token=at-1&code=c-1"));
        }
    }

    [Fact]
    public void WeixinShareIframeSignsTheLinkWithTheOfficialAccountTicket()
    {
        using (new TempSetting(100236, "info_content_0", "wx-app@@wx-secret@@tmpl-1"))
        using (var wx = Weixin())
        {
            string page = new Http().Get("/MIS/weixin_oa/weixin_share_iframe.aspx?cd=1&lnk=" + Uri.EscapeDataString(Link));
            Assert.Contains("at:wx-token", page);
            Assert.Contains("jt:wx-ticket", page);
            AssertSigned(page, "SHA1", "wx-ticket", Link);
            Assert.NotEqual("", wx.Find("/weixin/cgi-bin/token?grant_type=client_credential&appid=wx-app&secret=wx-secret"));
            Assert.NotEqual("", wx.Find("/weixin/cgi-bin/ticket/getticket?access_token=wx-token&type=jsapi"));
            // both are cached for the next call
            Assert.StartsWith("wx-token@@7200@@", (string)Db.Scalar("select T_value from all_personal_value where info_code='T100123'"));
            Assert.StartsWith("wx-ticket@@7200@@", (string)Db.Scalar("select T_value from all_personal_value where info_code='T100125'"));
        }
    }

    [Fact]
    public void WeixinSmsSendDrainsTheVendorQueueAsTemplateMessages()
    {
        Priverio("delete from weixin_sms_push_list");
        Priverio("insert into weixin_sms_push_list (push_openid,push_content,company_sn) values ('os-wx-o1','hsp$@$Leave approved','c1')");
        using (new TempSetting(100236, "info_content_0", "wx-app@@wx-secret@@tmpl-1"))
        using (var wx = Weixin())
        {
            new Http().Get("/MIS/weixin_oa/weixin_sms_send.aspx");
            string sent = wx.Find("/weixin/cgi-bin/message/template/send?access_token=wx-token");
            Assert.Contains("\"touser\":\"os-wx-o1\",\"template_id\":\"tmpl-1\",\"url\":\"https://www.oa-portal.example/mis/weixin_hsp/index.aspx\"", sent);
            Assert.Contains("点晴MIS系统提醒", sent);
            Assert.Contains("Leave approved", sent);
        }
        using (var c = new System.Data.SqlClient.SqlConnection(SiteFixture.ConnString.Replace("Initial Catalog=oa;", "Initial Catalog=oa_priverio;")))
        {
            c.Open();
            Assert.Equal(0, Convert.ToInt32(new System.Data.SqlClient.SqlCommand("select count(*) from weixin_sms_push_list", c).ExecuteScalar()));
        }
    }

    [Fact]
    public void QuavovexRedirectExchangesTheCodeAndGoesToTheChosenPage()
    {
        using (new TempSetting(100236, "info_content_0", "wx-app@@wx-secret@@tmpl-1"))
        using (var wx = Weixin())
        {
            var http = new Http();
            http.Get("/MIS/weixin_oa/QuavovexWeixinRedirectUrlGo.aspx?code=c9&state=12345678weixin_chat_redirect");
            Assert.Equal(302, http.Status);
            Assert.Contains("Quavovex_login_client.aspx?curpg=index_chatlist&now_openid=wx-openid-7&state=12345678", http.Location);
            Assert.NotEqual("", wx.Find("/weixin/sns/oauth2/access_token?appid=wx-app&secret=wx-secret&code=c9&grant_type=authorization_code"));

            Assert.Contains("gomenu参数无法获取。", http.Get("/MIS/weixin_oa/QuavovexWeixinRedirectUrlGo.aspx?code=c9&state=12345678other"));
            Assert.Contains("openid参数无法获取。", http.Get("/MIS/weixin_oa/QuavovexWeixinRedirectUrlGo.aspx?code=c9"));
        }
    }

    [Fact]
    public void WxqySendMsgSendsATextCardToTheBoundWorkUsers()
    {
        QiyeUser("os_qy1", "qy-o1");
        QiyeUser("os_qy2", "qy-o2");
        Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin';insert into all_personal_value (info_code,username,T_value) values ('T100489','admin','qy-corp,1000002,qy-secret')");
        try
        {
            using (new TempSetting(100204, "info_content_0", "oa.test:8080"))
            using (var wx = Weixin())
            {
                var http = new Http();
                Assert.Equal("", http.Get("/MIS/weixin_oa_qiye/wxqy_send_msg.ashx?send_code=bad&audit_usernames=os_qy1&send_content=x"));
                Assert.Equal("ok", http.Get("/MIS/weixin_oa_qiye/wxqy_send_msg.ashx?send_code=" + SendCode() + "&audit_usernames=os_qy1,os_qy2&send_content=" + Uri.EscapeDataString("_||_C4_||_E3_||_BA_||_C3 qy")));
                Assert.NotEqual("", wx.Find("/qyweixin/cgi-bin/gettoken?corpid=qy-corp&corpsecret=qy-secret"));
                string sent = wx.Find("/qyweixin/cgi-bin/message/send?access_token=wx-token");
                Assert.Matches("\"touser\":\"(qy-o1\\|qy-o2|qy-o2\\|qy-o1)\",\"msgtype\":\"textcard\",\"agentid\":\"1000002\"", sent);
                Assert.Contains("\"description\":\"你好 qy\",\"url\":\"http://oa.test:8080/mis/weixin_oa_qiye/login_client.aspx\"", sent);
            }
        }
        finally
        {
            Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin'");
        }
    }

    [Fact]
    public void SendmsgTestEndpointSendsTheFixedCardToSampleUser()
    {
        QiyeUser("SampleUser", "qy-sample");
        Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin';insert into all_personal_value (info_code,username,T_value) values ('T100489','admin','qy-corp,1000002,qy-secret')");
        try
        {
            using (var wx = Weixin())
            {
                Assert.Equal("\r\nok", new Http().Get("/MIS/weixin_oa_qiye/sendmsg.ashx"));
                string sent = wx.Find("/qyweixin/cgi-bin/message/send");
                Assert.Contains("\"touser\":\"qy-sample\"", sent);
                Assert.Contains("测试企业微信提醒", sent);
                // a cached token left empty by a failed fetch is fetched again
                Db.Exec("update all_personal_value set T_value='@@@@' where info_code='T100488'");
                Assert.Equal("\r\nok", new Http().Get("/MIS/weixin_oa_qiye/sendmsg.ashx"));
                Assert.StartsWith("wx-token@@7200@@", (string)Db.Scalar("select T_value from all_personal_value where info_code='T100488'"));
            }
        }
        finally
        {
            Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin'");
        }
    }

    [Fact]
    public void WxqyShareIframeSignsTheLinkWithTheWorkTicket()
    {
        Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin';insert into all_personal_value (info_code,username,T_value) values ('T100489','admin','qy-corp,1000002,qy-secret')");
        try
        {
            using (var wx = Weixin())
            {
                string page = new Http().Get("/MIS/weixin_oa_qiye/wxqy_share_iframe.aspx?cd=1&lnk=" + Uri.EscapeDataString(Link));
                Assert.Contains("var CorpId=\"qy-corp\"", page);
                AssertSigned(page, "SHA1", "wx-ticket", Link);
                Assert.NotEqual("", wx.Find("/qyweixin/cgi-bin/get_jsapi_ticket?access_token=wx-token"));
                Assert.StartsWith("wx-ticket@@7200@@", (string)Db.Scalar("select info_msg0 from all_personal_value where info_code='T100488'"));
            }
        }
        finally
        {
            Db.Exec("delete from all_personal_value where info_code='T100489' and username='admin'");
        }
    }

    [Fact]
    public void SmsClientForwardsTheRequestToTheSmsCentre()
    {
        Assert.Contains("非法入侵", new Http().Post("/MIS/uploader/sms_client.ashx", "nlw=reg&phonenumber=13800000000&smscode=123456"));
        var http = new Http();
        Login.App(http, "os_sms");
        using (new TempSetting(100024, "info_content_1", "os-company-9"))
        using (var sms = new Service("http://127.0.0.1:17096/sms/", path => "sms-sent"))
        {
            Assert.Equal("sms-sent", http.Post("/MIS/uploader/sms_client.ashx", "nlw=reg&phonenumber=13800000000&smscode=123456"));
            Assert.Contains("POST /sms/sms_center.ashx\nnlw=reg&phonenumber=13800000000&smscode=123456&company_sn=os-company-9", sms.Find("/sms/"));
        }
    }

    // a 2x2 JPEG, as the app's camera would send (much larger)
    const string Jpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAgGBgcGBQgHBwcJCQgKDBQNDAsLDBkSEw8UHRofHh0aHBwgJC4nICIsIxwcKDcpLDAxNDQ0Hyc5PTgyPC4zNDL/2wBDAQkJCQwLDBgNDRgyIRwhMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjL/wAARCAACAAIDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwDxy71/xBdSTJcatfHZJJbOqXD7WXcSFODhgCzAZGQOB6CiiigD/9k=";

    [Fact]
    public void BusinessCardIsSavedAndSentToTheRecognitionCentre()
    {
        Assert.Equal("参数遗失，禁止访问。", new Http().Send("POST", "/MIS/mb_app/business_card_recognition.ashx", "x", "text/plain"));
        var http = new Http();
        Login.App(http, "os_card");
        string dir = Path.Combine(SiteFixture.Repo, "web/files/business_card");
        using (new TempSetting(100024, "info_content_1", "os-company-9"))
        using (var ocr = new Service("http://127.0.0.1:17095/ocr/", path => "{\"name\":\"Zhang San\"}"))
        {
            string body = "card\r\n" + Uri.EscapeDataString("data:image/jpeg;base64," + Jpeg) + "\r\n";
            string answer = http.Send("POST", "/MIS/mb_app/business_card_recognition.ashx?username=os_card", body, "text/plain");
            string name = Regex.Match(answer, "os_card[0-9]{14}\\.jpg").Value;
            Assert.Equal("{\"save_sucess\":\"1\",\"imgurl\":\"%2ffiles%2fbusiness_card%2f" + name + "\",\"cardinf\":{\"name\":\"Zhang San\"}}", answer);
            Assert.True(File.Exists(Path.Combine(dir, name)));
            File.Delete(Path.Combine(dir, name));
            // (imgurl is http://<Host>/files/business_card/<name>, the Host header with its port)
            Assert.Matches("^POST /ocr/business_card_recognition_center.ashx\ncompany_sn=os-company-9&imgurl=http%3a%2f%2f127.0.0.1%3a8080%2ffiles%2fbusiness_card%2f" + name + "$", ocr.Find("/ocr/"));
        }
    }

    static string PollToken()
    {
        return Hash("SHA1", "click" + DateTime.UtcNow.ToString("yyyyMMddHH") + "local-abnormal-notice-salt").ToUpper();
    }

    [Fact]
    public void PollForQuavovexDrainsTheWeixinQueueThroughTheCustomerSender()
    {
        // poll_ten_seconds posts to QuavovexWeixinSmsSendUrl: here this site's quavovex_weixin_sms_send.ashx
        Login.User("os_qv");
        Db.Exec("delete from weixin_sms_push_list");
        Db.Exec("insert into weixin_sms_push_list (push_openid,push_content,company_sn) values ('os-qv-o1','x$@$Order 42 shipped','c1')");
        Db.Exec("insert into weixin_client (openid,status,username) values ('os-qv-o1',0,'os_qv')");
        using (new TempSetting(100153, "info_content_0", "quavovex"))
        using (new TempSetting(100236, "info_content_0", "wx-app@@wx-secret@@tmpl-q"))
        using (var wx = Weixin())
        {
            new Http().Get("/MIS/poll_service/poll_ten_seconds.ashx?post_password=" + PollToken());
            string sent = wx.Find("/weixin/cgi-bin/message/template/send?access_token=wx-token");
            Assert.Contains("\"touser\":\"os-qv-o1\",\"template_id\":\"tmpl-q\"", sent);
            Assert.Contains("/mis/weixin_oa/login_check_user.aspx?", sent);
            Assert.Contains("Order 42 shipped", sent);
        }
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from weixin_sms_push_list")));
    }

    [Fact]
    public void PollForPriretiaUploadsTheNextCarNumberAndCallsTheCustomerServer()
    {
        Db.Exec("update ng_car_in_list set upload_state=1 where upload_state=0");
        Db.Exec("insert into ng_car_in_list (car_number,oa_website,upload_state) values ('A12345','oa.test',0)");
        using (new TempSetting(100153, "info_content_0", "priretia"))
        using (new TempSetting(100204, "info_content_0", "127.0.0.1:17098"))
        using (var vendor = new Service("http://127.0.0.1:17098/", path => "ok"))
        {
            new Http().Get("/MIS/poll_service/poll_ten_seconds.ashx?post_password=" + PollToken());
            Assert.NotEqual("", vendor.Find("GET /mis/weixin_pms/save_car_number.aspx?car_number=A12345&oa_website=oa.test"));
            string token = PollToken();
            Assert.Contains("\npost_password=" + token, vendor.Find("POST /pms/receive_wai_message.ashx"));
            Assert.Contains("\npost_password=" + token, vendor.Find("POST /mis/poll_service/abnormal_order_notice_post.ashx"));
        }
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select upload_state from ng_car_in_list where car_number='A12345'")));
    }
}
