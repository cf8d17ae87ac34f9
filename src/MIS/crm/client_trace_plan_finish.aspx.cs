/*
 * Shows one visit plan, chosen by the rId request value, and lets the user close it as one or more
 * visit records or delete it. Page_Load checks the parameter and the two permission codes, loads
 * the current user's name, department and position codes into fields, and checks that the user may
 * see the plan's client. It then builds the page header, the visit-kind list, one checkbox and one
 * hidden detail block per visit purpose, and the plan's stored values. On postback the hidden
 * submit_str field picks finish_info or delete_info; the form fields read there are the ones
 * get_rType_list generated, matched by their running number. Finishing writes the plan update, the
 * client update and the record inserts as one SQL batch, and notifies each purpose's handlers by
 * mail, push notice and app message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_crm_client_trace_plan_finish : System.Web.UI.Page
{
    /// <summary>
    /// Login name read from the oabusyusername cookie when the page object is built; every user
    /// lookup, the access filters and the inputor columns key on it.
    /// </summary>
    protected string user_username = Common.GetCookie("oabusyusername");
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// get_user_info writes these same defaults back when the user's position code columns or the
    /// assist inner id come back empty, so the LIKE and equality tests in
    /// get_client_info_view_popedom never compare against an empty code.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";
    protected string user_positon_inner_id = "0";
    protected string user_assist_positon_inner_id = "0";

    protected string index_top_content = "";
    protected string search_result_up_content = "";
    protected string search_result_down_content = "";

    protected string client_contact_list = "";
    /// <summary>
    /// HTML strings built by get_rType_list, one checkbox and one hidden detail block per visit
    /// purpose.
    /// </summary>
    protected string rType_list = "";
    protected string div_follow_up = "";

    /// <summary>
    /// Read from the plan row by get_plan_info and copied into every record that finish_info
    /// inserts.
    /// </summary>
    protected string together_name = "";

    /// <summary>
    /// Results of Get_userpopedom; Page_Load treats any value below 1 as not granted.
    /// </summary>
    protected int popedom101724 = 0;//浏览客户信息权限
    protected int popedom101730 = 0;//拜访计划权限
    /// <summary>
    /// Client flow id and name of the plan, set by get_client_code; c_code is the client tested by
    /// the per-client view check.
    /// </summary>
    protected string c_code = "";
    protected string c_name = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy UserEff = new UserEfficacyNameSpace.UserEfficacy();
        UserEff.GetUserEfficacy();

        string rId = Request["rId"];
        HtmEndNameSpace.HtmEnd HtmEndInf = new HtmEndNameSpace.HtmEnd();

        // Appending "CS" turns both null and empty into exactly "CS", so this single test rejects
        // a missing rId as well as a blank one; the same idiom serves as the empty check all
        // through the file.
        if (rId + "CS" == "CS")
        {
            HtmEndInf.GetHtmEnd("拜访计划ID参数传入错误！");
        }
        // Plan ids longer than 20 characters are refused before any query is built from them.
        if (rId.Length > 20)
        {
            HtmEndInf.GetHtmEnd("参数非法赋值！");
        }

        UserPopedomNameSpace.UserPopedom Popedom = new UserPopedomNameSpace.UserPopedom();
        //客户信息浏览权限
        popedom101724 = Popedom.Get_userpopedom("19.101724");
        //添加权限
        popedom101730 = Popedom.Get_userpopedom("19.101730");
        //未授权禁止访问
        if (popedom101730 < 1)
        {
            HtmEndInf.GetHtmEnd("你未被授权访问本页面，如有需要请联系你的主管领导解决！19.101730添加拜访计划");
        }

        // User info has to load before the view check, because get_client_info_view_popedom
        // compares the position codes and inner ids it sets; get_client_code in turn sets c_code,
        // the client tested there.
        get_user_info(user_username);
        get_client_code(rId);

        //是否对当前客户拥有查看权限
        int show_popedom = 0;
        // Holding 101724 grants a view of every client. Without it, the client must pass the
        // row-level conditions in get_client_info_view_popedom, which returns 1 when allowed and 0
        // when not.
        if (popedom101724 < 1)
        {
            show_popedom = get_client_info_view_popedom(c_code);
        }
        else
        {
            show_popedom = 1;
        }
        if (show_popedom < 1)
        {
            HtmEndInf.GetHtmEnd("无查看该客户权限，请先开通101724权限或取消该客户的保护状态！");
        }

        //动态样式加载
        BackgroundUINameSpace.BackgroundUI BackUI = new BackgroundUINameSpace.BackgroundUI();
        //加载面头
        index_top_content = BackUI.Index_top("结案拜访计划", "当前位置：CRM->&nbsp;拜访管理", "8769", "", "");
        //动态加载查询条件
        string Search_Condition = "";
        //加载查询结果面头
        search_result_up_content = BackUI.Search_result_up("查询结果", Search_Condition);
        //加载查询结果面底
        search_result_down_content = BackUI.Search_result_down();

        // Visit kinds come back as one string joined by ",,"; when no kinds exist the string is
        // empty and the rKind list gets no items at all.
        string client_follow_up_way_base_inf_id = get_base_inf_detail("client_follow_up_way_base_inf_id");
        if (client_follow_up_way_base_inf_id + "CS" != "CS")
        {
            get_rKind(client_follow_up_way_base_inf_id);
        }

        // Builds the purpose checkboxes and detail blocks, and writes their count to the
        // rtype_count hidden field that finish_info needs to scan the posted blocks.
        get_rType_list();

        // Runs after the rKind list is filled, so the stored kind assigned to rKind.Value can be
        // matched against its items. It also runs on postback, before the submit is handled.
        get_plan_info(rId);

        // submit_str is a posted hidden value; "finish" and "delete" pick the action, and any
        // other value only redraws the page.
        if (IsPostBack == true)
        {
            string submit_str = Request.Form["submit_str"];
            if (submit_str == "finish")
            {
                finish_info();
            }
            if (submit_str == "delete")
            {
                delete_info();
            }
        }
    }
    /// <summary>
    /// Copies the plan row for plan_id into the form controls and into together_name. It then looks
    /// for records already linked to the plan through plan_rid.
    /// </summary>
    private void get_plan_info(string plan_id)
    {
        HtmlToNtextNameSpace.HtmlToNtext FlmtText = new HtmlToNtextNameSpace.HtmlToNtext();
        string Sqlplan = "select * from CRM_recordsPlan where rId='" + SqlEscape(plan_id) + "'";
        DbConnNameSpace.DbConn MyConnPlan = new DbConnNameSpace.DbConn();
        DataSet MyDsPlan = MyConnPlan.GetDataSet(Sqlplan, "menuTable");
        DataTable Tablesplan = MyDsPlan.Tables["menuTable"];
        if (Tablesplan != null && Tablesplan.Rows.Count > 0)
        {
            together_name = Tablesplan.Rows[0]["together_name"].ToString();

            cId.Value = Tablesplan.Rows[0]["cId"].ToString();
            client_flow_id.Value = Tablesplan.Rows[0]["client_flow_id"].ToString();
            client_name.Value = Tablesplan.Rows[0]["client_name"].ToString();
            contact_name_list.Value = Tablesplan.Rows[0]["contact_name_list"].ToString();
            contact_flow_id_list.Value = Tablesplan.Rows[0]["contact_flow_id_list"].ToString();
            rUser.Value = Tablesplan.Rows[0]["rUser"].ToString();
            rUsername.Value = Tablesplan.Rows[0]["rUsername"].ToString();
            // The follow-up date defaults to today's date and is replaced below by the date of an
            // existing record that points at this plan.
            follow_up_time.Value = System.DateTime.Now.ToString("yyyy/MM/dd");
            rKind.Value = Tablesplan.Rows[0]["rKind"].ToString();
            checked_rtype_list.Value = Tablesplan.Rows[0]["rType"].ToString();
            // The editor gets the content converted by GetHtml, while rContent_old keeps the raw
            // stored text.
            rContent.Text = FlmtText.GetHtml(Tablesplan.Rows[0]["rContent"].ToString());
            rContent_old.Value = Tablesplan.Rows[0]["rContent"].ToString();

            rDone.Text = GetrDoneText(Tablesplan.Rows[0]["rDone"].ToString());
            // Only a plan whose rDone is exactly "0" can be finished. "1", "4", an empty value or
            // anything else disables the button, even though GetrDoneText labels every value
            // except "1" and "4" as unfinished.
            if (Tablesplan.Rows[0]["rDone"].ToString() + "CS" == "0CS")
            {
                finish_button.Disabled = false;
            }
            else
            {
                finish_button.Disabled = true;
            }
        }

        // If records already exist for this plan, the first row returned supplies follow_up_time;
        // there is no ORDER BY, so the database decides which row comes first.
        string Sqlplanrecord = "select rDate,rResult,rContent from CRM_records where plan_rid='" + SqlEscape(plan_id) + "'";
        DataSet MyDsPlanrecord = MyConnPlan.GetDataSet(Sqlplanrecord, "recordsTable");
        DataTable Tablesplanrecords = MyDsPlanrecord.Tables["recordsTable"];
        if (Tablesplanrecords != null && Tablesplanrecords.Rows.Count > 0)
        {
            follow_up_time.Value = Tablesplanrecords.Rows[0]["rDate"].ToString();
        }
    }
    /// <summary>
    /// Turns the posted form into one SQL batch. The batch marks the plan done, stamps the client's
    /// last follow-up, and inserts one CRM_records row per matched purpose block. Mail, push and
    /// app notices go out while the batch is being built, which is before ExecSQL runs.
    /// </summary>
    private void finish_info()
    {
        string submit_str = Request.Form["submit_str"];
        if (submit_str == "finish")
        {
            FilterWordNameSpace.FilterWord FilterInf = new FilterWordNameSpace.FilterWord();
            DbConnNameSpace.DbConn Conn = new DbConnNameSpace.DbConn();
            HtmEndNameSpace.HtmEnd HtmEndInf = new HtmEndNameSpace.HtmEnd();
            HtmlToNtextNameSpace.HtmlToNtext FlmtText = new HtmlToNtextNameSpace.HtmlToNtext();
            ClearHtmlNamespace.ClearHtml ClearHtmlInf = new ClearHtmlNamespace.ClearHtml();
            Send_in_mailNamespace.Send_in_mail SendMailInf = new Send_in_mailNamespace.Send_in_mail();
            Send_getuiNamespace.Send_getui SendGetuiInf = new Send_getuiNamespace.Send_getui();
            Save_app_messageNamespace.Save_app_message AppMessageInf = new Save_app_messageNamespace.Save_app_message();
            OrderFlowIdNameSpace.OrderFlowId FlowIdInf = new OrderFlowIdNameSpace.OrderFlowId();
            AllAroundinfoNameSpace.AllAroundinfo AllAroundInf = new AllAroundinfoNameSpace.AllAroundinfo();

            //邮件域名
            string mail_domain = AllAroundInf.Get_allaroundinfo(100022, 0);

            string rId = Request["rId"];
            string client_flow_id = Request.Form["client_flow_id"];
            string client_name = Request.Form["client_name"];
            string contact_flow_id_list = Request.Form["contact_flow_id_list"];
            string contact_name_list = Request.Form["contact_name_list"];
            string follow_up_time = Request.Form["follow_up_time"];
            string rKind = Request.Form["rKind"];
            // Holds the ticked purpose names joined by commas; it is split below and also stored
            // whole as the client's last follow-up record.
            string checked_rtype_list = Request.Form["checked_rtype_list"].ToString();
            string rUser = Request.Form["rUser"];
            string rUsername = Request.Form["rUsername"];

            // rDone becomes '1', which GetrDoneText shows as closed and which keeps finish_button
            // disabled on later loads.
            string RecordsPlanSql = "update CRM_recordsPlan set rDone='1',rUser='" + SqlEscape(rUser) + "',rUsername='" + SqlEscape(rUsername) + "',rKind='" + SqlEscape(rKind) + "' where rId='" + SqlEscape(rId) + "';";

            string last_follow_up_record = Request.Form["checked_rtype_list"].ToString();
            // Both client timestamps use the server clock at submit time, not the posted follow-up
            // date.
            string ClientSql = "update CRM_client set history_time='" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',client_last_follow_up_time='" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',client_last_follow_up_record='" + SqlEscape(last_follow_up_record) + "',client_last_follow_up_user='" + SqlEscape(rUsername) + "',client_last_follow_up_user_name='" + SqlEscape(rUser) + "' where c_flow_id='" + SqlEscape(client_flow_id) + "';";

            string RecordsSql = "";
            // An empty purpose list still updates the plan and the client, but inserts no record
            // and sends no notice.
            if (checked_rtype_list != "")
            {
                string[] rtype_list = checked_rtype_list.Split(',');
                for (int i = 0; i < rtype_list.Length; i++)
                {
                    // rtype_count is the hidden field that get_rType_list set to the number of
                    // purposes, so j runs over every generated block, numbered from 1.
                    int rtype_count_value = System.Convert.ToInt32(Request.Form["rtype_count"].ToString());
                    for (int j = 1; j <= rtype_count_value; j++)
                    {
                        // A block matches when its hidden rtype_name_j equals the ticked name.
                        // Example: ticking "A,B" with three blocks named A, B and C inserts
                        // records for blocks 1 and 2 only; a name ticked twice gives two records.
                        if (Request.Form["rtype_name_" + j].ToString() + "CS" == rtype_list[i] + "CS")
                        {
                            // Each record gets a fresh flow id. It links the inserted row, the
                            // feedback link in the mail and the app message.
                            string record_innerid = FlowIdInf.Get_flow_id(user_username, "CRM_records");
                            // rtype_no_j carries j itself, so the effect select and the result
                            // textarea are read from the block with the same number.
                            string rtype_no = Request.Form["rtype_no_" + j].ToString();
                            string rtype_name = Request.Form["rtype_name_" + rtype_no].ToString();
                            string follow_up_effect = Request.Form["follow_up_effect" + rtype_no].ToString();
                            // The stored result text goes through GetNtext, while the mail below
                            // uses the posted text as it came in.
                            string follow_up_result = FlmtText.GetNtext(Request.Form["follow_up_result" + rtype_no].ToString());

                            //负责处理人
                            string check_username = get_check_username(rtype_name);
                            // The stored copy is wrapped in commas, e.g. "u1,u2" becomes
                            // ",u1,u2,", the form that the access query matches with LIKE
                            // '%,name,%'.
                            string popedom_username = check_username;
                            if (popedom_username + "CS" != "CS" && Left(popedom_username, 1) != ",")
                            {
                                popedom_username = "," + popedom_username;
                            }
                            if (popedom_username + "CS" != "CS" && Right(popedom_username, 1) != ",")
                            {
                                popedom_username = popedom_username + ",";
                            }

                            // Each statement ends with ";" so that all inserts can be appended to
                            // one batch.
                            RecordsSql = RecordsSql + "insert into CRM_records (client_flow_id,client_name,contact_flow_id_list,contact_name_list,rusername,ruser,rDate,rKind,rType,rResult,rContent,input_time,inputor,inputor_name,record_innerid,popedom_username,together_name) values ('" + SqlEscape(client_flow_id) + "','" + SqlEscape(client_name) + "','" + SqlEscape(contact_flow_id_list) + "','" + SqlEscape(contact_name_list) + "','" + SqlEscape(rUsername) + "','" + SqlEscape(rUser) + "','" + SqlEscape(follow_up_time) + "','" + SqlEscape(rKind) + "','" + SqlEscape(rtype_name) + "','" + SqlEscape(follow_up_effect) + "','" + follow_up_result + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlEscape(user_username) + "','" + user_name + "','" + record_innerid + "','" + popedom_username + "','" + together_name + "');";

                            string mail_title = client_name + "有新的拜访记录请回复！";
                            string mail_content = user_name + "于 " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 发布了新的客户跟进记录，需要您对其作出回复确认，请点击拜访目的查看并进行回复！<br><br>客户名称：" + client_name + "，拜访目的：<a href=\"/mis/crm/client_trace_follow_up_feedback.aspx?record_innerid=" + record_innerid + "\" target=\"_blank\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + rtype_name + "</span></a><br>拜访内容：<br>" + Request.Form["follow_up_result" + rtype_no].ToString() + "<br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本信息为点晴MIS系统自动生成，请勿回复！</b></font></P>";

                            //通知负责处理人
                            if (check_username + "CS" != "CS")
                            {
                                // Any outer commas still present are cut, so the mail list and the
                                // notice get bare logins.
                                if (check_username + "CS" != "CS" && Left(check_username, 1) == ",")
                                {
                                    check_username = Right(check_username, check_username.Length - 1);
                                }
                                if (check_username + "CS" != "CS" && Right(check_username, 1) == ",")
                                {
                                    check_username = Left(check_username, check_username.Length - 1);
                                }
                                // Example: handlers "u1,u2" and domain d give "u1@d,u2@d,", which
                                // is one address per login with a trailing comma.
                                string mail_to = (check_username + ",").Replace(",", "@" + mail_domain + ",");
                                SendMailInf.Send_mail(mail_to, mail_title, mail_content);

                                string notice_content = client_name + "有新的拜访记录请回复！";
                                // The push notice and the app message take the bare comma list of
                                // logins.
                                SendGetuiInf.send_notice(check_username, notice_content);
                                AppMessageInf.Insert_crm_file_brower_log("follow_up_feedback", record_innerid, check_username);
                            }
                        }
                    }
                }
            }

            // The plan update, the client update and the inserts go out in one call; this page
            // treats a return value of 0 as success.
            int insertsuccess = Conn.ExecSQL(RecordsPlanSql + ClientSql + RecordsSql);

            if (insertsuccess == 0)
            {
                string AddIP = Common.GetIP();
                string UserActionLogSql;
                // The action is logged against the client flow id, not the plan id.
                UserActionLogSql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('CRM操作','" + SqlEscape(client_flow_id) + "','" + SqlEscape(user_username) + "','" + user_dept + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + AddIP + "','" + user_name + "结案拜访计划')";
                Conn.ExecSQL(UserActionLogSql);

                HtmEndInf.GetAlert("拜访计划结案成功！");

                // After the alert, this closes the browser window the page was opened in.
                Response.Write("<script type=\"text/javascript\" language=\"javascript\">window.close();</script>");

                return;
            }
            else
            {
                HtmEndInf.GetAlert("拜访计划结案失败，请检查表单填写是否正确！");
            }
        }
    }
    /// <summary>
    /// Deletes the plan row named by rId and logs the deletion. Records linked to the plan and the
    /// client row are left as they are.
    /// </summary>
    private void delete_info()
    {
        string submit_str = Request.Form["submit_str"];
        if (submit_str == "delete")
        {
            FilterWordNameSpace.FilterWord FilterInf = new FilterWordNameSpace.FilterWord();
            DbConnNameSpace.DbConn Conn = new DbConnNameSpace.DbConn();
            HtmEndNameSpace.HtmEnd HtmEndInf = new HtmEndNameSpace.HtmEnd();

            // rId passes through GetFilterWord and then SqlEscape before it reaches the DELETE.
            string filter_rId = FilterInf.GetFilterWord(Request["rId"]);
            string client_flow_id = Request.Form["client_flow_id"];
            string client_name = Request.Form["client_name"];

            string RecordsPlanSql;

            RecordsPlanSql = "delete from CRM_recordsPlan where rId='" + SqlEscape(filter_rId) + "'";
            // As with finishing, a return of 0 from ExecSQL is the success case.
            int deletesuccess = Conn.ExecSQL(RecordsPlanSql);

            if (deletesuccess == 0)
            {
                string AddIP = Common.GetIP();
                string UserActionLogSql;
                UserActionLogSql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('CRM操作','" + SqlEscape(client_flow_id) + "','" + SqlEscape(user_username) + "','" + user_dept + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + AddIP + "','" + user_name + "删除了" + SqlEscape(client_name) + "的拜访计划')";
                Conn.ExecSQL(UserActionLogSql);

                HtmEndInf.GetAlert("拜访计划删除成功！");

                Response.Write("<script type=\"text/javascript\" language=\"javascript\">window.close();</script>");

                return;
            }
            else
            {
                HtmEndInf.GetAlert("拜访计划删除失败，请检查表单填写是否正确！");
            }
        }
    }
    //************************************************获取用户信息部分*************************************************
    //获取发布人姓名和部门
    private void get_user_info(string username)
    {
        // Reads the display name, department, main and assist position codes and inner ids from
        // userinf_view; when no row matches, the field defaults stay in place.
        string Sql = "select name,userdept,position_all_code,assist_position_all_code,position_inner_id,assist_position_inner_id from userinf_view where username='" + SqlEscape(username) + "'";
        DbConnNameSpace.DbConn dpc = new DbConnNameSpace.DbConn();
        DataSet ds = dpc.GetDataSet(Sql, "menuTable");
        DataTable Tables = ds.Tables["menuTable"];
        if (Tables != null && Tables.Rows.Count > 0)
        {
            user_name = Tables.Rows[0]["name"].ToString();
            user_dept = Tables.Rows[0]["userdept"].ToString();
            user_position_all_code = Tables.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = Tables.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            if (user_position_all_code + "CS" == "CS")
            {
                user_position_all_code = "jalnevik2015";
            }
            user_positon_inner_id = Tables.Rows[0]["position_inner_id"].ToString();
            user_assist_positon_inner_id = Tables.Rows[0]["assist_position_inner_id"].ToString();
            if (user_assist_positon_inner_id + "CS" == "CS")
            {
                user_assist_positon_inner_id = "0";
            }
        }
    }
    //*****************************************获取负责处理人部分分**************************************************************
    //根据不同的拜访目的获取负责处理人
    private string get_check_username(string rType)
    {
        // Finds who handles a purpose. The result combines the names listed in template_content3
        // of the purpose's base row (sort_id 1005) with the active users found by the position
        // codes in template_content5. It returns a comma list, or "" when the purpose row is
        // missing or names nobody.
        string return_value = "";
        string check_username = "";//负责处理人
        //获取相关人姓名
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        string sql = "select template_content3,template_content5 from priverio_base_inf where sort_id='1005' and sort_content_name='" + SqlEscape(rType) + "'";

        DataSet ds = MyConn.GetDataSet(sql, "menuTable");
        DataTable Tables = ds.Tables["menuTable"];
        if (Tables.Rows.Count > 0)
        {
            //负责人
            string template_content3 = Tables.Rows[0]["template_content3"].ToString();
            if (template_content3 + "CS" != "CS" && Left(template_content3, 1) == ",")
            {
                template_content3 = Right(template_content3, template_content3.Length - 1);
            }
            if (template_content3 + "CS" != "CS" && Right(template_content3, 1) == ",")
            {
                template_content3 = Left(template_content3, template_content3.Length - 1);
            }
            // Doubled commas left inside the list collapse into one, e.g. "a,,b" becomes "a,b".
            check_username = template_content3.Replace(",,", ",");
            //职位code
            string template_content5 = Tables.Rows[0]["template_content5"].ToString();
            if (template_content5 + "CS" != "CS")
            {
                //通过职位判断获取的,格式为,user1,user2,
                string position_username = get_position_username(template_content5);
                if (position_username != "")
                {
                    // When template_content3 was empty this gives ",u1,u2"; the trim below then
                    // removes the leading comma.
                    check_username = check_username + "," + position_username;
                }

                if (check_username + "CS" != "CS" && Left(check_username, 1) == ",")
                {
                    check_username = Right(check_username, check_username.Length - 1);
                }
                if (check_username + "CS" != "CS" && Right(check_username, 1) == ",")
                {
                    check_username = Left(check_username, check_username.Length - 1);
                }
            }
        }
        return_value = check_username;
        return return_value;
    }
    //通过职位判断获取的职责处理人
    private string get_position_username(string position)
    {
        // Turns a comma list of position codes into the active users holding any of them as main
        // or assist position, leaving out the current user. Their logins are returned joined by
        // commas.
        string return_username = "";
        if (position + "CS" != "CS")
        {
            //判断职位是否包含直属上级
            if (user_position_all_code.Length > 9)//判断直属上级是否为01 99999
            {
                // A ",01_999999," entry is swapped for the user's position code with its last 10
                // characters cut off; e.g. a 20-character code keeps its first 10, and a code of
                // exactly 10 gives an empty entry. Only entries with commas on both sides are
                // replaced, and codes of 9 characters or fewer leave the entry as written.
                string position_up_id = Left(user_position_all_code, user_position_all_code.Length - 10);
                position = position.Replace(",01_999999," , "," + position_up_id + ",");
            }
            if (position + "CS" != "CS" && Left(position, 1) == ",")
            {
                position = Right(position, position.Length - 1);
            }
            if (position + "CS" != "CS" && Right(position, 1) == ",")
            {
                position = Left(position, position.Length - 1);
            }

            // Example: "A,B" becomes position_all_code='A' or position_all_code='B' inside the
            // parentheses, and the same again for assist_position_all_code.
            string check_position = position.Replace(",", "' or position_all_code='");
            string check_assist_position = position.Replace(",", "' or assist_position_all_code='");
            DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
            string sql = "select username from userinf_view where (position_all_code='" + check_position + "' or assist_position_all_code='" + check_assist_position + "') and username<>'" + SqlEscape(user_username) + "' and forbid='no';";
            DataSet ds = MyConn.GetDataSet(sql, "positionTable");
            DataTable Tables = ds.Tables["positionTable"];
            if (Tables.Rows.Count > 0)
            {
                for (int j = 0; j < Tables.Rows.Count; j++)
                {
                    // Each name is prefixed with a comma, giving ",u1,u2", and the leading comma
                    // is cut below.
                    return_username = return_username + "," + Tables.Rows[j]["username"].ToString();
                }
            }
        }
        if (return_username + "CS" != "CS" && Left(return_username, 1) == ",")
        {
            return_username = Right(return_username, return_username.Length - 1);
        }
        if (return_username + "CS" != "CS" && Right(return_username, 1) == ",")
        {
            return_username = Left(return_username, return_username.Length - 1);
        }
        return return_username;
    }

    //*****************************************获取客户名称及code部分*************************************************

    private void get_client_code(string rId)
    {
        // Reads only the client id and name of the plan; when no plan matches, c_code stays empty
        // and the view check runs with that empty id.
        string sql = "select client_flow_id,client_name from CRM_recordsPlan where rId='" + SqlEscape(rId) + "'";
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        DataSet ds = MyConn.GetDataSet(sql, "menuTable");
        DataTable Tables = ds.Tables["menuTable"];
        if (Tables != null && Tables.Rows.Count > 0)
        {
            c_code = Tables.Rows[0]["client_flow_id"].ToString();
            c_name = Tables.Rows[0]["client_name"].ToString();
        }
    }
    //*****************************************查看客户信息权限部分**************************************************************

    private int get_client_info_view_popedom(string client_code)
    {
        // Returns 1 when the client row passes any one of five conditions, and 0 otherwise. The
        // client is not protected; or it is protected and owned by the user; or the user's login
        // or position code is inside one of the comma-wrapped edit or check lists. The last two
        // are that the owner's position code extends the user's main or assist code, or that the
        // client's area is among those granted under 05.101949.
        int return_view_popedom_value = 0;
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();

        // The RIGHT OUTER JOINs keep the client row even when its owner has no user or position
        // row, so the owner-based tests simply fail rather than drop the client.
        string sql = "SELECT CRM_client.cid FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername where CRM_client.c_flow_id='" + SqlEscape(client_code) + "'";
        sql = sql + " and (";
        sql = sql + "(CRM_client.client_protect_status='0')";
        //保护客户，判断是否为自已执行的客户
        sql = sql + " or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + SqlEscape(user_username) + "')";
        //判断是否有其它相关权限

        //自已有编辑权的客户
        sql = sql + " or (CRM_client.edit_username like '%," + SqlEscape(user_username) + ",%' or CRM_client.edit_position_code like '%," + user_position_all_code + ",%' or CRM_client.edit_position_code like '%," + user_assist_position_all_code + ",%' or CRM_client.check_username like '%," + SqlEscape(user_username) + ",%' or CRM_client.check_position_code like '%," + user_position_all_code + ",%' or CRM_client.check_position_code like '%," + user_assist_position_all_code + ",%')";

        //自已管辖的客户
        sql = sql + " or (mis_position.position_all_code like '" + user_position_all_code + "_%' or mis_position.position_all_code like '" + user_assist_position_all_code + "_%')";

        //自已所属区域的客户、
        sql = sql + " or (cArea_all_code in (SELECT DISTINCT mis_resource.resource_name_code FROM mis_resource RIGHT OUTER JOIN popedom_user ON mis_resource.resource_all_code = popedom_user.Y_InterID WHERE (mis_resource.popedom_inner_id = N'05.101949') AND (popedom_user.popedom > 0) and (popedom_user.username = '" + SqlEscape(user_username) + "' OR popedom_user.position_inner_id = '" + user_positon_inner_id + "' OR popedom_user.position_inner_id = '" + user_assist_positon_inner_id + "')))";
        // The closing parenthesis ends the OR group, so the client id test applies to every
        // branch. In the position branch, "_" in LIKE matches one character, so "X_%" only matches
        // owner codes that start with X and are longer than X.
        sql = sql + ")";

        DataSet ds = MyConn.GetDataSet(sql, "menuTable");
        DataTable Tables = ds.Tables["menuTable"];

        if (Tables.Rows.Count > 0)
        {
            return_view_popedom_value = 1;
        }

        return return_view_popedom_value;
    }

    //*****************************************获取基础资料部分模块**************************************************************
    private void get_rKind(string detail_list)
    {
        // The first item has an empty value and serves as the choice when nothing is picked.
        rKind.Items.Add(new ListItem("请选择", ""));
        // ",," contains no regex metacharacters, so this acts as a plain split on the separator
        // from get_base_inf_detail; e.g. "Phone,,Visit" gives two items.
        string[] word = System.Text.RegularExpressions.Regex.Split(detail_list, ",,", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        for (int i = 0; i < word.Length; i++)
        {
            rKind.Items.Add(new ListItem(word[i], word[i]));
        }
    }
    private void get_rType_list()
    {
        //加载拜访目的
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        // Only purposes with state 0 and sort_level 2 are listed, in sort_number order; each row's
        // position in that order sets its number j.
        string sql = "select sort_content_name from priverio_base_inf where state='0' and sort_id='1005' and sort_level='2' order by sort_number asc";

        DataSet ds = MyConn.GetDataSet(sql, "menuTable");
        DataTable Tables = ds.Tables["menuTable"];
        if (Tables.Rows.Count > 0)
        {
            int j = 1;
            for (int i = 0; i < Tables.Rows.Count; i++)
            {
                string sort_content_name = Tables.Rows[i]["sort_content_name"].ToString();
                // One effect select per block, so the effect query runs again for each purpose.
                string follow_up_effect = get_follow_up_effect(j);
                // Each checkbox is prefixed with "、" and the first one is cut below, giving "A、B".
                // Its value is the purpose name that finish_info compares against rtype_name_j.
                rType_list = rType_list + "、<input type=\"checkbox\" name=\"check_rtype_" + j + "\" id=\"check_rtype_" + j + "\" value=\"" + sort_content_name + "\" onclick=\"javascript:check_rtype();\" runat=\"server\"/><font color=DarkBlue>" + sort_content_name + "</font>";
                // The hidden block carries rtype_name_j, rtype_no_j, follow_up_effectj and
                // follow_up_resultj, the fields that finish_info reads back by the same j.
                div_follow_up += "<div name=\"div_rtype_" + j + "\" id=\"div_rtype_" + j + "\" style=\"display:none;\"><br/><table border=\"1\" width=\"100%\" cellspacing=\"0\" cellpadding=\"0\" bordercolorlight=\"#AAAAAA\" bordercolordark=\"#AAAAAA\" style=\"border-collapse: collapse;\" align=\"center\" bgcolor=\"#FFFFFF\">";
                div_follow_up += "<tr><td height=\"24px\" class=\"category\" width=\"20%\">拜访目的：</td><td height=\"24px\" class=\"tdtext\" width=\"30%\">" + sort_content_name + "<input type=\"hidden\" name=\"rtype_name_" + j + "\" id=\"rtype_name_" + j + "\" value=\"" + sort_content_name + "\"><input type=\"hidden\" name=\"rtype_no_" + j + "\" id=\"rtype_no_" + j + "\" value=\"" + j + "\"></td><td height=\"24px\" class=\"category\" width=\"20%\">拜访成效：</td><td height=\"24px\" class=\"tdtext\" width=\"30%\">" + follow_up_effect + "</td></tr>";
                div_follow_up += "<tr><td class=\"category\">拜访结果：</td><td align=\"left\" colspan=\"3\"><textarea class=\"textarea\" name=\"follow_up_result" + j + "\" id=\"follow_up_result" + j + "\" cols=\"0\" rows=\"0\" style=\"display:none;\"></textarea><iframe id=\"richedit_cInfo\" name=\"richedit_cInfo\" src=\"../simple_editor/editor.htm?id=follow_up_result" + j + "&upload=1&filepath=personal\" frameborder=\"0\" scrolling=\"no\" width=\"100%\" height=\"100px;\"></iframe></td></tr>";
                div_follow_up += "</table></div>";
                j = j + 1;
            }
            //去除首尾的顿号
            if (rType_list + "CS" != "CS" && Left(rType_list, 1) == "、")
            {
                rType_list = Right(rType_list, rType_list.Length - 1);
            }
            if (rType_list + "CS" != "CS" && Right(rType_list, 1) == "、")
            {
                rType_list = Left(rType_list, rType_list.Length - 1);
            }
        }
        // This runs even when no rows came back, leaving a count of 0, so finish_info then inserts
        // no records.
        rtype_count.Value = Tables.Rows.Count.ToString();
    }
    //加载拜访后效果
    private string get_follow_up_effect(int no_i)
    {
        // Builds a select named follow_up_effect plus the block number, with one option per effect
        // base row (sort_id 1006); each option's text and value are the same name. With no rows,
        // the select has no options.
        string return_follow_up_effect = "<select size=\"1\" name=\"follow_up_effect" + no_i + "\" id=\"follow_up_effect" + no_i + "\" style=\"width:99%;background-color:#FFFFAA;\">";

        string Sql = "select sort_content_name from priverio_base_inf where sort_id='1006' and sort_level=2 order by sort_number asc";
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        DataSet ds = MyConn.GetDataSet(Sql, "menuTable");
        DataTable Tables = ds.Tables["menuTable"];

        if (Tables != null && Tables.Rows.Count > 0)
        {
            for (int i = 0; i < Tables.Rows.Count; i++)
            {
                return_follow_up_effect = return_follow_up_effect + "<option value=\"" + Tables.Rows[i]["sort_content_name"].ToString() + "\">" + Tables.Rows[i]["sort_content_name"].ToString() + "</option>";
            }
        }
        return_follow_up_effect = return_follow_up_effect + "</select>";
        return return_follow_up_effect;
    }
    //获取基础资料
    private string get_base_inf_detail(string base_inf)
    {
        // Maps a base-info key to its sort_id and returns that sort's level-2 names joined by
        // ",,"; only the seven keys tested below set a sort_id.
        string Return_str_value = "";
        string sort_id = "";
        if (base_inf == "client_source_base_inf_id")
        {
            sort_id = "1001";
        }
        if (base_inf == "client_grade_base_inf_id")
        {
            sort_id = "1002";
        }
        if (base_inf == "client_trade_base_inf_id")
        {
            sort_id = "1003";
        }
        if (base_inf == "client_group_base_inf_id")
        {
            sort_id = "1008";
        }
        if (base_inf == "client_follow_up_purpose_base_inf_id")
        {
            sort_id = "1005";
        }
        if (base_inf == "client_follow_up_way_base_inf_id")
        {
            sort_id = "1004";
        }
        if (base_inf == "client_follow_up_effect_base_inf_id")
        {
            sort_id = "1006";
        }

        string Sql = "select sort_content_name from priverio_base_inf where sort_id='" + sort_id + "' and sort_level=2 order by sort_number asc";
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        DataSet ds = MyConn.GetDataSet(Sql, "menuTable");
        DataTable Tables = ds.Tables["menuTable"];

        if (Tables != null && Tables.Rows.Count > 0)
        {
            for (int i = 0; i < Tables.Rows.Count; i++)
            {
                // Example: rows A and B give ",,A,,B", and the trim below turns that into "A,,B".
                Return_str_value = Return_str_value + ",," + Tables.Rows[i]["sort_content_name"].ToString();
            }
            if (Return_str_value + "CS" != "CS" && Left(Return_str_value, 2) == ",,")
            {
                Return_str_value = Right(Return_str_value, Return_str_value.Length - 2);
            }
            if (Return_str_value + "CS" != "CS" && Right(Return_str_value, 2) == ",,")
            {
                Return_str_value = Left(Return_str_value, Return_str_value.Length - 2);
            }

        }
        return Return_str_value;
    }
    private string GetrDoneText(string info_stauts)
    {
        //未完成、已结案、作废
        string return_stauts = "<font color=\"blue\">未完成</font>";
        // "1" shows as closed and "4" as void; any other value, including an empty one, keeps the
        // unfinished label.
        if (info_stauts + "CS" == "1CS")
        {
            return_stauts = "<font color=\"green\">已结案</font>";
        }
        if (info_stauts + "CS" == "4CS")
        {
            return_stauts = "<font color=\"gray\">作废</font>";
        }
        return return_stauts;
    }
    //SQL字符串转义
    private string SqlEscape(string value)
    {
        // null becomes "" so callers can concatenate the result. Every single quote is doubled,
        // e.g. it's becomes it''s, so the value stays inside one SQL string literal.
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }
    /// <summary>
    /// Returns the first length characters, or "" for an empty string whatever length is; a length
    /// above param.Length makes Substring throw.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        //从左边截取
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    /// <summary>
    /// Returns the last length characters; Right(s, s.Length - 1) drops the first character, which
    /// is how callers strip a leading comma.
    /// </summary>
    private string Right(string param, int length)
    {
        //从右边截取
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
