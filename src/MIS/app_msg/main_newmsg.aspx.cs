using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

public partial class MIS_app_msg_main_newmsg : System.Web.UI.Page
{
    protected string user_id = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string username = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_dept_all_code = "";
    protected string user_post_name = "";
    protected string all_popedom = "";
    protected string send_content = "";
    protected string user_menber_id = "";
    protected string userpic = "";
    protected string userpic_error = "";
    protected string icon_go_act = "";
    protected string park_url = "";
    protected string vcs_prototype = "";
    protected string page_content = ""; 
    protected int passFlag = 0;
    protected string gourl = "";
    protected int row_no = 0;
    private List<Player> lst = new List<Player>();


    protected void Page_Load(object sender, EventArgs e)
    {
        //参数获取
        username = Request["username"];
        user_username = username;
        username = Common.FilterWord(Request["username"]);//过滤

        string page_sn = Common.FilterWord(Request["page_sn"]);//过滤

        //参数验证
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("参数错误");
            passFlag = 1;
            Response.End();
            return;
        }

        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();

        //页面序列验证
        int pass_flag = 1; // 验证状态 1：成功 9:失败
        CheckAppPagesnNamespace.CheckAppPagesn check_gs = new CheckAppPagesnNamespace.CheckAppPagesn();
        pass_flag = check_gs.check_pagesn_db(username, page_sn);
        if (pass_flag != 1)
        {
            Response.Write("验证未通过，请重新登录后再试。" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            passFlag = 1;
            Response.End();
            return;
        }
        //功能验证

        AppCellPopedomNamespace.AppCellPopedom app_cell = new AppCellPopedomNamespace.AppCellPopedom();// 100177 手机办公管理)
        int user_use_flag = app_cell.GetCell("100177", username);
        if (user_use_flag > 0)
        {
            Response.Write("注册码过期或者超出人数");
            passFlag = 1;
            Response.End();
            return;
        }

        //获取公司域名
        AllAroundinfoNameSpace.AllAroundinfo vcs_all_around = new AllAroundinfoNameSpace.AllAroundinfo();//综合信息
        park_url = vcs_all_around.Get_allaroundinfo(100204, 0);
        if (park_url + "CS" == "CS")
        { park_url = HttpContext.Current.Request.ServerVariables["http_host"]; }

        //获取访问协议
        vcs_prototype = vcs_all_around.Get_allaroundinfo(100144, 1); 
        if (vcs_prototype + "CS" == "CS")
        {
            vcs_prototype = "http";
        }

        //配置用户信息
        get_user_info(username);

        //记录最后访问时间
        online_time(username);

        getContent(); 

        //输出内容
        Response.Write(page_content);

    }

    void getContent()
    {
        PopedomSqlNamespace.PopedomSql popedomSql = new PopedomSqlNamespace.PopedomSql();
        all_popedom = popedomSql.GetPopedomSql(username);

        //公告消息-开始
        get_notice_news_count(username);
        //公告消息-结束

        //工作流审批-开始 
        get_workflow_news_count(username);
        //工作流审批-结束

        //工作联络单审批-开始 
        get_work_liaison_news_count(username);
        //工作联络单审批-结束

        //备忘录-开始
        get_memo_news_count(username);
        //备忘录-结束

        //会议管理-开始
        get_meeting_news_count(username);
        //会议管理-结束

        //工作计划-开始
        get_work_plan_news_count(username);
        //工作计划-结束

        //改善提案-开始
        get_overtrue_news_count(username);
        //改善提案-结束 

        //车辆预约审批-开始
        get_car_news_count(username);
        //车辆预约审批-结束

        //新邮件审批-开始
        get_new_email_news_count(username);
        //新邮件审批-结束

        //CRM拜访记录审批-开始
        get_crm_client_trace_news_count(username);
        //CRM拜访记录审批-结束 

        //消息列表-开始
        get_msg_list();
        //消息列表-结束

        //工作汇报
        getWorklogsubNowDate();

        //获取单位新闻
        getCompanyNews();

        //加排序
        lst.Sort((x, y) => y.Total.CompareTo(x.Total));
        for (int i = 0; i < lst.Count; i++)
        {
            Player p = lst[i];
            send_content += p.Name;
        }

        page_content = send_content;
    }

    private static string SqlText(string value)
    {
        //转义单引号
        return value == null ? "" : value.Replace("'", "''");
    }

    private void get_user_info(string username)
    {
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string mySQL = "select ID,name,inner_id,userdept,dept_all_code,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlText(username) + "'";
        DataSet ds = conn.GetDataSet(mySQL, "menuTable");
        DataTable dt2 = ds.Tables["menuTable"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            user_id = dt2.Rows[0]["ID"].ToString();
            user_name = dt2.Rows[0]["name"].ToString();
            user_dept = dt2.Rows[0]["userdept"].ToString();
            user_menber_id = dt2.Rows[0]["inner_id"].ToString();
            user_position_all_code = dt2.Rows[0]["position_all_code"].ToString();
            user_dept_all_code = dt2.Rows[0]["dept_all_code"].ToString();
            user_assist_position_all_code = dt2.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            { user_assist_position_all_code = "jalnevik2015"; }
            user_post_name = dt2.Rows[0]["post_name"].ToString();
            userpic = vcs_prototype + "://" + park_url + "/files/user_pic/" + user_menber_id + "_nEO_img.jpg";

            userpic_error = vcs_prototype + "://" + park_url + "/mis/weixin_oa/images/online_user.jpg";
            icon_go_act = vcs_prototype + "://" + park_url + "/mis/weixin_oa/images/icon-go-act.png";
        }
    }

    private void online_time(string username)
    {
        //记录最后访问时间
        DbConnNameSpace.DbConn conn2 = new DbConnNameSpace.DbConn();
        string edit_myCom2 = "update userinf set app_online_time='" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + SqlText(username) + "';";
        edit_myCom2 = edit_myCom2 + "update userinf_app set app_apply_time='" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + SqlText(username) + "';";
        conn2.ExecSQL(edit_myCom2);
    }

    private void getCompanyNews()
    {
        string ls_content = "";
        int count_num = 0;
        //获取内部新闻
        string mySQL = "SELECT article_management.title,article_management.input_time,file_brower_log.username FROM ";
        mySQL = mySQL + " article_management LEFT OUTER JOIN file_brower_log ON article_management.ID = file_brower_log.file_id and file_brower_log.file_sort='news' and file_brower_log.username='" + SqlText(username) + "' ";
        mySQL = mySQL + "where datediff(d,article_management.input_time,getdate())<=30 and (article_management.article_sort like '%内部新闻%' or article_management.article_sort like '%单位新闻%' or article_management.article_sort like '%行业新闻%'or article_management.article_sort like '%专题荟萃%')  ";
        mySQL = mySQL + "group by  article_management.title,article_management.id,article_management.input_time,file_brower_log.username ";
        mySQL = mySQL + "order by article_management.id desc";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataTable dt = myConn.GetDataSet(mySQL, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["username"].ToString() != username)
                {
                    count_num++;
                }
            }
            string last_news_title = dt.Rows[0]["title"].ToString();//左边中间栏目
            string last_news_time = dt.Rows[0]["input_time"].ToString();//右边时间

            if (Convert.ToDateTime(last_news_time) <= Convert.ToDateTime(getLastDelTime("news")))
            {
                return;
            }

            if (count_num > 99)
            {
                count_num = 99;
            }
            
            string tishi = "<span id=\"notice_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            //咨询内部新闻
            string send_content_mywork = last_news_title;

            //咨询内部新闻时间
            string send_time_mywork = Convert.ToDateTime(last_news_time).ToString("yyyy-MM-dd HH:mm:ss");
            string send_time_mywork_show = new_time_show(send_time_mywork);

            //打开独立页面 
            string id_onclick_mywork = "openWebPage('company_news_list','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("news", "单位新闻", id_onclick_mywork, count_num, "/mis/weixin_oa/images/company_news_list.png", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));
        }
    }

    private string get_notice_news_count(string username)
    {
        //公告消息-开始
        //检查是否有未读公告-开始
        string ls_content = "";
        int count_num = 0;
        string mySQL = "select id from newnotice where ((" + all_popedom + ") or popedom='0' or inputor_username='" + SqlText(username) + "' or feedback_user like '%" + SqlText(username) + "%') and noticedate>'" + System.DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "'";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];

        if (myDt != null && myDt.Rows.Count > 0)
        {
            //获取信息提示条数
            count_num = myDt.Rows.Count;

            //过滤已读取得信息
            for (int i = 0; i < myDt.Rows.Count; i++)
            {
                string id = myDt.Rows[i]["id"].ToString();
                if (output_new_ico("notice", id, username) + "CS" == "1CS")
                {
                }
                else
                {
                    count_num--;
                }
            }

            if (count_num > 0)
            {
                ls_content = get_notice_last(username, count_num);
            }
        }
        //检查是否有未读公告-结束

        //公告消息-结束
        return ls_content;
    }

    private string get_notice_last(string username, int count_num)
    {
        //公告消息-开始
        string ls_content = "";

        PopedomSqlNamespace.PopedomSql popedomSql = new PopedomSqlNamespace.PopedomSql();
        string all_popedom = popedomSql.GetPopedomSql(username);


        //公告消息-查询未读-开始
        string mySQL = "select top 1 title, input_time from newnotice where (readuserid NOT LIKE '%(" + user_id + ")%') and ((" + all_popedom + ") or popedom='0' or inputor_username='" + SqlText(username) + "' or feedback_user like '%" + SqlText(username) + "%') order by ID desc";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            string tishi = "<span id=\"notice_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            //公告标题
            string send_content_mywork = myDt.Rows[0]["title"].ToString();
            string send_time_mywork = Convert.ToDateTime(myDt.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("notice")))
            {
                return "";
            }

            string send_time_mywork_show = new_time_show(send_time_mywork);

            //打开独立页面 
            string id_onclick_mywork = "openWebPage('notice_list','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("notice", "通知公告", id_onclick_mywork, count_num, "/mis/weixin_oa/images/notice.jpg", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));

        }
        //公告消息-查询未读-结束

        //公告消息-结束

        return ls_content;
    }

    private string get_workflow_news_count(string username)
    {
        string ls_content = "";
        //工作流审批-开始
        //检查是否有未读信息-开始

        //查询快捷访问列表相关信息
        string mySQL = "select flow_order_id,flow_innerid,templet_innerid,input_username,flowid,inputor,input_time,flow_list_innerid,remark,subject from mis_workflow_forms_list where current_auditor like '%," + SqlText(username) + ",%' and apply_state=0 and (flow_simulation is null or flow_simulation=0)";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];

        if (myDt != null && myDt.Rows.Count > 0)
        {
            //获取信息提示条数
            int count_num = myDt.Rows.Count;
            if (count_num > 0)
            {
                ls_content = get_workflow_last(username, count_num);
            }
        }
        //检查是否有未读信息-结束
        //工作流审批-结束
        return ls_content;
    }

    private string get_workflow_last(string username, int count_num)
    {
        //工作流审批-开始
        string ls_content = "";

        //工作流审批-查询未读-开始
        string ls_table_join = "SELECT mis_workflow_forms_list.inputor AS workflow_inputor,mis_workflow_forms_list.input_time AS workflow_input_time, mis_workflow_step.flow_order_id, mis_workflow_step.audit_username, mis_workflow_step.audit_state, mis_workflow_forms_list.apply_state, mis_workflow_step.next_alert_time  ";
        ls_table_join = ls_table_join + "FROM mis_workflow_forms_list RIGHT OUTER JOIN mis_workflow_step ON mis_workflow_forms_list.flow_order_id = mis_workflow_step.flow_order_id";

        string mySQL = "SELECT top 1 workflow_inputor,workflow_input_time,flow_order_id FROM (" + ls_table_join + ") DERIVEDTBL where audit_username='" + SqlText(username) + "' and apply_state=0 and audit_state=0 order by workflow_input_time desc";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];

        if (myDt != null && myDt.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            string tishi = "<span id=\"workflow_check_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            //工作流标题
            string send_content_mywork = myDt.Rows[0]["workflow_inputor"].ToString() + "-编号：" + myDt.Rows[0]["flow_order_id"].ToString();
            string send_time_mywork = Convert.ToDateTime(myDt.Rows[0]["workflow_input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("workflow")))
            {
                return "";
            }

            string send_time_mywork_show = new_time_show(send_time_mywork);

            //打开独立页面 
            string id_onclick_mywork = "openWebPage('workflow_check_wxoa','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("workflow", "审批工作流", id_onclick_mywork, count_num, "/mis/weixin_oa/images/workflow_check.png", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));
        }
        //工作流审批-查询未读-结束

        //工作流审批-结束
        return ls_content;
    }

    private string get_work_liaison_news_count(string username)
    {
        //工作联络单审批-开始
        //检查是否有未读信息-开始
        string ls_content = "";
        int count_num = 0;
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        //公文审批流程-查询待审记录
        string mySQL_my_check = "SELECT work_liaison.work_liaison_id FROM work_liaison INNER JOIN work_liaison_audit ON (work_liaison.work_liaison_id = work_liaison_audit.work_liaison_id) where work_liaison_audit.audit_state='待审' and work_liaison_audit.auditor='" + SqlText(username) + "'";
        DataSet myDs_my_check = myConn.GetDataSet(mySQL_my_check, "news_infoTable");
        DataTable myDt_my_check = myDs_my_check.Tables["news_infoTable"];
        //公文审批流程-检测待审结果
        if (myDt_my_check != null && myDt_my_check.Rows.Count > 0)
        {
            int db_count_worklink_check = myDt_my_check.Rows.Count;
            if (db_count_worklink_check > 0)
            {
                count_num += db_count_worklink_check;
            }
        }

        //公文审批流程-查询阅读记录
        string mySQL_my_readable = "SELECT work_liaison.ID FROM work_liaison LEFT OUTER JOIN work_liaison_readable ON work_liaison.ID = work_liaison_readable.send_id where work_liaison_readable.work_readable_user_name='" + SqlText(username) + "' and work_liaison_readable.readable='0' and (work_liaison.state='已送达' or work_liaison.state='审核中' or work_liaison.state='进行中')";
        DataSet myDs_my_readable = myConn.GetDataSet(mySQL_my_readable, "news_infoTable2");
        DataTable myDt_my_readable = myDs_my_readable.Tables["news_infoTable2"];
        //公文审批流程-检测阅读结果
        if (myDt_my_readable != null && myDt_my_readable.Rows.Count > 0)
        {
            int db_count_worklink_readable = myDt_my_readable.Rows.Count;
            if (db_count_worklink_readable > 0)
            {
                count_num += db_count_worklink_readable;
            }
        }

        if (count_num > 0)
        {
            ls_content = get_work_liaison_last(username, count_num);
        }
        //检查是否有未读信息-结束
        //工作联络单审批-结束

        return ls_content;
    }

    private string get_work_liaison_last(string username, int count_num)
    {
        string ls_content = "";
        //工作联络单审批-开始
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();

        PopedomSqlNamespace.PopedomSql popedomSql = new PopedomSqlNamespace.PopedomSql();
        string all_popedom = popedomSql.GetPopedomSql(username);

        //公文审批流程-是否有已送达-开始
        string mySQL_my_list = "SELECT top 1 sender_name,work_liaison.title,work_liaison.input_time FROM work_liaison where ((sendto_zs_username like '%," + SqlText(username) + ",%' or sendto_cs_username like '%," + SqlText(username) + ",%' or sendto_zf_username like '%," + SqlText(username) + ",%') and (state='已送达' or state='已发送' or state='进行中' or state='已结案')) or (audit_user_name like '%," + SqlText(username) + ",%') or (sender='" + SqlText(username) + "') order by work_liaison.input_time desc";
        DataSet myDs_my_list = myConn.GetDataSet(mySQL_my_list, "news_infoTable");
        DataTable myDt_my_list = myDs_my_list.Tables["news_infoTable"];
        //公文审批流程-待审检测是否有已送达-结束

        if (myDt_my_list != null && myDt_my_list.Rows.Count > 0)
        { if (count_num > 99) { count_num = 99; } string tishi = "<span id=\"work_liaison_check_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>"; string send_content_mywork = myDt_my_list.Rows[0]["sender_name"].ToString() + "-" + myDt_my_list.Rows[0]["title"].ToString(); string send_time_mywork = Convert.ToDateTime(myDt_my_list.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"); if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("work_liaison"))) { return ""; } string send_time_mywork_show = new_time_show(send_time_mywork);
            //打开独立页面 
            string id_onclick_mywork = "openWebPage('work_liaison_list','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("work_liaison", "审批工作联络单", id_onclick_mywork, count_num, "/mis/weixin_oa/images/work_liaison_check.png", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));

        }

        //工作联络单审批-结束

        return ls_content;

    }

    private string get_memo_news_count(string username)
    {
        //备忘录-开始
        //检查是否有未处理备忘录-开始
        string ls_content = "";
        string mySQL_my_task = "select id from new_memo where username='" + SqlText(username) + "' and memo_type=0 and wait_deal=1";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs_my_task = myConn.GetDataSet(mySQL_my_task, "news_infoTable");
        DataTable myDt_my_task = myDs_my_task.Tables["news_infoTable"];
        if (myDt_my_task != null && myDt_my_task.Rows.Count > 0)
        {
            int count_num = myDt_my_task.Rows.Count;
            if (count_num > 0)
            {
                ls_content = get_memo_last(username, count_num);
            }
        }
        //检查是否有未处理备忘录-结束
        //备忘录-结束
        return ls_content;
    }

    private string get_memo_last(string username, int count_num)
    {
        string ls_content = "";
        //备忘录-开始
        //获取最新备忘录-开始
        string mySQL_selectnews = "select top 1 memo_sort,title,input_time from new_memo where username='" + SqlText(username) + "' and memo_type=0 and wait_deal=1 order by input_time desc";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs_selectnews = myConn.GetDataSet(mySQL_selectnews, "news_infoTable");
        DataTable myDt_selectnews = myDs_selectnews.Tables["news_infoTable"];
        if (myDt_selectnews != null && myDt_selectnews.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            string tishi = "<span id=\"memo_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            //备忘录类容
            string send_content_mywork = myDt_selectnews.Rows[0]["memo_sort"].ToString() + "-" + myDt_selectnews.Rows[0]["title"].ToString();
            string send_time_mywork = Convert.ToDateTime(myDt_selectnews.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("memo")))
            {
                return "";
            }

            string send_time_mywork_show = new_time_show(send_time_mywork);

            // 第三操作-打开备忘录-开始
            string id_onclick_mywork = "openWebPage('memo_list','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("memo", "备忘录", id_onclick_mywork, count_num, "/mis/weixin_oa/images/memo_list.png", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));

        }
        //获取最新备忘录-结束
        //备忘录-结束
        return ls_content;
    }

    private string get_meeting_news_count(string username)
    {
        //会议管理-开始
        //检查最近是否有会议召开-开始
        string ls_content = "";
        string mySQL_my = "select id from meetingsummary where datediff(day,meetingday,getdate())=0 and ((','+ attendstuff3 +',') like '%," + SqlText(username) + ",%')";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs_my = myConn.GetDataSet(mySQL_my, "news_infoTable");
        DataTable myDt_my = myDs_my.Tables["news_infoTable"];
        if (myDt_my != null && myDt_my.Rows.Count > 0)
        {
            int count_num = myDt_my.Rows.Count;
            if (count_num > 0)
            {
                ls_content = get_meeting_last(username, count_num);
            }
        }
        //检查最近是否有会议召开-结束
        //会议管理-结束
        return ls_content;
    }

    private string get_meeting_last(string username, int count_num)
    {
        string ls_content = "";
        //会议管理-开始
        //获取最新会议信息-开始
        string mySQL_myread = "select top 1 meetingname,subject,meetingday from meetingsummary where  datediff(day,meetingday,getdate())=0 and ((','+ attendstuff3 +',') like '%," + SqlText(username) + ",%')";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs_myread = myConn.GetDataSet(mySQL_myread, "news_infoTable");
        DataTable myDt_myread = myDs_myread.Tables["news_infoTable"];
        if (myDt_myread != null && myDt_myread.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            string tishi = "<span id=\"meeting_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            //会议纪要内容
            string send_content_mywork = myDt_myread.Rows[0]["meetingname"].ToString() + "-" + myDt_myread.Rows[0]["subject"].ToString();            

            //会议纪要时间
            string send_time_mywork = Convert.ToDateTime(myDt_myread.Rows[0]["meetingday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("meeting")))
            {
                return "";
            }

            string send_time_mywork_show = new_time_show(send_time_mywork);

            //打开独立页面 
            string id_onclick_mywork = "openWebPage('meeting_list','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("meeting", "会议纪要", id_onclick_mywork, count_num, "/mis/weixin_oa/images/meeting.jpg", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));
        }
        //获取最新会议信息-结束
        //会议管理-结束
        return ls_content;
    }

    private string get_work_plan_news_count(string username)
    {
        //工作计划-开始
        //检查是否有未读工作计划-开始
        string ls_content = "";
        string mySQL = "SELECT distinct title, recdate, task_id FROM workrep where types='public' and parents is null and delflag=0 and (dept_all_code like '" + SqlText(user_dept_all_code) + "%' or superior_dept_all_code like '" + SqlText(user_dept_all_code) + "%') and (state<2) and (username ='" + SqlText(username) + "' or superior='" + SqlText(username) + "') order by recdate desc";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            int count_num = myDt.Rows.Count;
            if (count_num > 0)
            {
                ls_content = get_work_plan_last(username, count_num);
            }
        }
        //检查是否有未读工作计划-结束
        //工作计划-结束
        return ls_content;
    }

    private string get_work_plan_last(string username, int count_num)
    {
        //工作计划-开始
        string ls_content = "";
        //获取最新工作计划-开始
        string mySQL_selectnews = "SELECT top 1 title, recdate, task_id FROM workrep where types='public' and parents is null and delflag=0 and (dept_all_code like '" + SqlText(user_dept_all_code) + "%' or superior_dept_all_code like '" + SqlText(user_dept_all_code) + "%') and (state<2) and (username ='" + SqlText(username) + "' or superior='" + SqlText(username) + "') order by recdate desc";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs_selectnews = myConn.GetDataSet(mySQL_selectnews, "news_infoTable");
        DataTable myDt_selectnews = myDs_selectnews.Tables["news_infoTable"];
        if (myDt_selectnews != null && myDt_selectnews.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            string tishi = "<span id=\"work_plan_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            //工作计划标题
            string send_content_mywork = myDt_selectnews.Rows[0]["title"].ToString();
            string send_time_mywork = Convert.ToDateTime(myDt_selectnews.Rows[0]["recdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("work_plan")))
            {
                return "";
            }

            string send_time_mywork_show = new_time_show(send_time_mywork);

            //打开独立页面 
            string id_onclick_mywork = "openWebPage('work_plan_list','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("work_plan", "工作计划", id_onclick_mywork, count_num, "/mis/weixin_oa/images/work_plan_list.png", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));

        }
        //获取最新工作计划-结束
        //工作计划-结束
        return ls_content;
    }

    private string get_overtrue_news_count(string username)
    {
        //改善提案-开始
        //检查是否有新提案-开始
        UserPopedomNameSpace.UserPopedom user_popedom = new UserPopedomNameSpace.UserPopedom();
        int popedom_100125 = user_popedom.AppGet_userpopedom(username, "00.100125");
        
        string ls_content = "";
        int count_num = 0;
        string mySQL = "select id from overtrue_improving where delable<>1 and datediff(day,update_time,getdate())=0";
        if (popedom_100125 < 1)
        { mySQL = mySQL + " and ((" + all_popedom + ") or inputor_username='" + SqlText(username) + "' or popedom='0' or (tracker_email like '%," + SqlText(username) + "@%'))"; }
        mySQL = mySQL + " order by update_time desc";//全部权限

        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            int db_count_sqlread = myDt.Rows.Count;
            //获取信息提示条数
            if (db_count_sqlread > 0)
            {
                count_num = db_count_sqlread;
            }
        }

        if (count_num > 0)
        {
            ls_content = get_overtrue_last(username, count_num, popedom_100125);
        }
        //检查是否有新提案-结束
        //改善提案-结束 
        return ls_content;
    }

    private string get_overtrue_last(string username, int count_num, int popedom_100125)
    {
        string ls_content = "";
        //査询最后一条改善提案-开始
        string mySQL = "select top 1 title,sort,input_time from overtrue_improving where delable<>1 and datediff(day,update_time,getdate())=0";
        if (popedom_100125 < 1)
        { mySQL = mySQL + " and ((" + all_popedom + ") or inputor_username='" + SqlText(username) + "' or popedom='0' or (tracker_email like '%," + SqlText(username) + "@%'))";}
        mySQL = mySQL + " order by update_time desc";//全部权限

        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            string tishi = "<span id=\"overtrue_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            string send_content_mywork = myDt.Rows[0]["sort"].ToString() + "-" + myDt.Rows[0]["title"].ToString();
            string send_time_mywork = Convert.ToDateTime(myDt.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("overture")))
            {
                return "";
            }

            string send_time_mywork_show = new_time_show(send_time_mywork);

            //打开独立页面 
            string id_onclick_mywork = "openWebPage('overtrue_list','/mis/mb_app/app_login_web.asp')";

            ls_content += show_meun_info("overture", "改善提案", id_onclick_mywork, count_num, "/mis/weixin_oa/images/overtrue_list.png", send_time_mywork_show, send_content_mywork);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));

        }

        //査询最后一条改善提案-结束
        //改善提案-结束 

        return ls_content;
    }

    private string get_car_news_count(string username)
    {
        //车辆预约审批-开始
        //检查是否有车辆预约审批-开始
        UserPopedomNameSpace.UserPopedom user_popedom2 = new UserPopedomNameSpace.UserPopedom();
        int popedom_100537 = user_popedom2.AppGet_userpopedom(username, "00.100537");
        int popedom_100538 = user_popedom2.AppGet_userpopedom(username, "00.100538");

        string ls_content = "";
        int count_num = 0;
        if (popedom_100537 > 0 || popedom_100538 > 0)
        {
            string mySQL = "select id from booking where delable<>1 and ((auditing=1 and confirmed=0) or auditing=0)  order by starttime";
            if ((popedom_100537 > 0 && popedom_100538 < 1))
            { mySQL = "select id from booking where delable<>1 and auditing=1 and confirmed=0 order by starttime"; }
            if ((popedom_100537 < 1 && popedom_100538 > 0))
            { mySQL = "select id from booking where delable<>1 and auditing=0 order by starttime"; }
            DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
            DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
            DataTable myDt = myDs.Tables["news_infoTable"];
            if (myDt != null && myDt.Rows.Count > 0)
            {
                int db_count_sqlread = myDt.Rows.Count;
                //获取信息提示条数
                if (db_count_sqlread > 0)
                {
                    count_num = db_count_sqlread;
                }
            }

        }

        if (count_num > 0)
        {
            ls_content = get_car_last(username, count_num, popedom_100537, popedom_100538); ;
        }
        //检查是否有车辆预约审批-结束 
        //车辆预约审批-结束
        return ls_content;
    }

    private string get_car_last(string username, int count_num, int popedom_100537, int popedom_100538)
    {
        string ls_content = "";
        if (popedom_100537 > 0 || popedom_100538 > 0)
        {
            //车辆预约审批-开始
            string mySQL = "select top 1 username,equipment,starttime from booking where delable<>1 and ((auditing=1 and confirmed=0) or auditing=0)  order by starttime desc";
            if ((popedom_100537 > 0 && popedom_100538 < 1))
            { mySQL = "select top 1 username,equipment,starttime from booking where delable<>1 and auditing=1 and confirmed=0 order by starttime desc"; }
            if ((popedom_100537 < 1 && popedom_100538 > 0))
            { mySQL = "select top 1 username,equipment,starttime from booking where delable<>1 and auditing=0 order by starttime desc"; }
            DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
            DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
            DataTable myDt = myDs.Tables["news_infoTable"];
            if (myDt != null && myDt.Rows.Count > 0)
            {
                if (count_num > 99)
                {
                    count_num = 99;
                }

                string tishi = "<span id=\"car_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

                string send_time_mywork = Convert.ToDateTime(myDt.Rows[0]["starttime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");

                if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("bookcar")))
                {
                    return "";
                }

                string send_time_mywork_show = new_time_show(send_time_mywork);
                
                string send_content_mywork = myDt.Rows[0]["username"].ToString() + "预约" + myDt.Rows[0]["equipment"].ToString();



                //打开独立页面 
                string id_onclick_mywork = "openWebPage('car_list','/mis/mb_app/app_login_web.asp')";

                ls_content += show_meun_info("bookcar", "车辆预约审批", id_onclick_mywork, count_num, "/mis/weixin_oa/images/car_list.png", send_time_mywork_show, send_content_mywork);
                lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));

            }
        }

        return ls_content;
    }

    private string get_new_email_news_count(string username)
    {
        //邮件消息-开始
        //检查是否有未读邮件-开始 
        string ls_content = "";
        int count_num = 0;
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();

        string my_accountid = "";
        string messagefolderid = "";
        string mySQL = "SELECT dbo.hm_accounts.accountaddress, dbo.hm_accounts.accountid, dbo.hm_imapfolders.folderid, dbo.hm_imapfolders.foldername FROM dbo.hm_accounts LEFT OUTER JOIN dbo.hm_imapfolders ON dbo.hm_accounts.accountid = dbo.hm_imapfolders.folderaccountid WHERE (dbo.hm_imapfolders.foldername = 'INBOX') AND (dbo.hm_accounts.accountaddress like '" + SqlText(username) + "@%')";//全部权限
        DataSet myDs = myConn.GetDataSet(mySQL, "email_infoTable");
        DataTable myDt = myDs.Tables["email_infoTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            my_accountid = myDt.Rows[0]["accountid"].ToString();
            messagefolderid = myDt.Rows[0]["folderid"].ToString();
        }

        if (my_accountid + "CS" != "CS" && messagefolderid + "CS" != "CS")
        {
            string mySQL_my = "SELECT count(messageid) as messagenum from hm_messages where messageaccountid='" + my_accountid + "' and messagefolderid='" + messagefolderid + "' and (messageflags=32 or messageflags=64 or messageflags=0 or messageflags=96)";//查询自己的记录
            DataSet myDs_my = myConn.GetDataSet(mySQL_my, "news_infoTable");

            DataTable myDt_my = myDs_my.Tables["news_infoTable"];
            if (myDt_my != null && myDt_my.Rows.Count > 0)
            {
                int db_count_message = Convert.ToInt32(myDt_my.Rows[0]["messagenum"].ToString());
                if (db_count_message > 0)
                {
                    count_num = db_count_message;
                }
            }
        }

        if (count_num > 0)
        {
            ls_content = get_new_email_last(username, count_num, my_accountid, messagefolderid);
        }
        //检查是否有未读邮件-结束
        //邮件消息-结束
        return ls_content;
    }

    private string get_new_email_last(string username, int count_num, string my_accountid, string messagefolderid)
    {
        string ls_content = "";
        //邮件消息-开始
        string mySQL = "SELECT top 1 Message_Subject,Message_From,messagecreatetime from hm_messages where messageaccountid='" + my_accountid + "' and messagefolderid='" + messagefolderid + "' and (messageflags=32 or messageflags=64 or messageflags=0 or messageflags=96) order by messageid desc";

        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            string send_content_mails = "";
            string send_from_mails = myDt.Rows[0]["Message_From"].ToString();
            string send_Subject_mails = myDt.Rows[0]["Message_Subject"].ToString();
            if (send_Subject_mails + "CS" != "CS")
            {
                //邮件主题不为空
                send_content_mails = send_from_mails + "：" + send_Subject_mails;
            }
            else
            {
                send_content_mails = "请查阅新邮件。";
            }

            if (count_num > 99)
            {
                count_num = 99;
            }

            string tishi = "<span id=\"new_email_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            string send_time_mywork = Convert.ToDateTime(myDt.Rows[0]["messagecreatetime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("email")))
            {
                return "";
            }

            string send_time_mywork_show = new_time_show(send_time_mywork); 

            //打开独立页面 
            string id_onclick_mywork = "openWebPage('listemail','/mis/mb_app/app_login_web.asp','action_mode=" + messagefolderid + "')";

            ls_content += show_meun_info("email", "未读邮件提醒", id_onclick_mywork, count_num, "/mis/weixin_oa/images/mail.jpg", send_time_mywork_show, send_content_mails);
            lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));
        }
        
        //邮件消息-结束
        return ls_content;
    }

    private string get_crm_client_trace_news_count(string username)
    {
        //CRM客户开发拜访-开始
        //检查是否有-开始
        string ls_content = "";
        string mySQL_my = "select count(id) as count_num from crm_file_brower_log where username='" + SqlText(username) + "' and file_sort='follow_up_feedback' and flag=0";//查询自己的记录
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs_my = myConn.GetDataSet(mySQL_my, "news_infoTable");
        DataTable myDt_my = myDs_my.Tables["news_infoTable"];
        if (myDt_my != null && myDt_my.Rows.Count > 0)
        {
            int count_num = Convert.ToInt32(myDt_my.Rows[0]["count_num"].ToString());
            if (count_num > 0)
            {
                ls_content = get_crm_client_trace_last(username, count_num);
            }
        }
        //检查是否有-结束
        //CRM客户开发拜访-结束
        return ls_content;
    }

    private string get_crm_client_trace_last(string username, int count_num)
    {
        string ls_content = "";

        //CRM客户跟进-开始
        //获取最新-开始
        string mySQL = "select top 1 file_id from crm_file_brower_log where username='" + SqlText(username) + "' and file_sort='follow_up_feedback' and flag=0";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        DataSet myDs = myConn.GetDataSet(mySQL, "news_infoTable");
        DataTable myDt = myDs.Tables["news_infoTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            string file_id = myDt.Rows[0]["file_id"].ToString();
            if (file_id + "CS" != "CS")
            {
                string mySQL_last_record = "select client_name,rDate,rType,ruser from CRM_records where record_innerid='" + SqlText(file_id) + "'";
                DataSet myDs_last_record = myConn.GetDataSet(mySQL_last_record, "last_recordTable");
                DataTable myDt_last_record = myDs_last_record.Tables["last_recordTable"];
                if (myDt_last_record != null && myDt_last_record.Rows.Count > 0)
                {
                    string record_username = myDt_last_record.Rows[0]["ruser"].ToString();
                    string send_content_mywork = myDt_last_record.Rows[0]["ruser"].ToString() + "录入了" + myDt_last_record.Rows[0]["client_name"].ToString() + "拜访记录";

                    if (count_num > 99)
                    {
                        count_num = 99;
                    }

                    string tishi = "<span id=\"follow_up_feedback_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

                    string send_time_mywork = Convert.ToDateTime(myDt_last_record.Rows[0]["rDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("client_mgn")))
                    {
                        return "";
                    }

                    string send_time_mywork_show = new_time_show(send_time_mywork);

                    //打开独立页面 
                    string id_onclick_mywork = "openWebPage('crm_client_trace_follow_up_feedback','/mis/mb_app/app_login_web.asp')";
                    ls_content += show_meun_info("client_mgn", "新的拜访记录", id_onclick_mywork, count_num, "/mis/weixin_oa/images/online_user.jpg", send_time_mywork_show, send_content_mywork);
                    lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));

                }
            }

        }
        //获取最新-结束
        //CRM客户跟进-结束

        return ls_content;
    }

    private string get_msg_list()
    {
        string ls_content = "";
        //消息列表-开始    

        HtmlToNtextNameSpace.HtmlToNtext vcs_html = new HtmlToNtextNameSpace.HtmlToNtext();
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();

        // 获取多人的 
        string meeting_id = "both";

        // 一对一       
        //只获取3个月内的
        DateTime dt = DateTime.Now;
        DateTime dt1 = dt.AddDays(-90);
        string day1 = dt1.ToString("yyyy-MM-dd");

        //查询对方为我的信息
        string mySQL = "(SELECT     a.Id, a.meeting_id,a.meeting_name, a.Send, a.[Content], a.DateAndTime ";
        mySQL = mySQL + "FROM      msg AS a INNER JOIN ";
        mySQL = mySQL + "(SELECT   Send,max(Id) d ";
        mySQL = mySQL + "FROM      msg ";
        mySQL = mySQL + "WHERE   (meeting_id = '" + meeting_id + "') AND (Receive = '" + SqlText(username) + "') and (DateAndTime>'" + day1 + "') ";
        mySQL = mySQL + "group by Send";
        mySQL = mySQL + ") AS b ";
        mySQL = mySQL + "ON a.Send = b.Send AND a.Id = b.d)";
        //查询我为对方的信息
        mySQL = mySQL + " union all " + "(SELECT a.Id, a.meeting_id,a.meeting_name, a.Receive as Send, a.[Content], a.DateAndTime ";
        mySQL = mySQL + "FROM msg AS a INNER JOIN ";
        mySQL = mySQL + "(SELECT   Receive,max(Id) d FROM msg ";
        mySQL = mySQL + "WHERE (meeting_id = '" + meeting_id + "') AND (Send = '" + SqlText(username) + "') and (DateAndTime>'" + day1 + "') ";
        mySQL = mySQL + "group by Receive";
        mySQL = mySQL + ") AS b ";
        mySQL = mySQL + "ON a.Receive = b.Receive AND a.Id = b.d)";
        //查询用户发送的团队的消息
        mySQL = mySQL + " union all " + "(SELECT a.Id, a.meeting_id, ISNULL (a.meeting_subject, a.meeting_id) as meeting_name ,a.Send,a.[Content], a.DateAndTime ";
        mySQL = mySQL + "FROM (SELECT msg.Id, msg.meeting_id, multi_meeting.meeting_subject, msg.Send,msg.[Content], msg.DateAndTime ";
        mySQL = mySQL + "FROM msg LEFT OUTER JOIN multi_meeting ON msg.meeting_id = multi_meeting.meeting_id ";
        mySQL = mySQL + "WHERE (msg.meeting_id <> 'both') and (multi_meeting.username = '" + SqlText(username) + "') and (multi_meeting.over_flag <> 4)";
        mySQL = mySQL + ") AS a INNER JOIN ";
        mySQL = mySQL + "(SELECT meeting_id, MAX(Id) AS d ";
        mySQL = mySQL + "FROM (SELECT msg.Id, msg.meeting_id ";
        mySQL = mySQL + "FROM msg LEFT OUTER JOIN multi_meeting ON msg.meeting_id = multi_meeting.meeting_id ";
        mySQL = mySQL + "WHERE (msg.meeting_id <> 'both') and (msg.DateAndTime>'" + day1 + "') and (multi_meeting.username = '" + SqlText(username) + "') and (multi_meeting.over_flag <> 4)";
        mySQL = mySQL + ") as c GROUP BY meeting_id";
        mySQL = mySQL + ") AS b ON a.meeting_id = b.meeting_id AND a.Id = b.d)";

        //--查询数据：
        string mySQL2 = "select view_msg_log.*,userinf.name,userinf.username,userinf.post_name,userinf.userdept,userinf.inner_id from (" + mySQL;
        mySQL2 = mySQL2 + ") as view_msg_log LEFT OUTER JOIN userinf ON userinf.username = view_msg_log.Send";
        mySQL2 = mySQL2 + " order by view_msg_log.id DESC";
        DataSet myDs = myConn.GetDataSet(mySQL2, "menuTable");

        DataTable dt2 = myDs.Tables["menuTable"];//--查询数据：
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            string get_user_list = "";
            string get_meeting_list = "";
            for (int i = 0; i < dt2.Rows.Count; i++)
            {
                string meeting_id_get = dt2.Rows[i]["meeting_id"].ToString();
                string inner_id = dt2.Rows[i]["inner_id"].ToString();
                string send_get = dt2.Rows[i]["send"].ToString();
                string id_get = dt2.Rows[i]["id"].ToString();
                string name_get = dt2.Rows[i]["name"].ToString();
                string content_get = dt2.Rows[i]["Content"].ToString();
                string DateAndTime_get = dt2.Rows[i]["DateAndTime"].ToString();
                string new_info_time = new_time_show(DateAndTime_get);
                string pic_name = send_get;

                if (send_get == "")
                {
                    name_get = "陌生人";
                }

                DateAndTime_get = Convert.ToDateTime(DateAndTime_get).ToString("yyyy-MM-dd HH:mm:ss");

                content_get = vcs_html.GetHtml(content_get);
                if (content_get.ToLower().IndexOf("<img") > -1) { content_get = "[图片]"; }
                else if (content_get.ToLower().IndexOf("<audio") > -1) { content_get = "[语音]"; }
                else if (content_get.ToLower().IndexOf("&#") > -1)
                { content_get = "[表情]"; }
                else
                {
                    content_get = ReplaceHtmlTag(content_get);
                }

                if (meeting_id_get == "both")
                {
                    if (Convert.ToDateTime(DateAndTime_get) <= Convert.ToDateTime(getLastDelTime("chat_person"+pic_name)))
                    {
                        continue;
                    }

                    //一对一的
                    if (get_user_list + "CS" != "CS" && Left(get_user_list, 1) == ",")
                    {
                        get_user_list = Right(get_user_list, get_user_list.Length - 1);
                    }
                    if (get_user_list + "CS" != "CS" && Right(get_user_list, 1) == ",")
                    {
                        get_user_list = Left(get_user_list, get_user_list.Length - 1);
                    }
                    string get_user_list2 = "," + get_user_list + ",";
                    if (get_user_list2.IndexOf("," + send_get + ",") > -1)
                    {
                        //不显示
                    }
                    else
                    {
                        //显示
                        //菜单-对话事件-类型、HTML
                        get_user_list = get_user_list + "," + send_get;
                        int flag_show = 0;//是否需要显示
                        //这里判断消息是否删除
                        string my_message_count = get_message_count(send_get);
                        int my_message_count_int = Convert.ToInt32(my_message_count);
                        if (my_message_count_int > 99)
                        {
                            my_message_count_int = 99;
                        }

                        //获取在官网删除的数据
                        if (my_message_count_int > 0)
                        {
                            //清除前台浏览器缓存
                            string mySQL_del_app_msg = "delete from app_personal_value where info_code='news_msg_del' and username='" + SqlText(username) + "' and T_value='" + SqlText(send_get) + "' and N_value='4';";
                            myConn.ExecSQL(mySQL_del_app_msg);
                            my_message_count = my_message_count_int.ToString();
                        }
                        else
                        {
                            flag_show = get_show_last_msg_state(send_get);
                        }


                        if (flag_show == 0)
                        {
                            string ls_content_ready = "";

                            if (send_get != "")
                            {
                                ls_content_ready += show_meun_info("chat_person"+pic_name, name_get, "openChatPersonPage('" + HttpUtility.JavaScriptStringEncode(send_get) + "','" + HttpUtility.JavaScriptStringEncode(name_get) + "','" + HttpUtility.JavaScriptStringEncode(inner_id) + "')", my_message_count_int, "/files/user_pic/" + inner_id + "_nEO_img.jpg", new_info_time, content_get);
                                lst.Add(new Player(ls_content_ready, Convert.ToDateTime(DateAndTime_get)));
                            }
                        }
                    }
                }
                else
                {
                    if (Convert.ToDateTime(DateAndTime_get) <= Convert.ToDateTime(getLastDelTime("chat_group" + meeting_id_get)))
                    {
                        continue;
                    }

                    //群会话
                    if (get_meeting_list + "CS" != "CS" && Left(get_meeting_list, 1) == ",")
                    {
                        get_meeting_list = Right(get_meeting_list, get_meeting_list.Length - 1);
                    }
                    if (get_meeting_list + "CS" != "CS" && Right(get_meeting_list, 1) == ",")
                    {
                        get_meeting_list = Left(get_meeting_list, get_meeting_list.Length - 1);
                    }
                    string get_meeting_list2 = "," + get_meeting_list + ",";
                    if (get_meeting_list2.IndexOf("," + meeting_id_get + ",") > -1)
                    {
                        //不显示
                    }
                    else
                    {
                        int flag_show = 0; //是否需要显示
                        //显示
                        //菜单-对话事件-类型、HTML
                        get_meeting_list = get_meeting_list + "," + meeting_id_get;
                        string name_meeting = get_meeting_msg_name(meeting_id_get);
                        string name_meeting4 = name_meeting;
                        if (name_meeting4 + "CS" == "CS") { name_meeting4 = "网络会议"; }
                        string my_UnreadMessages = "0";
                        int my_UnreadMessages_int = Convert.ToInt32(my_UnreadMessages);
                        if (my_UnreadMessages_int > 99)
                        {
                            my_UnreadMessages_int = 99;
                        }

                        if (my_UnreadMessages_int >= 0)
                        {
                            //清除前台浏览器缓存
                            string mySQL_del_app_msg = "delete from app_personal_value where info_code='news_msg_meeting_del' and username='" + SqlText(username) + "' and T_value='" + SqlText(meeting_id_get) + "' and N_value='4';";
                            myConn.ExecSQL(mySQL_del_app_msg);
                            my_UnreadMessages = my_UnreadMessages_int.ToString();
                            flag_show = 0;
                        }
                        else
                        {
                            flag_show = 0;
                        }
                        if (flag_show == 0)
                        {
                            string ls_content_ready = "";
                            
                            ls_content_ready += show_meun_info("chat_group"+meeting_id_get, name_meeting4, "openChatGroupMeetingPage('" + HttpUtility.JavaScriptStringEncode(meeting_id_get) + "','" + HttpUtility.JavaScriptStringEncode(name_meeting) + "')", my_UnreadMessages_int, "images/chat_group64_2.png", new_info_time, name_get + "：" + content_get);
                            lst.Add(new Player(ls_content_ready, Convert.ToDateTime(DateAndTime_get)));
                        }
                    }

                }

            }
        }

        //消息列表-结束

        return ls_content;
    }

    private string get_message_count(string send)
    {
        string ls_content = "0";

        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        string mySQL = "select count(id) as message_count from msg where send='" + SqlText(send) + "' and receive='" + SqlText(username) + "' and Receiver_Flag=0 and meeting_id='both' and ReadFlag=0";
        DataSet myDs = myConn.GetDataSet(mySQL, "countTable");

        DataTable myDt = myDs.Tables["countTable"];

        if (myDt != null && myDt.Rows.Count > 0)
        {
            ls_content = myDt.Rows[0]["message_count"].ToString();
        }

        return ls_content;
    }

    private string get_meeting_msg_name(string meeting_id)
    {
        string ls_content = "";
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        string mySQL = "SELECT meeting_subject FROM multi_meeting where user_flag=" + 0 + " and meeting_id='" + SqlText(meeting_id) + "'";
        DataSet myDs = myConn.GetDataSet(mySQL, "menuTable");
        DataTable myDt = myDs.Tables["menuTable"];
        if (myDt != null && myDt.Rows.Count > 0)
        {
            ls_content = myDt.Rows[0]["meeting_subject"].ToString();
        }

        return ls_content;
    }

    private string get_meeting_msg_unread_num(string meeting_id)
    {
        string ls_content = "0";

        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        string mySQL = "SELECT COUNT(multi_meeting.id) AS unread_num FROM multi_meeting RIGHT OUTER JOIN msg ON multi_meeting.meeting_id = msg.meeting_id WHERE (multi_meeting.enter_flag = 0) AND (multi_meeting.over_flag <> 4) AND (multi_meeting.username = '" + SqlText(username) + "')  AND (NOT (msg.meeting_APP_reader LIKE '%," + SqlText(username) + ",%')) AND ((multi_meeting.brower_time_flag = 1)  or (multi_meeting.brower_time_flag = 0 and msg.DateAndTime >= multi_meeting.join_time)) and msg.meeting_id='" + SqlText(meeting_id) + "'";
        DataSet myDs = myConn.GetDataSet(mySQL, "menuTable");

        DataTable myDt = myDs.Tables["menuTable"];

        if (myDt != null && myDt.Rows.Count > 0)
        {
            ls_content = myDt.Rows[0]["unread_num"].ToString();
        }

        return ls_content;
    }

    private void getWorklogsubNowDate()
    {
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        string workrepstaffs = "";
        string mySQL = "SELECT T_value FROM all_personal_value WHERE info_code='T100025' and username='" + SqlText(username) + "'";
        DataTable dt = myConn.GetDataSet(mySQL, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string tt = dt.Rows[0]["T_value"].ToString();
            workrepstaffs = workrepstaffs + "," + tt;
        }
        mySQL = "select * from mis_workrep_forward where info_code='T100025' and CHARINDEX('," + SqlText(username) + ",',T_value)>0 and W_value=1";
        DataTable dtshr = myConn.GetDataSet(mySQL, "dtshr").Tables["dtshr"];
        if (dtshr != null && dtshr.Rows.Count > 0)
        {
            for (int i = 0; i < dtshr.Rows.Count; i++)
            {
                workrepstaffs = workrepstaffs + "," + dtshr.Rows[i]["username"].ToString() + ",";
            }
        }
        mySQL = "select * from mis_workrep_forward where info_code='T100025' and W_value=2 and username='" + SqlText(username) + "'";
        DataTable dtdgn = myConn.GetDataSet(mySQL, "dtdgn").Tables["dtdgn"];
        if (dtdgn != null && dtdgn.Rows.Count > 0)
        {
            for (int i = 0; i < dtdgn.Rows.Count; i++)
            {
                workrepstaffs = workrepstaffs + "," + dtdgn.Rows[i]["T_value"].ToString() + ",";
            }
        }

        //工作汇报
        if (workrepstaffs + "CS" != "CS")
        {
            string ls_content = "";
            mySQL = "select workrep_for_day.id,workrep_for_day.action_content,workrep_for_day.username,workrep_for_day.input_time,userinf.name from workrep_for_day left outer join userinf on userinf.username=workrep_for_day.username where (datediff(day,recdate,getdate())>=0 and datediff(day,recdate,getdate())<2) and report_for=0 and action='汇报' and '" + SqlText(workrepstaffs) + "' like ('%,'+workrep_for_day.username+',%') order by workrep_for_day.id desc";
            DataTable dt1 = myConn.GetDataSet(mySQL, "dt1").Tables["dt1"];
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                int count_num = dt1.Rows.Count;

                string send_time_mywork = Convert.ToDateTime(dt1.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                if (Convert.ToDateTime(send_time_mywork) <= Convert.ToDateTime(getLastDelTime("work_log")))
                {
                    return;
                }

                string send_time_mywork_show = new_time_show(send_time_mywork);

                //汇报人
                string send_content_mywork_name = dt1.Rows[0]["name"].ToString();

                string send_content_mywork = send_content_mywork_name + "：" + dt1.Rows[0]["action_content"].ToString();

                //打开独立页面 
                string id_onclick_mywork = "openWebPage('work_log_sub','/mis/mb_app/app_login_web.asp')";

                ls_content = show_meun_info("work_log", "他人工作日志", id_onclick_mywork, count_num, "/mis/weixin_oa/images/daywork.png", send_time_mywork_show, send_content_mywork);
                lst.Add(new Player(ls_content, Convert.ToDateTime(send_time_mywork)));
            }
        }
    }

    private string show_meun_info(string id, string name, string id_onclick, int tishi_num, string img_src, string time_show, string info_content)
    {
        string ls_content = "";
        //类型

        string tishi = "";
        string name_str = name;

        if (name_str.Length > 12)
        {
            name_str = Common.Left(name_str, 12) + "...";
        }
        name_str = HttpUtility.HtmlEncode(name_str);

        if (id.IndexOf("chat_group") <= -1)
        {
            img_src = vcs_prototype + "://" + park_url + img_src;
        }
        if (tishi_num > 0)
        {
            tishi = "<span class=\"weui-badge\" id=\"" + HttpUtility.HtmlAttributeEncode(id) + "_tishi\" style=\"position: absolute;top: -.4em;right: -.4em;min-width:1.5em;\">" + tishi_num + "</span>";
        }

        ls_content += " <li class=\"mui-table-view-cell\" style=\"padding:0px;\" id=\"newmsglist" + row_no + "\">";
        ls_content += " 	<div class=\"mui-slider-right mui-disabled\">";
        ls_content += " 		<a class=\"mui-btn mui-btn-red\" onclick=\"" + HttpUtility.HtmlAttributeEncode("newmsg_del('" + HttpUtility.JavaScriptStringEncode(id) + "','newmsglist" + row_no + "')") + "\">删除</a>";
        ls_content += " 	</div>";
        ls_content += " 	<div class=\"mui-slider-handle\">";

        //html
        ls_content += "         <div class=\"weui-cell\" onclick=\"" + HttpUtility.HtmlAttributeEncode(id_onclick) + "\">";
        ls_content += "             <div class=\"weui-cell__hd\" style=\"position: relative;margin-right: 10px;\">";
        ls_content += "                 <img src=\"" + HttpUtility.HtmlAttributeEncode(img_src) + "\" style=\"width: 50px;height: 50px;display: block;border-radius:5px;\" onerror=\"this.src='" + vcs_prototype + "://" + park_url + "/files/user_pic/_nEO_img.jpg'\">";
        ls_content += tishi;
        ls_content += "             </div>";
        ls_content += "             <div class=\"weui-cell__bd\">";
        ls_content += "                 <p style=\"font-size:0.9em;color:#464646;\">" + name_str + "</p>";
        ls_content += "                 <p class=\"weui-media-box__desc\" style=\"word-break:break-all;-webkit-line-clamp:1;margin-top:2px;font-size:14px;\">" + HttpUtility.HtmlEncode(info_content) + "</p>";
        ls_content += "             </div>";
        ls_content += "             <div style=\"color:#888888;font-size:0.7em;position:absolute;right:0;top:0;margin:15px 15px;\">" + time_show + "</div>";
        ls_content += "         </div>";

        ls_content += "   </div>";
        ls_content += " </li>";
        //生成序列号
        row_no++;

        return ls_content;
    }

    private string getLastDelTime(string del_module_name)
    {
        string last_del_time = "2010-1-1";

        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();
        string mySQL = "select T_value from all_personal_value where info_code='T100302' and username='" + SqlText(username) + "'";
        DataTable dt2 = myConn.GetDataSet(mySQL, "dt").Tables["dt"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            string module_text = dt2.Rows[0]["T_value"].ToString();
            List<String> list = module_text.Split(',').ToList();
            for (int i = 0; i < list.Count; i++)
            {
                string module_name = list[i].Split('$')[0];
                if("CS" + module_name + "CS" == "CS" + del_module_name + "CS")
                {
                    last_del_time = list[i].Split('$')[1];
                    break;
                }
            }
        }

        return last_del_time;
    }

    private string Left(string param, int length)
    {
        //left函数
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }

        return result;
    }

    private string Right(string param, int length)
    {
        //right函数
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    private string new_time_show(string time_info)
    {
        //更加日期判断显示方式
        string myresult = "";
        if (time_info + "CS" != "CS")
        {
            DateTime time_now = DateTime.Now;
            DateTime time_get = Convert.ToDateTime(time_info);
            //判断显示模式
            if (time_now.Year == time_get.Year && time_now.Month == time_get.Month && time_now.Day == time_get.Day)
            {
                //时间显示
                myresult = time_get.ToString("HH:mm");
            }
            else if (time_now.Date == time_get.Date.AddDays(1))
            {
                //显示昨日
                myresult = "昨天";
            }
            else
            {
                //显示日期
                myresult = time_get.Year + "/" + time_get.Month + "/" + time_get.Day;
            }
        }

        return myresult;
    }

    private string output_new_ico(string file_sort, string file_id, string file_username)
    {
        //输出新
        string ls_result = "1";
        int flag_ly = 0;
        if ((file_sort + "CS").Length <= 20 && (file_id + "CS").Length <= 30 && (file_sort + "CS").Length != 2 && (file_id + "CS").Length != 2)
        {
            DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
            //检测信息发布时间
            string owner_type = ",notice,overtrue_improving,meeting,news,article_management,work_liaison,";
            if (owner_type.IndexOf("," + file_sort + ",") > -1)
            {
                string join_time = "2015-1-1";
                string mySQL = "SELECT joindate FROM userinf where username='" + SqlText(file_username) + "'";
                DataSet myDS = myconn.GetDataSet(mySQL, "getTable");
                DataTable myDt = myDS.Tables["getTable"];
                if (myDt != null && myDt.Rows.Count > 0)
                {
                    join_time = myDt.Rows[0]["joindate"].ToString();
                }
                if (file_sort == "notice")
                {
                    mySQL = "SELECT id FROM newnotice where noticedate>'" + join_time + "' and noticedate>'" + DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "' and id=" + file_id + "";
                }
                else if (file_sort == "overtrue_improving")
                {
                    mySQL = "SELECT id FROM overtrue_improving where input_time>'" + join_time + "' and id=" + file_id + "";
                }
                else if (file_sort == "meeting")
                {
                    mySQL = "SELECT id FROM meetingsummary where input_time>'" + join_time + "' and id=" + file_id + "";
                }
                else if (file_sort == "work_liaison")
                {
                    mySQL = "SELECT id FROM work_liaison where input_time>'" + join_time + "' and id=" + file_id + "";
                }
                else if (file_sort == "news" || file_sort == "article_management")
                {
                    mySQL = "SELECT id FROM article_management where input_time>'" + join_time + "' and id=" + file_id + "";
                }
                DataSet chkDS = myconn.GetDataSet(mySQL, "selectTable");
                DataTable chkDt = chkDS.Tables["selectTable"];
                if (chkDt != null && chkDt.Rows.Count > 0)
                {
                }
                else
                {
                    //跳出不显示
                    flag_ly = 1;
                    ls_result = "";
                }
            }

            if (flag_ly == 0)
            {
                //检测阅读记录
                string mySQL = "SELECT id FROM file_brower_log where file_sort='" + SqlText(file_sort) + "' and file_id='" + SqlText(file_id) + "' and username='" + SqlText(file_username) + "' order by input_time desc";
                DataSet myDS = myconn.GetDataSet(mySQL, "readTable");
                DataTable myDt = myDS.Tables["readTable"];
                if (myDt != null && myDt.Rows.Count > 0)
                {
                    ls_result = "";
                }
            }
        }

        return ls_result;
    }

    private int get_show_last_msg_state(string msg_sender)
    {
        //判断是否已经删除此消息
        int ls_result = 0;
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        if (1 == 1)
        {

            string mySQL_del_app_msg = "select id from app_personal_value where info_code='news_msg_del' and username='" + SqlText(username) + "' and T_value='" + SqlText(msg_sender) + "' and N_value='4'";
            DataSet myDS = myconn.GetDataSet(mySQL_del_app_msg, "readTable");
            DataTable myDt = myDS.Tables["readTable"];
            if (myDt != null && myDt.Rows.Count > 0)
            {
                ls_result = 4;
            }
        }

        return ls_result;
    }

    private int get_show_last_msg_meeting_state(string msg_meeting_id)
    {
        //判断是否已经删除此消息
        int ls_result = 0;
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        if (1 == 1)
        {

            string mySQL_del_app_msg = "select id from app_personal_value where info_code='news_msg_meeting_del' and username='" + SqlText(username) + "' and T_value='" + SqlText(msg_meeting_id) + "' and N_value='4'";
            DataSet myDS = myconn.GetDataSet(mySQL_del_app_msg, "readTable");
            DataTable myDt = myDS.Tables["readTable"];
            if (myDt != null && myDt.Rows.Count > 0)
            {
                ls_result = 4;
            }
        }

        return ls_result;
    }

    public static string ReplaceHtmlTag(string html, int length = 0)
    {
        string strText = Regex.Replace(html, "<[^>]+>", "");
        strText = Regex.Replace(strText, "&[^;]+;", "");


        if (length > 0 && strText.Length > length)
            return strText.Substring(0, length);

        return strText;
    }

    private class Player
    {
        public string Name { get; set; }
        public DateTime Total { get; set; }
        public Player(string name, DateTime total)
        {
            Name = name;
            Total = total;
        }
    }
}
