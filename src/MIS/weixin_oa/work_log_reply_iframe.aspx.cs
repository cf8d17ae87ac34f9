/*
 * Handles a reply to a user's work log. After the login check, it reads the request and takes one
 * of two paths. In the first, it writes two inbox messages and sends a push. In the second, taken
 * when an id or plan_id, target, content, date and save_me=yes are all present, it loads or
 * creates the target's workrep row, puts the new reply HTML in front of the row's upfile text,
 * records a daily 批示 action, then sends mail and an optional push. The page fields are shared
 * state: get_user_info, getShare and getDesignate fill them, and the later message, mail and push
 * text reads them, so those loaders must run first. Values placed into SQL text have their single
 * quotes doubled, mostly through SafeSql.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
using UserPopedomNameSpace;
using System.Net.Sockets;

public partial class MIS_weixin_oa_work_log_reply_iframe : System.Web.UI.Page
{
    /// <summary>
    /// Holds the result of the UserPopedom check for code "00.102336"; get_result sets it in the
    /// save path.
    /// </summary>
    protected int popedom102336;
    protected string username = "";
    protected string all_popedom = "";
    protected string page_content = "";
    protected string time_stamp = "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string jsonstr = "";
    protected string select_typename = "";
    protected string img_collection = "";
    protected string search_date = "";
    //process_form参数
    protected string target_name = "";
    protected string target = "";
    protected string target_dept = "";
    protected string target_psallcode = "";
    protected string target_asspsallcode = "";
    protected string leader_dept = "";
    protected string leader_name = "";
    /// <summary>
    /// Stays empty until getShare sets "1" or getDesignate sets "2". It chooses the push wording
    /// and the mail link variant.
    /// </summary>
    protected string share_flag = "";
    /// <summary>
    /// Filled by getCompanydomain from the first hm_domains row; sendEmail appends it after "@" to
    /// build the mail address.
    /// </summary>
    protected string company_domain = "";
    protected string id = "";
    protected string plan_id = "";
    protected string plan_name = "";
    protected string recdate = "";
    protected string audit_content = "";
    protected string save_me = "";
    protected string receiver = "";
    protected string tr_i = "";
    /// <summary>
    /// Empty unless get_result inserts a new workrep row in this request. When it is set, the later
    /// update targets that row by task_id instead of by id.
    /// </summary>
    protected string task_id = "";
    protected string old_audit_content = "";
    protected string show_detail = "";
    protected string show_result = "";
    /// <summary>
    /// Set to "sharelog" or "designator" alongside share_flag; sendEmail passes it as the type
    /// parameter in the reply link.
    /// </summary>
    protected string checktype = "";
    /// <summary>
    /// Default sequence number for a new task_id, used as-is when the last task_id was made on a
    /// different day of the month.
    /// </summary>
    protected int number_id = 1;
    protected int checkresult = 1;
    /// <summary>
    /// Shared connection that most queries in this page use. get_user_info, get_target_info and
    /// getCompanydomain each open their own DbConn instead.
    /// </summary>
    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // A 0 from checkCookie means it has already written a redirect script, so nothing else is
        // written.
        if (checkCookie() == 0)
        {
            return;
        }
        // get_result does its work through side effects and returns 1, so the response body ends
        // with "1".
        Response.Write(get_result());
    }

    /// <summary>
    /// Returns 1 when wx_GetUserEfficacy reports 0. For any other status it writes an alert plus a
    /// redirect to the re-login page and returns 0.
    /// </summary>
    private int checkCookie()
    {
        int checkflag = 1;
        UserEfficacyNameSpace.UserEfficacy getoa = new UserEfficacyNameSpace.UserEfficacy();
        int oa_type = getoa.wx_GetUserEfficacy();

        // The username is read from the cookie before the status check, so it is set even when the
        // check fails. Everything after this uses it as the acting user.
        username = Common.GetCookie("oabusyusername");
        DDCommon getwx_login = new DDCommon();
        string url1 = getwx_login.getReLoginIndex();

        if (oa_type != 0)
        {
            checkflag = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + url1 + "'</script>");
        }

        return checkflag;
    }

    //转义SQL字符串中的单引号
    private string SafeSql(string str)
    {
        // A null input becomes "", so callers never add null into a SQL string. Example: O'Neil
        // becomes O''Neil.
        return str == null ? "" : str.Replace("'", "''");
    }

    private int get_result()
    {
        id = Request["id"];
        plan_id = Request["plan_id"];
        // Request[...] gives null for a missing key. So plan_name becomes "计划" only when id is
        // sent but empty and plan_id is anything other than an empty string.
        if (plan_id != "" && id == "")
        {
            plan_name = "计划";
        }
        recdate = Request["recdate"];
        target = Request["target"];
        // The content is URL-decoded first, then HTML-decoded, then passed to Common.ClearHttp;
        // the result is what every message, mail and log entry shows.
        audit_content = Common.ClearHttp(Server.HtmlDecode(Server.UrlDecode(Request["audit_content"])));
        save_me = Request["save_me"];
        receiver = Request["receiver"];
        tr_i = Request["tr_i"];

        // The idiom x + "CS" == "CS" is true exactly when x is null or empty. Any missing key, or
        // save_me other than "yes", sends control to this message-only branch.
        if ((id + "CS" == "CS" && plan_id + "CS" == "CS") || target == "" || audit_content == "" || recdate == "" || save_me != "yes")
        {
            //生成本人发的消息记录
            string sendtmp1 = "";
            // With no target there is no one to notify, so this branch then writes nothing and
            // sends nothing.
            if (target + "CS" != "CS")
            {
                // Both loaders must run before the text is built, because user_dept, user_name and
                // target_name come from them.
                get_user_info(username);
                get_target_info(target);
                sendtmp1 = user_dept + user_name + "批复了您" + recdate + "的工作日志！";
                //设计接收人的回复内容
                string msgtmp2 = user_dept + user_name + "批复了您" + recdate + "的工作日志，内容如下：<br>" + audit_content;
                //设计发出人的回复内容
                string msgtmp3 = "您批复了" + target_name + recdate + "的工作日志，内容如下：<br>" + audit_content;
                // Sends two rows in one batch: the target gets the full reply and the acting user
                // gets a copy, both with ReadFlag 0.
                string strsql = "insert into msg (Send,Receive,content,ReadFlag) values ('admin','" + SafeSql(target) + "','" + SafeSql(msgtmp2)
                + "',0);insert into msg (Send,Receive,content,ReadFlag) values ('admin','" + SafeSql(username) + "','" + SafeSql(msgtmp3) + "',0);";
                connf.ExecSQL(strsql);
                show_result = "yes";

                //获取消息推送服务器并发送推送信息
                try
                {
                    Send_getuiNamespace.Send_getui getuiNameSpace = new Send_getuiNamespace.Send_getui();
                    // Push failures are swallowed so the push-list entry below is still saved.
                    getuiNameSpace.send_notice(target, sendtmp1);
                }
                catch (Exception)
                {
                    //不做处理
                }

                 send_wx_sms_Namespace.send_wx_sms wxnameclass = new send_wx_sms_Namespace.send_wx_sms();
                 // Queues the short notice with the "newmsg$@$" prefix and the target as
                 // recipient.
                 wxnameclass.saveToPushlist("newmsg$@$" + sendtmp1, target);

            }
        }

        else
        {


            // Loads the acting user's name and department, which the reply header, the
            // workrep_for_day action text and the mail subject use.
            get_user_info(username);
            //获取当前登录用户是否能管理所有部门
            UserPopedom sendpopedomclass = new UserPopedom();
            popedom102336 = sendpopedomclass.Get_userpopedom("00.102336");


            //判断是否是lead=receiver(说明可能是接收到推送的回复信息),获取接收人姓名和用户部门
            if (receiver + "CS" != "CS")
            {
                // Looks up the receiver to get the leader name and department shown in the reply
                // header. The right join keeps users who have no main position.
                string strsql = "SELECT mis_position.position_all_code, userinf.name, userinf.username, userinf.userdept, assist_mis_position.position_all_code AS assist_position_all_code FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id LEFT OUTER JOIN mis_position AS assist_mis_position ON userinf.assist_position_inner_id = assist_mis_position.inner_id WHERE userinf.username='" + SafeSql(receiver) + "'";
                System.Data.DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    leader_dept = dt.Rows[0]["userdept"].ToString();
                    leader_name = dt.Rows[0]["name"].ToString();
                }

                //判断是否是共享
                if (share_flag + "CS" == "CS")
                {
                    // A share found here sets share_flag, so the designation check below is
                    // skipped.
                    getShare(receiver);
                }

                //判断是否是指派
                if (share_flag + "CS" == "CS")
                {
                    getDesignate(receiver);
                }
            }

            //判断是否已经填写过工作日志
            string getworklogsql = "select * from workrep where id='" + SafeSql(id) + "' and username='" + SafeSql(target) + "'";
            // Matches on both id and target username. A match means the log row exists and its
            // current upfile HTML is kept for appending.
            System.Data.DataTable getworklog = connf.GetDataSet(getworklogsql, "dtmain").Tables["dtmain"];
            if (getworklog != null && getworklog.Rows.Count > 0)
            {
                old_audit_content = getworklog.Rows[0]["upfile"].ToString();
            }

            //如果没有工作日志,生成新的日志记录
            else
            {
                // The highest existing task_id is the base for the next sequence number.
                string sqlday = "SELECT top 1 workrep.task_id FROM workrep ORDER BY workrep.task_id DESC";
                System.Data.DataTable getdaydt = connf.GetDataSet(sqlday, "dtid").Tables["dtid"];
                if (getdaydt != null && getdaydt.Rows.Count > 0)
                {
                    task_id = getdaydt.Rows[0]["task_id"].ToString();
                }
                else
                {
                    task_id = "T20130101001";
                }
                DateTime dt1 = System.DateTime.Now;
                var month = dt1.Month.ToString().PadLeft(2, '0');
                var datdd = dt1.Day.ToString().PadLeft(2, '0');
                //添加task_id生成的功能
                if (task_id.Substring(7, 2) == datdd)
                {
                    number_id = int.Parse(Common.Right(task_id, task_id.Length - 9));
                    number_id = number_id + 1;
                    if (number_id < 10)
                    {
                        // Parsing "00" + n gives n again. The three-digit padding is done by
                        // PadLeft when the id is built below.
                        number_id = int.Parse("00" + number_id.ToString());
                    }
                    else if (number_id < 100)
                    {
                        number_id = int.Parse("0" + number_id.ToString());
                    }
                }
                // Builds "T" + year + two-digit month + two-digit day + three-digit counter; for
                // example counter 8 becomes "008".
                task_id = "T" + dt1.Year.ToString() + month + datdd + number_id.ToString().PadLeft(3, '0');
                // Creates the target's log row for recdate with fixed times 7:00 and 18:30, the
                // target as its own superior, and the flags given here.
                string newsql = "insert into workrep (username,recdate,superior,complete_date,complete_time,task_id,start_time,feedback_time,readable,delflag,allowseemen,finished)values('" + SafeSql(target) + "','" + SafeSql(recdate) + "','" + SafeSql(target) + "','" + SafeSql(recdate) + "','18:30','" + SafeSql(task_id) + "','7:00','" + dt1.ToString("yyyy-MM-dd HH:mm:ss") + "',1,1,4,'yes')";
                connf.ExecSQL(newsql);
                old_audit_content = "";
            }

            //自己填写自己的日志，不显示回复的按钮
            if (target == username)
            {

                // The new reply goes in front of the older HTML, so upfile lists entries newest
                // first.
                show_detail = "<font color=\"green\">" + user_name + "(" + user_dept + ")</font>&nbsp;<font color=\"silver\">回复</font>&nbsp;<font color=\"#000080\">" + leader_name + "(" + leader_dept + ")</font>&nbsp;&nbsp;" + DateTime.Now.ToString() + "&nbsp;&nbsp;<br>" + audit_content + "<br><br>" + old_audit_content;
            }
            else
            {
                show_detail = "<font color=\"#000080\">" + user_name + "(" + user_dept + ")</font>&nbsp;&nbsp;&nbsp;&nbsp;" + DateTime.Now.ToString() + "&nbsp;&nbsp;<a href=\"#myiframe_0\" onclick=\"document.getElementById('send_info').contentWindow.document.getElementById('receiver').value='" + username + "';document.getElementById('receive_obj').innerHTML='回复 " + user_name + "：';\">回复</a><br>" + audit_content + "<br><br>" + old_audit_content;
            }
            // Quotes are doubled here by hand because show_detail is put into the SQL without
            // SafeSql.
            show_detail = show_detail.Replace("'", "''");
            string updatesql = "update workrep set upfile='" + show_detail + "' where id='" + SafeSql(id) + "' and username='" + SafeSql(target) + "'";
            // A row inserted in this request has an empty or unknown id, so the update uses the
            // new task_id to reach it.
            if (task_id + "CS" != "CS")
            {
                updatesql = "update workrep set upfile='" + show_detail + "' where task_id='" + SafeSql(task_id) + "' and username='" + SafeSql(target) + "'";
            }
            connf.ExecSQL(updatesql);
            // Deleting before inserting keeps one 批示 action per target and date; datediff(day,
            // ...) = 0 matches any time on that day.
            connf.ExecSQL("delete from workrep_for_day where username='" + SafeSql(target) + "' and datediff(day,recdate,'" + SafeSql(recdate) + "')=0 and report_for=0 and action='批示'");
            // The action text is the replier's name plus the current month and day, for example
            // "name(3月5日)".
            connf.ExecSQL("insert into workrep_for_day (recdate,username,report_for,action,action_content) values ('" + SafeSql(recdate) + "','" + SafeSql(target) + "',0,'批示','" + SafeSql(user_name) + "(" + System.DateTime.Now.Month.ToString() + "月" + System.DateTime.Now.Day.ToString() + "日)')");
            //定义域名变量

            getCompanydomain();
            //发送邮件提醒,判断是否给receiver发送，如果是自己给自己发，则直接给target发即可
            if (receiver + "CS" != "CS")
            {
                // If a receiver was given, the mail goes to them; otherwise it goes to the log's
                // owner.
                sendEmail(receiver);
            }
            else
            {
                sendEmail(target);
            }

            //获取并比较提醒时间范围里的提醒时间是否规定的范围内,然后进行手机推送通知

            int msgtime_scope = getN100270();
            // Pushes are sent only when setting N100270 is 0, and also only when N100241 reads "1"
            // below.
            if (msgtime_scope == 0)
            {
                string pushmsg = "";
                string N100241_value = new AllAroundinfoNameSpace.AllAroundinfo().Get_allaroundinfo(100241, 2);
                if (N100241_value + "CS" == "1CS")
                {
                    //判断是提交的对象是否为自己,如果是自己则显示反馈的内容,平常情况则显示批复的内容
                    if (target + "CS" != "CS")
                    {
                        // Share and designation replies get the 反馈 wording. A user replying in
                        // their own log gets the 批示 wording, and every other reply gets 批复.
                        if (share_flag + "CS" == "1CS" || share_flag + "CS" == "2CS" || share_flag + "CS" == "4CS")
                        {
                            //判断是否是分享
                            pushmsg = user_dept + user_name + "反馈了您" + recdate + "的工作日志" + plan_name + "，请查看！";
                        }
                        else if (target == username)
                        {
                            pushmsg = user_dept + user_name + "反馈了您" + recdate + "的批示" + plan_name + "，请查看！";
                        }
                        else
                        {
                            pushmsg = user_dept + user_name + "批复了您" + recdate + "的工作日志" + plan_name + "，请查看！";
                        }
                    }
                    // A user replying in their own log pushes to the receiver; any other reply
                    // pushes to the log's owner. These sends are not wrapped in try/catch.
                    if (target == username)
                    {
                        Send_getuiNamespace.Send_getui getuiNameSpace = new Send_getuiNamespace.Send_getui();
                        getuiNameSpace.send_notice(receiver, pushmsg);
                    }
                    else
                    {
                        //获取消息推送服务器并发送推送信息
                        Send_getuiNamespace.Send_getui getuiNameSpace = new Send_getuiNamespace.Send_getui();
                        getuiNameSpace.send_notice(target, pushmsg);
                    }
                }
            }

            //做兼容，去除带链接的回复
            if (show_detail + "CS" != "CS")
            {
                // Removes the reply anchor from the in-memory HTML only. The row stored above
                // still contains it.
                Regex reg = new Regex("<a href=\"#myiframe_\".*?</a>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                show_detail = reg.Replace(show_detail, "");
            }

            show_result = "yes";
        }
        return 1;
    }

    /// <summary>
    /// Sends the reply notice by in-house mail and also queues it on the push list under the given
    /// user name.
    /// </summary>
    private void sendEmail(string EmailReceiver)
    {
        string sendto = EmailReceiver + "@" + company_domain;
        if (sendto + "CS" != "CS")
        {
            string new_sendto = sendto;
            // Drops one trailing comma so a comma-ended address list still yields a valid last
            // address.
            if (Common.Right(new_sendto, 1) == ",")
            {
                new_sendto = Common.Left(new_sendto, new_sendto.Length - 1);
            }
            //设置发送主题
            string sendsubject = user_dept + user_name + "回复了你";
            //设置发送内容
            string sendbody = "";
            // When a receiver is set, the mail goes to receiver@domain whatever EmailReceiver is.
            // The link then carries type and the acting user as target.
            if (receiver + "CS" != "CS")
            {
                new_sendto = receiver + "@" + company_domain;
                // The date is URL-escaped, for example "2024-01-02 08:00" becomes
                // "2024-01-02%2008%3A00", and a null date counts as "".
                string recdate_type1 = Uri.EscapeDataString(recdate ?? "") + "&type=" + checktype + "&target=" + username;
                // The link tries the app page through openWithArgs first and falls back to the PC
                // page in a catch if that call throws.
                string open_link1 = "try{openWithArgs('/mis/app_msg/work_log_my.aspx','work_log_my','recdate=" +
                recdate_type1 + "');}catch(e){open_pc_web('/mis/day_work_report/displaytodayworkrec.asp?username=" + username + "&recdate=" + recdate_type1 + "',this.id);}";
                sendbody = user_dept + user_name + "回复了你，内容如下：<br><br>" + audit_content + "<br><br><a href=\"javascript:void(0);\" id=\"" + System.DateTime.Now.ToString("yyyyMMddhhMMss") + "work_log_sub\" onclick=\"" + open_link1 + "\" style=\"text-decoration:none;\">点此处可回复</a>。<br><br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString() + "</P><br><br><P align=center><font color=red><b>本邮件为点晴MIS管理信息系统自动生成，请勿回复！</b></font></P>";
            }
            else if (share_flag + "CS" == "1CS" || share_flag + "CS" == "2CS" || share_flag + "CS" == "4CS")
            {
                string recdate_type2 = Uri.EscapeDataString(recdate ?? "") + "&type=" + checktype;
                string open_link1 = "try{openWithArgs('/mis/app_msg/work_log_my.aspx','work_log_my','');}catch(e){open_pc_web('/mis/day_work_report/displaytodayworkrec.asp?username=" + EmailReceiver + "&recdate=" + recdate_type2 + "',this.id);}";
                sendbody = user_dept + user_name + "回复了你，内容如下：<br><br>" + audit_content + "<br><br><a href=\"javascript:void(0);\" id=\"" + System.DateTime.Now.ToString("yyyyMMddhhMMss") + "work_log_share\" onclick=\"" + open_link1 + "\" style=\"text-decoration:none;\">点此处可回复</a>。<br><br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString() + "</P><br><br><P align=center><font color=red><b>本邮件为点晴MIS管理信息系统自动生成，请勿回复！</b></font></P>";
            }
            else
            {
                // In all other cases the type is the literal "#myiframe_".
                string recdate_designator = Uri.EscapeDataString(recdate ?? "") + "&type=#myiframe_";
                string open_link1 = "try{openWithArgs('/mis/app_msg/work_log_my.aspx','work_log_my','');}catch(e){open_pc_web('/mis/day_work_report/displaytodayworkrec.asp?username=" + EmailReceiver + "&recdate=" + recdate_designator + "',this.id);}";
                sendbody = user_dept + user_name + "回复了你，内容如下：<br><br>" + audit_content + "<br><br><a href=\"javascript:void(0);\" id=\"" + System.DateTime.Now.ToString("yyyyMMddhhMMss") + "work_log_designator\" onclick=\"" + open_link1 + "\" style=\"text-decoration:none;\">点此处可回复</a>。<br><br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString() + "</P><br><br><P align=center><font color=red><b>本邮件为点晴MIS管理信息系统自动生成，请勿回复！</b></font></P>";
            }
            Send_in_mailNamespace.Send_in_mail mailClass = new Send_in_mailNamespace.Send_in_mail();
            // Sends to the address chosen above; the push-list entry still goes to EmailReceiver
            // with the "work_log$@$" prefix.
            mailClass.Send_mail(new_sendto, sendsubject, sendbody);
            send_wx_sms_Namespace.send_wx_sms wxnameclass = new send_wx_sms_Namespace.send_wx_sms();
            wxnameclass.saveToPushlist("work_log$@$" + sendsubject, EmailReceiver);
        }
    }

    /// <summary>
    /// Loads the target's main and assist position codes first, because the designation query
    /// matches on them.
    /// </summary>
    private void getDesignate(string str)
    {
        string strsql = "SELECT mis_position_assist.position_all_code AS assist_position_all_code, mis_position_main.position_all_code,mis_position_main.position_level, userinf.username as username FROM userinf LEFT OUTER JOIN mis_position AS mis_position_assist ON userinf.assist_position_inner_id = mis_position_assist.inner_id LEFT OUTER JOIN mis_position AS mis_position_main ON userinf.position_inner_id = mis_position_main.inner_id where username='" + SafeSql(target) + "'";
        System.Data.DataTable getdesignatortable = connf.GetDataSet(strsql, "dt").Tables["dt"];
        if (getdesignatortable != null && getdesignatortable.Rows.Count > 0)
        {
            target_psallcode = getdesignatortable.Rows[0]["position_all_code"].ToString();
            target_asspsallcode = getdesignatortable.Rows[0]["assist_position_all_code"].ToString();
        }
        //获取填写人是否指定审核人
        strsql = "select * from mis_workrep_forward where info_code='T100025' and username='" + SafeSql(str) + "' and (CHARINDEX(',"
            + SafeSql(target) + ",',T_value)>0 or CHARINDEX(',"
            + SafeSql(target_psallcode) + ",',followed_position)>0 or CHARINDEX(',"
            + SafeSql(target_asspsallcode) + ",',followed_position)>0) and W_value=2";
        System.Data.DataTable getsharemydt = connf.GetDataSet(strsql, "dt1").Tables["dt1"];
        if (getsharemydt != null && getsharemydt.Rows.Count > 0)
        {
            // W_value=2 rows mark a designation; a match sets share_flag "2" and checktype
            // "designator".
            share_flag = "2";
            checktype = "designator";
        }
        else if (receiver + "CS" == "CS")
        {
            // Common.Alert shows the refusal, and Response.End stops the page before anything is
            // saved.
            Common.Alert("上级未指派您关注此员工，禁止访问。");
            Response.End();
        }
    }

    private void getShare(string str)
    {
        //获取操作人是否关注填写人
        string strsql = "select * from mis_workrep_forward where info_code='T100025' and username='" + SafeSql(target) + "' and CHARINDEX(',"
                    + SafeSql(str) + ",',T_value)>0 and W_value=1";
        System.Data.DataTable getsharemydt = connf.GetDataSet(strsql, "dt").Tables["dt"];
        if (getsharemydt != null && getsharemydt.Rows.Count > 0)
        {
            // A share match sets share_flag "1" and checktype "sharelog", which the push and mail
            // text use.
            share_flag = "1";
            checktype = "sharelog";
        }
        else if (receiver + "CS" == "CS")
        {
            Common.Alert("该员工未向您分享日志，禁止访问。");
            Response.End();
        }
    }

    private void getCompanydomain()
    {
        string mydomain = "SELECT domainname FROM hm_domains";
        DbConnNameSpace.DbConn getMydomain = new DbConnNameSpace.DbConn();
        System.Data.DataSet ds = getMydomain.GetDataSet(mydomain, "datatb");
        System.Data.DataTable dtd = ds.Tables["datatb"];
        if (dtd != null && dtd.Rows.Count > 0)
        {
            // Only the first row counts; company_domain stays "" when the table is empty.
            company_domain = dtd.Rows[0]["domainname"].ToString();
        }
    }

    /// <summary>
    /// Returns the N100270 value. int.Parse throws when the stored value is not numeric.
    /// </summary>
    private int getN100270()
    {
        //获取提醒时间范围里的提醒时间是否规定的范围内,然后进行手机推送通知
        int msgtime_scope = 0;
        string szdsql = "SELECT N_value FROM all_personal_value where info_code='N100270'";
        System.Data.DataTable getcomCode = connf.GetDataSet(szdsql, "dt").Tables["dt"];
        if (getcomCode != null && getcomCode.Rows.Count > 0)
        {
            msgtime_scope = int.Parse(getcomCode.Rows[0]["N_value"].ToString());
        }
        else
        {
            // When the setting is missing, this inserts it with value 0, so this call returns 0
            // and later calls read the stored 0.
            szdsql = "insert into all_personal_value (info_code,N_value,D_value,username) values ('N100270',0,getdate(),'jalnevik')";
            connf.ExecSQL(szdsql);
        }
        return msgtime_scope;
    }


    private void get_user_info(string str1)
    {
        DbConnNameSpace.DbConn userconn = new DbConnNameSpace.DbConn();
        string strsql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SafeSql(str1) + "'";
        System.Data.DataSet userds = userconn.GetDataSet(strsql, "menuTable");
        System.Data.DataTable dt = userds.Tables["menuTable"];
        // When no row matches, the user fields keep their previous values, which start as "".
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                // An empty assist code is replaced by a fixed non-empty literal, so
                // user_assist_position_all_code is never empty after a match.
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }

    /// <summary>
    /// Runs the same lookup as get_user_info but keeps only the name and department, as target_name
    /// and target_dept.
    /// </summary>
    private void get_target_info(string str1)
    {
        DbConnNameSpace.DbConn userconn = new DbConnNameSpace.DbConn();
        string strsql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SafeSql(str1) + "'";
        System.Data.DataSet userds = userconn.GetDataSet(strsql, "menuTable");
        System.Data.DataTable dt = userds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            target_name = dt.Rows[0]["name"].ToString();
            target_dept = dt.Rows[0]["userdept"].ToString();
        }
    }
}
