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
        string others = Id("insert into new_memo(username,title,wait_deal) values('other" + u + "','not mine','0'); select @@IDENTITY");
        Assert.Equal("[]", new Http().Get("/MIS/app_callback/memo_list_update_file_id.aspx?" + q + "&file_id=" + others));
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

    // A WeChat-logged-in user placed in a department and position.
    static Http WxStaff(string u)
    {
        var http = new Http();
        Login.Wx(http, u);
        Staff(u);
        return http;
    }

    static void DayLog(string u, string day, string remark)
    {
        Db.Exec("insert into workrep(username,superior,title,remark,recdate,complete_date,start_time,complete_time,task_id) values('" + u + "','" + u + "','title " + u + "','" + remark + "','" + day + "','" + day + "','7:00','18:30','T" + u + "')");
    }

    [Fact]
    public void LogTests_WorkLogEditAndMy_OpenForTheLoggedInUserOnly()
    {
        string u = U("wle");
        var http = WxStaff(u);
        string day = DateTime.Now.ToString("yyyy-MM-dd");
        DayLog(u, day, "today log");
        Db.Exec("insert into inf_feedback(sort,feedback_user,feedback_dept,remark,sort_billno) values('工作日志计划','" + u + "','" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "','plan','p')");
        Db.Exec("update userinf set name='Name " + u + "' where username='" + u + "'");
        // the editor shows the day's log and next day's plan in the form that posts to work_log_edit_s_ajax
        string edit = http.Get("/MIS/weixin_oa/work_log_edit.aspx?recdate=" + day);
        Assert.Contains(">today log</textarea>", edit);
        Assert.Contains("value=\"title " + u + "\"", edit);
        Assert.Contains(">plan</textarea>", edit);
        Assert.Contains("action=\"work_log_edit_s_ajax.aspx\"", edit);
        Assert.NotEqual("0", Convert.ToString(Db.Scalar("select count(*) from all_personal_value where info_code='N100027'")));
        Assert.Contains("已超过允许编辑的期限", http.Get("/MIS/weixin_oa/work_log_edit.aspx?recdate=2001-01-01"));
        // the month view names the user and loads the month's days from work_log_my_ajax
        string my = http.Get("/MIS/weixin_oa/work_log_my.aspx?myyear=2024&mymonth=3&target=" + u);
        Assert.Contains("Name " + u + " 2024-03", my);
        Assert.Contains("mymonth=2\">上月", my);
        Assert.Contains("work_log_my_ajax.aspx?target=", my);
        Assert.Contains("账号信息已过期", new Http().Get("/MIS/weixin_oa/work_log_edit.aspx"));
        Assert.Contains("账号信息已过期", new Http().Get("/MIS/weixin_oa/work_log_my.aspx"));
    }

    [Fact]
    public void LogTests_WorkLogReply_ShowsTheTargetsLogAndPlan()
    {
        string u = U("wlr"), t = U("wlt");
        var http = WxStaff(u);
        Staff(t);
        string day = DateTime.Now.ToString("yyyy-MM-dd");
        DayLog(t, day, "log of " + t);
        Db.Exec("insert into inf_feedback(sort,feedback_user,feedback_dept,remark,sort_billno) values('工作日志计划','" + t + "','" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "','plan of " + t + "','p')");
        // only a superior, a viewer the target shares the log with, or a designated viewer may open it
        string refused = http.Get("/MIS/weixin_oa/work_log_reply.aspx?target=" + t + "&recdate=" + day);
        Assert.Contains("无权查看该员工的工作日志", refused);
        Assert.DoesNotContain("log of " + t, refused);
        Db.Exec("insert into mis_workrep_forward(info_code,username,T_value,W_value) values('T100025','" + t + "','," + u + ",','1')");
        string body = http.Get("/MIS/weixin_oa/work_log_reply.aspx?target=" + t + "&recdate=" + day);
        Assert.Contains("log of " + t, body);
        Assert.Contains("plan of " + t, body);
        Assert.Contains("填报日期：" + day, body);
        Assert.Contains("usname=\"" + t + "\"", body);
        Assert.Contains("已超过允许编辑的期限", http.Get("/MIS/weixin_oa/work_log_reply.aspx?target=" + t + "&recdate=2001-01-01"));
    }

    [Fact]
    public void LogTests_WorkLogMyAjax_ListsAnotherUsersLogsOnlyForTheirSuperiorOrADesignatedViewer()
    {
        string u = U("wlm"), t = U("wln");
        var http = WxStaff(u);
        Staff(t);
        string day = DateTime.Now.ToString("yyyy-MM-dd");
        DayLog(t, day, "log of " + t);
        string url = "/MIS/weixin_oa/work_log_my_ajax.aspx?target=" + t + "&work_log_month=" + day;
        Assert.DoesNotContain("log of " + t, http.Get(url));
        Db.Exec("insert into mis_workrep_forward(info_code,username,T_value,W_value) values('T100025','" + u + "','," + t + ",','2')");
        Assert.Contains("log of " + t, http.Get(url));
        Db.Exec("delete from mis_workrep_forward where username='" + u + "'");
        Db.Exec("update mis_position set position_all_code='P" + u + "01' where inner_id='P" + t + "'");
        Assert.Contains("log of " + t, http.Get(url));
    }

    [Fact]
    public void LogTests_WorkLogReplyIframe_AppendsTheReplyToTheLog()
    {
        string u = U("wli"), t = U("wlj");
        var http = WxStaff(u);
        Staff(t);
        string day = DateTime.Now.ToString("yyyy-MM-dd");
        DayLog(t, day, "the log");
        string id = Id("select id from workrep where username='" + t + "'");
        Assert.Equal("1", http.Post("/MIS/weixin_oa/work_log_reply_iframe.aspx", "id=" + id + "&target=" + t + "&recdate=" + day + "&audit_content=well+done&save_me=yes").Trim());
        Assert.Contains("well done", Convert.ToString(Db.Scalar("select upfile from workrep where id=" + id)));
        Assert.Equal("1", Convert.ToString(Db.Scalar("select count(*) from workrep_for_day where username='" + t + "' and action='批示'")));
        // without save_me only the two notices are written
        http.Post("/MIS/weixin_oa/work_log_reply_iframe.aspx", "target=" + t + "&recdate=" + day + "&audit_content=noted");
        Assert.Equal("1", Convert.ToString(Db.Scalar("select count(*) from msg where Receive='" + t + "' and content like '%批复了您%noted%'")));
    }

    [Fact]
    public void LogTests_WorkLogSub_DrawsTheRequestedWeek()
    {
        string u = U("wls");
        // callers: work_log_sub.aspx?day=0&year=..&week=..&username=..; week 10 of 2024 runs Sunday 3 to Saturday 9 March
        string body = new Http().Get("/MIS/weixin_oa/work_log_sub.aspx?day=0&year=2024&week=10&username=" + u);
        Assert.Contains("load_worklogsub_week('2024','9')", body);
        Assert.Contains("load_worklogsub_week('2024','11')", body);
        Assert.Contains("open_mbapp('2024-03-03','cl3')", body);
        Assert.Contains("open_mbapp('2024-03-09','cl9')", body);
        Assert.Contains("value=\"" + u + "\"", body);
        Assert.Contains("load_worklogsub_week('2023','53')", new Http().Get("/MIS/weixin_oa/work_log_sub.aspx?day=0&year=2024&week=1"));
    }

    [Fact]
    public void LogTests_WorkLogSub_ListsSubordinatesSharersAndDesignated()
    {
        string u = U("wlb"), sub = U("wlc"), shr = U("wld"), dgn = U("wle");
        foreach (var x in new[] { u, sub, shr, dgn }) Login.User(x);
        Db.Exec("update userinf set userdept='D' where username in ('" + sub + "','" + shr + "','" + dgn + "')");
        Db.Exec("insert into mis_position(inner_id,position_all_code) values('P" + u + "','P" + u + "'),('P" + sub + "','P" + u + "01')");
        Db.Exec("update userinf set position_inner_id='P'+username where username in ('" + u + "','" + sub + "')");
        Db.Exec("insert into mis_workrep_forward(info_code,username,T_value,W_value) values('T100025','" + shr + "','," + u + ",','1'),('T100025','" + u + "','," + dgn + ",','2')");
        Db.Exec("insert into doneworkrec1(T_id,skillsname,folder,small_img,release_time,release_man) values('1','Job " + sub + "','f/','i.png','2024-03-05 00:00:00','" + sub + "')");
        string body = new Http().Get("/MIS/weixin_oa/work_log_sub.aspx?day=0&year=2024&week=10&username=" + u);
        Assert.Contains("month_view('2024-03-03','" + sub + "'", body);
        Assert.Contains("title='Job " + sub + "'", body);
        Assert.Contains("share_view('2024-03-03','" + shr + "'", body);
        Assert.Contains("dgn_view('2024-03-03','" + dgn + "'", body);
        Assert.DoesNotContain("暂无下属", body);
        Assert.DoesNotContain("'" + u + "',this.id", body);
    }

    [Fact]
    public void LogTests_WorkflowAddList_ListsTheFlowsTheUserMayStart()
    {
        string u = U("wfl");
        var http = WxStaff(u);
        Db.Exec("insert into mis_workflow_flow(flow_name,flow_code,flow_sort,flow_type,apply_popedom,flow_status,big_sort_sortnumber) values('Open " + u + "','W" + u + "','S" + u + "','0','0',0,1)");
        Db.Exec("insert into mis_workflow_flow(flow_name,flow_code,flow_sort,apply_popedom,flow_status) values('Stopped " + u + "','X" + u + "','S" + u + "','0',4)");
        string body = http.Get("/MIS/weixin_oa/workflow_add_list.aspx");
        Assert.Contains("workflow_add_wxoa.asp?flow_code=W" + u, body);
        Assert.Contains("Open " + u, body);
        Assert.Contains(">S" + u + "<", body);
        Assert.DoesNotContain("Stopped " + u, body);
        Assert.Contains("账号信息已过期", new Http().Get("/MIS/weixin_oa/workflow_add_list.aspx"));
    }

    [Fact]
    public void LogTests_WorkflowAdd_PreparesTheFormAndItsMonitorStrip()
    {
        string u = U("wfa");
        // the page works as the fixed user demo_user, who must exist in a department and position
        Staff("demo_user");
        Db.Exec("insert into mis_workflow_flow(flow_name,flow_code,flow_innerid,flow_type,flow_templet_code,apply_popedom,flow_status) values('Flow " + u + "','F" + u + "','I" + u + "','0','T" + u + "','0',0)");
        Db.Exec("insert into mis_workflow_templet(templet_code,templet_newest,templet_innerid,templet_forms_code) values('T" + u + "',0,'TI" + u + "','<input name=CS01 >')");
        Db.Exec("insert into mis_workflow_flow_list(flow_list_innerid,pre_node,next_node,node_name) values('I" + u + "','1CS','node_2','申请'),('I" + u + "','node_2','node_3','部门审核'),('I" + u + "','node_3','','归档')");
        var http = new Http();
        string body = http.Get("/MIS/app_msg/workflow_add.aspx?flow_code=F" + u);
        if (http.Status == 302)   // first use of the order serial: the page makes its row, then reloads itself
        {
            Assert.Contains("flow_code=F" + u, http.Location);
            body = http.Get("/MIS/app_msg/workflow_add.aspx?flow_code=F" + u);
        }
        Assert.Equal(200, http.Status);
        Assert.DoesNotContain("alert(", body);
        // the form shows the flow, its template's inputs and the monitor strip the page builds on first use
        Assert.Contains("Flow " + u, body);
        Assert.Contains("<input name=CS01 >", body);
        Assert.Contains("部门审核", body);
        Assert.Contains("部门审核", Convert.ToString(Db.Scalar("select flow_monitor_code from mis_workflow_monitor where flow_list_innerid='I" + u + "'")));
        Assert.Contains("流程编号传入错误", new Http().Get("/MIS/app_msg/workflow_add.aspx"));
        Assert.Contains("模板错误", new Http().Get("/MIS/app_msg/workflow_add.aspx?flow_code=none" + u));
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
