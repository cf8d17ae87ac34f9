/*
 * Runs as a polling page. When today is a configured work day and the current time falls inside a
 * configured window, it gathers pending items from many MIS tables and mails each affected user a
 * digest of HTML reminder links. Page_Load first loads the per-alert interval settings, the
 * enabled users with their departments and positions, a few menu switches and the permission alias
 * chains, and only then calls the alert collectors one after another. Each collector asks
 * over_interval whether its own interval has elapsed; a true answer also stamps the new run time
 * in all_personal_value. The collector then appends link fragments built by setFunction or
 * setRecFunction to the shared ntUserList, keyed by username. The permission checks in
 * checkUserPopedom depend on oaUserList and ppdmApSqlList already being filled, so the loading
 * calls must come before any collector.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using DbConnNameSpace;

public partial class MIS_poll : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    //定义数据库连接
    protected DbConn connf = new DbConn();
    /// <summary>
    /// Enabled users (forbid='no', label below 6), loaded once by get_oa_inf and not changed
    /// afterwards. checkUserPopedom, get_ppdmuserlist and the "everyone without a personal row"
    /// loops all read from it or copy it.
    /// </summary>
    protected List<oaUser> oaUserList = new List<oaUser>();
    /// <summary>
    /// Scratch list shared by several collectors. Each collector replaces it with a fresh copy of
    /// oaUserList before removing users from it, so removals never carry over between collectors or
    /// shorten oaUserList itself.
    /// </summary>
    protected List<oaUser> tmpoaUserList = new List<oaUser>();
    /// <summary>
    /// Departments loaded by get_oa_inf. get_ppdmuserlist uses it only to turn a department inner
    /// id into the department all-code used for substring matching.
    /// </summary>
    protected List<oaDept> oaDeptList = new List<oaDept>();
    /// <summary>
    /// Positions with inner_id above 100000 whose all-code does not start with '97'.
    /// get_ppdmuserlist uses it to turn a position inner id into its all-code.
    /// </summary>
    protected List<oaPosition> oaPositionList = new List<oaPosition>();
    /// <summary>
    /// Accumulated result. Every collector searches it by nt_username before adding, so it holds at
    /// most one entry per username. nt_content grows as HTML fragments are appended, and the send
    /// loop at the end of Page_Load walks the list.
    /// </summary>
    protected List<ntUser> ntUserList = new List<ntUser>();
    /// <summary>
    /// Interval settings keyed by info code, filled by get_lx_inf. If an info code is missing from
    /// this list, over_interval returns false for it, so that alert never runs.
    /// </summary>
    protected List<lxSetting> lxSettingList = new List<lxSetting>();
    /// <summary>
    /// Permission alias chains built by getPopedomFieldSql. checkUserPopedom substitutes the
    /// matching chain for the plain permission id inside its query.
    /// </summary>
    protected List<popedomAppendSql> ppdmApSqlList = new List<popedomAppendSql>();
    /// <summary>
    /// Mail domain from getCompanydomain. It stays empty when the domain table has no rows.
    /// </summary>
    protected string company_domain = "";

    /// <summary>
    /// Set true by checkNeedWork only when today's date token is in the configured work-day list.
    /// The default false makes Page_Load end the request.
    /// </summary>
    protected bool need_work;
    /// <summary>
    /// Set true by checkNeedWork only when the current time lies strictly inside the primary window
    /// or the backup window.
    /// </summary>
    protected bool check_intime;
    /// <summary>
    /// The six menu switches are filled by getMenuPopedom with the y_using value for the matching
    /// id. A switch stays 0 when its row is missing or its value is not positive, and the gated
    /// collectors run only while the value is below 1. This one gates nt_workliaison.
    /// </summary>
    protected int menu100289;
    /// <summary>
    /// Gates nt_memo; the memo collector runs only while this is below 1.
    /// </summary>
    protected int menu100291;
    /// <summary>
    /// Gates nt_outorder; the out-order collector runs only while this is below 1.
    /// </summary>
    protected int menu101015;
    /// <summary>
    /// Used in the contract permission test of nt_contract, where it applies only to the 00.100741
    /// half of the condition.
    /// </summary>
    protected int menu100308;
    protected int menu100277;
    /// <summary>
    /// Gates nt_workplan; the work-plan collector runs only while this is below 1.
    /// </summary>
    protected int menu100285;

    /// <summary>
    /// Holds one row of userinf_view. All values are kept as strings, so position ids and the level
    /// in userPri are converted at the point where they are compared numerically.
    /// </summary>
    protected class oaUser
    {
        // Constructor.
        public oaUser(string username, string usernameId, string userDeptInnerId, string userDeptAllCode, string userPositionInnerId, string userPositionAllCode, string userAssistPositionInnerId, string userPri)
        {
            this.username = username;
            this.usernameId = usernameId;
            this.userDeptInnerId = userDeptInnerId;
            this.userDeptAllCode = userDeptAllCode;
            this.userPositionInnerId = userPositionInnerId;
            this.userPositionAllCode = userPositionAllCode;
            this.userAssistPositionInnerId = userAssistPositionInnerId;
            this.userPri = userPri;
        }
        // Properties.
        public string username { get; set; }
        /// <summary>
        /// Holds the view's id column. nt_todaynotice and nt_todayovertrue compare it with the ids
        /// parsed from readuserid to find who has already read an item.
        /// </summary>
        public string usernameId { get; set; }
        public string userDeptInnerId { get; set; }
        /// <summary>
        /// get_ppdmuserlist matches this with Contains. A user therefore matches a department whose
        /// all-code appears anywhere inside this value, not only an exact code.
        /// </summary>
        public string userDeptAllCode { get; set; }
        public string userPositionInnerId { get; set; }
        /// <summary>
        /// Matched by substring in the position-like branch of get_ppdmuserlist, the same way as
        /// the department all-code.
        /// </summary>
        public string userPositionAllCode { get; set; }
        /// <summary>
        /// May be empty. In that case checkUserPopedom uses 999999 instead of converting it to a
        /// number.
        /// </summary>
        public string userAssistPositionInnerId { get; set; }
        /// <summary>
        /// Compared numerically (Convert.ToInt32) by the level-like criterion and as a plain string
        /// by the level-only criterion, so "3" and "03" behave differently in the two branches.
        /// </summary>
        public string userPri { get; set; }
    }
    /// <summary>
    /// Maps a department inner id to its all-code. The department-like criterion needs this mapping
    /// because popedom data stores inner ids while users are matched on all-codes.
    /// </summary>
    protected class oaDept
    {
        // Constructor.
        public oaDept(string deptInnerId, string deptAllCode)
        {
            this.deptInnerId = deptInnerId;
            this.deptAllCode = deptAllCode;
        }
        // Properties.
        public string deptInnerId { get; set; }
        public string deptAllCode { get; set; }
    }
    /// <summary>
    /// Maps a position inner id to its all-code, for the position-like criterion in
    /// get_ppdmuserlist.
    /// </summary>
    protected class oaPosition
    {
        // Constructor.
        public oaPosition(string positionInnerId, string positionAllCode)
        {
            this.positionInnerId = positionInnerId;
            this.positionAllCode = positionAllCode;
        }
        // Properties.
        public string positionInnerId { get; set; }
        public string positionAllCode { get; set; }
    }
    /// <summary>
    /// One mail recipient. nt_username is the lookup key and also becomes the local part of the
    /// address; nt_content is the concatenation of every fragment added during this request.
    /// </summary>
    protected class ntUser
    {
        // Constructor.
        public ntUser(string nt_username, string nt_content)
        {
            this.nt_username = nt_username;
            this.nt_content = nt_content;
        }
        // Properties.
        public string nt_username { get; set; }
        public string nt_content { get; set; }
    }
    /// <summary>
    /// One interval setting. nt_interval is the N_value string (minutes, or "0" to disable) and
    /// nt_lastlxtm the D_value string holding the last run time; over_interval parses both.
    /// </summary>
    protected class lxSetting
    {
        // Constructor.
        public lxSetting(string nt_infocode,string nt_interval, string nt_lastlxtm)
        {
            this.nt_infocode = nt_infocode;
            this.nt_interval = nt_interval;
            this.nt_lastlxtm = nt_lastlxtm;
        }
        // Properties.
        public string nt_infocode { get; set; }
        public string nt_interval { get; set; }
        public string nt_lastlxtm { get; set; }
    }
    /// <summary>
    /// Pairs a permission id with the text that checkUserPopedom puts between the quotes of its
    /// Y_InterID='...' test.
    /// </summary>
    protected class popedomAppendSql
    {
        // Constructor.
        public popedomAppendSql(string popedomId, string appendSql)
        {
            this.popedomId = popedomId;
            this.appendSql = appendSql;
        }
        // Properties.
        public string popedomId { get; set; }
        /// <summary>
        /// Holds the id itself, optionally followed by "' or Y_InterID='&lt;alias&gt;" segments.
        /// With one alias Y1 the query's test reads Y_InterID='02.100903' or Y_InterID='Y1'.
        /// </summary>
        public string appendSql { get; set; }
    }

    /// <summary>
    /// The order of the loading calls matters. over_interval needs lxSettingList, the permission
    /// checks need oaUserList and ppdmApSqlList, and the menu gates need getMenuPopedom. The
    /// collectors only append to ntUserList, so their order affects just the order of the links
    /// inside each user's message.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //判断是否需要轮询
        checkNeedWork();

        //不需要轮询或不是轮询时间
        if (need_work==false || check_intime==false)
        {
            // In Web Forms, Response.End aborts the rest of the request. On a non-work day or
            // outside the window, nothing is loaded, no interval is stamped and no mail is sent.
            Response.End();
        }

        //获取轮询设置
        get_lx_inf();

        //获取OA信息：用户，部门，职位
        get_oa_inf();

        //查询智能轮询菜单权限
        getMenuPopedom();

        //查询权限定义为“仅限本人”和“仅限本职位”权限的组合自定义sql
        getPopedomFieldSql();

        //新信息：今日通知公告
        nt_todaynotice();

        //新信息：证书年审到期提醒
        nt_zhengshu();

        //新信息：车辆年审到期提醒
        nt_car_nianshen();

        //新信息：车辆车险到期提醒
        nt_car_baoxian();

        //新信息：车辆保养到期提醒
        nt_car_baoyang();

        //新信息：工作联络单未结案（3）
        nt_workliaison();

        //新信息1：工作计划未查看（按用户统计）
        nt_workplan();

        //新信息：到期未办备忘录
        nt_memo();

        //新信息：外来单据未领取
        nt_outorder();

        //新信息：未读通知公告，扫描方式为在待命和信息反馈中心扫描是否有当前用户的通知公告未读完（反馈类型为notice）
        nt_notice_meeting_file();

        //新信息：车辆预约未处理
        nt_car_arrange();

        //新信息：资源预约未处理
        nt_res_arrange();

        //新信息：今日改善提案新发布
        nt_todayovertrue();

        //新信息：工作流未审批
        nt_workflowaudit();

        //新信息：合同即将到期
        nt_contract();

        //新信息：员工合同即将到期
        nt_workercontract();

        //新信息：员工生日
        nt_workerbirthday();

        //新信息：新邮件
        nt_email();

        //新信息：待审核员工录入信息****269
        nt_userinfoaudit();

        //发邮件提醒：
        string co_mail = "";
        string co_mail_name = "";
        string co_mail_sent = "";
        string debug_mail = "";

        //获取公司域名
        getCompanydomain();

        // One mail helper instance is created and reused for every recipient in the loop below.
        Send_in_mailNamespace.Send_in_mail sendMailFunc = new Send_in_mailNamespace.Send_in_mail();
        // Users are mailed in the order they were first added to ntUserList. A user who matched no
        // collector this run has no entry and gets no mail.
        for (int i = 0; i < ntUserList.Count; i++)
        {
            // The address is the stored username plus the company domain. If getCompanydomain
            // found no row, the domain part is empty.
            co_mail = ntUserList[i].nt_username + "@" + company_domain;
            // The accumulated fragments (each starting with <br> and an anchor) go into the body
            // as raw HTML, so links render as separate lines.
            co_mail_name = ntUserList[i].nt_content;

            // The body is a padded div holding the fragments, a signature line carrying the
            // current time, and a centered red do-not-reply notice.
            string t_body = "";
            t_body += "\t<div style=\"padding:2%;word-wrap:break-word;word-break:break-all;line-height:150%;\">";
            t_body += "\t\t" + "点晴MIS系统提醒：<span style=\"color:blue\">" + co_mail_name + "</span><br><br><P style=\"text-align:right;\">点晴MIS系统管理员<br>" + DateTime.Now.ToString() + "</P><br><P align=\"center\"><font color=\"red\"><b>本信息为点晴MIS系统自动生成，请勿回复！</b></font></P>";
            t_body += "\t</div>";

            co_mail_sent = co_mail_sent + co_mail + ",";
            debug_mail = debug_mail + co_mail_name + ",";

            // Every recipient gets the same fixed subject, and the specific items travel only in
            // the body. Each entry is sent one by one inside the loop.
            sendMailFunc.Send_mail(co_mail, "您有消息未处理。", t_body);
        }
    }

    //写MIS日志
    private void insertLog()
    {
        string ins_sql = "insert into mis_action_log(source_sort,source_id,inputor,user_dept,input_time,user_IP,description)" +
            "values('后台轮询','lx_sys','admin_cs','系统管理员',getdate(),'" + Request.ServerVariables.Get("Remote_Addr").ToString() +
            "','新信息提醒后台轮询操作，IP：" + Request.ServerVariables.Get("Remote_Addr").ToString() + "')";
        connf.ExecSQL(ins_sql);
    }

    //获取OA信息：用户，部门，
    private void get_oa_inf()
    {
        // The filter forbid='no' and label below 6 defines who counts as an enabled user.
        // nt_car_arrange and nt_res_arrange repeat the same filter when they query the view
        // directly.
        string sql = "select id,username,pri,dept_inner_id,dept_all_code,position_inner_id,position_all_code,assist_position_inner_id from userinf_view where forbid='no' and label<6";
        // GetDataSet is given a table name, and the same name reads the table back. A null table
        // or zero rows leaves oaUserList empty, and then every permission check returns 0.
        DataTable dt_user = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt_user != null && dt_user.Rows.Count > 0)
        {
            for (int i = 0; i < dt_user.Rows.Count; i++)
            {
                // The constructor's argument order differs from the column order in the SELECT: id
                // becomes usernameId (second argument) and pri goes last.
                oaUser oaUserInfo = new oaUser(
                    dt_user.Rows[i]["username"].ToString(),
                    dt_user.Rows[i]["id"].ToString(),
                    dt_user.Rows[i]["dept_inner_id"].ToString(),
                    dt_user.Rows[i]["dept_all_code"].ToString(),
                    dt_user.Rows[i]["position_inner_id"].ToString(),
                    dt_user.Rows[i]["position_all_code"].ToString(),
                    dt_user.Rows[i]["assist_position_inner_id"].ToString(),
                    dt_user.Rows[i]["pri"].ToString()
                );
                oaUserList.Add(oaUserInfo);
            }
        }

        // Only departments with label below 6 are loaded. A department-like id pointing at another
        // department is skipped in get_ppdmuserlist because its lookup fails.
        string sql2 = "SELECT inner_id,dept_all_code FROM dept where dept.label<6 ";
        DataTable dt_dept = connf.GetDataSet(sql2, "dt2").Tables["dt2"];
        if (dt_dept != null && dt_dept.Rows.Count > 0)
        {
            for (int i = 0; i < dt_dept.Rows.Count; i++)
            {
                oaDept oaDeptInfo = new oaDept(
                    dt_dept.Rows[i]["inner_id"].ToString(),
                    dt_dept.Rows[i]["dept_all_code"].ToString()
                );
                oaDeptList.Add(oaDeptInfo);
            }
        }

        // The position filter keeps inner_id above 100000 and drops all-codes whose first two
        // characters are '97'. Ids outside this set are skipped by the position-like criterion.
        string sql3 = "SELECT inner_id,position_all_code FROM mis_position where inner_id>100000 and left(position_all_code,2)<>'97'";
        DataTable dt_position = connf.GetDataSet(sql3, "dt3").Tables["dt3"];
        if (dt_position != null && dt_position.Rows.Count > 0)
        {
            for (int i = 0; i < dt_position.Rows.Count; i++)
            {
                oaPosition oaPositionInfo = new oaPosition(
                    dt_position.Rows[i]["inner_id"].ToString(),
                    dt_position.Rows[i]["position_all_code"].ToString()
                );
                oaPositionList.Add(oaPositionInfo);
            }
        }
    }

    //获取LX信息
    private void get_lx_inf()
    {
        // Reads the interval rows for all the T codes the collectors pass to over_interval. Each
        // row supplies N_value (minutes) and D_value (last run time). A code absent from the table
        // makes its collector return at once.
        string lx_sql = "select * from all_personal_value where info_code='T100292' or info_code='T100271' or info_code='T100272' or info_code='T100273' or info_code='T100274' or info_code='T100275' or info_code='T100276' or info_code='T100277' or info_code='T100278' or info_code='T100279' or info_code='T100280' or info_code='T100281' or info_code='T100282' or info_code='T100283' or info_code='T100284' or info_code='T100285' or info_code='T100286' or info_code='T100287' or info_code='T100288' or info_code='T100289'";
        DataTable dt_lx = connf.GetDataSet(lx_sql, "dt").Tables["dt"];
        if (dt_lx != null && dt_lx.Rows.Count > 0)
        {
            for (int i = 0; i < dt_lx.Rows.Count; i++)
            {
                lxSetting lxSettingInfo = new lxSetting(
                    dt_lx.Rows[i]["info_code"].ToString(),
                    dt_lx.Rows[i]["N_value"].ToString(),
                    dt_lx.Rows[i]["D_value"].ToString()
                );
                lxSettingList.Add(lxSettingInfo);
            }
        }
        else
        {
            // When no interval row exists at all, the request ends here, after checkNeedWork but
            // before any other data is loaded.
            Response.End();
        }
    }

    //判断是否超出间隔
    private bool over_interval(string infocode)
    {
        // Returns true at most once per interval for a given code. Only a true result writes the
        // current time back as the new last run, so later polls inside the same interval return
        // false.
        bool over_flag = false;
        bool run_over_interval = false;
        // By the time collectors run, Page_Load has already ended any request where either flag is
        // false, so here this test only repeats that guard.
        if (need_work == true && check_intime == true)
        {
            // Looks the code up in lxSettingList. If it is not found, lx_pos is -1 and the method
            // returns false without touching the database.
            int lx_pos = lxSettingList.FindIndex(delegate(lxSetting lxst)
                {
                    return lxst.nt_infocode == infocode;
                }
            );
            if (lx_pos > -1)
            {
                string lx_interval = lxSettingList[lx_pos].nt_interval;
                string lx_last = lxSettingList[lx_pos].nt_lastlxtm;
                // Appending "CS" to both sides makes this the same as lx_interval != "0". An
                // interval of exactly "0" disables the alert; any other value must parse as a
                // whole number of minutes further down.
                if (lx_interval + "CS" != "0CS")
                {
                    // A last run on the fixed date written in this test counts as "never run", so
                    // the alert fires on the first poll regardless of the interval.
                    if (Convert.ToDateTime(lx_last).ToString("yyyy-MM-dd") == "2010-01-01")
                    {
                        run_over_interval = true;
                    }
                    else
                    {
                        // The next due time is the last run plus the interval in minutes. Example:
                        // last run 23:30 with interval 60 gives 00:30 on the following day.
                        DateTime past_next_tm = Convert.ToDateTime(lx_last).AddMinutes(int.Parse(lx_interval));
                        //判断下次预定轮询至少是否为下一天
                        if (past_next_tm.ToShortDateString() != Convert.ToDateTime(lx_last).ToShortDateString())
                        {
                            DateTime now_set_tm = DateTime.Now;
                            if (now_set_tm.ToShortDateString() == past_next_tm.ToShortDateString())
                            {
                                run_over_interval = true;
                            }
                        }

                        // Within the same day the comparison is strict, so a poll exactly at the
                        // due time waits for the next poll. Any poll after the due time fires,
                        // however late it is.
                        if (DateTime.Compare(DateTime.Now, past_next_tm) > 0)
                        {
                            run_over_interval = true;
                        }
                    }

                    if (run_over_interval)
                    {
                        over_flag = true;
                        // Stamps every all_personal_value row with this info code using the
                        // current time as text. over_interval later reads this text back with
                        // Convert.ToDateTime.
                        string up_sql = "update all_personal_value set D_value='" + DateTime.Now.ToString() + "' where info_code='" + infocode + "'";
                        connf.ExecSQL(up_sql);
                    }
                }
            }
        }
        return over_flag;
    }

    //判断是否在间隔时间内
    private void checkNeedWork()
    {
        // The work-day check uses today's date and the window check uses the current time of day.
        DateTime dt=DateTime.Now;
        // Builds a six-character token: the last two digits of the year, then the month and day
        // each padded to two digits. The 5th of March therefore gives a token ending in 0305.
        string  yyyymmdd=Common.Right(dt.Year.ToString(),2)+dt.Month.ToString().PadLeft(2,'0')+dt.Day.ToString().PadLeft(2,'0');
        // Both the stored list and the token are wrapped in commas, so LIKE matches only a whole
        // comma-separated entry. The token cannot match part of a longer entry, such as seven
        // digits that start with it.
        string sql = "select M_value from all_personal_value where info_code='M100232' and ','+cast(M_value as nvarchar(max))+',' like '%," + yyyymmdd + ",%'";
        DataTable dt_lx = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt_lx != null && dt_lx.Rows.Count > 0)
        {
            // need_work is set as soon as today is listed. check_intime stays false unless the
            // window test below succeeds, so both must hold for Page_Load to continue.
            need_work = true;
            //添加判断时间
            String mt_fromtime = "";
            string mt_totime = "";
            string mt_fromtime_bak = "";
            string mt_totime_bak = "";
            // T_value holds the primary "from-to" window and M_value a backup window in the same
            // form. Only the first row is read.
            string sql_lx = "select T_value,M_value from all_personal_value where info_code='T100233'";
            DataTable dt_lx_tm = connf.GetDataSet(sql_lx, "dt1").Tables["dt1"];
            if (dt_lx_tm != null && dt_lx_tm.Rows.Count > 0)
            {
                //开工时间
                mt_fromtime = dt_lx_tm.Rows[0]["T_value"].ToString().Split('-')[0];
                // Each setting is split on '-'. For example "08:00-12:00" gives from 08:00 and to
                // 12:00, so each value needs at least one '-' to have a second part.
                mt_totime = dt_lx_tm.Rows[0]["T_value"].ToString().Split('-')[1];
                //备用时间
                mt_fromtime_bak = dt_lx_tm.Rows[0]["M_value"].ToString().Split('-')[0];
                mt_totime_bak = dt_lx_tm.Rows[0]["M_value"].ToString().Split('-')[1];

                //当前时间
                string now_tm = DateTime.Now.ToShortTimeString();
                // Without a primary window, check_intime stays false. The backup window is
                // considered only when both of its ends are non-empty; otherwise only the primary
                // window is tested.
                if (mt_fromtime != "" && mt_totime != "")
                {
                    if (mt_fromtime_bak != "" && mt_totime_bak != "")
                    {
                        // Both ends are exclusive, and the short time string drops seconds. With
                        // 08:00-18:00, a poll at 08:00 or 18:00 is outside and 08:01 is inside.
                        // Converting a bare time gives today's date, so a window whose end time is
                        // earlier than its start time never matches.
                        if ((DateTime.Compare(Convert.ToDateTime(now_tm), Convert.ToDateTime(mt_fromtime)) > 0 && DateTime.Compare(Convert.ToDateTime(now_tm), Convert.ToDateTime(mt_totime)) < 0) || (DateTime.Compare(Convert.ToDateTime(now_tm), Convert.ToDateTime(mt_fromtime_bak)) > 0 && DateTime.Compare(Convert.ToDateTime(now_tm), Convert.ToDateTime(mt_totime_bak)) < 0))
                        {
                            check_intime = true;
                        }
                    }
                    else
                    {
                        if (DateTime.Compare(Convert.ToDateTime(now_tm), Convert.ToDateTime(mt_fromtime)) > 0 && DateTime.Compare(Convert.ToDateTime(now_tm), Convert.ToDateTime(mt_totime)) < 0)
                        {
                            check_intime = true;
                        }
                    }
                }
            }
        }
    }

    /*通用类- popedom_popedomuser里与外置读取处理员工相关处理*/
    private string get_ppdmuserlist(string ppdmdeptlike, string ppdmdeptonly, string ppdmlvlike, string ppdmlvonly, string ppdmpstnlike, string ppdmpstnonly, string ppdmuser)
    {
        // Returns a comma-joined list of usernames chosen by seven independent criteria, each
        // itself a comma list. Matches are simply concatenated, so a user selected by two criteria
        // appears twice, and nt_todaynotice removes duplicates later.
        string pp_ppduser = "";

        // Department-like: for each department inner id, looks up its all-code and selects every
        // user whose all-code contains it. Users in departments whose codes extend that code are
        // included; ids not in oaDeptList are skipped.
        if (ppdmdeptlike != "")
        {
            string[] arr_ppdmdeptonly = ppdmdeptlike.Split(',');//数组
            for (int i = 0; i < arr_ppdmdeptonly.Length; i++)
            {
                string tmp_inner_id = arr_ppdmdeptonly[i];
                int tmp_ppduser_pos = oaDeptList.FindIndex(delegate(oaDept tmpoadept)
                    {
                        return tmpoadept.deptInnerId == tmp_inner_id;
                    }
                );
                if (tmp_ppduser_pos < 0)
                {
                    continue;
                }
                string tmp_dept_all_code = oaDeptList[tmp_ppduser_pos].deptAllCode;
                for (int j = 0; j < oaUserList.Count; j++)
                {
                    if (oaUserList[j].userDeptAllCode.Contains(tmp_dept_all_code))
                    {
                        string tmp_ppduser_name = oaUserList[j].username;
                        pp_ppduser = pp_ppduser + "," + tmp_ppduser_name;
                    }
                }
            }
        }
        // Department-only: exact match on the user's department inner id, with no containment, so
        // users of sub-departments are not included.
        if (ppdmdeptonly != "")
        {
            string[] arr_ppdmdeptonly = ppdmdeptonly.Split(',');//数组
            foreach (string tmp_inner_id in arr_ppdmdeptonly)
            {
                for (int i = 0; i < oaUserList.Count; i++)
                {
                    if (oaUserList[i].userDeptInnerId == tmp_inner_id)
                    {
                        string tmp_ppduser_name = oaUserList[i].username;
                        pp_ppduser = pp_ppduser + "," + tmp_ppduser_name;
                    }
                }
            }
        }
        // Level-like: selects users whose pri is numerically at or below the given level. Level 3
        // picks users with pri 1, 2 or 3. Both the listed level and each pri must convert to
        // integers.
        if (ppdmlvlike != "")
        {
            string[] arr_ppdmlvonly = ppdmlvlike.Split(',');//数组
            foreach (string tmp_ppdmlvlike in arr_ppdmlvonly)
            {
                for (int i = 0; i < oaUserList.Count; i++)
                {
                    if (Convert.ToInt32(tmp_ppdmlvlike) >= Convert.ToInt32(oaUserList[i].userPri))
                    {
                        string tmp_ppduser_name = oaUserList[i].username;
                        pp_ppduser = pp_ppduser + "," + tmp_ppduser_name;
                    }
                }
            }
        }
        // Level-only: plain string equality between the listed level and the user's pri, so only
        // identical text matches.
        if (ppdmlvonly != "")
        {
            string[] arr_ppdmlvonly = ppdmlvonly.Split(',');//数组
            foreach (string tmp_ppdmlvonly in arr_ppdmlvonly)
            {
                for (int i = 0; i < oaUserList.Count; i++)
                {
                    if (tmp_ppdmlvonly == oaUserList[i].userPri)
                    {
                        string tmp_ppduser_name = oaUserList[i].username;
                        pp_ppduser = pp_ppduser + "," + tmp_ppduser_name;
                    }
                }
            }
        }
        // Position-like: the same containment scheme as department-like, using position all-codes
        // from oaPositionList; unknown position ids are skipped.
        if (ppdmpstnlike != "")
        {
            string[] arr_ppdmpstnlike = ppdmpstnlike.Split(',');//数组
            for (int i = 0; i < arr_ppdmpstnlike.Length; i++)
            {
                string tmp_inner_id = arr_ppdmpstnlike[i];
                int tmp_ppduser_pos = oaPositionList.FindIndex(delegate(oaPosition tmpoapsn)
                    {
                        return tmpoapsn.positionInnerId == tmp_inner_id;
                    }
                );
                if (tmp_ppduser_pos < 0)
                {
                    continue;
                }
                string tmp_position_all_code = oaPositionList[tmp_ppduser_pos].positionAllCode;
                for (int j = 0; j < oaUserList.Count; j++)
                {
                    if (oaUserList[j].userPositionAllCode.Contains(tmp_position_all_code))
                    {
                        string tmp_ppduser_name = oaUserList[j].username;
                        pp_ppduser = pp_ppduser + "," + tmp_ppduser_name;
                    }
                }
            }
        }
        // Position-only: exact match on the user's primary position inner id. The assistant
        // position is not considered here.
        if (ppdmpstnonly != "")
        {
            string[] arr_ppdmpstnonly = ppdmpstnonly.Split(',');//数组
            foreach (string tmp_ppdmposion in arr_ppdmpstnonly)
            {
                for (int i = 0; i < oaUserList.Count; i++)
                {
                    if (oaUserList[i].userPositionInnerId == tmp_ppdmposion)
                    {
                        string tmp_ppduser_name = oaUserList[i].username;
                        pp_ppduser = pp_ppduser + "," + tmp_ppduser_name;
                    }
                }
            }
        }
        // Explicit usernames are kept only if they belong to an enabled user in oaUserList; other
        // names are dropped.
        if (ppdmuser != "")
        {
            string[] arr_ppduserid = ppdmuser.Split(',');//数组
            foreach (string tmp_ppdmuser in arr_ppduserid)
            {
                for (int i = 0; i < oaUserList.Count; i++)
                {
                    if (oaUserList[i].username==tmp_ppdmuser)
                    {
                        string tmp_ppduser_name = oaUserList[i].username;
                        pp_ppduser = pp_ppduser + "," + tmp_ppduser_name;
                    }
                }
            }
        }
        // Every branch prepends a comma, so a non-empty result starts with one and it is removed
        // here. Appending "CS" gives the test a first character even when the result is empty, and
        // an empty result is returned as "".
        if (Common.Left(pp_ppduser + "CS", 1) == ",")
        {
            pp_ppduser = Common.Right(pp_ppduser, pp_ppduser.Length - 1);
        }
        return pp_ppduser;
    }
    //通知公告
    private void nt_todaynotice()
    {
        // Collects everyone who should see a notice dated today and gives each of them the same
        // notice link. Names from all of today's notices pile up in one string, which is
        // de-duplicated once after the loop.
        if (over_interval("T100281") == false)
        {
            return;
        }
        // DateDiff(dd, noticedate, getdate())=0 selects notices whose date is today, at any time
        // of day.
        string tmz_notice_sql = "select readuserid,feedback_user,inputor_username,popedom,popedom_user,popedom_dept_like,popedom_dept_only,popedom_position_like,popedom_position_only,popedom_level_like,popedom_level_only from newnotice where DateDiff(dd,noticedate,getdate())=0";
        DataTable dt_tmz = connf.GetDataSet(tmz_notice_sql, "dt").Tables["dt"];
        if (dt_tmz != null && dt_tmz.Rows.Count > 0)
        {
            //通知公告
            string nt_tmz_username = "";
            // nt_tmz_username is declared outside this loop, so each notice adds its readers,
            // inputor, feedback users and permission scope to the same running list.
            for (int i = 0; i < dt_tmz.Rows.Count; i++)
            {
                string ppdmdeptlike = dt_tmz.Rows[i]["popedom_dept_like"].ToString();
                string ppdmdeptonly = dt_tmz.Rows[i]["popedom_dept_only"].ToString();
                string ppdmlvlike = dt_tmz.Rows[i]["popedom_level_like"].ToString();
                string ppdmlvonly = dt_tmz.Rows[i]["popedom_level_only"].ToString();
                string ppdmpstnlike = dt_tmz.Rows[i]["popedom_position_like"].ToString();
                string ppdmpstnonly = dt_tmz.Rows[i]["popedom_position_only"].ToString();
                string ppdmuser = dt_tmz.Rows[i]["popedom_user"].ToString();
                string inputor_username = dt_tmz.Rows[i]["inputor_username"].ToString();
                string feedback_user = dt_tmz.Rows[i]["feedback_user"].ToString();
                string readuserid = dt_tmz.Rows[i]["readuserid"].ToString();
                //获取poplist
                string ppduser_arg = "";
                //ppduser需要裁剪处理
                if (ppdmuser != "")
                {
                    // popedom_user entries are "x:username" pairs separated by commas, and only
                    // the part after the first colon is kept. For example "7:u1,9:u2" becomes
                    // "u1,u2", so each entry needs a colon.
                    string[] array = ppdmuser.Split(',');
                    for (int j = 0; j < array.Length; j++)
                    {
                        ppduser_arg = ppduser_arg + "," + array[j].Split(':')[1];
                    }
                    if (Common.Left(ppduser_arg + "CS", 1) == ",")
                    {
                        ppduser_arg = Common.Right(ppduser_arg, ppduser_arg.Length - 1);
                    }
                }
                // Expands the notice's department, level, position and user scope into usernames
                // through get_ppdmuserlist, using the cleaned user list from above.
                string popedomUserList = get_ppdmuserlist(ppdmdeptlike, ppdmdeptonly, ppdmlvlike, ppdmlvonly, ppdmpstnlike, ppdmpstnonly, ppduser_arg);
                if (readuserid != "")
                {
                    // readuserid looks like "(12)(15)". Dropping the outer parentheses gives
                    // "12)(15", and the Replace below turns that into "12,15".
                    if (Common.Left(readuserid, 1) == "(")
                    {
                        readuserid = Common.Right(readuserid, readuserid.Length - 1);
                    }
                    if (Common.Right(readuserid, 1) == ")")
                    {
                        readuserid = Common.Left(readuserid, readuserid.Length - 1);
                    }
                    readuserid = readuserid.Replace(")(", ",");
                    string[] array = readuserid.Split(',');
                    tmpoaUserList.Clear();
                    // Starts from a fresh copy of all enabled users and removes each reader,
                    // leaving every enabled user who has not read this notice. The permission
                    // scope of the notice is not applied to this set.
                    tmpoaUserList = new List<oaUser>(oaUserList.ToArray());
                    for (int k = 0; k < array.Length; k++)
                    {
                        string tmp_userid = array[k];
                        int tmp_rmvIndex = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                            {
                                return tmpoauser.usernameId == tmp_userid;
                            }
                        );
                        if (tmp_rmvIndex > -1)
                        {
                            // FindIndex finds the first user with that id, so each listed id
                            // removes at most one user. Ids with no matching user are ignored.
                            tmpoaUserList.RemoveAt(tmp_rmvIndex);
                        }
                    }
                    // Every remaining (unread) user is added. A notice with an empty readuserid
                    // skips this block and contributes no unread users.
                    if (tmpoaUserList.Count > 0)
                    {
                        for (int t = 0; t < tmpoaUserList.Count; t++)
                        {
                            nt_tmz_username = nt_tmz_username + "," + tmpoaUserList[t].username;
                        }
                        if (Common.Left(nt_tmz_username + "CS", 1) == ",")
                        {
                            nt_tmz_username = Common.Right(nt_tmz_username, nt_tmz_username.Length - 1);
                        }
                    }
                }
                // The person who entered the notice is always added when the field is set.
                if (inputor_username != "")
                {
                    nt_tmz_username = nt_tmz_username + "," + inputor_username;
                    if (Common.Left(nt_tmz_username + "CS", 1) == ",")
                    {
                        nt_tmz_username = Common.Right(nt_tmz_username, nt_tmz_username.Length - 1);
                    }
                }
                if (feedback_user != "")
                {
                    // feedback_user uses the same "x:username" form as popedom_user, and the part
                    // after the colon is appended.
                    string[] array = feedback_user.Split(',');
                    for (int j = 0; j < array.Length; j++)
                    {
                        nt_tmz_username = nt_tmz_username + "," + array[j].Split(':')[1];
                    }
                    if (Common.Left(nt_tmz_username + "CS", 1) == ",")
                    {
                        nt_tmz_username = Common.Right(nt_tmz_username, nt_tmz_username.Length - 1);
                    }
                }
                // Adds the usernames from the permission scope computed before.
                if (popedomUserList != "")
                {
                    nt_tmz_username = nt_tmz_username + "," + popedomUserList;
                    if (Common.Left(nt_tmz_username + "CS", 1) == ",")
                    {
                        nt_tmz_username = Common.Right(nt_tmz_username, nt_tmz_username.Length - 1);
                    }
                }
            }
            //排除重复，发送站内信提示
            if (nt_tmz_username != "")
            {
                // Distinct keeps the first occurrence of each name in order, so "u1,u2,u1" becomes
                // "u1,u2".
                nt_tmz_username = string.Join(",", nt_tmz_username.Split(',').Distinct().ToArray());
            }
            // Splitting "" would yield one empty name. Starting from an empty array and splitting
            // only non-empty text keeps a blank username out of ntUserList.
            string[] arr_nt_tmz_username = new string[0];
            if (nt_tmz_username != "")
            {
                arr_nt_tmz_username = nt_tmz_username.Split(',');
            }
            // Each listed user gets one notice link per run, however many of today's notices they
            // appear in, because the text is the same for all notices.
            for (int j = 0; j < arr_nt_tmz_username.Length; j++)
            {
                string db_username = arr_nt_tmz_username[j];
                int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                    {
                        return tmpntuser.nt_username == db_username;
                    }
                );
                if (nt_pos > -1)
                {
                    ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/notice_list.aspx", "", "notice_list", "/mis/notice/noticelook.asp", "今日有新的通知公告，请查阅。");
                }
                else
                {
                    ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/notice_list.aspx", "", "notice_list", "/mis/notice/noticelook.asp", "今日有新的通知公告，请查阅。"));
                    ntUserList.Add(ntUserInfo);
                }
            }
        }
    }

    //证书到期提醒
    private void nt_zhengshu()
    {
        // Counts credentials whose reminder window is open, then handles users in two groups.
        // Users with a D100244 personal row are reminded only once that row's date has arrived.
        // All other enabled users are treated as due. Both groups also need permission 02.100903.
        if (over_interval("T100271") == false)
        {
            return;
        }
        // The starting value is overwritten for every personal row before use, so it only serves
        // as an initial value.
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        tmpoaUserList.Clear();
        // Fresh copy of the enabled users. Users with a personal row are removed below, so the
        // second loop reaches only those without a row.
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray());//拷贝一份临时的用户列表
        //判断证书到期提醒，用放弃的方法来设计，这个表每个人都有记录
        int num_zhengshu = 0;
        // A credential counts when its end date minus advance_notice_day has passed,
        // advance_notice_day is non-zero, and today lies between its begin and end dates. With
        // advance 10 and an end date 7 days away, end minus 10 days is past, so it counts.
        string sql1 = "select id from hr_emp_credential_inf where DATEADD(d, -1*advance_notice_day, credential_end_time)<GETDATE() and advance_notice_day<>0 and datediff(day,credential_end_time,getdate())<=0 and datediff(day,credential_begin_time,getdate())>=0";
        DataTable dt_zs = connf.GetDataSet(sql1, "dt3").Tables["dt3"];
        if (dt_zs != null && dt_zs.Rows.Count > 0)
        {
            // The message quotes this total to every reminded user. It is not split by owner, and
            // a zero count skips both loops.
            num_zhengshu = dt_zs.Rows.Count;
        }

        // D100244 rows hold one date per user. A date later than now holds the reminder back until
        // that time.
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100244'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // D_value must hold a parseable date for every row, since it is converted before
                // any check.
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                // A non-negative difference means the stored date has arrived. If the stored date
                // is one hour ahead, the user is skipped on this run.
                if (t.TotalSeconds >= 0 && num_zhengshu > 0)
                {
                    int ppdm_zscode = 100903;
                    // The id "02.100903" is one of the ten ids that getPopedomFieldSql prepares
                    // chains for, so its aliases are honored as well.
                    int can_deal_zhengshu = checkUserPopedom(db_username, "02." + ppdm_zscode.ToString());
                    if (can_deal_zhengshu > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/credential_list.aspx", "invalid_pop_alert=1&lookfor=yes", "credential_list", "/mis/hr/emp_credential_list.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_zhengshu + " 张设置到期提醒的证书，请跟进！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/credential_list.aspx", "invalid_pop_alert=1&lookfor=yes", "credential_list", "/mis/hr/emp_credential_list.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_zhengshu + " 张设置到期提醒的证书，请跟进！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Users with a personal row leave the scratch list whether or not they were
                // reminded. A future date therefore really suppresses the reminder rather than
                // falling through to the second loop.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // The second group: enabled users with no personal row get the reminder whenever
        // credentials are due and they hold the permission.
        if (num_zhengshu > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_zscode = 100903;
                int can_deal_zhengshu = checkUserPopedom(db_username, "02." + ppdm_zscode.ToString());
                if (can_deal_zhengshu > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/credential_list.aspx", "invalid_pop_alert=1&lookfor=yes", "credential_list", "/mis/hr/emp_credential_list.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_zhengshu + " 张设置到期提醒的证书，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/credential_list.aspx", "invalid_pop_alert=1&lookfor=yes", "credential_list", "/mis/hr/emp_credential_list.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_zhengshu + " 张设置到期提醒的证书，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //车辆年审到期提醒
    private void nt_car_nianshen()
    {
        // Uses the same two-group scheme as the credential reminder for vehicles whose annual_time
        // warning window is open, with D100255 as the per-user hold date and permission 00.100175.
        if (over_interval("T100272") == false)
        {
            return;
        }
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        tmpoaUserList.Clear();
        // Fresh scratch copy, so removals made by the credential reminder do not affect this
        // collector.
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray());//拷贝一份临时的用户列表
        //判断车辆到期提醒，用放弃的方法来设计，这个表每个人都有记录
        int num_car = 0;
        // DATEADD opens the window advance_notice_day days before annual_time, and the datediff
        // test keeps vehicles up to five days past it. With advance 30, the window runs from 30
        // days before to 5 days after.
        string sql1 = "select id from equipment where DATEADD(d, -1*advance_notice_day, annual_time)<GETDATE() and advance_notice_day<>0 and datediff(day,annual_time,getdate())<=5";
        DataTable dt_car = connf.GetDataSet(sql1, "dt3").Tables["dt3"];
        if (dt_car != null && dt_car.Rows.Count > 0)
        {
            num_car = dt_car.Rows.Count;
        }
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100255'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Per-user hold date for this reminder. The row must contain a parseable date.
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                // Reminds only when the hold date has arrived and at least one vehicle qualifies.
                if (t.TotalSeconds >= 0 && num_car > 0)
                {
                    int ppdm_caitemcode = 100175;
                    int can_deal_carpopedom = checkUserPopedom(db_username, "00." + ppdm_caitemcode.ToString());
                    if (can_deal_carpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            // Link with act=ns. The count covers all qualifying vehicles, not only
                            // vehicles tied to this user.
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=ns", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置年审到期提醒，请跟进！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=ns", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置年审到期提醒，请跟进！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Users with a D100255 row are removed here so they cannot be reminded a second
                // time in the loop below.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // Users without a personal row are reminded whenever the count is positive and they hold
        // 00.100175.
        if (num_car > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_caitemcode = 100175;
                int can_deal_carpopedom = checkUserPopedom(db_username, "00." + ppdm_caitemcode.ToString());
                if (can_deal_carpopedom > 0)
                {

                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=ns", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置年审到期提醒，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=ns", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置年审到期提醒，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //车辆车险到期提醒
    private void nt_car_baoxian()
    {
        // The same pattern as nt_car_nianshen, but keyed on tci_time, with D100256 as the hold
        // date. It shares permission 00.100175 and links with act=cx.
        if (over_interval("T100273") == false)
        {
            return;
        }
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        tmpoaUserList.Clear();
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray());//拷贝一份临时的用户列表
        //判断车辆到期提醒，用放弃的方法来设计，这个表每个人都有记录
        int num_car = 0;
        // The window for tci_time: opens advance_notice_day days early and stays open until five
        // days after the date.
        string sql1 = "select id from equipment where DATEADD(d, -1*advance_notice_day, tci_time)<GETDATE() and advance_notice_day<>0 and datediff(day,tci_time,getdate())<=5";
        DataTable dt_car = connf.GetDataSet(sql1, "dt3").Tables["dt3"];
        if (dt_car != null && dt_car.Rows.Count > 0)
        {
            num_car = dt_car.Rows.Count;
        }
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100256'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each D100256 row supplies one user's hold date.
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                if (t.TotalSeconds >= 0 && num_car > 0)
                {
                    int ppdm_caitemcode = 100175;
                    int can_deal_carpopedom = checkUserPopedom(db_username, "00." + ppdm_caitemcode.ToString());
                    if (can_deal_carpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            // Existing entries get the act=cx link appended; new users get an
                            // entry containing just this link.
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=cx", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置车险到期提醒，请跟进！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=cx", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置车险到期提醒，请跟进！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Removes users with a row so that the everyone-else loop skips them.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // Users with no D100256 row are reminded whenever any vehicle qualifies and they hold the
        // car permission.
        if (num_car > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_caitemcode = 100175;
                int can_deal_carpopedom = checkUserPopedom(db_username, "00." + ppdm_caitemcode.ToString());
                if (can_deal_carpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=cx", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置车险到期提醒，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=cx", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置车险到期提醒，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //车辆保养到期提醒
    private void nt_car_baoyang()
    {
        // The same pattern again, keyed on vci_time, with D100257 as the hold date and act=by in
        // the link. The permission is again 00.100175.
        if (over_interval("T100274") == false)
        {
            return;
        }
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        tmpoaUserList.Clear();
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray());//拷贝一份临时的用户列表
        //判断车辆到期提醒，用放弃的方法来设计，这个表每个人都有记录
        int num_car = 0;
        // The window for vci_time: advance_notice_day days before through five days after.
        string sql1 = "select id from equipment where DATEADD(d, -1*advance_notice_day, vci_time)<GETDATE() and advance_notice_day<>0 and datediff(day,vci_time,getdate())<=5";
        DataTable dt_car = connf.GetDataSet(sql1, "dt3").Tables["dt3"];
        if (dt_car != null && dt_car.Rows.Count > 0)
        {
            num_car = dt_car.Rows.Count;
        }
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100257'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each D100257 row supplies one user's hold date.
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                if (t.TotalSeconds >= 0 && num_car > 0)
                {
                    int ppdm_caitemcode = 100175;
                    int can_deal_carpopedom = checkUserPopedom(db_username, "00." + ppdm_caitemcode.ToString());
                    if (can_deal_carpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=by", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置保养到期提醒，请跟进！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=by", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置保养到期提醒，请跟进！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Removal from the scratch list happens whether or not this user was reminded.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // The second group covers enabled users without a D100257 row.
        if (num_car > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_caitemcode = 100175;
                int can_deal_carpopedom = checkUserPopedom(db_username, "00." + ppdm_caitemcode.ToString());
                if (can_deal_carpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=by", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置保养到期提醒，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/car_mgn_remind.aspx", "act=by", "car_mgn_remind", "/mis/car_management/listequipment.asp", "有 " + num_car + " 辆车设置保养到期提醒，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }
    
    //车辆预约未安排
    private void nt_car_arrange()
    {
        // When any booking is not deleted, audited (auditing=1) and not yet confirmed, every
        // enabled user with a positive 00.100537 permission gets one link. The message carries no
        // count.
        if (over_interval("T100279") == false)
        {
            return;
        }
        // Only whether this query returns rows matters; the ids themselves are not used.
        string car_arrange_sql = "select ID from booking where delable<>1 and auditing=1 and confirmed=0";
        DataTable car_arrange_dt = connf.GetDataSet(car_arrange_sql, "dt").Tables["dt"];
        if (car_arrange_dt != null && car_arrange_dt.Rows.Count>0)
        {
            // Re-reads the usernames with the same filter as get_oa_inf instead of walking
            // oaUserList.
            string carPopedomList_sql = "select username from userinf_view where forbid='no' and label<6";
            DataTable carPopedomList_dt = connf.GetDataSet(carPopedomList_sql, "dt1").Tables["dt1"];
            if (carPopedomList_dt != null && carPopedomList_dt.Rows.Count > 0)
            {
                for (int i = 0; i < carPopedomList_dt.Rows.Count; i++)
                {
                    string db_username = carPopedomList_dt.Rows[i]["username"].ToString();
                    // The permission is resolved through checkUserPopedom, so it counts when
                    // granted to the user, the user's position or the assistant position, or
                    // through an alias.
                    int can_car_arrange_ppdm = checkUserPopedom(db_username, "00.100537");
                    if (can_car_arrange_ppdm > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            // Uses setRecFunction, so a click first tries the in-app "car_list"
                            // window and falls back to the PC page.
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setRecFunction("car_list", "/mis/car_management/booksource_info.asp", "有新的车辆预约需要您安排。");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setRecFunction("car_list", "/mis/car_management/booksource_info.asp", "有新的车辆预约需要您安排。"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
            }
        }
    }

    //资源预约未安排
    private void nt_res_arrange()
    {
        // The same scheme as nt_car_arrange for resource bookings: any pending booking makes every
        // enabled user with 00.101026 receive the link.
        if (over_interval("T100280") == false)
        {
            return;
        }
        // Resource bookings count when auditing is 1 or 3, not deleted and not confirmed.
        string res_arrange_sql = "select id from mis_source_booking where delable<>1 and (auditing=1 or auditing=3) and confirmed=0";
        DataTable res_arrange_dt = connf.GetDataSet(res_arrange_sql, "dt").Tables["dt"];
        if (res_arrange_dt != null && res_arrange_dt.Rows.Count > 0)
        {
            string resPopedomList_sql = "select username from userinf_view where forbid='no' and label<6";
            DataTable resPopedomList_dt = connf.GetDataSet(resPopedomList_sql, "dt1").Tables["dt1"];
            if (resPopedomList_dt != null && resPopedomList_dt.Rows.Count > 0)
            {
                for (int i = 0; i < resPopedomList_dt.Rows.Count; i++)
                {
                    string db_username = resPopedomList_dt.Rows[i]["username"].ToString();
                    // Each enabled user is checked separately; every check runs its own permission
                    // query.
                    int can_res_arrange_ppdm = checkUserPopedom(db_username, "00.101026");
                    if (can_res_arrange_ppdm > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            // Opens the in-app "resource_info" window when available, otherwise
                            // the PC booking page.
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setRecFunction("resource_info", "/mis/booksource_management/booksource_info.asp", "有新的资源预约需要您安排。");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setRecFunction("resource_info", "/mis/booksource_management/booksource_info.asp", "有新的资源预约需要您安排。"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
            }
        }
    }

    //工作联络单未结案:gzlldqjal
    private void nt_workliaison()
    {
        // over_interval runs before the menu gate here. The interval is stamped even when
        // menu100289 is set and nothing is collected.
        if (over_interval("T100275") == false)
        {
            return;
        }
        // Only while the menu switch is below 1 are the three liaison queries run.
        if (menu100289 < 1)
        {
            //人员-工作联络单-到期结案
            string gzlldqjaSql = "select count(sender) as dbcount,sender from work_liaison where (state='已送达' or state='进行中') and getdate()>next_alert_time group by sender";
            // Counts, per sender, the forms in one of the two listed states whose next_alert_time
            // has passed. Each sender receives their own count.
            DataTable gzlldqja_dt = connf.GetDataSet(gzlldqjaSql, "dt").Tables["dt"];
            if (gzlldqja_dt != null && gzlldqja_dt.Rows.Count > 0)
            {
                for (int i = 0; i < gzlldqja_dt.Rows.Count; i++)
                {
                    string db_username = gzlldqja_dt.Rows[i]["sender"].ToString();
                    // The count is kept as text and inserted straight into the message.
                    string gzlldqja_num = gzlldqja_dt.Rows[i]["dbcount"].ToString();
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/work_liaison_check.aspx", "show_overing=1", "work_liaison_check", "/mis/work_liaison/work_liaison_look.asp?show_overing=1", "有 " + gzlldqja_num + " 条工作联络单需要结案，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/work_liaison_check.aspx", "show_overing=1", "work_liaison_check", "/mis/work_liaison/work_liaison_look.asp?show_overing=1", "有 " + gzlldqja_num + " 条工作联络单需要结案，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }

            //人员-工作联络单-待审核
            string gzlldsSql = "select count(auditor) as dbcount,auditor from work_liaison_audit where audit_state='待审' group by auditor";
            // Counts pending audits (audit_state '待审') per auditor, and each auditor gets their
            // own count.
            DataTable gzllds_dt = connf.GetDataSet(gzlldsSql, "dt2").Tables["dt2"];
            if (gzllds_dt != null && gzllds_dt.Rows.Count > 0)
            {
                for (int i = 0; i < gzllds_dt.Rows.Count; i++)
                {
                    string db_username = gzllds_dt.Rows[i]["auditor"].ToString();
                    string gzllds_num = gzllds_dt.Rows[i]["dbcount"].ToString();
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/work_liaison_check.aspx", "", "work_liaison_check", "/mis/work_liaison/work_liaison_audit.asp", "有 " + gzllds_num + " 份工作联络单需要您审核。");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/work_liaison_check.aspx", "", "work_liaison_check", "/mis/work_liaison/work_liaison_audit.asp", "有 " + gzllds_num + " 份工作联络单需要您审核。"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }

            //人员-工作联络单/工作联络抄送-是否知悉
            string zxSql = "SELECT count(work_readable_user_name) as dbcount,dbo.work_liaison_readable.work_readable_user_name FROM dbo.work_liaison RIGHT OUTER JOIN dbo.work_liaison_readable ON dbo.work_liaison.ID = dbo.work_liaison_readable.send_id WHERE (dbo.work_liaison_readable.readable = 0) AND (dbo.work_liaison.state = N'已送达') group by work_readable_user_name";
            // Counts unread copies (readable=0) of delivered forms per recipient. The RIGHT JOIN
            // is filtered on the form's state, so only copies whose form matches are counted.
            DataTable gzllzx_dt = connf.GetDataSet(zxSql, "dt3").Tables["dt3"];
            if (gzllzx_dt != null && gzllzx_dt.Rows.Count > 0)
            {
                for (int i = 0; i < gzllzx_dt.Rows.Count; i++)
                {
                    string db_username = gzllzx_dt.Rows[i]["work_readable_user_name"].ToString();
                    string gzllzx_num = gzllzx_dt.Rows[i]["dbcount"].ToString();
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        // All three liaison links use the same target page with different query
                        // arguments, so a user may receive up to three separate lines.
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/work_liaison_check.aspx", "readable=0", "work_liaison_check", "/mis/work_liaison/work_liaison_look.asp?readable=0", "有 " + gzllzx_num + " 份工作联络单未查看。");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/work_liaison_check.aspx", "readable=0", "work_liaison_check", "/mis/work_liaison/work_liaison_look.asp?readable=0", "有 " + gzllzx_num + " 份工作联络单未查看。"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //工作计划未查看（按用户统计）
    private void nt_workplan()
    {
        // Here the menu gate comes before over_interval, so while menu100285 is set the interval
        // is neither checked nor stamped.
        if (menu100285 < 1)
        {
            if (over_interval("T100287") == false)
            {
                return;
            }
            // Counts per username the plans with state below 2, readable '0', delflag 0 and a
            // recdate of today or earlier.
            string ntWorkrepSql = "select count(username) as dbcount,username from workrep where  state<2 and readable='0' and delflag=0 and datediff(dd,recdate,getdate())>=0 group by username";
            DataTable ntWorkrep_dt = connf.GetDataSet(ntWorkrepSql, "dt").Tables["dt"];
            if (ntWorkrep_dt != null && ntWorkrep_dt.Rows.Count > 0)
            {
                for (int i = 0; i < ntWorkrep_dt.Rows.Count; i++)
                {
                    string db_username = ntWorkrep_dt.Rows[i]["username"].ToString();
                    string ntWorkrep_num = ntWorkrep_dt.Rows[i]["dbcount"].ToString();
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        // Uses setRecFunction, so a click prefers the in-app "work_plan_list"
                        // window.
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setRecFunction("work_plan_list", "/mis/work_feedback/work_plan.asp", "今日有 " + ntWorkrep_num + " 份新工作计划，请查阅。");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setRecFunction("work_plan_list", "/mis/work_feedback/work_plan.asp", "今日有 " + ntWorkrep_num + " 份新工作计划，请查阅。"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //个人备忘录提醒
    private void nt_memo()
    {
        // Again the menu gate comes first, so while menu100291 is set the memo interval is left
        // untouched.
        if (menu100291 < 1)
        {
            if (over_interval("T100276") == false)
            {
                return;
            }
            // Counts each user's waiting memos (wait_deal=1, memo_type=0) whose ahead_time has
            // arrived and whose delay_time has not passed. The query joins in the user's D100100
            // hold date when present.
            string ntmemoSql = "SELECT count(new_memo.username) as dbcount,new_memo.username,D_value FROM  dbo.new_memo LEFT OUTER JOIN dbo.all_personal_value ON dbo.new_memo.username = dbo.all_personal_value.username and info_code='D100100' where wait_deal=1 and memo_type=0 and datediff(day,ahead_time,getdate())>=0 and datediff(day,delay_time,getdate())<=0 group by new_memo.username,D_value";
            DataTable ntmemo_dt = connf.GetDataSet(ntmemoSql, "dt").Tables["dt"];
            if (ntmemo_dt != null && ntmemo_dt.Rows.Count > 0)
            {
                for (int i = 0; i < ntmemo_dt.Rows.Count; i++)
                {
                    // A user without a D100100 row gets the fixed early date, which is always in
                    // the past, so the memo reminder is due.
                    DateTime md_past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
                    // Appending "CS" to both sides makes this a non-empty test on D_value; only a
                    // non-empty value replaces the default.
                    if (ntmemo_dt.Rows[i]["D_value"].ToString() + "CS" != "CS")
                    {
                        md_past_dt = Convert.ToDateTime(ntmemo_dt.Rows[i]["D_value"].ToString());
                    }
                    string db_username = ntmemo_dt.Rows[i]["username"].ToString();
                    string ntmemo_num = ntmemo_dt.Rows[i]["dbcount"].ToString();
                    //当前时间是否冲破间隔值
                    TimeSpan td = DateTime.Now - md_past_dt;
                    // Reminds once the hold date has arrived. A hold date one day ahead suppresses
                    // the memo reminder until then.
                    if (td.TotalSeconds >= 0)
                    {
                        //众-备忘录-待办
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setRecFunction("memo_list", "/mis/personal_memo/memo_list.asp", "有 " + ntmemo_num + " 份到期待办备忘录。");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setRecFunction("memo_list", "/mis/personal_memo/memo_list.asp", "有 " + ntmemo_num + " 份到期待办备忘录。"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
            }
        }
    }

    //外来单据未领取
    private void nt_outorder()
    {
        // The menu gate comes before over_interval, as in nt_workplan and nt_memo.
        if (menu101015 < 1)
        {
            if (over_interval("T100277") == false)
            {
                return;
            }
            // Counts per receiver the orders with status 0 and order_from 0, ignoring rows with an
            // empty receiver.
            string outOrderSql = "SELECT count(receiver) as dbcount,receiver FROM mis_print_out_order_inf WHERE status=0 and order_from=0 and receiver<> '' group by receiver";
            DataTable outOrder_dt = connf.GetDataSet(outOrderSql, "dt").Tables["dt"];
            if (outOrder_dt != null && outOrder_dt.Rows.Count > 0)
            {
                for (int i = 0; i < outOrder_dt.Rows.Count; i++)
                {
                    string db_username = outOrder_dt.Rows[i]["receiver"].ToString();
                    string outOrder_num = outOrder_dt.Rows[i]["dbcount"].ToString();
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        // The count goes into the text, and the filter arguments match the query
                        // (order_from=0&status=0).
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/out_order_list.aspx", "order_from=0&status=0", "out_order_list", "/mis/order_print/out_order_list.asp", "有 " + outOrder_num + " 份外来单据未领取签收。");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/out_order_list.aspx", "order_from=0&status=0", "out_order_list", "/mis/order_print/out_order_list.asp", "有 " + outOrder_num + " 份外来单据未领取签收。"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //未读通知公告，扫描方式为在待命和信息反馈中心扫描是否有当前用户的通知公告未读完（反馈类型为notice）
    private void nt_notice_meeting_file()
    {
        //与待命中心更新相同的联动
        if (over_interval("T100278") == false)
        {
            return;
        }
        // Produces one row per feedback_user with separate counts for notices, meetings and files.
        // Items qualify when not yet browsed or signed and feedback has not been waived.
        string ntNotice_Sql = "select feedback_user,count(case when sort='notice' then sort else null end)as 'nt',count(case when sort='meeting' then sort else null end)as 'mt',count(case when sort='file' then sort else null end)as 'fl' FROM inf_feedback " +
                    " where (sort='notice' or sort='file' or sort='meeting') and (now_status='仍未浏览' or browsed='未浏览' or browsed='未签收') and (notfeedback<>'yes' or notfeedback is null)" +
                    "group by feedback_user";
        DataTable ntNotice_dt = connf.GetDataSet(ntNotice_Sql, "dt").Tables["dt"];
        if (ntNotice_dt != null && ntNotice_dt.Rows.Count > 0)
        {
            for (int i = 0; i < ntNotice_dt.Rows.Count; i++)
            {
                string db_username = ntNotice_dt.Rows[i]["feedback_user"].ToString();
                // The three counts arrive as text, and the tests below compare them with "0".
                string nt_num = ntNotice_dt.Rows[i]["nt"].ToString();
                string mt_num = ntNotice_dt.Rows[i]["mt"].ToString();
                string fl_num = ntNotice_dt.Rows[i]["fl"].ToString();
                int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                    {
                        return tmpntuser.nt_username == db_username;
                    }
                );
                if (nt_pos > -1)
                {
                    // Each kind adds its own line only when its count is not "0". A user with
                    // unread notices and files but no meetings gets two lines.
                    if (nt_num + "CS" != "0CS")
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/notice_list.aspx", "", "notice_list", "/mis/notice/noticelook.asp", "有 " + nt_num + " 份通知公告未处理。");
                    }
                    if (mt_num + "CS" != "0CS")
                    {
                        // Meeting lines use setRecFunction, which prefers the in-app
                        // "meeting_list" window; notice and file lines use setFunction.
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setRecFunction("meeting_list", "/mis/meeting/meetingsummarylook.asp", "有 " + mt_num + " 份会议通知未处理。");
                    }
                    if (fl_num + "CS" != "0CS")
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/file_mgn_list.aspx", "", "file_mgn_list", "/mis/file_management/file_look.asp?lookfor=yes", "有 " + fl_num + " 份文档未处理。");
                    }
                }
                else
                {
                    // The WHERE clause admits only the three sorts, so each group has at least one
                    // non-zero count and content is never empty when added.
                    string content = "";
                    if (nt_num + "CS" != "0CS")
                    {
                        content = content + setFunction("/mis/app_msg/notice_list.aspx", "", "notice_list", "/mis/notice/noticelook.asp", "有 " + nt_num + " 份通知公告未处理。");
                    }
                    if (mt_num + "CS" != "0CS")
                    {
                        content = content + setRecFunction("meeting_list", "/mis/meeting/meetingsummarylook.asp", "有 " + mt_num + " 份会议通知未处理。");
                    }
                    if (fl_num + "CS" != "0CS")
                    {
                        content = content + setFunction("/mis/app_msg/file_mgn_list.aspx", "", "file_mgn_list", "/mis/file_management/file_look.asp?lookfor=yes", "有 " + fl_num + " 份文档未处理。");
                    }
                    ntUser ntUserInfo = new ntUser(db_username, content);
                    ntUserList.Add(ntUserInfo);
                }
            }
        }
    }

    //以反馈的方法设计新改善提案的提醒，只要今天出现在反馈列表里的
    private void nt_todayovertrue()
    {
        // Collects proposals updated today whose execute_result is '执行中...', '未启动' or null. Every
        // enabled user not yet listed as a reader gets the same link.
        if (over_interval("T100282") == false)
        {
            return;
        }
        // datediff(dd, update_time, getdate())=0 keeps proposals updated at any time today.
        string tmz_overtrue_sql = "select id,readuserid from overtrue_improving where (execute_result='执行中...' or execute_result='未启动' or (execute_result is null)) and datediff(dd,update_time,getdate())=0";
        DataTable dt_overtrue = connf.GetDataSet(tmz_overtrue_sql, "dt").Tables["dt"];
        if (dt_overtrue != null && dt_overtrue.Rows.Count > 0)
        {
            //改善提案
            string nt_overtrue_username = "";
            for (int i = 0; i < dt_overtrue.Rows.Count; i++)
            {
                // Uses the same "(id)(id)" reader format as the notices. A proposal with an empty
                // readuserid adds no one.
                string readuserid = dt_overtrue.Rows[i]["readuserid"].ToString();
                if (readuserid != "")
                {
                    // The same parsing as in nt_todaynotice: "(3)(8)" becomes "3,8" after the
                    // parentheses are stripped and ")(" is replaced.
                    if (Common.Left(readuserid, 1) == "(")
                    {
                        readuserid = Common.Right(readuserid, readuserid.Length - 1);
                    }
                    if (Common.Right(readuserid, 1) == ")")
                    {
                        readuserid = Common.Left(readuserid, readuserid.Length - 1);
                    }
                    readuserid = readuserid.Replace(")(", ",");
                    string[] array = readuserid.Split(',');
                    tmpoaUserList.Clear();
                    // Fresh copy per proposal, so readers removed for one proposal are back for
                    // the next.
                    tmpoaUserList = new List<oaUser>(oaUserList.ToArray());
                    for (int k = 0; k < array.Length; k++)
                    {
                        string tmp_userid = array[k];
                        int tmp_rmvIndex = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                            {
                                return tmpoauser.usernameId == tmp_userid;
                            }
                        );
                        if (tmp_rmvIndex > -1)
                        {
                            tmpoaUserList.RemoveAt(tmp_rmvIndex);
                        }
                    }
                    if (tmpoaUserList.Count > 0)
                    {
                        for (int t = 0; t < tmpoaUserList.Count; t++)
                        {
                            // Unread users from all of today's proposals pile up in one string,
                            // which is de-duplicated after the loop.
                            nt_overtrue_username = nt_overtrue_username + "," + tmpoaUserList[t].username;
                        }
                        if (Common.Left(nt_overtrue_username + "CS", 1) == ",")
                        {
                            nt_overtrue_username = Common.Right(nt_overtrue_username, nt_overtrue_username.Length - 1);
                        }
                    }
                }
            }
            //排除重复，发送站内信提示
            if (nt_overtrue_username != "")
            {
                // Distinct removes users who missed several proposals, so each user gets one link.
                nt_overtrue_username = string.Join(",", nt_overtrue_username.Split(',').Distinct().ToArray());
            }
            string[] arr_nt_overtrue_username = new string[0];
            if (nt_overtrue_username != "")
            {
                arr_nt_overtrue_username = nt_overtrue_username.Split(',');
            }
            for (int j = 0; j < arr_nt_overtrue_username.Length; j++)
            {
                string db_username = arr_nt_overtrue_username[j];
                int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                    {
                        return tmpntuser.nt_username == db_username;
                    }
                );
                if (nt_pos > -1)
                {
                    // setRecFunction tries the in-app "overtrue_list" window first.
                    ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setRecFunction("overtrue_list", "/mis/meeting/meetingsummarylook.asp", "今日有新的改善提案，请查阅。");
                }
                else
                {
                    ntUser ntUserInfo = new ntUser(db_username, setRecFunction("overtrue_list", "/mis/meeting/meetingsummarylook.asp", "今日有新的改善提案，请查阅。"));
                    ntUserList.Add(ntUserInfo);
                }
            }
        }
    }

    //工作流未审批
    private void nt_workflowaudit()
    {
        if (over_interval("T100292") == false)
        {
            return;
        }

        //工作流未审批
        string ntWorkflowSql = "SELECT mis_workflow_step.audit_username,count(audit_username) as dbcount FROM mis_workflow_forms_list RIGHT OUTER JOIN mis_workflow_step ON mis_workflow_forms_list.flow_order_id = mis_workflow_step.flow_order_id where apply_state=0 and audit_state=0 and datediff(hour,next_alert_time,getdate())>=0 group by audit_username";
        // Counts pending steps per audit_username where both apply_state and audit_state are 0 and
        // next_alert_time falls in the current hour or earlier. Datediff counts hour boundaries,
        // so at 10:05 a step with next_alert_time 10:50 already counts.
        DataTable ntWorkflow_dt = connf.GetDataSet(ntWorkflowSql, "dt").Tables["dt"];
        if (ntWorkflow_dt != null && ntWorkflow_dt.Rows.Count > 0)
        {
            for (int i = 0; i < ntWorkflow_dt.Rows.Count; i++)
            {
                string ntWorkflow_num = ntWorkflow_dt.Rows[i]["dbcount"].ToString();
                string db_username = ntWorkflow_dt.Rows[i]["audit_username"].ToString();
                // Removes at most one comma at each end: ",u1," becomes "u1". A value naming
                // several users stays a single key and matches no single user.
                if (Common.Left(db_username, 1) == ",")
                {
                    db_username = Common.Right(db_username, db_username.Length - 1);
                }
                if (Common.Right(db_username, 1) == ",")
                {
                    db_username = Common.Left(db_username, db_username.Length - 1);
                }
                int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                    {
                        return tmpntuser.nt_username == db_username;
                    }
                );
                if (nt_pos > -1)
                {
                    // The text carries this user's own count of steps awaiting approval.
                    ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/workflow_check.aspx", "", "workflow_check", "/mis/workflow_management/workflow_list.asp", "有 " + ntWorkflow_num + " 条需审批的新工作流，请跟进！");
                }
                else
                {
                    ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/workflow_check.aspx", "", "workflow_check", "/mis/workflow_management/workflow_list.asp", "有 " + ntWorkflow_num + " 条需审批的新工作流，请跟进！"));
                    ntUserList.Add(ntUserInfo);
                }
            }
        }
    }

    //合同到期提醒
    private void nt_contract()
    {
        // Runs two independent reminders with the same two-group scheme: contract expiry (D100038
        // hold dates) and payment due (D100290 hold dates). Both use the same contract
        // permissions.
        if (over_interval("T100283") == false)
        {
            return;
        }
        // The starting value is replaced by each personal row's date before use.
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        int num_baojing = 0;
        tmpoaUserList.Clear();
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray());//拷贝一份临时的用户列表

        //到期提醒
        string sql1 = "SELECT id FROM mis_contract WHERE datediff(day,advance_alert_date,getdate())>=0 and invalid_pop_alert=1";
        // Counts contracts whose advance_alert_date is today or earlier and whose
        // invalid_pop_alert is 1.
        DataTable dt_baojing = connf.GetDataSet(sql1, "dt3").Tables["dt3"];
        if (dt_baojing != null && dt_baojing.Rows.Count > 0)
        {
            num_baojing = dt_baojing.Rows.Count;
        }
        // D100038 rows are per-user hold dates for the expiry reminder.
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100038'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                if (t.TotalSeconds >= 0 && num_baojing > 0)
                {
                    // Two permission ids are checked: 00.100741 and 18.100979, each resolved with
                    // its aliases.
                    int ppdm_htcode = 100741;
                    int fpppdm_htcode = 100979;
                    int can_deal_htpopedom = checkUserPopedom(db_username, "00." + ppdm_htcode.ToString());
                    int can_deal_fphtpopedom = checkUserPopedom(db_username, "18." + fpppdm_htcode.ToString());
                    // && binds tighter than ||, so this reads (menu100308 < 1 and 00.100741
                    // granted) or 18.100979 granted. With menu100308 = 1, a user holding only
                    // 00.100741 is skipped, while a user holding 18.100979 still qualifies.
                    if (menu100308 < 1 && can_deal_htpopedom > 0 || can_deal_fphtpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/contract_company_list.aspx", "invalid_pop_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_baojing + " 份设置到期报警的合同，请跟进！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/contract_company_list.aspx", "invalid_pop_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_baojing + " 份设置到期报警的合同，请跟进！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Users with an expiry hold row are removed so that the second loop reaches only
                // users without one.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // Users without a D100038 row are reminded whenever any contract qualifies and the
        // permission test passes.
        if (num_baojing > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_htcode = 100741;
                int fpppdm_htcode = 100979;
                int can_deal_htpopedom = checkUserPopedom(db_username, "00." + ppdm_htcode.ToString());
                int can_deal_fphtpopedom = checkUserPopedom(db_username, "18." + fpppdm_htcode.ToString());
                // The same precedence as above: the menu switch restricts only the 00.100741 half
                // of the test.
                if (menu100308 < 1 && can_deal_htpopedom > 0 || can_deal_fphtpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/contract_company_list.aspx", "invalid_pop_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_baojing + " 份设置到期报警的合同，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/contract_company_list.aspx", "invalid_pop_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?invalid_pop_alert=1&lookfor=yes", "有 " + num_baojing + " 份设置到期报警的合同，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }

        //收付款到期提醒
        DateTime Pay_past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        // The payment block uses its own count and hold dates. The scratch list is copied afresh,
        // so removals from the expiry block do not carry over.
        int num_paybaojing = 0;
        tmpoaUserList.Clear();
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray());//拷贝一份临时的用户列表

        // Counts contracts whose advance_pay_alert_date has arrived and whose pay_alert is 1.
        string Pay_sql1 = "SELECT id FROM mis_contract WHERE datediff(day,advance_pay_alert_date,getdate())>=0 and pay_alert=1";
        DataTable Pay_dt_baojing = connf.GetDataSet(Pay_sql1, "dt4").Tables["dt4"];
        if (Pay_dt_baojing != null && Pay_dt_baojing.Rows.Count > 0)
        {
            num_paybaojing = Pay_dt_baojing.Rows.Count;
        }

        // D100290 rows are per-user hold dates for the payment reminder only.
        string Pay_sql = "SELECT * FROM all_personal_value WHERE info_code='D100290'";
        DataTable Pay_dt = connf.GetDataSet(Pay_sql, "dt2").Tables["dt2"];
        if (Pay_dt != null && Pay_dt.Rows.Count > 0)
        {
            for (int i = 0; i < Pay_dt.Rows.Count; i++)
            {
                Pay_past_dt = Convert.ToDateTime(Pay_dt.Rows[i]["D_value"].ToString());
                string db_username = Pay_dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - Pay_past_dt;
                // Reminds only when the payment hold date has arrived and at least one payment is
                // due.
                if (t.TotalSeconds >= 0 && num_paybaojing > 0)
                {
                    int ppdm_htcode = 100741;
                    int fpppdm_htcode = 100979;
                    int can_deal_htpopedom = checkUserPopedom(db_username, "00." + ppdm_htcode.ToString());
                    int can_deal_fphtpopedom = checkUserPopedom(db_username, "18." + fpppdm_htcode.ToString());
                    // The permission test is the same as in the expiry block, with the same
                    // precedence.
                    if (menu100308 < 1 && can_deal_htpopedom > 0 || can_deal_fphtpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/contract_company_list.aspx", "pay_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?pay_alert=1&lookfor=yes", "有 " + num_paybaojing + " 份合同的收付款即将到期，请跟进！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/contract_company_list.aspx", "pay_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?pay_alert=1&lookfor=yes", "有 " + num_paybaojing + " 份合同的收付款即将到期，请跟进！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Users with a D100290 row leave the scratch list, whether or not they were
                // reminded.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // The payment reminder for users who have no D100290 row.
        if (num_paybaojing > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_htcode = 100741;
                int fpppdm_htcode = 100979;
                int can_deal_htpopedom = checkUserPopedom(db_username, "00." + ppdm_htcode.ToString());
                int can_deal_fphtpopedom = checkUserPopedom(db_username, "18." + fpppdm_htcode.ToString());
                if (menu100308 < 1 && can_deal_htpopedom > 0 || can_deal_fphtpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/contract_company_list.aspx", "pay_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?pay_alert=1&lookfor=yes", "有 " + num_paybaojing + " 份合同的收付款即将到期，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/contract_company_list.aspx", "pay_alert=1&lookfor=yes", "contract_company_list", "/mis/contract/contract_look.asp?pay_alert=1&lookfor=yes", "有 " + num_paybaojing + " 份合同的收付款即将到期，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //ERP技术文档到期提醒
    private void nt_erpdoc()
    {
        if (over_interval("T100284") == false)
        {
            return;
        }
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        int num_baojing = 0;
        tmpoaUserList.Clear();
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray());//拷贝一份临时的用户列表
        string sql1 = "SELECT id FROM scm_audit_file WHERE datediff(day,advance_alert_date,getdate())>=0 and invalid_pop_alert=1";
        DataTable dt_baojing = connf.GetDataSet(sql1, "dt3").Tables["dt3"];
        if (dt_baojing != null && dt_baojing.Rows.Count > 0)
        {
            num_baojing = dt_baojing.Rows.Count;
        }
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100032'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                if (t.TotalSeconds >= 0 && num_baojing > 0)
                {
                    int ppdm_htcode = 101046;
                    int can_deal_htpopedom = checkUserPopedom(db_username, "05." + ppdm_htcode.ToString());
                    if (menu100277 < 1 && can_deal_htpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                        );
                            if (nt_pos > -1)
                            {
                                ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + "<br><a href=\"/mis/mrp/audit_file_list.asp?file_status=1&show_invlid_alert=1&show_invlid_days=1\" target=\"_blank\">有 " + num_baojing + " 份设置到期报警的ERP技术文档，请跟进！</a>";
                            }
                            else
                            {
                                ntUser ntUserInfo = new ntUser(db_username, "<br><a href=\"/mis/mrp/audit_file_list.asp?file_status=1&show_invlid_alert=1&show_invlid_days=1\" target=\"_blank\">有 " + num_baojing + " 份设置到期报警的ERP技术文档，请跟进！</a>");
                                ntUserList.Add(ntUserInfo);
                            }
                    }
                }
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        if (num_baojing > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_htcode = 101046;
                int can_deal_htpopedom = checkUserPopedom(db_username, "05." + ppdm_htcode.ToString());
                if (menu100277 < 1 && can_deal_htpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + "<br><a href=\"/mis/mrp/audit_file_list.asp?file_status=1&show_invlid_alert=1&show_invlid_days=1\" target=\"_blank\">有 " + num_baojing + " 份设置到期报警的ERP技术文档，请跟进！</a>";
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, "<br><a href=\"/mis/mrp/audit_file_list.asp?file_status=1&show_invlid_alert=1&show_invlid_days=1\" target=\"_blank\">有 " + num_baojing + " 份设置到期报警的ERP技术文档，请跟进！</a>");
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //员工合同到期提醒
    private void nt_workercontract()
    {
        // Counts employee contracts ending soon and applies the two-group scheme, with D100031
        // hold dates and permission 02.101078.
        if (over_interval("T100285") == false)
        {
            return;
        }
        // The reminder window in days defaults to "1" and is replaced by info_content_2 of setting
        // 100121 when that row exists.
        string contractalert = "1";
        string sql2 = "select info_content_2 from all_around_information where interid=100121";
        DataTable dt2 = connf.GetDataSet(sql2, "dt2").Tables["dt2"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            contractalert = dt2.Rows[0]["info_content_2"].ToString();
        }
        int workercontract_Num = 0;
        tmpoaUserList.Clear();
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray()); //拷贝一份临时的用户列表
        // A contract counts when its end is more than 0 and at most contractalert days away, and
        // alert_sort is non-zero. With contractalert 30, a contract ending today is excluded,
        // while one ending tomorrow through 30 days ahead is included.
        string sql3 = "select id from hr_emp_contract_inf where datediff(day,'" + DateTime.Now.ToString() + "',contract_end_time)>0 and datediff(day,'" + DateTime.Now.ToString() + "',contract_end_time)<='" + contractalert + "' and alert_sort<>0";
        DataTable dt3 = connf.GetDataSet(sql3, "dt3").Tables["dt3"];
        if (dt3 != null && dt3.Rows.Count > 0)
        {
            workercontract_Num = dt3.Rows.Count;
        }
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        // D100031 rows are per-user hold dates for this reminder.
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100031'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                if (t.TotalSeconds >= 0 && workercontract_Num > 0)
                {
                    int ppdm_htcode = 101078;
                    // 02.101078 is resolved with its alias chain from getPopedomFieldSql.
                    int can_deal_htpopedom = checkUserPopedom(db_username, "02." + ppdm_htcode.ToString());
                    if (can_deal_htpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/contract_worker_list.aspx", "lookfor=yes", "contract_worker_list", "/mis/hr/emp_contract_list.asp?lookfor=yes", "有 " + workercontract_Num + " 份员工合同即将到期，请跟进！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/contract_worker_list.aspx", "lookfor=yes", "contract_worker_list", "/mis/hr/emp_contract_list.asp?lookfor=yes", "有 " + workercontract_Num + " 份员工合同即将到期，请跟进！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Users with a D100031 row leave the scratch list, so the loop below skips them.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // Enabled users without a D100031 row get the reminder whenever any contract qualifies and
        // they hold the permission.
        if (workercontract_Num > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_htcode = 101078;
                int can_deal_htpopedom = checkUserPopedom(db_username, "02." + ppdm_htcode.ToString());
                if (can_deal_htpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/contract_worker_list.aspx", "lookfor=yes", "contract_worker_list", "/mis/hr/emp_contract_list.asp?lookfor=yes", "有 " + workercontract_Num + " 份员工合同即将到期，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/contract_worker_list.aspx", "lookfor=yes", "contract_worker_list", "/mis/hr/emp_contract_list.asp?lookfor=yes", "有 " + workercontract_Num + " 份员工合同即将到期，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //员工生日提醒
    private void nt_workerbirthday()
    {
        // Counts employees with birthdays in the coming window and applies the two-group scheme,
        // with D100030 hold dates and permission 02.101079.
        if (over_interval("T100286") == false)
        {
            return;
        }
        // The window in days defaults to "1" and comes from info_content_2 of setting 100122 when
        // that row exists.
        string birthday_alert = "1";
        string sql2 = "select info_content_2 from all_around_information where interid=100122";
        DataTable dt2 = connf.GetDataSet(sql2, "dt2").Tables["dt2"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            birthday_alert = dt2.Rows[0]["info_content_2"].ToString();
        }
        int workerbirthday_Num = 0;
        tmpoaUserList.Clear();
        tmpoaUserList = new List<oaUser>(oaUserList.ToArray()); //拷贝一份临时的用户列表
        // Moves each birth date into the current year by adding the year difference, then keeps
        // those 0 to birthday_alert days ahead, today included. Only this year's date is tested,
        // and the two listed department codes are excluded.
        string sql3 = "select id from hr_emp_main_inf_view where not (dept_all_code='99_100001' or dept_all_code='98_100000') and datediff(day,'" + DateTime.Now.ToString() + "',dateadd(year,year(getdate())-year(emp_birth_day),emp_birth_day))>=0 and datediff(day,'" + DateTime.Now.ToString() + "',dateadd(year,year(getdate())-year(emp_birth_day),emp_birth_day))<='" + birthday_alert + "' and alert_sort<>0";
        DataTable dt3 = connf.GetDataSet(sql3, "dt3").Tables["dt3"];
        if (dt3 != null && dt3.Rows.Count > 0)
        {
            workerbirthday_Num = dt3.Rows.Count;
        }
        DateTime past_dt = Convert.ToDateTime("2010-1-1 12:00:00");
        // D100030 rows are per-user hold dates for the birthday reminder.
        string sql = "SELECT * FROM all_personal_value WHERE info_code='D100030'";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                past_dt = Convert.ToDateTime(dt.Rows[i]["D_value"].ToString());
                string db_username = dt.Rows[i]["username"].ToString();
                TimeSpan t = DateTime.Now - past_dt;
                if (t.TotalSeconds >= 0 && workerbirthday_Num > 0)
                {
                    int ppdm_htcode = 101079;
                    int can_deal_htpopedom = checkUserPopedom(db_username, "02." + ppdm_htcode.ToString());
                    if (can_deal_htpopedom > 0)
                    {
                        int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                            {
                                return tmpntuser.nt_username == db_username;
                            }
                        );
                        if (nt_pos > -1)
                        {
                            // The same window value is passed to the target pages as date_left, so
                            // the linked list shows the same set that was counted.
                            ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/worker_birthday_list.aspx", "date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "worker_birthday_list", "/mis/hr/hr_sim_info_view.asp?date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "有 " + workerbirthday_Num + " 位员工即将生日！");
                        }
                        else
                        {
                            ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/worker_birthday_list.aspx", "date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "worker_birthday_list", "/mis/hr/hr_sim_info_view.asp?date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "有 " + workerbirthday_Num + " 位员工即将生日！"));
                            ntUserList.Add(ntUserInfo);
                        }
                    }
                }
                // Users with a D100030 row leave the scratch list whether or not they were
                // reminded.
                int tmpoauser_pos = tmpoaUserList.FindIndex(delegate(oaUser tmpoauser)
                    {
                        return tmpoauser.username == db_username;
                    }
                );
                if (tmpoauser_pos > -1)
                {
                    tmpoaUserList.RemoveAt(tmpoauser_pos);
                }
            }
        }
        // Enabled users without a hold row get the birthday reminder when any birthday qualifies
        // and they hold the permission.
        if (workerbirthday_Num > 0)
        {
            for (int i = 0; i < tmpoaUserList.Count; i++)
            {
                string db_username = tmpoaUserList[i].username;
                int ppdm_htcode = 101079;
                int can_deal_htpopedom = checkUserPopedom(db_username, "02." + ppdm_htcode.ToString());
                if (can_deal_htpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/worker_birthday_list.aspx", "date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "worker_birthday_list", "/mis/hr/hr_sim_info_view.asp?date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "有 " + workerbirthday_Num + " 位员工即将生日！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/worker_birthday_list.aspx", "date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "worker_birthday_list", "/mis/hr/hr_sim_info_view.asp?date_left=" + birthday_alert + "&lookfor=yes&birthday_left=yes&alert_sort=1", "有 " + workerbirthday_Num + " 位员工即将生日！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //待审核员工录入信息****269
    private void nt_userinfoaudit()
    {
        // When any self-entered employee record awaits review, every enabled user holding
        // 02.101646 gets a line with the total count. This collector has no per-user hold date.
        if (over_interval("T100288") == false)
        {
            return;
        }
        // orderstat=0 marks the records awaiting review, and the row count becomes the number
        // shown.
        string sql = "SELECT id FROM hr_emp_inf_self where orderstat=0";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < oaUserList.Count; i++)
            {
                string db_username = oaUserList[i].username;
                int ppdm_usercode = 101646;
                // Each user in oaUserList is checked separately, and the permission may come from
                // the user, a position or an alias.
                int can_deal_userpopedom = checkUserPopedom(db_username, "02." + ppdm_usercode.ToString());
                if (can_deal_userpopedom > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                    {
                        return tmpntuser.nt_username == db_username;
                    }
                    );
                    if (nt_pos > -1)
                    {
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("/mis/app_msg/worker_info_audit_list.aspx", "orderstat=0&lookfor=yes", "worker_info_audit_list", "/mis/hr/emp_inf_person_list.asp?orderstat=0&lookfor=yes", "有 " + dt.Rows.Count + " 位员工录入信息待审核，请跟进！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("/mis/app_msg/worker_info_audit_list.aspx", "orderstat=0&lookfor=yes", "worker_info_audit_list", "/mis/hr/emp_inf_person_list.asp?orderstat=0&lookfor=yes", "有 " + dt.Rows.Count + " 位员工录入信息待审核，请跟进！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //新邮件
    private void nt_email()
    {
        // Counts messages per mail account and adds a line for each account with at least one.
        if (over_interval("T100289") == false)
        {
            return;
        }
        // Counts, per account username, the messages in the folder named INBOX whose flag value is
        // one of the four listed.
        string sql = "SELECT hm_accounts.accountusername, COUNT(hm_messages.messageid) AS messagenum FROM hm_imapfolders INNER JOIN hm_accounts ON hm_imapfolders.folderaccountid = hm_accounts.accountid LEFT OUTER JOIN hm_messages ON hm_imapfolders.folderid = hm_messages.messagefolderid WHERE (hm_imapfolders.foldername = 'INBOX') AND  (hm_accounts.accountid > 0) AND (hm_imapfolders.folderid > 0) AND (hm_messages.messageflags = '32' OR hm_messages.messageflags = '64' OR hm_messages.messageflags = '0' OR hm_messages.messageflags = '96') GROUP BY hm_accounts.accountusername";
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string db_username = dt.Rows[i]["accountusername"].ToString();
                // The count must parse as an integer. Accounts with a count of 0 are skipped
                // below.
                int mail_num = int.Parse(dt.Rows[i]["messagenum"].ToString());
                if (mail_num > 0)
                {
                    int nt_pos = ntUserList.FindIndex(delegate(ntUser tmpntuser)
                        {
                            return tmpntuser.nt_username == db_username;
                        }
                    );
                    if (nt_pos > -1)
                    {
                        // The pagename "email" makes setFunction build the notopen() variant of
                        // the click handler.
                        ntUserList[nt_pos].nt_content = ntUserList[nt_pos].nt_content + setFunction("", "", "email", "/mis/oa2mail.asp", "有 " + mail_num + " 封新邮件，请查收！");
                    }
                    else
                    {
                        ntUser ntUserInfo = new ntUser(db_username, setFunction("", "", "email", "/mis/oa2mail.asp", "有 " + mail_num + " 封新邮件，请查收！"));
                        ntUserList.Add(ntUserInfo);
                    }
                }
            }
        }
    }

    //只获取一些时常用的Menu权限（判断打开窗口是否需要选用权限提示框）
    private void getMenuPopedom()
    {
        // Lists the six menu ids whose switches feed the menuNNN fields.
        string ynInterid = "01.100289" +
                                    ",01.100291" +
                                    ",01.101015" +
                                    ",01.100308" +
                                    ",01.100277"+
                                    ",01.100285";
        // Turns the comma list into an OR chain. Wrapped in the quotes below, it reads
        // Y_InterID='01.100289' or Y_InterID='01.100291' and so on for all six ids.
        string tmpynInterid = ynInterid.Replace(",", "' or Y_InterID='");
        string ppdm_sql = "select y_using,Y_InterID from popedom_table where Y_InterID='" + tmpynInterid + "'";
        DataTable dt_ppdm = connf.GetDataSet(ppdm_sql, "dt").Tables["dt"];
        if (dt_ppdm != null && dt_ppdm.Rows.Count > 0)
        {
            for (int i = 0; i < dt_ppdm.Rows.Count; i++)
            {
                // Each returned row sets only the field for its own id; rows for other ids fall
                // through the switch.
                switch (dt_ppdm.Rows[i]["Y_InterID"].ToString())
                {
                    case "01.100289":
                        // Only positive values are stored, so a field stays 0 when y_using is 0 or
                        // negative, and its gated collector runs. y_using must parse as an
                        // integer.
                        if (int.Parse(dt_ppdm.Rows[i]["y_using"].ToString()) > 0)
                        {
                            menu100289 = int.Parse(dt_ppdm.Rows[i]["y_using"].ToString());
                        }
                        break;
                    case "01.100291":
                        if (int.Parse(dt_ppdm.Rows[i]["y_using"].ToString()) > 0)
                        {
                            menu100291 = int.Parse(dt_ppdm.Rows[i]["y_using"].ToString());
                        }
                        break;
                    case "01.101015":
                        if (int.Parse(dt_ppdm.Rows[i]["y_using"].ToString()) > 0)
                        {
                            menu101015 = int.Parse(dt_ppdm.Rows[i]["y_using"].ToString());
                        }
                        break;
                    case "01.100308":
                        if (int.Parse(dt_ppdm.Rows[i]["y_using"].ToString()) > 0)
                        {
                            menu100308 = int.Parse(dt_ppdm.Rows[i]["y_using"].ToString());
                        }
                        break;
                    case "01.100277":
                        if (int.Parse(dt_ppdm.Rows[i]["y_using"].ToString()) > 0)
                        {
                            menu100277 = int.Parse(dt_ppdm.Rows[i]["y_using"].ToString());
                        }
                        break;
                    case "01.100285":
                        if (int.Parse(dt_ppdm.Rows[i]["y_using"].ToString()) > 0)
                        {
                            menu100285 = int.Parse(dt_ppdm.Rows[i]["y_using"].ToString());
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the highest popedom value among popedom_user rows that match the user's name,
    /// primary position or assistant position for the given permission id or its aliases. It
    /// returns 0 when nothing matches, and callers treat any value above 0 as permission.
    /// </summary>
    protected int checkUserPopedom(string username,string popedom_id)
    {
        string username_cookies = username;
        int popedom = 0;
        int posInnerId = 0;
        int assPosInnerId = 0;
        // Finds the user in oaUserList. For a name that is not there, both position ids stay 0,
        // and only rows for the name itself or for position 0 can match.
        int tmpoauser_pos = oaUserList.FindIndex(delegate(oaUser tmpoauser)
            {
                return tmpoauser.username == username_cookies;
            }
        );
        if (tmpoauser_pos > -1)
        {
            // The primary position id must convert to an integer.
            posInnerId = Convert.ToInt32(oaUserList[tmpoauser_pos].userPositionInnerId);
            if (oaUserList[tmpoauser_pos].userAssistPositionInnerId + "CS" == "CS")
            {
                // An empty assistant position is replaced by 999999 instead of being converted.
                assPosInnerId = 999999;
            }
            else
            {
                assPosInnerId = Convert.ToInt32(oaUserList[tmpoauser_pos].userAssistPositionInnerId);
            }
        }
        // When getPopedomFieldSql prepared a chain for this id, the chain replaces the id, so the
        // query below also matches the alias ids.
        int tmpverifySql_pos = ppdmApSqlList.FindIndex(delegate(popedomAppendSql tmpSql)
            {
                return tmpSql.popedomId == popedom_id;
            }
        );
        if (tmpverifySql_pos > -1)
        {
            popedom_id = ppdmApSqlList[tmpverifySql_pos].appendSql;
        }
        // Single quotes in the username are doubled before it is placed in the query. The
        // permission text goes between the quotes unchanged, which is how an alias chain expands
        // into OR terms.
        string popdom_sql = "select popedom from popedom_user where (username='" + (username_cookies + "").Replace("'", "''") + "' or position_inner_id='" + posInnerId + "' or position_inner_id='" + assPosInnerId + "') and (Y_InterID='" + popedom_id + "')";
        DataTable dt_popdom = connf.GetDataSet(popdom_sql, "dt").Tables["dt"];
        if (dt_popdom != null && dt_popdom.Rows.Count > 0)
        {
            // Takes the maximum over all matching rows: rows with 1 and 3 give 3. Each value must
            // convert to an integer.
            popedom = 0;
            for (int i = 0; i < dt_popdom.Rows.Count; i++)
            {
                int insideppm = Convert.ToInt32(dt_popdom.Rows[i]["popedom"].ToString());
                if (insideppm > popedom)
                {
                    popedom = insideppm;
                }
            }
        }
        return popedom;
    }

    //获取公司域名
    private void getCompanydomain()
    {
        // Reads the mail domains; only the first row is used.
        string mail_count = "SELECT domainname FROM hm_domains";
        // Uses a separate connection object of its own rather than connf.
        DbConn connc = new DbConn();
        DataSet ds_mail = connc.GetDataSet(mail_count, "datatb");
        System.Data.DataTable this_dt = ds_mail.Tables["datatb"];
        if (this_dt != null && this_dt.Rows.Count > 0)
        {
            // With several domain rows, only the first is kept, in whatever order the query
            // returns them.
            company_domain = this_dt.Rows[0]["domainname"].ToString();
        }
    }

    //设置轮询里点击之后跳转页面和执行的方法(无兼容信息中心时)
    private string setFunction(string url, string args, string pagename, string pcurl, string txt)
    {
        // The default click handler calls open_pc_web with the PC page and the anchor's id, and
        // the empty catch swallows any script error. The url and args parameters do not appear in
        // the returned markup.
        string openFuncstr = "try{open_pc_web('" + pcurl + "',this.id);}catch(e){}";
        // Appending "CS" to both sides makes this an exact test for the pagename "email". Only
        // mail links use notopen() first and fall back to the PC page when that throws.
        if (pagename + "CS" == "emailCS")
        {
            openFuncstr = "try{notopen();}catch(e){open_pc_web('" + pcurl + "',this.id);}";
        }
        // Each fragment starts with <br> so that fragments stack as lines. The anchor id joins the
        // formatted current time with pagename and is handed to open_pc_web as this.id.
        string nt_string = "<br><a href=\"javascript:void(0);\" id=\"" + DateTime.Now.ToString("yyyyMMddhhMMss") + pagename + "\" onclick=\"" + openFuncstr + "\" style=\"text-decoration:none;\">" + txt + "</a>";
        return nt_string;
    }

    //设置轮询里点击之后跳转页面和执行的方法(有信息中心时)
    private string setRecFunction(string pagename, string pcurl, string txt)
    {
        // Prefers the in-app window named by pagename and falls back to the PC page when
        // open_inapp_win throws. This is the variant used for car, resource, plan, memo, meeting
        // and proposal links.
        string openFuncstr = "try{open_inapp_win('" + pagename + "');}catch(e){open_pc_web('" + pcurl + "',this.id);}";
        // The mail special case is handled the same way as in setFunction, although none of the
        // shown callers pass "email" here.
        if (pagename + "CS" == "emailCS")
        {
            openFuncstr = "try{notopen();}catch(e){open_pc_web('" + pcurl + "',this.id);}";
        }
        // The markup is the same as setFunction's: a line break, then an anchor whose id is the
        // time string plus pagename.
        string nt_string = "<br><a href=\"javascript:void(0);\" id=\"" + DateTime.Now.ToString("yyyyMMddhhMMss") + pagename + "\" onclick=\"" + openFuncstr + "\" style=\"text-decoration:none;\">" + txt + "</a>";
        return nt_string;
    }

    //查询权限定义为“仅限本人”和“仅限本职位”权限的组合自定义sql
    private void getPopedomFieldSql()
    {
        //需要列表返回一些权限，会有一些“仅限本人”和“仅限本职位”
        string ppdm_ids = "02.100903" +
                            ",00.100175" +
                            ",00.100537" +
                            ",00.101026" +
                            ",00.100741" +
                            ",18.100979" +
                            ",05.101046" +
                            ",02.101078" +
                            ",02.101079" +
                            ",02.101646";
        // Ten ids are prepared, one for each permission the collectors check through
        // checkUserPopedom.
        string tmp_02_100903 = "";
        string tmp_00_100175 = "";
        string tmp_00_100537 = "";
        string tmp_00_101026 = "";
        string tmp_00_100741 = "";
        string tmp_18_100979 = "";
        string tmp_05_101046 = "";
        string tmp_02_101078 = "";
        string tmp_02_101079 = "";
        string tmp_02_101646 = "";
        // Each chain starts with its own id, so the original id still matches after aliases are
        // appended.
        tmp_02_100903 = "02.100903";
        tmp_00_100175 = "00.100175";
        tmp_00_100537 = "00.100537";
        tmp_00_101026 = "00.101026";
        tmp_00_100741 = "00.100741";
        tmp_18_100979 = "18.100979";
        tmp_05_101046 = "05.101046";
        tmp_02_101078 = "02.101078";
        tmp_02_101079 = "02.101079";
        tmp_02_101646 = "02.101646";
        
        // Builds S_InterID='02.100903' or S_InterID='00.100175' and so on, to fetch every
        // popedom_table row whose S_InterID is one of the ten ids.
        string tmppp_ids = ppdm_ids.Replace(",", "' or S_InterID='");
        string ppdm_ap_sql = "select Y_InterID,S_InterID from popedom_table where S_InterID='" + tmppp_ids + "'";
        DataTable dt_ppdm_ap = connf.GetDataSet(ppdm_ap_sql, "dt").Tables["dt"];
        if (dt_ppdm_ap != null && dt_ppdm_ap.Rows.Count > 0)
        {
            for (int i = 0; i < dt_ppdm_ap.Rows.Count; i++)
            {
                // Each row's Y_InterID is appended to the chain of the id named in its S_InterID.
                // Rows for other ids are ignored.
                switch (dt_ppdm_ap.Rows[i]["S_InterID"].ToString())
                {
                    case "02.100903":
                        // With two rows Y1 and Y2 for this id, the chain becomes 02.100903' or
                        // Y_InterID='Y1' or Y_InterID='Y2, ready to sit inside checkUserPopedom's
                        // quotes.
                        tmp_02_100903 = tmp_02_100903 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "00.100175":
                        tmp_00_100175 = tmp_00_100175 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "00.100537":
                        tmp_00_100537 = tmp_00_100537 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "00.101026":
                        tmp_00_101026 = tmp_00_101026 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "00.100741":
                        tmp_00_100741 = tmp_00_100741 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break; 
                    case "18.100979":
                        tmp_18_100979 = tmp_18_100979 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "05.101046":
                        tmp_05_101046 = tmp_05_101046 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "02.101078":
                        tmp_02_101078 = tmp_02_101078 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "02.101079":
                        tmp_02_101079 = tmp_02_101079 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                    case "02.101646":
                        tmp_02_101646 = tmp_02_101646 + "' or Y_InterID='" + dt_ppdm_ap.Rows[i]["Y_InterID"].ToString();
                        break;
                }
            }
            // All ten entries are added only when the query returned at least one row, and an id
            // with no alias rows gets a chain equal to itself. With no rows at all the list stays
            // empty, and checkUserPopedom queries the plain ids.
            ppdmApSqlList.Add(new popedomAppendSql("02.100903", tmp_02_100903));
            ppdmApSqlList.Add(new popedomAppendSql("00.100175", tmp_00_100175));
            ppdmApSqlList.Add(new popedomAppendSql("00.100537", tmp_00_100537));
            ppdmApSqlList.Add(new popedomAppendSql("00.101026", tmp_00_101026));
            ppdmApSqlList.Add(new popedomAppendSql("00.100741", tmp_00_100741));
            ppdmApSqlList.Add(new popedomAppendSql("18.100979", tmp_18_100979));
            ppdmApSqlList.Add(new popedomAppendSql("05.101046", tmp_05_101046));
            ppdmApSqlList.Add(new popedomAppendSql("02.101078", tmp_02_101078));
            ppdmApSqlList.Add(new popedomAppendSql("02.101079", tmp_02_101079));
            ppdmApSqlList.Add(new popedomAppendSql("02.101646", tmp_02_101646));
        }
    }
}
