using System;
using System.Net;
using Xunit;

// Notices, official documents, news ([notice]): app callbacks (username + page_sn), WeChat/app pages
// (cookies of the WeChat login), the PC desktop client's pop-up count.
[Collection("site")]
public class NoticeTests
{
    static string U(string p) { return p + Guid.NewGuid().ToString("N").Substring(0, 8); }

    // A notice open to everyone (popedom '0'); returns its id.
    static int Notice(string title)
    {
        Db.Exec("insert into newnotice (title,content,popedom,inputor_username,readuserid,re_content,input_time,noticedate) values ('" + title + "','body of " + title + "','0','nobody','','',getdate(),getdate())");
        return Convert.ToInt32(Db.Scalar("select max(ID) from newnotice where title='" + title + "'"));
    }

    // Gives a user a department and a position, as every real user has (PopedomSql reads their levels).
    static void Staff(string user)
    {
        string code = (100000000 + new Random(Guid.NewGuid().GetHashCode()).Next(899999999)).ToString() + "0";   // 10 digits
        string pos = code.Substring(1, 8);
        Db.Exec("insert into dept (inner_id,dept,deptcode,dept_all_code,dept_level,dept_short_name) values ('" + code + "','D" + code + "','DC','" + code + "',1,'DS')");
        Db.Exec("insert into mis_position (inner_id,position_name,position_all_code,position_level,pri) values ('" + pos + "','P','" + code + "',1,1)");
        Db.Exec("update userinf set joindate='2015-01-01',dept_inner_id='" + code + "',userdept='D" + code + "',position_inner_id='" + pos + "',position_all_code='" + code + "' where username='" + user + "'");
    }

    static string UserId(string user) { return Convert.ToString(Db.Scalar("select id from userinf where username='" + user + "'")); }

    [Fact]
    public void NoticeTests_app_lists_and_shows_notices()
    {
        string user = U("na"), title = U("N");
        string q = Login.AppQuery(user);
        Staff(user);
        int id = Notice(title);
        Db.Exec("insert into inf_feedback (sort,sort_id,feedback_user,now_status) values ('notice'," + id + ",'" + user + "','')");
        var http = new Http();
        Assert.Contains(title, http.Get("/MIS/app_callback/mydesk_notice_list.aspx?" + q + "&notice_maxid=" + (id - 1)));
        Assert.Contains(title, http.Get("/MIS/app_callback/notice_list_more.aspx?" + q + "&min_id=" + (id + 1)));
        string show = http.Get("/MIS/app_callback/notice_show.aspx?" + q + "&notice_id=" + id);
        Assert.True(show.Contains(title), show);
        Assert.Equal("已签收", Db.Scalar("select browsed from inf_feedback where sort_id=" + id + " and feedback_user='" + user + "'"));
        Assert.Contains("(" + UserId(user) + ")", (string)Db.Scalar("select readuserid from newnotice where ID=" + id));
        Assert.Equal("check_error", http.Get("/MIS/app_callback/mydesk_notice_list.aspx?username=" + user + "&phone_sn=x&page_sn=bad&notice_maxid=0"));
        Assert.Equal("info_error", http.Get("/MIS/app_callback/notice_list_more.aspx?" + q + "&min_id=0"));
    }

    [Fact]
    public void NoticeTests_comment_adds_feedback_and_marks_read()
    {
        var http = new Http();
        string user = U("nc"), title = U("N");
        Login.Wx(http, user);
        Staff(user);
        int id = Notice(title);
        Assert.Contains("\"save_sucess\":\"1\"", http.Post("/MIS/app_msg/notice_comment_ajax.aspx", "notice_id=" + id + "&re_content=" + WebUtility.UrlEncode("好的")));
        Assert.Contains("好的", (string)Db.Scalar("select re_content from newnotice where ID=" + id));
        Assert.Equal(user, Db.Scalar("select last_feedbacker from newnotice where ID=" + id));
        Assert.Contains("(" + UserId(user) + ")", (string)Db.Scalar("select readuserid from newnotice where ID=" + id));
        Assert.Contains("\"save_sucess\":\"0\"", http.Post("/MIS/app_msg/notice_comment_ajax.aspx", "notice_id=" + id + "&re_content="));
    }

    [Fact]
    public void NoticeTests_confirm_signs_feedback_row()
    {
        var http = new Http();
        string user = U("nf"), title = U("N");
        Login.Wx(http, user);
        Staff(user);
        int id = Notice(title);
        Db.Exec("insert into inf_feedback (sort,sort_id,feedback_user) values ('notice'," + id + ",'" + user + "')");
        string fb = Convert.ToString(Db.Scalar("select max(id) from inf_feedback where feedback_user='" + user + "'"));
        Assert.Contains("save_sucess", http.Post("/MIS/app_msg/notice_confirm_ajax.aspx", "notice_id=" + id + "&inf_feedback_id=" + fb));
        Assert.Equal("已签收", Db.Scalar("select browsed from inf_feedback where id=" + fb));
        Assert.Contains("(" + UserId(user) + ")", (string)Db.Scalar("select readuserid from newnotice where ID=" + id));
        // another user's row of the same notice stays unsigned
        Db.Exec("insert into inf_feedback (sort,sort_id,feedback_user) values ('notice'," + id + ",'other" + user + "')");
        string ofb = Convert.ToString(Db.Scalar("select max(id) from inf_feedback where feedback_user='other" + user + "'"));
        http.Post("/MIS/app_msg/notice_confirm_ajax.aspx", "notice_id=" + id + "&inf_feedback_id=" + ofb);
        Assert.Null(Db.Scalar("select browsed from inf_feedback where id=" + ofb) as string);
    }

    [Fact]
    public void NoticeTests_show_content_logs_and_marks_read()
    {
        var http = new Http();
        string user = U("ns"), title = U("N");
        Login.Wx(http, user);
        Staff(user);
        int id = Notice(title);
        string page = http.Get("/MIS/app_msg/notice_show_content.aspx?id=" + id);
        Assert.Contains(title, page);
        Assert.Contains("body of " + title, page);
        Assert.Contains("(" + UserId(user) + ")", (string)Db.Scalar("select readuserid from newnotice where ID=" + id));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from file_brower_log where file_sort='notice' and file_id='" + id + "' and username='" + user + "'")));
    }

    [Fact]
    public void NoticeTests_weui_list_gives_rows()
    {
        var http = new Http();
        string user = U("nw"), title = U("N");
        Login.Wx(http, user);
        Staff(user);
        Notice(title);
        Assert.Contains(title, http.Get("/MIS/mb_app/notice_list_ajax_content.ashx?ajax_page=1&title=" + title));
        // A notice granted by name is listed for that user, not for one whose name is a part of it.
        foreach (string to in new[] { "Me:" + user, "Other:" + user + "x" })
            Db.Exec("insert into newnotice (title,content,popedom,popedom_user,inputor_username,readuserid,re_content,input_time,noticedate) values ('" + title + to.Length + "','b','1','" + to + "','nobody','','',getdate(),getdate())");
        string named = http.Get("/MIS/mb_app/notice_list_ajax_content.ashx?ajax_page=1&title=" + title);
        Assert.Contains(title + ("Me:" + user).Length, named);
        Assert.DoesNotContain(title + ("Other:" + user + "x").Length, named);
        Assert.Equal("info_error_oa", new Http().Get("/MIS/mb_app/notice_list_ajax_content.ashx?ajax_page=1"));
    }

    [Fact]
    public void NoticeTests_official_documents_list_and_show()
    {
        var http = new Http();
        string user = U("no"), title = U("D");
        Login.Wx(http, user);
        Staff(user);
        Db.Exec("insert into mis_official_document (title,content,writer,status,input_time) values ('" + title + "','<p>text " + title + "</p>','" + user + "','1',getdate())");
        string id = Convert.ToString(Db.Scalar("select max(id) from mis_official_document where title='" + title + "'"));
        string list = http.Get("/MIS/weixin_oa/official_document_list_ajaxcontent.aspx?ajax_page=1");
        Assert.True(list.Contains(title), list);
        Assert.Contains("审核中", list);
        string show = http.Get("/MIS/weixin_oa/official_document_show.aspx?id=" + id);
        Assert.Contains("text " + title, show);
        Assert.Contains("参数错误", http.Get("/MIS/weixin_oa/official_document_show.aspx"));
        http.Get("/MIS/weixin_oa/official_document_list.aspx");
        Assert.Equal(200, http.Status);
    }

    [Fact]
    public void NoticeTests_news_send_menu_replaces_menu_list()
    {
        string user = U("nm");
        string q = Login.AppQuery(user);
        Staff(user);
        Db.Exec("insert into app_menu_flag (menu_sub_sort,username,last_update_time) values ('old','" + user + "','1')");
        string answer = new Http().Get("/MIS/app_callback/news_send_menu.aspx?" + q + "&all_file_sub_sort=news,notice&all_file_sub_sort_last_time=20,10");
        Assert.True(answer.Contains("{\"menu_sub_sort\":\"notice\",\"last_update_time\":\"10\"}"), answer);
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from app_menu_flag where username='" + user + "'")));
        // fewer times than sorts: refused before the old rows are deleted
        Assert.Equal("paixu_err", new Http().Get("/MIS/app_callback/news_send_menu.aspx?" + q + "&all_file_sub_sort=news,notice&all_file_sub_sort_last_time=20"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from app_menu_flag where username='" + user + "'")));
        Assert.Equal("check_error", new Http().Get("/MIS/app_callback/news_send_menu.aspx?username=" + user + "&phone_sn=x&page_sn=bad&all_file_sub_sort=news&all_file_sub_sort_last_time=20"));
    }

    [Fact]
    public void NoticeTests_app_badge_counts_include_unread_notice()
    {
        string user = U("nb");
        string q = Login.AppQuery(user);
        Staff(user);
        Notice(U("N"));
        string app = new Http().Get("/MIS/app_callback/get_news_messages_count.aspx?" + q);
        Assert.True(app.Contains("{\"sub_sort\":\"notice_list\",\"count\":\"") && !app.Contains("\"notice_list\",\"count\":\"0\""), app);
    }

    [Fact]
    public void NoticeTests_desk_count_includes_unread_notice()
    {
        // PC desktop client: tokenusername + hardware code bound to the user; answer "<total>|message|..." URL-encoded.
        string user = U("nd");
        Login.User(user);
        Staff(user);
        Notice(U("N"));
        Db.Exec("update userinf set hardware_code='hw-" + user + "' where username='" + user + "'");
        string desk = WebUtility.UrlDecode(new Http().Get("/MIS/pc_desk/get_unread_notice_num.aspx?tokenusername=" + user + "&hardware=hw-" + user));
        Assert.True(desk.Contains("条新通知待跟进"), desk);
    }

    [Fact]
    public void NoticeTests_desk_count_refuses_unbound_hardware()
    {
        string user = U("nh");
        Login.User(user);
        Assert.Equal("0|", WebUtility.UrlDecode(new Http().Get("/MIS/pc_desk/get_unread_notice_num.aspx?tokenusername=" + user + "&hardware=wrong")));
    }

    [Fact]
    public void NoticeTests_wechat_work_news_redirect_without_code()
    {
        Assert.Contains("openid参数无法获取", new Http().Get("/MIS/weixin_oa_qiye/weixin_news_redirect.aspx"));
    }

    [Fact]
    public void NoticeTests_retired_pages_give_their_notice()
    {
        var http = new Http();
        foreach (var p in new[] { "notice_show_page", "notice_list" })
            Assert.Contains("页面已停用", http.Get("/MIS/app_msg/" + p + ".aspx"));
        foreach (var p in new[] { "news_ajax_show_list", "notice_comment", "notice_add_page" })
            Assert.Contains("Please download the latest version of APP", http.Get("/MIS/app_msg/" + p + ".aspx"));
    }
}
