using System;
using System.Net;
using Xunit;

// Chat for WeChat (/MIS/weixin_oa/) and the desktop IM client (/MIS/pc_desk/): [chat-web] in shared/JOBS.md.
[Collection("site")]
public class ChatWebTests
{
    static int seq;
    // A unique user (<= 25 chars) with a desktop-client hardware code "hw" + name.
    public static string User(string tag)
    {
        string u = tag + DateTime.Now.ToString("HHmmss") + System.Threading.Interlocked.Increment(ref seq);
        Db.Exec("insert into userinf (username,name,inner_id,userdept,post_name,hardware_code,forbid,new_msg) values ('" + u + "','N" + u + "','I" + u + "','D1','P1','hw" + u + "','no',0)");
        return u;
    }
    static string Pc(string u) { return "tokenusername=" + u + "&hardware=hw" + u; }

    [Fact]
    public void DesktopSendOneToOneMessage()
    {
        string a = User("cwa"), b = User("cwb");
        var h = new Http();
        Assert.Equal("send_sucess", h.Post("/MIS/pc_desk/save_chat_msg.aspx", Pc(a) + "&sendname=" + b + "&send_msg_content=hello&unique_code=code_x1" + a));
        Assert.Equal("hello", Db.Scalar("select content from msg where Send='" + a + "' and Receive='" + b + "'"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select new_msg from userinf where username='" + b + "'")));
        Assert.Equal("info_error", h.Post("/MIS/pc_desk/save_chat_msg.aspx", "tokenusername=" + a + "&hardware=bad&sendname=" + b + "&send_msg_content=x"));
        Assert.Equal("send_sucess", h.Post("/MIS/pc_desk/save_chat_msg_p2p_file.aspx", Pc(a) + "&sendname=" + b + "&send_msg_content=f.txt"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg where Send='" + a + "' and content='已成功接收P2P方式发送的文件：f.txt'")));
    }

    [Fact]
    public void DesktopRecallAndHideMessage()
    {
        string a = User("cwr"), b = User("cws");
        Db.Exec("insert into msg (Send,Receive,content,unique_code) values ('" + a + "','" + b + "','r1','code_r1" + a + "')");
        Db.Exec("insert into msg (Send,Receive,content,unique_code) values ('" + a + "','" + b + "','r2','code_r2" + a + "')");
        var h = new Http();
        Assert.Equal("del_sucess", h.Get("/MIS/pc_desk/del_msg.aspx?" + Pc(a) + "&act_flag=msgchat&msgid=code_r1" + a));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from msg where unique_code='code_r1" + a + "'")));
        Assert.Equal("del_sucess", h.Get("/MIS/pc_desk/del_msg.aspx?" + Pc(b) + "&act_flag=hidemsg&msgid=code_r2" + a));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select Receiver_Flag from msg where unique_code='code_r2" + a + "'")));
    }

    [Fact]
    public void DesktopLastTenMessages()
    {
        string a = User("cwl"), b = User("cwm");
        Db.Exec("insert into msg (Send,Receive,content,PCReadFlag) values ('" + b + "','" + a + "','first',1)");
        Db.Exec("insert into msg (Send,Receive,content,PCReadFlag) values ('" + b + "','" + a + "','second',1)");
        string r = WebUtility.UrlDecode(new Http().Get("/MIS/pc_desk/get_10read_msg_content.aspx?" + Pc(a) + "&sendname=" + b));
        Assert.Contains(b + "$:$", r);
        Assert.True(r.IndexOf("first") < r.IndexOf("second") && r.IndexOf("first") >= 0, r);
    }

    [Fact]
    public void DesktopFavouritesAndAlertStyle()
    {
        string a = User("cwf"), b = User("cwg");
        var h = new Http();
        Assert.Equal("send_sucess", h.Get("/MIS/pc_desk/save_msg_favorite.aspx?" + Pc(a) + "&act_flag=add_favorite&act_username=" + b));
        Assert.Equal("already_exist", h.Get("/MIS/pc_desk/save_msg_favorite.aspx?" + Pc(a) + "&act_flag=add_favorite&act_username=" + b));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from Onlineuser_Favorites where myname='" + a + "' and username='" + b + "'")));
        Assert.Equal("send_sucess", h.Get("/MIS/pc_desk/save_msg_favorite.aspx?" + Pc(a) + "&act_flag=del_favorite&act_username=" + b));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from Onlineuser_Favorites where myname='" + a + "'")));

        Assert.Equal(",,", h.Get("/MIS/pc_desk/save_msg_alert_style.aspx?" + Pc(a)));
        Assert.Equal("send_sucess", h.Get("/MIS/pc_desk/save_msg_alert_style.aspx?" + Pc(a) + "&act_value=1,0,1"));
        Assert.Equal("1，0，1", h.Get("/MIS/pc_desk/save_msg_alert_style.aspx?" + Pc(a)));
    }

    [Fact]
    public void DesktopUserAndMeetingInfo()
    {
        string a = User("cwu"), b = User("cwv"), mid = "m" + a;
        var h = new Http();
        Assert.Equal("sendmsg|N" + a + "|" + a + "|I" + a + "|D1|P1", WebUtility.UrlDecode(h.Get("/MIS/pc_desk/get_username_sendmsginf.aspx?username=" + a)));
        Db.Exec("insert into multi_meeting (meeting_id,username,name,meeting_subject,description,user_flag,enter_flag) values ('" + mid + "','" + a + "','Na','subj','',0,0)");
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag) values ('" + mid + "','" + b + "','Nb',1,0)");
        Assert.Equal(a + "@" + b + "@$@@Na@Nb@$@subj@$@暂无说明@$@" + a + "@$@Na@$@0", WebUtility.UrlDecode(h.Get("/MIS/pc_desk/get_meeting_username.aspx?meeting_id=" + mid)));
    }
    [Fact]
    public void DesktopGroupMessageAndReadBack()
    {
        string a = User("cwk"), b = User("cwj"), mid = "k" + a;
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag,read_flag) values ('" + mid + "','" + a + "','Na',0,0,0)");
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag,read_flag) values ('" + mid + "','" + b + "','Nb',1,0,1)");
        var h = new Http();
        Assert.Equal("send_sucess", h.Post("/MIS/pc_desk/save_chat_meeting.aspx", Pc(a) + "&meeting_id=" + mid + "&sendname=@" + b + "@&send_msg_content=grpmsg"));
        Assert.Equal("grpmsg", Db.Scalar("select content from msg where meeting_id='" + mid + "' and Send='" + a + "'"));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select read_flag from multi_meeting where meeting_id='" + mid + "' and username='" + b + "'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select read_flag from multi_meeting where meeting_id='" + mid + "' and username='" + a + "'")));
        string r = WebUtility.UrlDecode(h.Get("/MIS/pc_desk/get_10read_meeting_content.aspx?" + Pc(a) + "&meeting_id=" + mid));
        Assert.Contains("grpmsg", r);
        Assert.Equal("error", h.Get("/MIS/pc_desk/get_10read_meeting_content.aspx?" + Pc(b) + "&meeting_id=" + mid));
    }

    [Fact]
    public void DesktopOrganiserStopsAndMemberLeavesGroup()
    {
        string a = User("cwo"), b = User("cwp"), mid = "o" + a;
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag) values ('" + mid + "','" + a + "','Na',0,0)");
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag) values ('" + mid + "','" + b + "','Nb',1,0)");
        var h = new Http();
        Assert.Equal("save_error", h.Get("/MIS/pc_desk/save_meeting_action.aspx?" + Pc(b) + "&act_flag=stop_meeting&act_username=" + b + "&meeting_id=" + mid));
        Assert.Equal("send_sucess", h.Get("/MIS/pc_desk/save_meeting_action.aspx?" + Pc(a) + "&act_flag=stop_meeting&act_username=" + a + "&meeting_id=" + mid));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from multi_meeting where meeting_id='" + mid + "' and over_flag=4")));
        Assert.Equal("send_sucess", h.Get("/MIS/pc_desk/save_meeting_action.aspx?" + Pc(b) + "&act_flag=del_user&act_username=" + b + "&meeting_id=" + mid));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from multi_meeting where meeting_id='" + mid + "' and username='" + b + "'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg where meeting_id='" + mid + "' and Content like '%N" + b + "%已主动退出%'")));
    }
}


[Collection("site")]
public class ChatWebWeixinTests
{
    // Logged in the way the WeChat login leaves a user: cookies oabusyusername/oabusywxopenid and a userinf_weixin row.
    public static Http Wx(string u)
    {
        Db.Exec("insert into userinf_weixin (username,openid) values ('" + u + "','op" + u + "')");
        var h = new Http();
        h.Cookies.Add(new Cookie("oabusyusername", u, "/", "127.0.0.1"));
        h.Cookies.Add(new Cookie("oabusywxopenid", "op" + u, "/", "127.0.0.1"));
        return h;
    }

    [Fact]
    public void WeixinSendAndReadOneToOne()
    {
        string a = ChatWebTests.User("wxa"), b = ChatWebTests.User("wxb");
        Assert.StartsWith("save_success$", Wx(a).Post("/MIS/weixin_oa/chat_send_msg.aspx", "chat_username=" + b + "&send_msg_content=hithere"));
        Assert.Equal("hithere", Db.Scalar("select content from msg where Send='" + a + "' and Receive='" + b + "'"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select new_msg from userinf where username='" + b + "'")));
        Db.Exec("insert into msg (Send,Receive,content) values ('" + b + "','" + a + "','from $5 to $6')");
        // the sender's own view leaves the message unread
        Assert.Contains("from $5 to $6", WebUtility.UrlDecode(Wx(a).Get("/MIS/weixin_oa/chat_person_history.aspx?chat_username=" + b)));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select ReadFlag from msg where Send='" + a + "' and Receive='" + b + "'")));
        string hist = Wx(b).Get("/MIS/weixin_oa/chat_person_history.aspx?chat_username=" + a);
        Assert.StartsWith("[", hist);
        Assert.Contains("hithere", hist);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select ReadFlag from msg where Send='" + a + "' and Receive='" + b + "'")));
        Assert.Contains("账号信息已过期", new Http().Post("/MIS/weixin_oa/chat_send_msg.aspx", "chat_username=" + b + "&send_msg_content=x"));
    }

    // JPush (JPushApiUrl, 127.0.0.1:17091/jpush/): a chat message is pushed to the receiver's alias
    [Fact]
    public void WeixinSendPushesThroughJPush()
    {
        string a = ChatWebTests.User("wxj"), b = ChatWebTests.User("wxk");
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:17091/jpush/");
        listener.Start();
        try
        {
            var posted = listener.GetContextAsync().ContinueWith(t =>
            {
                string body = new System.IO.StreamReader(t.Result.Request.InputStream).ReadToEnd();
                t.Result.Response.Close();
                return t.Result.Request.Url.AbsolutePath + " " + body;
            });
            Assert.StartsWith("save_success$", Wx(a).Post("/MIS/weixin_oa/chat_send_msg.aspx", "chat_username=" + b + "&send_msg_content=pushme"));
            Assert.True(posted.Wait(5000));
            Assert.Contains("/jpush/v3/push {", posted.Result);
            Assert.Contains("\"alias\":[\"" + b + "\"]", posted.Result);
            Assert.Contains("pushme", posted.Result);
            // b has read the chat within the last 30 seconds: the next message is pushed no more
            Db.Exec("update msg set ReadFlag=1 where Send='" + a + "' and Receive='" + b + "'");
            var again = listener.GetContextAsync().ContinueWith(t => t.Result.Response.Close());
            Assert.StartsWith("save_success$", Wx(a).Post("/MIS/weixin_oa/chat_send_msg.aspx", "chat_username=" + b + "&send_msg_content=again"));
            Assert.False(again.Wait(2000));
        }
        finally { listener.Close(); }
    }

    [Fact]
    public void WeixinGroupHistoryMarksRead()
    {
        string a = ChatWebTests.User("wxg"), b = ChatWebTests.User("wxh"), mid = "g" + a;
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag,read_flag) values ('" + mid + "','" + a + "','Na',0,0,0)");
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag,read_flag) values ('" + mid + "','" + b + "','Nb',1,0,0)");
        Db.Exec("insert into msg (Send,Receive,meeting_id,Content) values ('" + b + "','@" + a + "@" + b + "@','" + mid + "','grouphello')");
        string r = Wx(a).Get("/MIS/weixin_oa/chat_group_history.aspx?meeting_id=" + mid);
        Assert.StartsWith("[", r);
        Assert.Contains("grouphello", r);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select read_flag from multi_meeting where meeting_id='" + mid + "' and username='" + a + "'")));
    }

    [Fact]
    public void WeixinCreateGroupAndColleagueCard()
    {
        string a = ChatWebTests.User("wxc"), b = ChatWebTests.User("wxd");
        var h = Wx(a);
        h.Post("/MIS/weixin_oa/chat_group_add.aspx", "save=yes&mtname=grp1&mtjoiner=D1:Nb:" + b);
        string mid = (string)Db.Scalar("select meeting_id from multi_meeting where username='" + a + "' and user_flag=0");
        Assert.StartsWith(a, mid);
        Assert.Equal("grp1", Db.Scalar("select meeting_subject from multi_meeting where meeting_id='" + mid + "' and username='" + a + "'"));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select user_flag from multi_meeting where meeting_id='" + mid + "' and username='" + b + "'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg where meeting_id='" + mid + "' and Content like '%与会人员更新通知%'")));

        Db.Exec("insert into Onlineuser_Favorites (myname,username) values ('" + a + "','" + b + "')");
        Assert.Contains("N" + b, h.Get("/MIS/weixin_oa/chat_userinfo.aspx?target=" + b));
        Assert.Contains("N" + b, h.Get("/MIS/weixin_oa/chat_favourite.aspx"));
    }

    [Fact]
    public void WeixinAddAndRemoveGroupMember()
    {
        string a = ChatWebTests.User("wxm"), c = ChatWebTests.User("wxn"), mid = "s" + a;
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag,meeting_subject) values ('" + mid + "','" + a + "','Na',0,0,'s')");
        var h = Wx(a);
        Assert.StartsWith("save_ok", h.Get("/MIS/weixin_oa/chat_group_select_member.aspx?meeting_id=" + mid + "&saveme=yes&mtjoiner=D1:N" + c + ":" + c));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select user_flag from multi_meeting where meeting_id='" + mid + "' and username='" + c + "'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from msg where meeting_id='" + mid + "' and Content like '%N" + c + "%加入%'")));
        Assert.Contains("N" + c + " &nbsp; P1", h.Get("/MIS/weixin_oa/chat_group_select_member.aspx?meeting_id=" + mid + "&sub=yes"));
        Assert.StartsWith("save_ok", h.Get("/MIS/weixin_oa/chat_group_select_member.aspx?meeting_id=" + mid + "&saveme=yes&sub=yes&mtjoiner=D1:N" + c + ":" + c));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from multi_meeting where meeting_id='" + mid + "' and username='" + c + "'")));
    }

    // Chat screens check the WeChat login, then show the partner / the group they were asked for.
    [Fact]
    public void WeixinShellPagesCheckLogin()
    {
        string a = ChatWebTests.User("wxs"), mid = "i" + a;
        Db.Exec("insert into multi_meeting (meeting_id,username,name,user_flag,enter_flag,meeting_subject) values ('" + mid + "','" + a + "','Na',0,0,'subj" + a + "')");
        var h = Wx(a);
        foreach (var p in new[] { "/MIS/weixin_oa/chat_group_meeting.aspx", "/MIS/weixin_oa/index_chatlist.aspx", "/MIS/weixin_oa/chat_person.aspx?target=" + a, "/MIS/weixin_oa/chat_group_other_inf.aspx?meeting_id=" + mid })
        {
            Assert.DoesNotContain("账号信息已过期", h.Get(p));
            Assert.Equal(200, h.Status);
            Assert.Contains("账号信息已过期", new Http().Get(p));
        }
        Assert.Contains("var chat_name = \"N" + a + "\"", h.Get("/MIS/weixin_oa/chat_person.aspx?target=" + a));
        string inf = h.Get("/MIS/weixin_oa/chat_group_other_inf.aspx?meeting_id=" + mid);
        Assert.Contains("subj" + a, inf);
        Assert.Contains("chat_userinfo.aspx?target=" + a + "\"><span>I" + a + "</span>Na</a>", inf);
        Assert.Contains("&amp;sub=yes", inf);
    }

    [Fact]
    public void WeixinCardAddsAndRemovesFavorite()
    {
        string a = ChatWebTests.User("wxf"), b = ChatWebTests.User("wxe");
        var h = Wx(a);
        Assert.Equal("1", h.Post("/mis/weixin_oa/add_username_2_favorites.aspx", "chat_username=" + a + "&target=" + b));
        Assert.Equal("0", h.Post("/mis/weixin_oa/add_username_2_favorites.aspx", "chat_username=" + a + "&target=" + b));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from Onlineuser_Favorites where myname='" + a + "' and username='" + b + "'")));
        Assert.Contains("移出常联列表", h.Get("/MIS/weixin_oa/chat_userinfo.aspx?target=" + b));
        Assert.Equal("1", h.Post("/mis/weixin_oa/delete_username_from_favorites.aspx", "chat_username=" + a + "&target=" + b));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from Onlineuser_Favorites where myname='" + a + "'")));
    }
}
