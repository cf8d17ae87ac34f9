using System;
using Xunit;

// [log] work log, memo, meetings, workflow: the app callbacks, the WeChat work-log pages and the general-form approval.
[Collection("site")]
public class LogTests
{
    static int seq;
    static string U(string p) { return p + DateTime.Now.ToString("HHmmssfff") + (seq++); }

    static string Id(string sql) { return Convert.ToString(Db.Scalar(sql)); }

    // A user placed in a department and position, as every deployed user is (PopedomSql reads dept_level and
    // position_level); returns the app query string.
    static string Staff(string u)
    {
        string q = Login.AppQuery(u);
        Db.Exec("insert into dept(inner_id,dept,dept_all_code,dept_level,dept_short_name) values('D" + u + "','D','D" + u + "',1,'D')");
        Db.Exec("insert into mis_position(inner_id,position_name,position_all_code,position_level,pri) values('P" + u + "','P','P" + u + "',1,1)");
        Db.Exec("update userinf set dept_inner_id='D" + u + "',position_inner_id='P" + u + "' where username='" + u + "'");
        return q;
    }

    [Fact]
    public void LogTests_MemoList_ListsDoneAndPendingMemosOfTheUser()
    {
        string u = U("memo");
        string q = Login.AppQuery(u);
        Db.Exec("insert into new_memo(username,title,memo_sort,memo_type,wait_deal) values('" + u + "','done one','s','1','0')");
        Db.Exec("insert into new_memo(username,title,memo_sort,memo_type,wait_deal) values('" + u + "','todo one','s','1','1')");
        Db.Exec("insert into new_memo(username,title,wait_deal) values('other" + u + "','not mine','0')");
        string body = new Http().Get("/MIS/app_callback/memo_list.aspx?" + q + "&max_id=0");
        Assert.StartsWith("[{", body);
        Assert.Contains("done+one", body);
        Assert.Contains("todo+one", body);
        Assert.DoesNotContain("not+mine", body);
        Assert.Equal("check_error", new Http().Get("/MIS/app_callback/memo_list.aspx?username=" + u + "&phone_sn=x&page_sn=bad&max_id=0"));
        Assert.Equal("info_error", new Http().Get("/MIS/app_callback/memo_list.aspx?username=" + u));
    }

    [Fact]
    public void LogTests_MemoShowRowAndMore_ReturnOneMemoOrOlderDoneOnes()
    {
        string u = U("memo");
        string q = Staff(u);
        string older = Id("insert into new_memo(username,title,content,wait_deal) values('" + u + "','older memo','c1','0'); select @@IDENTITY");
        string id = Id("insert into new_memo(username,title,content,wait_deal) values('" + u + "','shown memo','the content','0'); select @@IDENTITY");
        string show = new Http().Get("/MIS/app_callback/memo_show.aspx?" + q + "&memo_id=" + id);
        Assert.Contains("shown", show);
        Assert.DoesNotContain("older", show);
        string row = new Http().Get("/MIS/app_callback/memo_list_update_file_id.aspx?" + q + "&file_id=" + id);
        Assert.Contains("\"id\":\"" + id + "\"", row);
        string more = new Http().Get("/MIS/app_callback/memo_list_more.aspx?" + q + "&min_id=" + id);
        Assert.Contains("\"id\":\"" + older + "\"", more);
        Assert.DoesNotContain("\"id\":\"" + id + "\"", more);
    }

    [Fact]
    public void LogTests_MeetingListShowMore_OnlyMeetingsTheUserMaySee()
    {
        string u = U("meet");
        string q = Staff(u);
        string open = Id("insert into meetingsummary(meetingname,meeting_no_number,dept_short_name,popedom,inputor_username,content) values('open " + u + "','1','D','0','x','minutes text'); select @@IDENTITY");
        string closed = Id("insert into meetingsummary(meetingname,dept_short_name,popedom,inputor_username,popedom_user,attendstuff3) values('closed " + u + "','D','1','x','','') ; select @@IDENTITY");
        string list = new Http().Get("/MIS/app_callback/meeting_list.aspx?" + q + "&max_id=" + (int.Parse(open) - 1));
        Assert.Contains("\"id\":\"" + open + "\"", list);
        Assert.DoesNotContain("\"id\":\"" + closed + "\"", list);
        Assert.Contains("\"read_flag\":\"0\"", list);
        string show = new Http().Get("/MIS/app_callback/meeting_show.aspx?" + q + "&meeting_id=" + open);
        Assert.Contains("minutes", show);
        string more = new Http().Get("/MIS/app_callback/meeting_list_more.aspx?" + q + "&min_id=" + (int.Parse(closed) + 1));
        Assert.Contains("\"id\":\"" + open + "\"", more);
        Assert.DoesNotContain("\"id\":\"" + closed + "\"", more);
    }

    [Fact]
    public void LogTests_WorkLogSave_WritesLogAndDayAction()
    {
        string u = U("wlog");
        var http = new Http();
        Login.Wx(http, u);
        string day = DateTime.Now.ToString("yyyy-MM-dd");
        string body = http.Post("/MIS/weixin_oa/work_log_edit_s_ajax.aspx", "recdate=" + day + "&logtitle=did+work&logcontent=details+here&noemail_send=yes");
        Assert.Contains("save_success:\"1\"", body);
        Assert.Equal("did work", Convert.ToString(Db.Scalar("select title from workrep where username='" + u + "'")));
        Assert.StartsWith("T" + DateTime.Now.ToString("yyyyMMdd"), Convert.ToString(Db.Scalar("select task_id from workrep where username='" + u + "'")));
        Assert.Equal("did work", Convert.ToString(Db.Scalar("select action_content from workrep_for_day where username='" + u + "' and action='汇报'")));
        Assert.Contains("参数遗失", http.Post("/MIS/weixin_oa/work_log_edit_s_ajax.aspx", "recdate=notadate&logtitle=x"));
        // the month list (work_log_my_ajax) shows the saved log
        string month = http.Get("/MIS/weixin_oa/work_log_my_ajax.aspx?work_log_month=" + day);
        Assert.True(month.Contains("details here") || month.Contains("did work"), month.Length > 3000 ? month.Substring(0, 3000) : month);
    }

    [Fact]
    public void LogTests_GeneralFormEdit_PassAppliesAfterValuesRejectSetsState2()
    {
        string u = U("gfe");
        var http = new Http();
        Login.Web(http, u);
        string memo = Id("insert into new_memo(username,title) values('" + u + "','before'); select @@IDENTITY");
        Db.Exec("insert into general_formedit_templet(templet_code,tb_name_list,where_upt,returnfd) values('T" + u + "','new_memo','where id=''{id}''','ord')");
        string json = "{\"after\":[{\"table_name\":\"new_memo\",\"data\":[{\"id\":\"" + memo + "\",\"title\":\"after\"}]}]}";
        Db.Exec("insert into general_formedit_main(edit_order_id,out_order_id,templet_code,json_edit_after,state) values('E1','P" + u + "','T" + u + "','" + json + "',0)");
        Db.Exec("insert into general_formedit_main(edit_order_id,out_order_id,templet_code,json_edit_after,state) values('E2','R" + u + "','T" + u + "','{}',0)");
        Assert.Contains("修改成功", http.Get("/MIS/workflow_management/general_formedit_audit_pass.aspx?out_order_id=P" + u));
        Assert.Equal("after", Convert.ToString(Db.Scalar("select title from new_memo where id=" + memo)));
        Assert.Equal("1", Convert.ToString(Db.Scalar("select state from general_formedit_main where out_order_id='P" + u + "'")));
        Assert.Contains("审核成功", http.Get("/MIS/workflow_management/general_formedit_audit_reject.aspx?out_order_id=R" + u));
        Assert.Equal("2", Convert.ToString(Db.Scalar("select state from general_formedit_main where out_order_id='R" + u + "'")));
        Assert.Contains("未找到", http.Get("/MIS/workflow_management/general_formedit_audit_reject.aspx?out_order_id=R" + u));
    }

    [Fact]
    public void LogTests_RetiredPages_PrintTheirNotice()
    {
        foreach (var p in new[] { "work_log_sub", "work_log_reply_iframe", "work_log_edit", "workflow_add_list_ajax", "work_log_my", "work_log_reply" })
            Assert.Contains("页面已停用", new Http().Get("/MIS/app_msg/" + p + ".aspx"));
        Assert.Contains("页面已停用", new Http().Get("/MIS/weixin_oa/memo_list.aspx"));
        foreach (var p in new[] { "work_log_my_ajax", "work_log_edit_s_ajax" })
            Assert.Contains("latest version", new Http().Get("/MIS/app_msg/" + p + ".aspx"));
    }
}
