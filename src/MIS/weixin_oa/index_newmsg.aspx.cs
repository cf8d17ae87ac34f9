using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public partial class MIS_weixin_oa_index_newmsg : System.Web.UI.Page
{
    protected string username = "";
    protected string page_content = "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_dept_all_code = "";
    protected string all_popedom = "";
    protected string send_content = "";
    protected string user_menber_id = "";
    protected string company_sn = "";
    
    protected string openid = "";
    protected string nowLoginThirdPlatform = "";
    protected string corpId = "";
    protected string sendrs = "";
    
    protected int row_no;
    
    //定义一个封装Player的列表  
    List<Player> lst = new List<Player>();  

    protected void Page_Load(object sender, EventArgs e)
    {
        checkCookie();//检查cookie有效性

        checkCompanySn();
        openid = Common.FilterWord(Common.GetCookie("oabusywxopenid"));
        nowLoginThirdPlatform = Common.GetCookie("nowLoginThirdPlatform");
        user_dept_all_code = SqlSafe(Common.GetCookie("oabusydept_all_code"));
        
        if((company_sn+"CS")=="CS")
        { 
             Response.Write("获取单位唯一码失败。");
             Response.End();
        }
        
        get_user_info(username);//获取用户信息
        
        //更新上次刷新时间
        online_time(username);
        
        //查询当前配置是否开启钉钉免登
        if(nowLoginThirdPlatform=="dingding")
        {
            DDCommon dd = new DDCommon();
            corpId = dd.CorpId;
        }
        
        PopedomSqlNamespace.PopedomSql ps = new PopedomSqlNamespace.PopedomSql();

        if((Request["refresh"]+"CS")=="yesCS")
        {    
            //获取单据记录
            all_popedom = ps.GetPopedomSql(username);

            //未读单位公告  
            get_notice_news_count(username);
            
            //未审批的工作流
            get_workflow_news_count(username);

            //未审批的工作联络单
            get_work_liaison_news_count(username);

            //未处理的备忘录
            get_memo_news_count(username);

            //会议纪要
            get_meeting_news_count(username);

            //工作计划
            get_work_plan_news_count(username);

            //改善提案
            get_overtrue_news_count(username);

            //车辆预约管理
            get_car_news_count(username);

            //新邮件提醒
            get_new_email_news_count(username);

            //拜访记录回复提醒
            get_crm_client_trace_news_count(username);

            //聊天记录
            get_msg_list();

            //今日他人工作日志提醒
            getWorklogsubNowDate();
            
            //单位新闻
            getCompanyNews();

            lst.Sort(delegate(Player x, Player y)
            { 
                //排序条件：按时间降序
                return y.Total.CompareTo(x.Total);
            });
            
            for (int i = 0; i < lst.Count; i++) 
            {
                Player p = lst[i];
                send_content = send_content + p.Name;
            } 
        
            String saoma_show_key_id = " onclick=\"document.location.href='http://oa.example/mis/weixin_oa/scan_code_wx_aliyun.aspx?open_id=" + HttpUtility.UrlEncode(openid) + "'\"";
            if(nowLoginThirdPlatform=="dingding")
            {
                saoma_show_key_id = " onclick=\"openDDScan()\"";
            }
            else if(nowLoginThirdPlatform=="weixin_qiye")
            {
                saoma_show_key_id = " onclick=\"openWxQiyeScan()\"";
            }
            
            page_content = page_content + "<div style=\"width:98%;margin:0 auto;height:44px;box-shadow: none;\">";
            
            page_content = page_content + "<div class=\"search_bar\" id=\"main_searchbar\" "+ saoma_show_key_id + ">";
            page_content = page_content + "  <img src=\"images/search_999999.png\" class=\"searchico\">";
            page_content = page_content + "  <img src=\"images/scan_999999.png\" class=\"scanico\">";
            page_content = page_content + "  <div id=\"scanClickArea\">&nbsp;</div>";
            page_content = page_content + "  <p class=\"placeholder\" id=\"search_placeholder\">扫码识别</p>";
            page_content = page_content + "</div>";
            page_content = page_content + "<div class=\"toprightrfbtn\" onclick=\"refresh_newmsg()\">刷新</div>";
            page_content = page_content + "</div>";

            page_content = page_content + send_content;
        
            Response.Write(page_content);
            Response.End();
        }
        
        page_content = show_meun_info("jalnevik","点晴信息通","",0,"images/jalnevik.png","","数据加载中，请稍候...");
    }

    //检查cookie是否有效
    private int checkCookie()
    {
        int  intFlag = 1;
        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        int  have_user_efficacy = ue.wx_GetUserEfficacy();
        username = SqlSafe(Common.GetCookie("oabusyusername"));
        
        DDCommon dd = new DDCommon();
        string relogin_index = dd.getReLoginIndex();
        
        if (have_user_efficacy != 0)
        {
            intFlag = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='"+ relogin_index +"'</script>");
            try
            {
                Response.End();
            }
            catch (Exception)
            {

            }
        }
        return intFlag;
    }

    //转义SQL字符串中的单引号
    private static string SqlSafe(string value)
    {
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }
    
    //获取单位唯一码
    private void checkCompanySn()
    {
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string strSql_1 = "select info_content_1 from all_around_information where interid=100024";
        DataTable dt_menu_1 = conn.GetDataSet(strSql_1, "dt").Tables["dt"];
        if (dt_menu_1 != null && dt_menu_1.Rows.Count > 0)
        {
            company_sn = dt_menu_1.Rows[0]["info_content_1"].ToString();
        }
    }
    
    //获取单位新闻
    private void getCompanyNews()
    {
        String item_str = "";
        int count_num = 0;
        String wx_notice_unread_sql = "SELECT article_management.title,article_management.input_time,file_brower_log.username FROM  article_management LEFT OUTER JOIN file_brower_log ON article_management.ID = file_brower_log.file_id and file_brower_log.file_sort='news' and file_brower_log.username='"+username+"' where datediff(d,article_management.input_time,getdate())<=30 and (article_management.article_sort like '%内部新闻%' or article_management.article_sort like '%单位新闻%' or article_management.article_sort like '%行业新闻%'or article_management.article_sort like '%专题荟萃%') group by article_management.title,article_management.id,article_management.input_time,file_brower_log.username order by article_management.id desc";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataTable dt_count_notice = conn_3.GetDataSet(wx_notice_unread_sql, "dt").Tables["dt"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            for (int i = 0; i < dt_count_notice.Rows.Count; i++)
            {
                if(dt_count_notice.Rows[i]["username"].ToString()!=username)
                {
                    count_num++;
                }
            }

            string file_title = dt_count_notice.Rows[0]["title"].ToString();
            string file_input_time = dt_count_notice.Rows[0]["input_time"].ToString();                
            if (Convert.ToDateTime(file_input_time) <= Convert.ToDateTime(getLastDelTime("news")))
            {
                return ;
            }
            if (count_num > 99)
            {
                count_num = 99;
            }
            String tishi_shows = "<span id=\"notice_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            String notice_content = file_title;
            //转日期格式
            String time_show = Convert.ToDateTime(file_input_time).ToString("yyyy-MM-dd HH:mm:ss");
            string tishi_show = new_time_show(time_show);

            String js_function = "open_news('1',this);";
            item_str = item_str + show_meun_info("news", "单位新闻", js_function, count_num, "images/company_news_list.png", tishi_show, HttpUtility.HtmlEncode(notice_content));
            lst.Add(new Player(item_str, Convert.ToDateTime(time_show)));
        }
    }

    ////未读单位公告
    private string get_notice_news_count(string username)
    {
        String int_str = "";
        int count_num = 0;
        String wx_notice_unread_sql = "select id from newnotice where ((" + all_popedom + ") or popedom='0' or inputor_username='" + username + "' or feedback_user like '%" + username + "%') and noticedate>'" + DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "'";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_notice_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            count_num = dt_count_notice.Rows.Count;
            
            for (int i = 0; i < dt_count_notice.Rows.Count; i++)
            {
                string noticeid = dt_count_notice.Rows[i]["id"].ToString();
                if (output_new_ico("notice", noticeid, username) + "CS" != "1CS")
                {
                    count_num--;
                }
            }

            if (count_num > 0)
            {
                int_str = get_notice_last(username, count_num);
            }
        }
        return int_str;
    }
    
    //最新的通知公告
    private string get_notice_last(string username, int count_num)
    {
        String int_str = "";

        PopedomSqlNamespace.PopedomSql ps = new PopedomSqlNamespace.PopedomSql();
        //获取单据权限
        string sel_popedom = ps.GetPopedomSql(username);

        string wx_notice_unread_sql = "select top 1 title, input_time from newnotice where (readuserid NOT LIKE '%(" + user_id + ")%') and ((" + sel_popedom + ") or popedom='0' or inputor_username='" + username + "' or feedback_user like '%" + username + "%') order by ID desc";

        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_notice_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            String title = dt_count_notice.Rows[0]["title"].ToString();
            //转日期格式
            String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("notice")))
            {
                return "";
            }
            string tishi_show = new_time_show(input_time);

            String tishi_shows = "<span id=\"notice_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
            String js_function = "open_notice_list('1',this);";
            int_str = int_str + show_meun_info("notice", "通知公告", js_function, count_num, "images/notice.jpg", tishi_show, HttpUtility.HtmlEncode(title));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //此用户未审批的工作流
    private string get_workflow_news_count(string username)
    {
        String int_str = "";
        string wx_unacceptce_query_sql2 = "select flow_order_id,flow_innerid,templet_innerid,input_username,flowid,inputor,input_time,flow_list_innerid,remark,subject from mis_workflow_forms_list where current_auditor like '%,"+username+",%' and apply_state=0 and (flow_simulation is null or flow_simulation=0)";
        
        DbConnNameSpace.DbConn conn_1 = new DbConnNameSpace.DbConn();
        DataSet ds_count_1 = conn_1.GetDataSet(wx_unacceptce_query_sql2, "news_infoTable");
        DataTable dt_count_1 = ds_count_1.Tables["news_infoTable"];
        if (dt_count_1 != null && dt_count_1.Rows.Count > 0)
        {
            int count_num = dt_count_1.Rows.Count;

            if (count_num > 0)
            {
                int_str = get_workflow_last(username, count_num);
            }
        }
        return int_str;
    }
    
    //此用户未审批的工作流
    private string get_workflow_last(string username,int count_num)
    {
        String int_str = "";
        string private_rec_sql = "SELECT mis_workflow_forms_list.inputor AS workflow_inputor,mis_workflow_forms_list.input_time AS workflow_input_time, mis_workflow_step.flow_order_id, mis_workflow_step.audit_username, mis_workflow_step.audit_state, mis_workflow_forms_list.apply_state, mis_workflow_step.next_alert_time FROM mis_workflow_forms_list RIGHT OUTER JOIN mis_workflow_step ON mis_workflow_forms_list.flow_order_id = mis_workflow_step.flow_order_id";
        
        string wx_unacceptce_query_sql2 = "SELECT top 1 workflow_inputor,workflow_input_time,flow_order_id FROM ("+private_rec_sql+") DERIVEDTBL where audit_username='"+username+"' and apply_state=0 and audit_state=0 order by workflow_input_time desc";
        
        DbConnNameSpace.DbConn conn_1 = new DbConnNameSpace.DbConn();
        DataSet ds_count_1 = conn_1.GetDataSet(wx_unacceptce_query_sql2, "news_infoTable");
        DataTable dt_count_1 = ds_count_1.Tables["news_infoTable"];
        if (dt_count_1 != null && dt_count_1.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            String inputor = dt_count_1.Rows[0]["workflow_inputor"].ToString() +"-编号："+ dt_count_1.Rows[0]["flow_order_id"].ToString();

            String input_time = Convert.ToDateTime(dt_count_1.Rows[0]["workflow_input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("workflow")))
            {
                return "";
            }
            
            string tishi_show = new_time_show(input_time);

            String tishi_shows = "<span id=\"workflow_check_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
            String js_function = "open_workflowcheck('1',this);";
            int_str = int_str + show_meun_info("workflow", "审批工作流", js_function, count_num, "images/workflow_check.png", tishi_show, HttpUtility.HtmlEncode(inputor));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //未审批的工作联络单
    private string get_work_liaison_news_count(string username)
    {
        String int_str = "";
        int count_num = 0;
        DbConnNameSpace.DbConn conn_1 = new DbConnNameSpace.DbConn();
        string private_rec_sql = "SELECT work_liaison.work_liaison_id FROM work_liaison INNER JOIN work_liaison_audit ON (work_liaison.work_liaison_id = work_liaison_audit.work_liaison_id) where work_liaison_audit.audit_state='待审' and work_liaison_audit.auditor='" + username + "'";
        DataSet ds_count_1 = conn_1.GetDataSet(private_rec_sql, "news_infoTable");
        DataTable dt_count_1 = ds_count_1.Tables["news_infoTable"];
        if (dt_count_1 != null && dt_count_1.Rows.Count > 0)
        {
            int count_1 = dt_count_1.Rows.Count;
            if (count_1 > 0)
            {
                count_num = count_num + count_1;
            }
        }
        string work_liaison_send_notic = "SELECT work_liaison.ID FROM work_liaison LEFT OUTER JOIN work_liaison_readable ON work_liaison.ID = work_liaison_readable.send_id where work_liaison_readable.work_readable_user_name='" + username + "' and work_liaison_readable.readable='0' and (work_liaison.state='已送达' or work_liaison.state='审核中' or work_liaison.state='进行中')";
        DataSet ds_count_2 = conn_1.GetDataSet(work_liaison_send_notic, "news_infoTable2");
        DataTable dt_count_2 = ds_count_2.Tables["news_infoTable2"];
        if (dt_count_2 != null && dt_count_2.Rows.Count > 0)
        {
            int count_2 = dt_count_2.Rows.Count;
            if (count_2 > 0)
            {
                count_num = count_num + count_2;
            }
        }

        if (count_num > 0)
        {
            int_str = get_work_liaison_last(username, count_num);
        }
        return int_str;
    }
    
    //最新的未审批的工作联络单
    private string get_work_liaison_last(string username, int count_num)
    {
        String int_str = "";
        PopedomSqlNamespace.PopedomSql ps = new PopedomSqlNamespace.PopedomSql();
        //获取单据权限
        string sel_popedom = ps.GetPopedomSql(username);
        string work_liaison_send_notic = "SELECT top 1 sender_name,work_liaison.title,work_liaison.input_time FROM work_liaison where ((sendto_zs_username like '%," + username + ",%' or sendto_cs_username like '%," + username + ",%' or sendto_zf_username like '%," + username + ",%') and (state='已送达' or state='已发送' or state='进行中' or state='已结案')) or (audit_user_name like '%," + username + ",%') or (sender='" + username + "') order by work_liaison.input_time desc";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(work_liaison_send_notic, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            String title = dt_count_notice.Rows[0]["sender_name"].ToString() + "-" + dt_count_notice.Rows[0]["title"].ToString();
            //转日期格式
            String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("work_liaison")))
            {
                return "";
            }
            string tishi_show = new_time_show(input_time);

            String tishi_shows = "<span id=\"work_liaison_check_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
            String js_function = "open_work_liaison_list('1',this)";
            int_str = int_str + show_meun_info("work_liaison", "审批工作联络单", js_function, count_num, "images/work_liaison_check.png", tishi_show, HttpUtility.HtmlEncode(title));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //未处理的备忘录
    private string get_memo_news_count(string username)
    {
        String int_str = "";
        string wx_memo_unread_sql = "select id from new_memo where username='" + username + "' and memo_type=0 and wait_deal=1";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_memo_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            int count_num = dt_count_notice.Rows.Count;
            if (count_num > 0)
            {
                int_str = get_memo_last(username, count_num);
            }
        }
        return int_str;
    }
    
    //最新的未处理的备忘录
    private string get_memo_last(string username, int count_num)
    {
        String int_str = "";
        string wx_memo_unread_sql = "select top 1 memo_sort,title,input_time from new_memo where username='" + username + "' and memo_type=0 and wait_deal=1 order by input_time desc";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_memo_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            String title = dt_count_notice.Rows[0]["memo_sort"].ToString() + "-" + dt_count_notice.Rows[0]["title"].ToString();
            //转日期格式
            String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("memo")))
            {
                return "";
            }
            string tishi_show = new_time_show(input_time);

            String tishi_shows = "<span id=\"memo_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
            String js_function = "open_memo_list('1',this)";
            int_str = int_str + show_meun_info("memo", "备忘录", js_function, count_num, "images/memo_list.png", tishi_show, HttpUtility.HtmlEncode(title));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //会议纪要
    private string get_meeting_news_count(string username)
    {
        String int_str = "";
        string wx_meeting_unread_sql = "select id from meetingsummary where datediff(day,meetingday,getdate())=0 and ((','+ attendstuff3 +',') like '%," + username + ",%')";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_meeting_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            int count_num = dt_count_notice.Rows.Count;
            if (count_num > 0)
            {
                int_str = get_meeting_last(username, count_num);
            }
        }
        return int_str;
    }
    
    //最新的会议纪要
    private string get_meeting_last(string username, int count_num)
    {
        String int_str = "";
        string wx_meeting_unread_sql = "select top 1 meetingname,subject,meetingday from meetingsummary where datediff(day,meetingday,getdate())=0 and ((','+ attendstuff3 +',') like '%," + username + ",%')";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_meeting_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            String title = dt_count_notice.Rows[0]["meetingname"].ToString() + "-" + dt_count_notice.Rows[0]["subject"].ToString();
            //转日期格式
            String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["meetingday"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("meeting")))
            {
                return "";
            }
            string tishi_show = new_time_show(input_time);

            String tishi_shows = "<span id=\"meeting_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
            String js_function = "open_meeting_list('1',this)";
            int_str = int_str + show_meun_info("meeting", "会议纪要", js_function, count_num, "images/meeting.jpg", tishi_show, HttpUtility.HtmlEncode(title));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //工作计划
    private string get_work_plan_news_count(string username)
    {
        String int_str = "";
        string wx_work_plan_unread_sql = "SELECT distinct title, recdate, task_id FROM workrep where types='public' and parents is null and delflag=0 and (dept_all_code like '" + user_dept_all_code + "%' or superior_dept_all_code like '" + user_dept_all_code + "%') and (state<2) and (username ='" + username + "' or superior='" + username + "') order by recdate desc";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_work_plan_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            int count_num = dt_count_notice.Rows.Count;
            if (count_num > 0)
            {
                int_str = get_work_plan_last(username, count_num);
            }
        }
        return int_str;
    }
    
    //最新的工作计划
    private string get_work_plan_last(string username, int count_num)
    {
        String int_str = "";
        string wx_work_plan_unread_sql = "SELECT top 1 title, recdate, task_id FROM workrep where types='public' and parents is null and delflag=0 and (dept_all_code like '" + user_dept_all_code + "%' or superior_dept_all_code like '" + user_dept_all_code + "%') and (state<2) and (username ='" + username + "' or superior='" + username + "') order by recdate desc";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_work_plan_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            String title = dt_count_notice.Rows[0]["title"].ToString();
            //转日期格式
            String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["recdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("work_plan")))
            {
                return "";
            }
            string tishi_show = new_time_show(input_time);

            String tishi_shows = "<span id=\"work_plan_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
            String js_function = "open_work_plan_list('1',this)";
            int_str = int_str + show_meun_info("work_plan", "工作计划", js_function, count_num, "images/work_plan_list.png", tishi_show, HttpUtility.HtmlEncode(title));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //改善提案
    private string get_overtrue_news_count(string username)
    {
        UserPopedomNameSpace.UserPopedom up = new UserPopedomNameSpace.UserPopedom();
        int popedom_value_100125 = up.AppGet_userpopedom(username, "00.100125");

        String int_str = "";
        int count_num = 0;
        String wx_work_plan_unread_sql = "select id from overtrue_improving where delable<>1 and datediff(day,update_time,getdate())=0";
        if (popedom_value_100125 < 1)
        {
            wx_work_plan_unread_sql = wx_work_plan_unread_sql + " and ((" + all_popedom + ") or inputor_username='" + username + "' or popedom='0' or (tracker_email like '%," + username + "@%'))"; //单据权限控制 
        }
        wx_work_plan_unread_sql = wx_work_plan_unread_sql + " order by update_time desc";

        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_work_plan_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            int count_get = dt_count_notice.Rows.Count;
            if (count_get > 0)
            {
                count_num = count_get;
            }
        }

        if (count_num > 0)
        {
            int_str = get_overtrue_last(username, count_num,popedom_value_100125);
        }
        return int_str;
    }
    
    //最新的改善提案
    private string get_overtrue_last(string username, int count_num,int popedom_100125)
    {
        String int_str = "";
        string wx_work_plan_unread_sql = "select top 1 title,sort,input_time from overtrue_improving where delable<>1 and datediff(day,update_time,getdate())=0";
        if(popedom_100125<1)
        {
            wx_work_plan_unread_sql = wx_work_plan_unread_sql + " and ((" + all_popedom + ") or inputor_username='" + username + "' or popedom='0' or (tracker_email like '%," + username + "@%'))";//单据权限控制 
        }
        wx_work_plan_unread_sql = wx_work_plan_unread_sql + " order by update_time desc";

        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_work_plan_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            if (count_num > 99)
            {
                count_num = 99;
            }

            String title = dt_count_notice.Rows[0]["sort"].ToString() + "-" + dt_count_notice.Rows[0]["title"].ToString();
            //转日期格式
            String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("overture")))
            {
                return "";
            }
            string tishi_show = new_time_show(input_time);

            String tishi_shows = "<span id=\"overtrue_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
            String js_function = "open_ovtlist('1',this);";
            int_str = int_str + show_meun_info("overture", "改善提案", js_function, count_num, "images/overtrue_list.png", tishi_show, HttpUtility.HtmlEncode(title));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //车辆预约管理
    private string get_car_news_count(string username)
    {
        UserPopedomNameSpace.UserPopedom up = new UserPopedomNameSpace.UserPopedom();
        int popedom_value_100537 = up.AppGet_userpopedom(username, "00.100537");
        int popedom_value_100538 = up.AppGet_userpopedom(username, "00.100538");
        
        String int_str = "";
        int count_num = 0;

        if(popedom_value_100537>0 || popedom_value_100538>0)
        {        
            String wx_car_book_unread_sql = "select id from booking where delable<>1 and ((auditing=1 and confirmed=0) or auditing=0) order by starttime";
                
            if (popedom_value_100537 > 0 && popedom_value_100538 <= 0)
            {    
                wx_car_book_unread_sql = "select id from booking where delable<>1 and auditing=1 and confirmed=0 order by starttime";
            }
            
            if (popedom_value_100537 <= 0 && popedom_value_100538 > 0)
            {    
                wx_car_book_unread_sql = "select id from booking where delable<>1 and auditing=0 order by starttime";
            }

            DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
            DataSet ds_count_notice = conn_3.GetDataSet(wx_car_book_unread_sql, "news_infoTable");
            DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
            if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
            {
                int count_get = dt_count_notice.Rows.Count;
                if (count_get > 0)
                {
                    count_num = count_get;
                }
            }
        }

        if (count_num > 0)
        {
            int_str = get_car_last(username, count_num,popedom_value_100537,popedom_value_100538);
        }
        return int_str;
    }
    
    //最新的车辆预约管理
    private string get_car_last(string username,int count_num,int popedom_100537,int popedom_100538)
    {
        String int_str = "";
        
        if(popedom_100537>0 || popedom_100538>0)
        {    
            string wx_car_book_unread_sql = "select top 1 username,equipment,starttime from booking where delable<>1 and ((auditing=1 and confirmed=0) or auditing=0) order by starttime desc";
                
            if(popedom_100537>0 && popedom_100538<=0)
            {    
                wx_car_book_unread_sql = "select top 1 username,equipment,starttime from booking where delable<>1 and auditing=1 and confirmed=0 order by starttime desc";    
            }
            
            if(popedom_100537<=0 && popedom_100538>0)
            {    
                wx_car_book_unread_sql = "select top 1 username,equipment,starttime from booking where delable<>1 and auditing=0 order by starttime desc";    
            }
            
            DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
            DataSet ds_count_notice = conn_3.GetDataSet(wx_car_book_unread_sql, "news_infoTable");
            DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
            if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
            {
                if (count_num > 99)
                {
                    count_num = 99;
                }

                //转日期格式
                String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["starttime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("bookcar")))
                {
                    return "";
                }
                string tishi_show = new_time_show(input_time);

                String title = dt_count_notice.Rows[0]["username"].ToString()+"预约"+dt_count_notice.Rows[0]["equipment"].ToString();

                String tishi_shows = "<span id=\"car_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
                String js_function = "open_car_book('1',this);";
                int_str = int_str + show_meun_info("bookcar", "车辆预约审批", js_function, count_num, "images/car_list.png", tishi_show, HttpUtility.HtmlEncode(title));
                lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
            }
        }
        return int_str;
    }
    
    //新邮件提醒
    private string get_new_email_news_count(string username)
    {
        String int_str = "";
        int count_num = 0;
        DbConnNameSpace.DbConn conn_4 = new DbConnNameSpace.DbConn();
        //获取邮箱账号
        string login_email_accountid = "";
        string login_email_folderid = "";
        
        string sql_new_email = "SELECT dbo.hm_accounts.accountaddress, dbo.hm_accounts.accountid, dbo.hm_imapfolders.folderid, dbo.hm_imapfolders.foldername FROM dbo.hm_accounts LEFT OUTER JOIN dbo.hm_imapfolders ON dbo.hm_accounts.accountid = dbo.hm_imapfolders.folderaccountid WHERE (dbo.hm_imapfolders.foldername = 'INBOX') AND (dbo.hm_accounts.accountaddress like '" + username + "@%')";
        DataSet ds_new_email = conn_4.GetDataSet(sql_new_email, "email_infoTable");
        DataTable dt_new_email = ds_new_email.Tables["email_infoTable"];
        if (dt_new_email != null && dt_new_email.Rows.Count > 0)
        {
            login_email_accountid = dt_new_email.Rows[0]["accountid"].ToString();
            login_email_folderid = dt_new_email.Rows[0]["folderid"].ToString();
        }
        if(login_email_accountid+"CS"!="CS" && login_email_folderid+"CS"!="CS")
        {
            //获取新邮件
            string sql_new_email_2 = "SELECT count(messageid) as messagenum from hm_messages where messageaccountid='" + login_email_accountid + "' and messagefolderid='" + login_email_folderid + "' and (messageflags=32 or messageflags=64 or messageflags=0 or messageflags=96)";
            DataSet ds_new_email_2 = conn_4.GetDataSet(sql_new_email_2, "news_infoTable");
            DataTable dt_new_email_2 = ds_new_email_2.Tables["news_infoTable"];
            if (dt_new_email_2 != null && dt_new_email_2.Rows.Count > 0)
            {
                int count_get = Convert.ToInt32(dt_new_email_2.Rows[0]["messagenum"].ToString());
                if (count_get > 0)
                {
                    count_num = count_get;
                }
            }
        }
        if (count_num > 0)
        {
            //查询新邮件详情
            int_str = get_new_email_last(username, count_num,login_email_accountid,login_email_folderid);
        }
        return int_str;
    }
    
    //最新的新邮件提醒
    private string get_new_email_last(string username, int count_num, string my_accountid, string messagefolderid)
    {
    
        String int_str = "";
        string wx_new_email_unread_sql_2 = "SELECT top 1 Message_Subject,Message_From,messagecreatetime from hm_messages where messageaccountid='" + my_accountid + "' and messagefolderid='" + messagefolderid + "' and (messageflags=32 or messageflags=64 or messageflags=0 or messageflags=96) order by messageid desc";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_new_email_unread_sql_2, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            String notice_content = "";

            String New_mail_from = dt_count_notice.Rows[0]["Message_From"].ToString();
            String New_mail_subject = dt_count_notice.Rows[0]["Message_Subject"].ToString();
            if (New_mail_subject + "CS" != "CS")
            {
                notice_content = New_mail_from + "：" + New_mail_subject;
            }
            else
            {
                notice_content = "请查阅新邮件。";
            }

            if (count_num > 99)
            {
                count_num = 99;
            }
            
            string tishi_shows = "<span id=\"new_email_list_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";

            //转日期格式
            String input_time = Convert.ToDateTime(dt_count_notice.Rows[0]["messagecreatetime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
            if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("email")))
            {
                return "";
            }
            string tishi_show = new_time_show(input_time);

            String js_function = "document.location.href='../mb_app/app_login_web.asp?wxoalogin=yes&action_type=listemail&action_mode=" + messagefolderid + "'";
            int_str = int_str + show_meun_info("email", "未读邮件提醒", js_function, count_num, "images/mail.jpg", tishi_show, HttpUtility.HtmlEncode(notice_content));
            lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
        }
        return int_str;
    }
    
    //拜访记录回复提醒
    private string get_crm_client_trace_news_count(string username)
    {
        String int_str = "";
        
        string wx_notice_unread_sql = "select count(id) as count_num from crm_file_brower_log where username='"+ username +"' and file_sort='follow_up_feedback' and flag=0";
        
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_notice_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            int count_num = Convert.ToInt32(dt_count_notice.Rows[0]["count_num"].ToString());
            if (count_num > 0)
            {
                //查询最新未读的拜访记录回复
                int_str = get_crm_client_trace_last(username, count_num);
            }
        }
        return int_str;
    }
    
    //最新的拜访记录回复
    private string get_crm_client_trace_last(string username, int count_num)
    {
        String int_str = "";
        
        string wx_notice_unread_sql = "select top 1 file_id from crm_file_brower_log where username='"+ username +"' and file_sort='follow_up_feedback' and flag=0";
 
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_notice_unread_sql, "news_infoTable");
        DataTable dt_count_notice = ds_count_notice.Tables["news_infoTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            string file_id = dt_count_notice.Rows[0]["file_id"].ToString();
            if (file_id+"CS"!="CS")
            {
                string last_record_sql = "select client_name,rDate,rType,ruser from CRM_records where record_innerid='" + file_id + "'";
                DataSet last_record_ds = conn_3.GetDataSet(last_record_sql, "last_recordTable");
                DataTable last_record_dt = last_record_ds.Tables["last_recordTable"];
                if (last_record_dt != null && last_record_dt.Rows.Count > 0)
                {
                    string ruser = last_record_dt.Rows[0]["ruser"].ToString();
                        
                    string respondent = last_record_dt.Rows[0]["ruser"].ToString() + "录入了" + last_record_dt.Rows[0]["client_name"].ToString() + "拜访记录";
                    if (count_num > 99)
                    {
                        count_num = 99;
                    }

                    string tishi_shows = "<span id=\"follow_up_feedback_tishi\" class=\"csun_tishi\" style=\"display:block;\">" + count_num + "</span>";
                    //转日期格式
                    String input_time = Convert.ToDateTime(last_record_dt.Rows[0]["rDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("client_mgn")))
                    {
                        return "";
                    }
                    string tishi_show = new_time_show(input_time);

                    String js_function = "document.location.href='/mis/mb_app/crm_client_trace_follow_up_feedback.aspx'";
                    int_str = int_str + show_meun_info("client_mgn", "新的拜访记录", js_function, count_num, "images/online_user.jpg", tishi_show, HttpUtility.HtmlEncode(respondent));
                    lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
                }
            }
        }
        return int_str;
    }
    
    //聊天记录
    private string get_msg_list()
    {
        String int_str = "";

        ClearHtmlNamespace.ClearHtml Clear = new ClearHtmlNamespace.ClearHtml();
        HtmlToNtextNameSpace.HtmlToNtext htn = new HtmlToNtextNameSpace.HtmlToNtext();
        
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();

        string default_cs_interid100025_img = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAACXBIWXMAAASdAAAEnQF8NGuhAAAABGdBTUEAALGOfPtRkwAAACBjSFJNAAB6JQAAgIMAAPn/AACA6QAAdTAAAOpgAAA6mAAAF2+SX8VGAAAFP0lEQVR42mIMXGXBMJQBQAAxMQxxABBAQ94DAAE05D0AEEBD3gMAATTkPQAQQEPeAwABNOQ9ABBAQ94DAAE05D0AEEBD3gMAATTkPQAQQEPeAwABNOQ9ABBAQ94DAAE05D0AEEBD3gMAATTkPQAQQCxUNEuIU0RJQF2UW/Lnnx/PPj+8+e7q////aO0BgACijgcYGRh91SKcFX1l+RQhIv/+/zv/4vjq6wtuvb1CUw8ABBCzZqgMpamQkSnVqCREM4GfXRDhJUZGKV45Mym7O+9vvPr6nHYeAAggKuQBF0U/D+UgrFJ87AJ5prUSPNK49LIzc1BoO0AAUZqEeNn4w7WT8SgQ4RIHRs6U061o4poi+gHq0TJ8Cr/+/jr0cMeGW8vIyzAAAUSpB1yU/AQ5RPCrsZRxWnJ5+ocf7+AiTgo+6UalrMxsEG6sXrYkr+zs872///4i1QEAAcREYerXFzMlqIyThUtf3BzOleaVTzEsgrseng59VMLIcANAAFHkASFOUVFuCWJUqghqwNneqmEcLJyYarxUQ0W5JEh1A0AAUeQBblZeLlYeYlTywQooZkZmfXEzrGqEOcVUhDRJdQNAAFHkAWBZCawBiEtsUGU8bHyc2IIfAoAlL6luAAggijzw/ffX73++EqPy869PMJ8w4ytSGEkuVAACiCIPvPv++u3318SovPf+BoTx6ef7n39/4lL25vtLUt0AEEAUeeD3v9/33t8kqOzb7y/nXhyHsP/+/3v9zUWsyn7+/UGMaWgAIIAorYn33t9MsPA+8fTgu+9v4Nzd9zZiVXbq6aHHnx6Q6gCAAKLUAw8/3t1yeyUeBcD6a+31hcgiwBhYc30BMCqQBR9/ur/48rQ//36T6gCAAKJCW2j19fkXX57CKvX335/5Fyc8//IYTXzltbl3311HFll4cfKbby/JsB0ggKjggR9/vs8424nV+kOPdh1+tBtr85uNmZ3CAhQCAAKIOv2Bl1+fPfv8CNhuQxPHjBlgC0JdSMdXLVJBQBVZPFY3i5mJ5djjva+/vSDJaoAAoo4HxLml5fiVMMWdFX2OPtkLTEgQrqKAWrJhIdADQLdieixeL8dXNeLq63N77m8Gkv+Ia5wCBBAVOjRaIgZZJpVY04A4txSwFQTs0Lz5/gqcod8Cc/C7H29YmdiwNqI4Wbnk+ZUdFbzk+VUefLj1+ddHgrYDBBAj2bOUPGy8VjLOJlI2QA9wsXLjUfn195eTTw/uf7AV6HpIuALbp0aSVsB+AtC5uHQ9//Kk8VAewd4cQACR4wFgSrCX93CQ9wR2uIjXBeyv3PtwC5injz/ZB0noQG+kGZUCjcKl5cKLk7POd7/48hSPsQABRFoSkuSRidPLBiZWHTFjdhbSeoPAhp8Qp4iBhDkw0r7+/vzw4x1gqQ/M5briJsB2KFYtEjwyH36+w1VzQwBAAJGQiZUE1UssWvF0cIkPhTyzOjl+5WVXZgKL4EUXpyQbFmFV+evvz48/3uM3DSCAiE1CwEKm2qaXjA4HHgCswoH1F1qVTCoACCAmIvNrhnEFdV0PBD6q4YYSlC50AAggojxgLGmtIaxLi1EdZ0VfYMeaEhMAAogozbpiJjQaltIU0UdrU5AKAAKIqEwM7I7IgypaRuq6Htgievr5IbyeJg8ABBDjUF9uAxBAQ354HSCAhrwHAAJoyHsAIICGvAcAAmjIewAggIa8BwACaMh7ACCAhrwHAAJoyHsAIICGvAcAAmjIewAggIa8BwACaMh7ACCAhrwHAAJoyHsAIICGvAcAAgwAwfR5l4Kr7FAAAAAASUVORK5CYII=";
        
        //单聊
        string sql_tmsg_2 = "(SELECT a.Id, a.meeting_id, a.meeting_name, a.Send, a.[Content], a.DateAndTime FROM msg AS a INNER JOIN (SELECT Send, MAX(Id) AS d FROM msg WHERE (meeting_id = 'both') AND (Receive = '" + username + "') and (DateAndTime>'" + System.DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd") + "') GROUP BY Send) AS b ON a.Send = b.Send AND a.Id = b.d)";
        string sql_tmsg_3 = "(SELECT a.Id, a.meeting_id, a.meeting_name, a.Receive as Send, a.[Content], a.DateAndTime FROM msg AS a INNER JOIN (SELECT Receive, MAX(Id) AS d FROM msg WHERE (meeting_id = 'both') AND (Send = '" + username + "') and (DateAndTime>'" + System.DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd") + "') GROUP BY Receive) AS b ON a.Receive = b.Receive AND a.Id = b.d)";

        //会议
        string sql_mmsg = "(SELECT a.Id, a.meeting_id, ISNULL (a.meeting_subject, a.meeting_id) as meeting_name, a.Send,a.[Content], a.DateAndTime FROM (SELECT msg.Id, msg.meeting_id, multi_meeting.meeting_subject, msg.Send, msg.[Content], msg.DateAndTime FROM msg LEFT OUTER JOIN multi_meeting ON msg.meeting_id = multi_meeting.meeting_id WHERE (msg.meeting_id <> 'both') and (multi_meeting.username = '" + username + "') and (multi_meeting.over_flag <> 4)) AS a INNER JOIN (SELECT meeting_id, MAX(Id) AS d FROM (SELECT msg.Id, msg.meeting_id FROM msg LEFT OUTER JOIN multi_meeting ON msg.meeting_id = multi_meeting.meeting_id WHERE (msg.meeting_id <> 'both') and (msg.DateAndTime>'" + System.DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd") + "') and (multi_meeting.username = '" + username + "') and (multi_meeting.over_flag <> 4)) as c GROUP BY meeting_id) AS b ON a.meeting_id = b.meeting_id AND a.Id = b.d)";

        string union_sql = "("+ sql_tmsg_2 +") union all ("+ sql_tmsg_3 +") union all ("+ sql_mmsg +")";
        
        string last_contact_sql = "select view_msg_log.*,userinf.name,userinf.username,userinf.post_name,userinf.userdept,userinf.inner_id from ("+union_sql+") as view_msg_log LEFT OUTER JOIN userinf ON userinf.username = view_msg_log.Send order by view_msg_log.id DESC";

        DataSet ds_last_contact1 = conn.GetDataSet(last_contact_sql, "menuTable");
        DataTable dt_last_contact1 = ds_last_contact1.Tables["menuTable"];
        if (dt_last_contact1 != null && dt_last_contact1.Rows.Count > 0)
        {
            string getUserAll = ",";
            string getMeetingAll = ",";

            for (int i = 0; i < dt_last_contact1.Rows.Count; i++)
            {
                string row_meeting_id = dt_last_contact1.Rows[i]["meeting_id"].ToString();
                string user_2_inner_id = dt_last_contact1.Rows[i]["inner_id"].ToString();
                string rs_send_user_id = dt_last_contact1.Rows[i]["send"].ToString();
                string num_is0 = dt_last_contact1.Rows[i]["id"].ToString();
                string row_name = dt_last_contact1.Rows[i]["name"].ToString();
                string content = dt_last_contact1.Rows[i]["Content"].ToString();
                string time_show = dt_last_contact1.Rows[i]["DateAndTime"].ToString();

                string tishi_show = new_time_show(time_show);
                string sendnames = rs_send_user_id;

                if (rs_send_user_id == "")
                {
                    row_name = "陌生人";
                }

                time_show = Convert.ToDateTime(time_show).ToString("yyyy-MM-dd HH:mm:ss");
                content = htn.GetHtml(content);
                if (content.ToLower().IndexOf("<img") > -1)
                {
                    content = "[图片]";
                }
                else if (content.ToLower().IndexOf("<audio") > -1)
                {
                    content = "[语音]";
                }
                else
                {
                    content = ReplaceHtmlTag(content, 0);
                    content = HttpUtility.HtmlEncode(content);
                }
                
                if (row_meeting_id == "both")
                {
                    //已删除的提醒不再显示
                    if (Convert.ToDateTime(time_show) <= Convert.ToDateTime(getLastDelTime("chat_person" + sendnames)))
                    {
                        continue;
                    }
            
                    if (getUserAll + "CS" != "CS" && Left(getUserAll, 1) == ",")
                    {
                        getUserAll = Right(getUserAll, (getUserAll.Length - 1));
                    }
                    if (getUserAll + "CS" != "CS" && Right(getUserAll, 1) == ",")
                    {
                        getUserAll = Left(getUserAll, (getUserAll.Length - 1));
                    }

                    string retuser = "," + getUserAll + ",";

                    if (retuser.IndexOf("," + rs_send_user_id + ",") <= -1)
                    {
                        getUserAll = getUserAll + "," + rs_send_user_id;

                        int last_msg_state = 0;
                        int show_num = 0;

                        //获取未读消息数
                        string get_message_count_byid = get_message_count(rs_send_user_id);
                        
                        show_num = Convert.ToInt32(get_message_count_byid);
                        if (show_num > 99)
                        {
                            show_num = 99;
                        }
                        
                        if(show_num>0)
                        {
                            //删除删除记录
                            conn.ExecSQL("delete from app_personal_value where info_code='news_msg_del' and username='" + username + "' and T_value='" + rs_send_user_id + "' and N_value='4';");

                            show_num.ToString();
                        }
                        else
                        {
                            //判断已删除的记录
                            last_msg_state = get_show_last_msg_state(rs_send_user_id);
                        }

                        //没有未读消息且已删除的，不显示
                        if (last_msg_state == 0)
                        {
                            string url_str = "";
                            if (rs_send_user_id != "")
                            {
                                url_str = url_str + show_meun_info("chat_person" + sendnames, row_name, "open_chat_window('" + HttpUtility.JavaScriptStringEncode(rs_send_user_id) + "','1',this)", show_num, "/files/user_pic/" + user_2_inner_id + "_nEO_img.jpg", tishi_show, content);
                                lst.Add(new Player(url_str, Convert.ToDateTime(time_show)));
                            }
                        }
                    }
                }
                else
                {
                    //已删除的提醒不再显示
                    if (Convert.ToDateTime(time_show) <= Convert.ToDateTime(getLastDelTime("chat_group" + row_meeting_id)))
                    {
                        continue;
                    }
                    if (getMeetingAll + "CS" != "CS" && Left(getMeetingAll, 1) == ",")
                    {
                        getMeetingAll = Right(getMeetingAll, (getMeetingAll.Length - 1));
                    }
                    if (getMeetingAll + "CS" != "CS" && Right(getMeetingAll, 1) == ",")
                    {
                        getMeetingAll = Left(getMeetingAll, (getMeetingAll.Length - 1));
                    }

                    string retmeetingid = "," + getMeetingAll + ",";

                    if (retmeetingid.IndexOf("," + row_meeting_id + ",") <= -1)
                    {
                        int last_msg_state = 0;
                        getMeetingAll = getMeetingAll + "," + row_meeting_id;

                        string show_num_str = "0";
                        int show_num = Convert.ToInt32(show_num_str);
                        
                        string meeting_name_2 = get_meeting_msg_name(row_meeting_id);
                        string meeting_name = meeting_name_2;
                        if(meeting_name+"CS"=="CS")
                        {
                            meeting_name = "网络会议";
                        }
                        
                        if (show_num > 99)
                        {
                            show_num = 99;
                        }

                        if(show_num>=0)
                        {
                            //删除删除记录
                            conn.ExecSQL("delete from app_personal_value where info_code='news_msg_meeting_del' and username='" + username + "' and T_value='" + row_meeting_id + "' and N_value='4';");

                            show_num.ToString();
                            
                            last_msg_state = 0;
                        }
                        else
                        {
                            last_msg_state = 0;
                        }
                        
                        if (last_msg_state == 0)
                        {
                            string url_str = "";
                            url_str = url_str + show_meun_info("chat_group" + row_meeting_id, meeting_name, "open_chat_group('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(row_meeting_id)) + "','1',this,'" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(meeting_name_2)) + "')", show_num, default_cs_interid100025_img, tishi_show, HttpUtility.HtmlEncode(row_name)+"："+content);
                            lst.Add(new Player(url_str, Convert.ToDateTime(time_show)));
                        }
                    }
                }
            }
        }
        return int_str;
    }
    
    //获取会员的未读消息数
    private string get_message_count(string send)
    {
        string count_num = "0";
        DbConnNameSpace.DbConn conn_4 = new DbConnNameSpace.DbConn();
        string sql_str = "select count(id) as message_count from msg where send='" + send + "' and receive='" + username + "' and Receiver_Flag=0 and meeting_id='both' and ReadFlag=0";
        DataSet ds_4 = conn_4.GetDataSet(sql_str, "countTable");
        DataTable dt_4 = ds_4.Tables["countTable"];
        if (dt_4 != null && dt_4.Rows.Count > 0)
        {
            count_num = dt_4.Rows[0]["message_count"].ToString();
        }
        return count_num;
    }
    
    //获取会议名称
    private string get_meeting_msg_name(string meeting_id)
    {
        String int_str = "";
        string wx_notice_unread_sql = "SELECT meeting_subject FROM multi_meeting where user_flag=0 and meeting_id='" + meeting_id + "'";
        DbConnNameSpace.DbConn conn_3 = new DbConnNameSpace.DbConn();
        DataSet ds_count_notice = conn_3.GetDataSet(wx_notice_unread_sql, "menuTable");
        DataTable dt_count_notice = ds_count_notice.Tables["menuTable"];
        if (dt_count_notice != null && dt_count_notice.Rows.Count > 0)
        {
            int_str = dt_count_notice.Rows[0]["meeting_subject"].ToString();
        }
        return int_str;
    }
    
    //获取会议未读消息数
    private string get_meeting_msg_unread_num(string meeting_id)
    {
        string count_num = "0";
        string wx_get_num_XHHYSB_MEETING_NO_READ = "SELECT COUNT(multi_meeting.id) AS unread_num FROM multi_meeting RIGHT OUTER JOIN msg ON multi_meeting.meeting_id = msg.meeting_id WHERE (multi_meeting.enter_flag = 0) AND (multi_meeting.over_flag <> 4) AND (multi_meeting.username = '" + username + "')  AND (NOT (msg.meeting_APP_reader LIKE '%," + username + ",%')) AND ((multi_meeting.brower_time_flag = 1)  or (multi_meeting.brower_time_flag = 0 and msg.DateAndTime >= multi_meeting.join_time)) and msg.meeting_id='" + meeting_id + "'";
        DbConnNameSpace.DbConn conn_4 = new DbConnNameSpace.DbConn();
        DataSet ds_4 = conn_4.GetDataSet(wx_get_num_XHHYSB_MEETING_NO_READ, "menuTable");
        DataTable dt_4 = ds_4.Tables["menuTable"];
        if (dt_4 != null && dt_4.Rows.Count > 0)
        {
            count_num = dt_4.Rows[0]["unread_num"].ToString();
        }
        return count_num;
    }
    
    //判断今日工作日志
    private void getWorklogsubNowDate()
    {
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        String c_id = "";
        //2.1.获取非日工作汇报设置，查阅人员
        string worklog_recever_sql = "SELECT T_value FROM all_personal_value WHERE info_code='T100025' and username='" + username + "'";
        DataTable worklog_recever_dt = conn.GetDataSet(worklog_recever_sql, "dt").Tables["dt"];
        if (worklog_recever_dt != null && worklog_recever_dt.Rows.Count > 0)
        {
            string C_UserName = worklog_recever_dt.Rows[0]["T_value"].ToString();
            c_id = c_id + "," + C_UserName;
        }

        //irt_info_code=T100025' 这个参数别误删除
        string strSql = "select * from mis_workrep_forward where info_code='T100025' and CHARINDEX('," + username + ",',T_value)>0 and W_value=1";
        DataTable dt = conn.GetDataSet(strSql, "dtshr").Tables["dtshr"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                c_id = c_id + "," + dt.Rows[i]["username"].ToString() + ",";
            }
        }
        string strSql2 = "select * from mis_workrep_forward where info_code='T100025' and W_value=2 and username='" + username + "'";
        DataTable dtdgn = conn.GetDataSet(strSql2, "dtdgn").Tables["dtdgn"];
        if (dtdgn != null && dtdgn.Rows.Count > 0)
        {
            for (int i = 0; i < dtdgn.Rows.Count; i++)
            {
                c_id = c_id + "," + dtdgn.Rows[i]["T_value"].ToString() + ",";
            }
        }
        //2.2.根据预查阅人员筛选是否相关人员
        if (c_id + "CS" != "CS")
        {
            string sel_sql_12 = "select workrep_for_day.id,workrep_for_day.action_content,workrep_for_day.username,workrep_for_day.input_time,userinf.name from workrep_for_day left outer join userinf on userinf.username=workrep_for_day.username where (datediff(day,recdate,getdate())>=0 and datediff(day,recdate,getdate())<2) and report_for=0 and action='汇报' and '" + c_id + "' like ('%,'+workrep_for_day.username+',%') order by workrep_for_day.id desc";
                        
            DataTable dt_12 = conn.GetDataSet(sel_sql_12, "dt1").Tables["dt1"];
            if (dt_12 != null && dt_12.Rows.Count > 0)
            {
                int show_num = dt_12.Rows.Count;
                //转日期格式
                String input_time = Convert.ToDateTime(dt_12.Rows[0]["input_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                if (Convert.ToDateTime(input_time) <= Convert.ToDateTime(getLastDelTime("work_log")))
                {
                    return;
                }
                string tishi_show = new_time_show(input_time);
                
                string action_user_name = dt_12.Rows[0]["name"].ToString();
                string action_content_show = action_user_name + "：" + dt_12.Rows[0]["action_content"].ToString();
                string js_function = "open_work_log_sub('1',this);";
                string int_str = show_meun_info("work_log", "他人工作日志", js_function, show_num, "images/daywork.png", tishi_show, HttpUtility.HtmlEncode(action_content_show));
                lst.Add(new Player(int_str, Convert.ToDateTime(input_time)));
            }
        }
    }

    //气泡样式
    private String show_meun_info(String id, String name, String id_onclick, int tishi_num, String img_src, String time_show, String info_content)
    {
        String int_str = "";
        String tishi_shows = "";

        String show_name = name;
        if (show_name.Length > 12)
        {
            show_name = Common.Left(show_name, 12) + "...";
        }
        show_name = HttpUtility.HtmlEncode(show_name);

        if (tishi_num > 0)
        {
            tishi_shows = "<span class=\"weui-badge\" id=\"" + HttpUtility.HtmlAttributeEncode(id) + "_tishi\" style=\"position: absolute;top: -.4em;right: -.4em;\">" + tishi_num + "</span>";
        }
        
        int_str = int_str + " <div class=\"weui-cell newmsg_list weui-cell_swiped\" id=\"newmsglist" + row_no + "\" style=\"padding:0 !important\">";
        int_str = int_str + "     <div class=\"weui-cell__bd swipepart\" row-delbtn-status=\"off\" onclick=\"" + id_onclick + "\">";
        int_str = int_str + "         <div class=\"weui-cell\">";
        int_str = int_str + "             <div class=\"weui-cell__hd\" style=\"position: relative;margin-right: 10px;\">";
        int_str = int_str + "                 <img src=\"" + HttpUtility.HtmlAttributeEncode(img_src) + "\" style=\"width: 50px;height: 50px;display: block;border-radius:5px;\" onerror=\"this.src='/files/user_pic/_nEO_img.jpg'\">";
        int_str = int_str + tishi_shows;
        int_str = int_str + "             </div>";
        int_str = int_str + "             <div class=\"weui-cell__bd\">";
        int_str = int_str + "                 <p>" + show_name + "</p>";
        int_str = int_str + "                 <p class=\"weui-media-box__desc\" style=\"word-break:break-all;-webkit-line-clamp:1;margin-top:2px;font-size:14px;\">" + info_content + "</p>";
        int_str = int_str + "             </div>";
        int_str = int_str + "             <div style=\"color:#888888;font-size:1.3rem;position:absolute;right:0;top:0;margin:15px 15px;\">" + time_show + "</div>";
        int_str = int_str + "         </div>";
        int_str = int_str + "     </div>";
        int_str = int_str + "     <div class=\"weui-cell__ft\">";
        int_str = int_str + "         <a class=\"weui-swiped-btn weui-swiped-btn_warn\" style=\"line-height:3em;display:none;\" href=\"javascript:void(0);\" onclick=\"newmsg_del('" + HttpUtility.JavaScriptStringEncode(id) + "','newmsglist" + row_no + "')\">删除</a>";
        int_str = int_str + "     </div>";
        int_str = int_str + " </div>";

        row_no++;
        return int_str;
    }
    
    //获取消息提醒删除时间
    private string getLastDelTime(string del_module_name)
    {
        string del_row_time = "2010-1-1";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string get_last_del_time_sql = "select T_value from all_personal_value where info_code='T100302' and username='" + username + "'";
        DataTable get_last_del_time_dt = conn.GetDataSet(get_last_del_time_sql, "dt").Tables["dt"];
        if (get_last_del_time_dt != null && get_last_del_time_dt.Rows.Count > 0)
        {
            string T_value = get_last_del_time_dt.Rows[0]["T_value"].ToString();
            List<string> nameList = T_value.Split(',').ToList();
            for (int i = 0; i < nameList.Count; i++)
            {
                string row_str = nameList[i].Split('$')[0];
                if ("CS" + row_str + "CS" == "CS" + del_module_name + "CS")
                {
                    del_row_time = nameList[i].Split('$')[1];
                    break;
                }
            }
        }
        return del_row_time;
    }

    private String Left(string param, int length)
    {
        //left函数的实现，返回从左边开始指定长度的字符。
        String result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    private String Right(string param, int length)
    {
        //right函数的实现，返回从右边开始指定长度的字符。
        String result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    
    //查询当前登录用户信息
    private void get_user_info(String username)
    {
        string sqlStr = "select ID,name,userdept,position_all_code,assist_position_all_code,menber_id from userinf_view where username='" + username + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sqlStr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code+"CS"=="CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_menber_id = dt.Rows[0]["menber_id"].ToString();
        }
    }

    //查询跟当前登录用户对话的用户账号
    private string get_send_menber_id(string username)
    {
        string sql_str = "select menber_id from userinf where username='" + username + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sql_str, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        string return_menber_id = "";
        if (dt != null && dt.Rows.Count > 0)
        {
            return_menber_id = dt.Rows[0]["menber_id"].ToString();
        }
        return return_menber_id;
    }

    //用户在线登陆刷新的最后时间
    private void online_time(string username)
    {
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string sql = "update userinf set app_online_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + username + "';" + "update userinf_app set app_apply_time='"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + username + "';";
        conn.ExecSQL(sql);
    }

    //判断时间是年/月/日 中午（ 上午09:10 ）
    private string new_time_show(string time_info)
    {
        string return_show_time = "";
        if (time_info+"CS"!="CS")
        {
            ////将字符换日期格式
            ////判断上次刷新是多久之前
            DateTime now_time = DateTime.Now;
            DateTime row_time = Convert.ToDateTime(time_info);
            if (row_time.Date == now_time.Date.AddDays(-1))
            {
                return_show_time = "昨天";
            }
            else if (now_time.Year == row_time.Year && now_time.Month == row_time.Month && row_time.Day == now_time.Day)
            {
                return_show_time = row_time.ToString("HH:mm");
            }
            else
            {
                return_show_time = row_time.Year + "/" + row_time.Month + "/" + row_time.Day;
            }
        }
        return return_show_time;
    }
    
    //判断消息是否已读
    private string output_new_ico(string file_sort, string file_id, string file_username)
    {
        //默认新的样式
        string rsStr = "1";
        int MoreThanZero = 0;
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        if ((file_sort + "CS").Length <= 20 && (file_id + "CS").Length <= 30 && (file_sort + "CS").Length != 2 && (file_id + "CS").Length != 2)
        {
            string find_sort_str = ",notice,overtrue_improving,meeting,news,article_management,work_liaison,";
            if (find_sort_str.IndexOf("," + file_sort + ",") > -1)
            {
                string joindate = "2015-1-1";
                string sel_sql = "SELECT joindate FROM userinf where username='" + file_username + "'";
                DataSet getds_3 = conn.GetDataSet(sel_sql, "getTable");
                DataTable getdt_3 = getds_3.Tables["getTable"];
                if (getdt_3 != null && getdt_3.Rows.Count > 0)
                {
                    joindate = getdt_3.Rows[0]["joindate"].ToString();
                }

                if (file_sort == "notice")
                {
                    sel_sql = "SELECT id FROM newnotice where noticedate>'" + joindate + "' and noticedate>'" + DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "' and id=" + file_id;
                }
                else if (file_sort == "overtrue_improving")
                {
                    sel_sql = "SELECT id FROM overtrue_improving where input_time>'" + joindate + "' and id=" + file_id;
                }
                else if (file_sort == "meeting")
                {
                    sel_sql = "SELECT id FROM meetingsummary where input_time>'" + joindate + "' and id=" + file_id;
                }
                else if (file_sort == "work_liaison")
                {
                    sel_sql = "SELECT id FROM work_liaison where input_time>'" + joindate + "' and id=" + file_id;
                }
                else if (file_sort == "news" || file_sort == "article_management")
                {
                    sel_sql = "SELECT id FROM article_management where input_time>'" + joindate + "' and id=" + file_id;
                }

                DataSet getds_4 = conn.GetDataSet(sel_sql, "selectTable");
                DataTable getdt_4 = getds_4.Tables["selectTable"];
                if (getdt_4 == null || getdt_4.Rows.Count <= 0)
                {
                    MoreThanZero = 1;
                    rsStr = "";
                }
            }

            if (MoreThanZero == 0)
            {
            
                DbConnNameSpace.DbConn conn_33 = new DbConnNameSpace.DbConn();
                string sel_sql_33 = "SELECT id FROM file_brower_log where file_sort='" + file_sort + "' and file_id='" + file_id + "' and username='" + file_username + "' order by input_time desc";
                DataSet getds_33 = conn_33.GetDataSet(sel_sql_33, "readTable");
                DataTable getdt_33 = getds_33.Tables["readTable"];
                if (getdt_33 != null && getdt_33.Rows.Count > 0)
                {
                    rsStr = "";
                }
            }
        }
        return rsStr;
    }

    //判断消息是否已删除
    private int get_show_last_msg_state(string msg_sender)
    {
        int show_num = 0;
        DbConnNameSpace.DbConn conn_33 = new DbConnNameSpace.DbConn();
        string sel_sql_33 = "select id from app_personal_value where info_code='news_msg_del' and username='" + username + "' and T_value='" + msg_sender + "' and N_value='4'";
        DataSet getds_33 = conn_33.GetDataSet(sel_sql_33, "readTable");
        DataTable getdt_33 = getds_33.Tables["readTable"];
        if (getdt_33 != null && getdt_33.Rows.Count > 0)
        {
            show_num = 4;
        }
        return show_num;
    }

    //判断会议消息是否已删除
    private int get_show_last_msg_meeting_state(string msg_meeting_id)
    {
        int show_num = 0;
        DbConnNameSpace.DbConn conn_33 = new DbConnNameSpace.DbConn();
        string sel_sql_33 = "select id from app_personal_value where info_code='news_msg_meeting_del' and username='" + username + "' and T_value='" + msg_meeting_id + "' and N_value='4'";
        DataSet getds_33 = conn_33.GetDataSet(sel_sql_33, "readTable");
        DataTable getdt_33 = getds_33.Tables["readTable"];
        if (getdt_33 != null && getdt_33.Rows.Count > 0)
        {
            show_num = 4;
        }
        return show_num;
    }

    //封装的List实例  
    private class Player
    {
        public string Name
        {
            get;
            set;
        }

        public DateTime Total
        {
            get;
            set;
        }

        public Player(string name, DateTime total)
        {
            this.Name = name;
            this.Total = total;
        }
    }

    public static string ReplaceHtmlTag(string html, int length = 0)
    {
        string strText = System.Text.RegularExpressions.Regex.Replace(html, "<[^>]+>", "");
        strText = System.Text.RegularExpressions.Regex.Replace(strText, "&[^;]+;", "");
        if (length > 0 && strText.Length > length)
            return strText.Substring(0, length);

        return strText;
    }
}
