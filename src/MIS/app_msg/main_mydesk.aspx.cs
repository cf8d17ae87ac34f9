using System;  
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Security;  
using System.Security.Cryptography;  
public partial class MIS_app_msg_main_mydesk : System.Web.UI.Page
{
    // What the base PageBase of show_send_task gave it: the signed-in login name and its query helper.
    private string user_loginname { get { return username; } }
    private static class ConnectSql
    {
        public static DataSet GetTab(string sql) { return new DbConnNameSpace.DbConn().GetDataSet(sql, "dt"); }
    }
   
    private class Player1 {    
     public string Name { get; set; }    
     public int Total { get; set; }    
     public Player1(string name, int total) {
      Name = name;   
      Total = total; 
     }
    } 
    protected string user_id="",user_username = "",user_name = "",username = "",user_dept= "",user_assist_position_all_code="jalnevik2015",user_position_all_code="",user_post_name="";
    protected string all_popedom = "",send_content="",user_menber_id = "",userpic = "",userpic_error = "",icon_go_act = "",park_url = "",vcs_prototype = "";
    protected string wqfw2 = "",openid = "";
    protected int passFlag;
    List<Player1> lst1 = new List<Player1>();
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Common.FilterWord(Request["username"]);
        string page_sn = Common.FilterWord(Request["page_sn"]);
        user_username = username;
        if ((username + "CS") == "CS" || (page_sn + "CS") == "CS")
        {
            Response.Write("参数错误");
            passFlag = 1;
            Response.End();
            return;
        }
        AppCellPopedomNamespace.AppCellPopedom appCellPopedom = new AppCellPopedomNamespace.AppCellPopedom();
        int intPopedomResult = appCellPopedom.GetCell("100177", username);
        if (intPopedomResult > 0)   //开启检测授权功能
        {
            Response.Write("注册码过期或者超出人数");
            passFlag = 1;
            Response.End();
            return;
        }
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        int yan_flag = 1;
        CheckAppPagesnNamespace.CheckAppPagesn checkAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        yan_flag = checkAppPagesn.check_pagesn_db(username, page_sn);
        if (yan_flag != 1)
        {
            passFlag = 1;
            Response.Write("验证未通过，请重新登录后再试。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            Response.End();
            return;
        }
        //园区域名
        AllAroundinfoNameSpace.AllAroundinfo allAroundinfo = new AllAroundinfoNameSpace.AllAroundinfo();
        park_url = allAroundinfo.Get_allaroundinfo(100204,0);
        if ((park_url + "CS") == "CS")
        {
            park_url = System.Web.HttpContext.Current.Request.ServerVariables["http_host"];
        }
        //协议类型
        vcs_prototype = allAroundinfo.Get_allaroundinfo(100144, 1);
        if ((vcs_prototype + "CS") == "CS")
        {
            vcs_prototype = "http";
        }
        get_user_info(username);
        //记录在线时间
        online_time(username);
        //取得此用户的审批权限
        PopedomSqlNamespace.PopedomSql popedom_sql = new PopedomSqlNamespace.PopedomSql();
        all_popedom = popedom_sql.GetPopedomSql(username);
        menu_show(username);                       
        //排列并输出
        lst1.Sort(delegate(Player1 x, Player1 y) {
          return x.Total.CompareTo(y.Total);
        });
        //特殊情况加入教程管理
        string company_name = "";
        DataTable gettable = con.GetDataSet("SELECT info_content_0_bak FROM all_around_information WHERE interid=100024","dtcn").Tables["dtcn"];
        if(gettable != null && gettable.Rows.Count > 0){
          company_name = gettable.Rows[0]["info_content_0_bak"].ToString();
        }
        if(company_name == "示例软件工作室" && "|staff01|staff02|staff03|staff04|staff05|staff06|staff07|staff08|".Contains("|" + username + "|")){
           send_content += "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">内部教程管理</div></div>";
           send_content += show_old_meun_info("jalnevik_newbbs","新增教程文章",0,  vcs_prototype + "://" + park_url + "/mis/app_msg/images/bbs_list.png");
           send_content += show_old_meun_info("jalnevik_bbslist","浏览教程文章",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/article_list.png"); 
        }
        for (int i = 0; i < lst1.Count; i++)
        {
          Player1 p = lst1[i];    
          send_content += p.Name;
        }
        show_send_task();
    }
    private void get_user_info(string username)
    {
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        string strql = "select ID,name,inner_id,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='"+username+"'";
        DataSet ds = new DataSet();
        ds = con.GetDataSet(strql, "menuTable");
        DataTable menu_dt = ds.Tables["menuTable"];
        if(menu_dt != null && menu_dt.Rows.Count > 0){
            user_id = menu_dt.Rows[0]["ID"].ToString();
            user_name = menu_dt.Rows[0]["name"].ToString();
            user_dept = menu_dt.Rows[0]["userdept"].ToString();
            user_menber_id = menu_dt.Rows[0]["inner_id"].ToString();
            user_position_all_code = menu_dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = menu_dt.Rows[0]["assist_position_all_code"].ToString();
            if((user_assist_position_all_code+"CS")=="CS"){
             user_assist_position_all_code = "jalnevik2015";
            }
            user_post_name = menu_dt.Rows[0]["post_name"].ToString();
            userpic = vcs_prototype + "://" + park_url + "/files/user_pic/"+user_menber_id+"_nEO_img.jpg";//员工头像
            userpic_error = vcs_prototype + "://" + park_url + "/mis/weixin_oa/images/online_user.jpg";//员工头像错误
            icon_go_act = vcs_prototype + "://" + park_url + "/mis/weixin_oa/images/icon-go-act.png";
        }

    }
    
    private void online_time(string username)
    {
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        string strql = "update userinf set app_online_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + username + "';update userinf_app set app_apply_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='"+username+"';";
        con.ExecSQL(strql);
    }
    
    private void menu_show(string username)
    { 
        string strql = "";
        string wqfw = "";
        string wqfw3 = "";
        int i = 0;
        bool menu_has_items = false;
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        AppCellPopedomNamespace.AppCellPopedom userpom = new AppCellPopedomNamespace.AppCellPopedom();
        //检测菜单栏是否有数据
        strql = "SELECT count(item_name_all) as itemcount FROM mis_app_menu_sett";
        DataTable checkdt = con.GetDataSet(strql, "dt").Tables["dt"];
        if (checkdt != null && checkdt.Rows.Count > 0)
        {
          if(int.Parse(checkdt.Rows[0]["itemcount"].ToString())>0){
            menu_has_items = true;
          }
        }
        strql = "SELECT T_value,M_value FROM all_personal_value WHERE info_code='T100182' and username='"+username+"'";
        DataSet ds = new DataSet();
        ds = con.GetDataSet(strql, "menu_checkTable");
        DataTable menu_checkDt = ds.Tables["menu_checkTable"];
        if (menu_checkDt != null && menu_checkDt.Rows.Count > 0)
        {
            wqfw = menu_checkDt.Rows[0]["T_value"].ToString();
            wqfw3 = menu_checkDt.Rows[0]["M_value"].ToString();
        } else {
            con.ExecSQL("INSERT INTO all_personal_value(info_code,username,T_value) VALUES ('T100182','" + username + "','')");  
        }
        
        if((wqfw3+"CS") == "CS"){   //initialization
          wqfw3 = "business_card_recognition," + "crm_client" + "," + "crm_order" + "," + "crm_bi" + "," + "notice" + "," + "kaoqin" + "," + "workflow_management" + "," + "work_liaison" + "," + "day_work_report" + "," + "work_report" + "," + "personal_memo" + "," + "contact_list" + "," + "meeting" + "," + "work_feedback" + "," + "business_trace_mangement" + "," + "overtrue_improving" + "," + "car_management" + "," + "booksource_management" + "," + "web_file" + "," + "article_management" + "," + "bbs" + "," + "web_file_share" + "," + "official_document";
        }
        if ((wqfw + "CS") == "CS")//第一次进入
        {
            //初始化编辑的菜单，等于可见的菜单
            wqfw = "business_card_recognition," + "crm_client" + "," + "crm_order" + "," + "crm_bi" + "," + "notice" + "," + "kaoqin" + "," + "workflow_management" + "," + "work_liaison" + "," + "day_work_report" + "," + "work_report" + "," + "personal_memo" + "," + "contact_list" + "," + "meeting" + "," + "work_feedback" + "," + "business_trace_mangement" + "," + "overtrue_improving" + "," + "car_management" + "," + "booksource_management" + "," + "web_file" + "," + "article_management" + "," + "bbs" + "," + "web_file_share" + "," + "official_document";

            //显示客户
            int crm_menu_1 = userpom.GetCell("100181", username);
            int crm_menu_2 = userpom.GetCell("100096", username);
            int crm_menu_3 = userpom.GetCell("100097", username);
            int crm_menu_4 = userpom.GetCell("100098", username);
            if (crm_menu_1 == 0 || crm_menu_2 == 0 || crm_menu_3 == 0 || crm_menu_4 == 0)//客户管理
            {
                wqfw += ",crm_client";
            }
            if (crm_menu_2 == 0 || crm_menu_3 == 0 || crm_menu_4 == 0)//订单管理与报表管理
            {
                wqfw += ",crm_order,crm_bi";
            }
        }

        bool wqfw3_flag = false;
        string wqfw_hidden_id = "";
        wqfw_hidden_id += ",business_card_recognition"; //名片管理
        if (("," + wqfw3 + ",").IndexOf(",business_card_recognition,") < 0)
        {
            wqfw3_flag = true;
            wqfw += ",business_card_recognition";
            wqfw3 += ",business_card_recognition";
        }
        if (wqfw3_flag)
        {
            DbConnNameSpace.DbConn Db_Conn = new DbConnNameSpace.DbConn();
            Db_Conn.ExecSQL("update all_personal_value set T_value='" + wqfw + "',M_value='" + wqfw3 + "' where info_code='T100182' and username='" + username + "'");
        }

        wqfw = "," + wqfw + ",";
        wqfw3 = "," + wqfw3 + ",";
        if (menu_has_items)
        {
            checkdt = con.GetDataSet("SELECT item_name_all FROM mis_app_menu_sett where not(popedom_flag=1 or ','+popedom_position+',' like '%," + user_post_name + ",%' or ','+popedom_dept+',' like '%," + user_dept + ",%' or popedom_user+',' like '%:" + user_username + ",%')", "dt").Tables["dt"];
            if (checkdt != null && checkdt.Rows.Count > 0)
            {
                for (i = 0; i < checkdt.Rows.Count; i++)
                {
                    string wqzt = checkdt.Rows[i]["item_name_all"].ToString();
                    string[] arraywqzt = wqzt.Split('：');
                    string wqzts2 = arraywqzt[1];
                    wqfw2 = wqfw2 + "," + wqzts2;//该用户没有权限的模块

                }
                wqfw2 = wqfw2.Trim(',');
            }
        }
        ////整理显示模块
        string[] readysort = wqfw2.Split(',');

        //客户管理
        if (("," + wqfw + ",").IndexOf(",crm_client,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_crm_client_trace_news_count(username);
            strql += show_old_meun_info("crm_client_management", "客户管理",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/client.jpg");  
            string[] subsortarray79 = { "client_add", "client_list", "contact_add", "contact_list", "trace_plan_add", "trace_plan_notice", "trace_log_add", "tracelog_follow", "tracelog_list" };
            int sort_num79 = 0;
            foreach (string subsortinfo79 in subsortarray79)
            {
                foreach (string subry in readysort)
                {
                    if (subry == subsortinfo79)
                    {
                        sort_num79++;
                        break;
                    }
                }
            }
            if (sort_num79 >= subsortarray79.Length)//如果大于等于设定的总数量即权限的数量相等，认为没有子模块可以查看该模块
            {
                strql = "";
            }
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">业务系统-客户管理</div></div>" + strql;
                i = wqfw3.IndexOf(",crm_client,"); lst1.Add(new Player1(strql, i));
            }
        }     //客户管理

        //订单管理
        if (("," + wqfw + ",").IndexOf(",crm_order,") > -1)
        {
            strql = "";
            strql += show_old_meun_info("crm_order_management", "订单管理", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/order.jpg"); 
            string[] subsortarray99 = { "wxorder_list", "saleorder_list", "purchaseorder_list", "songhuoorder_list", "hbjhmx_list", "driver_confirm" };
            int sort_num99 = 0;
            foreach (string subsortinfo99 in subsortarray99)
            {
                foreach (string subry in readysort)
                {
                    if (subry == subsortinfo99)
                    {
                        sort_num99++;
                        break;
                    }
                }
            }
            if (sort_num99 >= subsortarray99.Length)//如果大于等于设定的总数量认为没有子模块可以查看该模块
            {
                strql = "";
            }
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">业务系统-订单管理</div></div>" + strql;
                i = wqfw3.IndexOf(",crm_order,"); lst1.Add(new Player1(strql, i));
            }
        }     //订单管理
        
        //报表管理
        if (("," + wqfw + ",").IndexOf(",crm_bi,") > -1)
        {
            strql = "";
            strql += show_old_meun_info("crm_bi_management", "报表管理",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/BI.jpg"); 
            string[] subsortarray100 = { "area_sale_sum", "client_ordergoods_sum", "supplier_purchase_sum", "material_stock", "material_jiecun" };
            int sort_num100 = 0;
            foreach (string subsortinfo100 in subsortarray100)
            {
                foreach (string subry in readysort)
                {
                    if (subry == subsortinfo100)
                    {
                        sort_num100++;
                        break;
                    }
                }
            }
            if (sort_num100 >= subsortarray100.Length)//如果大于等于设定的总数量认为没有子模块可以查看该模块
            {
                strql = "";
            }
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">业务系统-报表管理</div></div>" + strql;
                i = wqfw3.IndexOf(",crm_bi,"); lst1.Add(new Player1(strql, i));
            }
        }     //报表管理

        //名片识别
        if (("," + wqfw + ",").IndexOf(",business_card_recognition,") > -1)
        {
            strql = "";
            strql += show_meun_info("business_card_add", "名片识别导入",0, vcs_prototype + "://" + park_url + "/mis/mb_app/images/business_card_recognition.png"); 
            strql += show_meun_info("business_card_list", "浏览导入记录",0, vcs_prototype + "://" + park_url + "/mis/mb_app/images/business_card_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">名片管理</div></div>" + strql;
                i = wqfw3.IndexOf(",business_card_recognition,"); lst1.Add(new Player1(strql, i));
            }
        }     //名片管理

        //公告管理
        if (("," + wqfw + ",").IndexOf(",notice,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_notice_news_count(username);
            strql += show_meun_info("notice_list", "浏览公文/通知", count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/notice.jpg");
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">公文/通知</div></div>" + strql;
                i = wqfw3.IndexOf(",notice,"); lst1.Add(new Player1(strql, i));
            }
        }     //公告管理

        //在线云考勤
        if (("," + wqfw + ",").IndexOf(",kaoqin,") > -1)
        {
            strql = "";
            strql += show_old_meun_info("kaoqin", "在线云考勤", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/location.jpg"); 
            strql += show_old_meun_info("kaoqin_log", "浏览考勤记录", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/location_lookfor.jpg"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">云考勤</div></div>" + strql;
                i = wqfw3.IndexOf(",kaoqin,"); lst1.Add(new Player1(strql, i));
            }
        }     //在线云考勤
        
        //工作流管理
        if (("," + wqfw + ",").IndexOf(",workflow_management,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_workflow_news_count(username);
            strql += show_old_meun_info("workflow_look", "新增工作流", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/workflow_add.png"); 
            strql += show_meun_info("workflow_check_wxoa", "审批工作流", count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/workflow_check.png"); 
            strql += show_old_meun_info("workflow_listmywork_wxoa", "我的工作流申请", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/workflow_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">工作流管理</div></div>" + strql;
                i = wqfw3.IndexOf(",workflow_management,"); lst1.Add(new Player1(strql, i));
            }
        }     //工作流管理

        //工作联络单管理
        if (("," + wqfw + ",").IndexOf(",work_liaison,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_work_liaison_news_count(username);
            strql += show_meun_info("work_liaison_add", "新增工作联络单", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/work_liaison_add.png"); 
            strql += show_meun_info("work_liaison_list", "浏览工作联络单", count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/work_liaison_check.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">工作联络单管理</div></div>" + strql;
                i = wqfw3.IndexOf(",work_liaison,"); lst1.Add(new Player1(strql, i));
            }
        }     //工作联络单管理
        
        //日常工作日志管理
        if (("," + wqfw + ",").IndexOf(",day_work_report,") > -1)
        {
            strql = "";
            strql += show_meun_info("work_log_edit", "新增工作日志", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/daywork_add.png"); 
            strql += show_meun_info("work_log_my", "浏览本人工作日志",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/daywork.png"); 
            strql += show_meun_info("work_log_sub", "浏览他人工作日志",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/daywork.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">工作日志</div></div>" + strql;
                i = wqfw3.IndexOf(",day_work_report,"); lst1.Add(new Player1(strql, i));
            }
        }     //日常工作日志管理
        
        //工作报告管理
        if (("," + wqfw + ",").IndexOf(",work_report,") > -1)
        {
            strql = "";
            strql += show_old_meun_info("work_report_list", "查阅/提交工作报告", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/work_report_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">工作报告</div></div>" + strql;
                i = wqfw3.IndexOf(",work_report,"); lst1.Add(new Player1(strql, i));
            }
        }     //工作报告管理

        //备忘录
        if (("," + wqfw + ",").IndexOf(",personal_memo,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_memo_news_count(username);
            strql += show_old_meun_info("memo_add", "新增备忘录",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/memo_add.png"); 
            strql += show_old_meun_info("memo_list", "浏览备忘录", count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/memo_list.png");
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">备忘录</div></div>" + strql;
                i = wqfw3.IndexOf(",personal_memo,"); lst1.Add(new Player1(strql, i));
            }
        }     //备忘录
        
        //通讯录
        if (("," + wqfw + ",").IndexOf(",contact_list,") > -1)
        {
            strql = "";
            strql += show_meun_info("addressbook", "浏览通讯录",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/contact_user_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">通讯录</div></div>" + strql;
                i = wqfw3.IndexOf(",contact_list,"); lst1.Add(new Player1(strql, i));
            }
        }     //通讯录
        
        //会议管理
        if (("," + wqfw + ",").IndexOf(",meeting,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_meeting_news_count(username);
            strql += show_old_meun_info("meeting_list", "浏览会议记录",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/meeting.jpg"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">会议管理</div></div>" + strql;
                i = wqfw3.IndexOf(",meeting,"); lst1.Add(new Player1(strql, i));
            }
        }     //会议管理

        //工作计划管理
        if (("," + wqfw + ",").IndexOf(",work_feedback,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_work_plan_news_count(username);
            strql += show_old_meun_info("work_plan_add", "新增工作计划",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/work_plan_add.png"); 
            strql += show_old_meun_info("work_plan_list", "工作计划跟进",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/work_plan_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">工作计划管理</div></div>" + strql;
                i = wqfw3.IndexOf(",work_feedback,"); lst1.Add(new Player1(strql, i));
            }
        }     //工作计划管理

        //业务事务管理
        if (("," + wqfw + ",").IndexOf(",business_trace_mangement,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_business_news_count(username);
            strql += show_old_meun_info("business_list", "日常事务跟踪",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/business_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">事务跟踪管理</div></div>" + strql;
                i = wqfw3.IndexOf(",business_trace_mangement,"); lst1.Add(new Player1(strql, i));
            }
        }     //业务事务管理

        //改善提案活动
        if (("," + wqfw + ",").IndexOf(",overtrue_improving,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_overtrue_news_count(username);
            strql += show_old_meun_info("overtrue_add", "新增改善提案",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/overtrue_add.png"); 
            strql += show_old_meun_info("overtrue_list", "浏览改善提案活动",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/overtrue_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">改善提案活动</div></div>" + strql;
                i = wqfw3.IndexOf(",overtrue_improving,"); lst1.Add(new Player1(strql, i));
            }
        }     //改善提案活动

        //车辆管理
        if (("," + wqfw + ",").IndexOf(",car_management,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_car_news_count(username);
            strql += show_old_meun_info("car_add", "新增车辆预约",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/car_add.png"); 
            strql += show_old_meun_info("car_list", "车辆预约明细",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/car_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">车辆预约</div></div>" + strql;
                i = wqfw3.IndexOf(",car_management,"); lst1.Add(new Player1(strql, i));
            }
        }     //车辆管理

        //资源预约管理
        if (("," + wqfw + ",").IndexOf(",booksource_management,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_resr_news_count(username);
            strql += show_old_meun_info("resource_add", "新增资源预约",0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/booksource_add.png"); 
            strql += show_old_meun_info("resource_info", "资源预约明细",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/booksource_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">资源预约明细</div></div>" + strql;
                i = wqfw3.IndexOf(",booksource_management,"); lst1.Add(new Player1(strql, i));
            }
        }     //资源预约管理

        //网盘管理
        if (("," + wqfw + ",").IndexOf(",web_file,") > -1)
        {
            strql = "";
            strql += show_old_meun_info("netdisk_index", "浏览网盘", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/web_file_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">网盘</div></div>" + strql;
                i = wqfw3.IndexOf(",web_file,"); lst1.Add(new Player1(strql, i));
            }
        }     //网盘管理

        //单位新闻管理
        if (("," + wqfw + ",").IndexOf(",article_management,") > -1)
        {
            strql = "";
            int count_num = 0;
            //单位新闻
            count_num = get_company_news_news_count(username);
            strql += show_old_meun_info("company_news_list", "浏览单位新闻", count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/company_news_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">单位新闻</div></div>" + strql;
                i = wqfw3.IndexOf(",article_management,"); lst1.Add(new Player1(strql, i));
            }
        }//单位新闻管理

        //公司论坛
        if (("," + wqfw + ",").IndexOf(",bbs,") > -1)
        {
            strql = "";
            strql += show_old_meun_info("bbs_list", "公司论坛", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/bbs_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">公司论坛</div></div>" + strql;
                i = wqfw3.IndexOf(",bbs,"); lst1.Add(new Player1(strql, i));
            }
        }     //公司论坛

        //知识分享
        if (("," + wqfw + ",").IndexOf(",web_file_share,") > -1)
        {
            strql = "";
            int count_num = 0;
            count_num = get_article_news_count(username);
            strql += show_old_meun_info("article_list", "浏览知识分享信息",count_num, vcs_prototype + "://" + park_url + "/mis/app_msg/images/article_list.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">知识分享</div></div>" + strql;
                i = wqfw3.IndexOf(",web_file_share,"); lst1.Add(new Player1(strql, i));
            }
        }     //知识分享

        //公文申请调阅
        if (("," + wqfw + ",").IndexOf(",official_document,") > -1)
        {
            strql = "";
            strql += show_meun_info("official_document_list", "查看公文", 0, vcs_prototype + "://" + park_url + "/mis/weixin_oa/images/official_document.png"); 
            strql += show_old_meun_info("offdoc_workflow_wxoa", "公文收发审核", 0, vcs_prototype + "://" + park_url + "/mis/app_msg/images/workflow_check.png"); 
            if (strql != "")
            {
                strql = "<div class=\"ub ub-ver\"><div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\">公文收发</div></div>" + strql;
                i = wqfw3.IndexOf(",official_document,"); lst1.Add(new Player1(strql, i));
            }
        }     //公文管理

    }
    
    private string show_meun_info(string id,string name,int tishi_num,string img_src)
    {
        string strql = "";
        if(("," + wqfw2 + ",").Contains("," + id + ",")){
           return strql;
        }
        string id_onclick = "onclick=\"openWebPage('" + id + "','/mis/mb_app/app_login_web.asp')\"";
        strql = strql + "<div class=\"ub ub-ac ubb bc-border umh5 bg-white\" id=\"div_" + id + "\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\">"; 
        strql = strql + "<div class=\"ub ub-ac  ub-f1 ulev0\" id=\"" + id + "_btn\" " + id_onclick + "  >";
        strql += "<table width=\"100%\" height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
        strql += "<tr>";
        strql += "<td width=\"14%\" align=\"center\" >";
        strql = strql + "<img border=\"0\" src=\""+img_src+"\" style=\"width: 1.8em;height: 1.8em; -moz-border-radius:0.3em;-webkit-border-radius:0.3em;border-radius:0.3em;\" align=\"absmiddle\">";
        strql += "</td>";
        strql += "<td width=\"60%\" align=\"left\">";
        strql += name;
        strql += "</td>";
        string tishi_txt = "";
        if( tishi_num > 0 && tishi_num < 100 ){
          tishi_txt = "<span id=\"article_list_tishi\" class=\"fenvalia_tishi3\" style=\"display:block;\">"+tishi_num+"</span>";
        }
        if(tishi_num >= 100 ){
          tishi_txt = "<span id=\"article_list_tishi2\" class=\"fenvalia_tishi3\" style=\"display:block;\">"+"99+"+"</span>";
        }
        strql = strql + "<td width=\"16%\" align=\"right\">"+tishi_txt+"</td>";
        strql += "<td width=\"10%\" align=\"center\"><i class=\"fa fa-angle-right\"></i></td>";
        strql += "</tr>";
        strql += "</table>";
        strql += "</div>";


        strql += "</div>";
        return strql;
    }
    
    private string show_old_meun_info(string id,string name,int tishi_num,string img_src)
    {
        string strql = "";
        if(("," + wqfw2 + ",").Contains("," + id + ",")){
           return strql;
        }
        string id_onclick = "onclick=\"openWebPage('" + id + "','/mis/mb_app/app_login_web.asp')\"";
        strql = strql + "<div class=\"ub ub-ac ubb bc-border umh5 bg-white\" id=\"div_" + id + "\"  ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\">"; 
        strql = strql + "<div class=\"ub ub-ac  ub-f1 ulev0\" id=\"" + id + "_btn\" " + id_onclick + " >";
        strql += "<table width=\"100%\" height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
        strql += "<tr>";
        strql += "<td width=\"14%\" align=\"center\" >";
        strql = strql + "<img border=\"0\" src=\""+img_src+"\" style=\"width: 1.8em;height: 1.8em; -moz-border-radius:0.3em;-webkit-border-radius:0.3em;border-radius:0.3em;\" align=\"absmiddle\">";
        strql += "</td>";
        strql += "<td width=\"60%\" align=\"left\">";
        strql += name;
        strql += "</td>";
        string tishi_txt = "";
        if( tishi_num > 0 && tishi_num < 100 ){
          tishi_txt = "<span id=\"article_list_tishi\" class=\"fenvalia_tishi3\" style=\"display:block;\">"+tishi_num+"</span>";
        }
        if(tishi_num >= 100 ){
          tishi_txt = "<span id=\"article_list_tishi2\" class=\"fenvalia_tishi3\" style=\"display:block;\">"+"99+"+"</span>";
        }
        strql = strql + "<td width=\"16%\" align=\"right\">"+tishi_txt+"</td>";
        strql += "<td width=\"10%\" align=\"center\"><i class=\"fa fa-angle-right\"></i></td>";
        strql += "</tr>";
        strql += "</table>";
        strql += "</div>";


        strql += "</div>";
        return strql;
    }
    
    private int get_crm_client_trace_news_count(string username)
    {
        int count_num = 0;
        string cntsql = "select count(id) as count_num from crm_file_brower_log where username='"+username+"' and file_sort='follow_up_feedback' and flag=0";
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        DataSet ds = new DataSet();
        ds = con.GetDataSet(cntsql, "news_infoTable");
        DataTable news_infoTable = ds.Tables["news_infoTable"];
        if (news_infoTable != null && news_infoTable.Rows.Count > 0)
        {
            int dt_rows_count = Convert.ToInt32(news_infoTable.Rows[0]["count_num"].ToString());
            if (dt_rows_count > 0)
            {
                count_num = dt_rows_count;
            }
        }
        return count_num;
    }
    
    private int get_notice_news_count(string username)
    {
    
        string strpushinfo = "";
        int count_num = 0;
        string pushinfosql = "select id from newnotice where ((" + all_popedom + ") or popedom='0' or inputor_username='" + username + "' or feedback_user like '%" + username + "%') and noticedate>'" + DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "'";//获取30天内的公告
            DbConnNameSpace.DbConn con2 = new DbConnNameSpace.DbConn();
            DataSet ds2 = new DataSet();
            ds2 = con2.GetDataSet(pushinfosql, "news_infoTable");
            DataTable news_infoTable = ds2.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                count_num = news_infoTable.Rows.Count;
                for (int i = 0; i < news_infoTable.Rows.Count; i++)
                {
                    string newcloudnote_id = news_infoTable.Rows[i]["id"].ToString();
                    if ((output_new_ico("notice", newcloudnote_id, username) + "CS") != "1CS")
                    {
                        count_num--;
                    }
                }
            }
            strpushinfo += "{\"sub_sort\":\"notice_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_meeting_news_count(string username)
    {
    
        string strpushinfo = "";
        int count_num = 0;
            string cntsql = "select id from meetingsummary where datediff(day,meetingday,getdate())=0 and ((','+ attendstuff3 +',') like '%," + username + ",%')";
            DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
            DataSet ds = new DataSet();
            ds = con.GetDataSet(cntsql, "news_infoTable");
            DataTable news_infoTable = ds.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                int dt_rows_count = news_infoTable.Rows.Count;
                if (dt_rows_count > 0)
                {
                    count_num = dt_rows_count;
                }
            }
            strpushinfo += "{\"sub_sort\":\"meeting_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_workflow_news_count(string username)
    {
    
        string strpushinfo = "";
        int count_num = 0;
            string cntsql = "select flow_order_id from mis_workflow_forms_list where current_auditor like '%," + username + ",%' and apply_state=0 and (flow_simulation is null or flow_simulation=0)";
            DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
            DataSet ds = new DataSet();
            ds = con.GetDataSet(cntsql, "news_infoTable");
            DataTable news_infoTable = ds.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                count_num = news_infoTable.Rows.Count;
            }
            strpushinfo += "{\"sub_sort\":\"workflow_check\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_work_liaison_news_count(string username)
    {
        string strpushinfo = "";
        int  count_num = 0;
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        string cntsql = "select id from work_liaison_audit where auditor='" + username + "' and audit_state='待审'";
        DataSet ds1 = new DataSet();
        ds1 = con.GetDataSet(cntsql, "news_infoTable");
        DataTable news_infoTable = ds1.Tables["news_infoTable"];
        if (news_infoTable != null && news_infoTable.Rows.Count > 0)
        {
            int dt_rows_count1 = news_infoTable.Rows.Count;

            if (dt_rows_count1 > 0)
            {
               count_num += dt_rows_count1;
            }

        }

        string db_userTypeComm = "SELECT dbo.work_liaison.ID, dbo.work_liaison_readable.work_liaison_id,dbo.work_liaison_readable.work_readable_user_name,dbo.work_liaison_readable.readable, dbo.work_liaison.state FROM dbo.work_liaison RIGHT OUTER JOIN dbo.work_liaison_readable ON dbo.work_liaison.ID = dbo.work_liaison_readable.send_id WHERE (dbo.work_liaison_readable.readable = 0) AND (dbo.work_liaison.state = N'已发送') and dbo.work_liaison_readable.work_readable_user_name='" + username + "'";
        DataSet ds2 = new DataSet();
        ds2 = con.GetDataSet(db_userTypeComm, "news_infoTable2");
        DataTable news_infoTable2 = ds2.Tables["news_infoTable2"];
        if (news_infoTable2 != null && news_infoTable2.Rows.Count > 0)
        {
            int dt_rows_count = news_infoTable2.Rows.Count;
            if (dt_rows_count > 0)
            {
                count_num += dt_rows_count;
            }

        }
        strpushinfo += "{\"sub_sort\":\"work_liaison_check\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_memo_news_count(string username)
    {
    
        string strpushinfo = "";
        int  count_num = 0;
            string cntsql = "select id from new_memo where username='" + username + "' and memo_type=0 and wait_deal=1";
            DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
            DataSet ds = new DataSet();
            ds = con.GetDataSet(cntsql, "news_infoTable");
            DataTable news_infoTable = ds.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                int dt_rows_count = news_infoTable.Rows.Count;
                if (dt_rows_count > 0)
                {
                    count_num = dt_rows_count;
                }
            }
            strpushinfo += "{\"sub_sort\":\"memo_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_work_plan_news_count(string username)
    {
    
        string strpushinfo = "";
        int count_num = 0;
            string cntsql = "SELECT distinct title, recdate, task_id FROM workrep where (delflag = 0) AND (superior='" + username + "' or username='" + username + "') and state<2 and DateDiff(day, recdate, getdate())=0 order by recdate desc";
            DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
            DataSet ds = new DataSet();
            ds = con.GetDataSet(cntsql, "news_infoTable");
            DataTable news_infoTable = ds.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                int  dt_rows_count = news_infoTable.Rows.Count;
                if (dt_rows_count > 0)
                {
                    count_num = dt_rows_count;
                }
            }
            strpushinfo += "{\"sub_sort\":\"work_plan_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_business_news_count(string username)
    {
    
        string strpushinfo = "";
        int  count_num = 0;
        strpushinfo += "{\"sub_sort\":\"business_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_overtrue_news_count(string username)
    {
        UserPopedomNameSpace.UserPopedom userpom = new UserPopedomNameSpace.UserPopedom();
        int user_overtrue_brower = userpom.AppGet_userpopedom(username, "00.100125");
        string strpushinfo = "";
        int count_num = 0;
        string pushinfosql = "select id from overtrue_improving where delable<>1 and datediff(day,update_time,getdate())=0";
        if (user_overtrue_brower < 1)
        {
            pushinfosql = pushinfosql + " and ((" + all_popedom + ") or inputor_username='" + username + "' or popedom='0' or (tracker_email like '%," + username + "@%'))";
        }
        pushinfosql+=" order by update_time desc";
            DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
            DataSet ds = new DataSet();
            ds = con.GetDataSet(pushinfosql, "news_infoTable");
            DataTable news_infoTable = ds.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                 int  dt_rows_count = news_infoTable.Rows.Count;
                if (dt_rows_count > 0)
                {
                    count_num = dt_rows_count;
                }
            }
            strpushinfo += "{\"sub_sort\":\"overtrue_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_car_news_count(string username)
    {
        UserPopedomNameSpace.UserPopedom userpom = new UserPopedomNameSpace.UserPopedom();
        int user_car_order = userpom.AppGet_userpopedom(username, "00.100537");
        int user_car_manage = userpom.AppGet_userpopedom(username, "00.100538");
        string strpushinfo = "";
        int count_num = 0;
        //出车管理
        if (user_car_order > 0)
        {
            string pushinfosql = "select id from booking where delable<>1 and auditing=1 and confirmed=0 order by starttime";
            DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
            DataSet ds = new DataSet();
            ds = con.GetDataSet(pushinfosql, "news_infoTable");
            DataTable news_infoTable = ds.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                int dt_rows_count = news_infoTable.Rows.Count;
                if (dt_rows_count > 0)
                {
                    count_num = dt_rows_count;
                }
            }
        }
        strpushinfo += "{\"sub_sort\":\"car_list\",\"count\":\"" + count_num + "\"}";

        return count_num;
    }
    private int get_resr_news_count(string username)
    {
        UserPopedomNameSpace.UserPopedom userpom = new UserPopedomNameSpace.UserPopedom();
        int user_resr_audit = userpom.AppGet_userpopedom(username, "00.101026");
        int user_resr_manage = userpom.AppGet_userpopedom(username, "00.101024");
        string strpushinfo = "";
        int count_num = 0;
        //资源预约待审批
        if (user_resr_audit > 0)
        {
            string pushinfosql = "select * from mis_source_booking where delable<>1 and auditing=1 and confirmed=0 order by starttime";
            DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
            DataSet ds = new DataSet();
            ds = con.GetDataSet(pushinfosql, "news_infoTable");
            DataTable news_infoTable = ds.Tables["news_infoTable"];
            if (news_infoTable != null && news_infoTable.Rows.Count > 0)
            {
                int dt_rows_count = news_infoTable.Rows.Count;
                if (dt_rows_count > 0)
                {
                    count_num = dt_rows_count;
                }
            }
        }
        strpushinfo += "{\"sub_sort\":\"car_list\",\"count\":\"" + count_num + "\"}";

        return count_num;
    }
    private int get_company_news_news_count(string username)
    {
        string insql = "select id from article_management where ((article_management.article_sort like '%内部新闻%') or (article_management.article_sort like '%单位新闻%') or (article_management.article_sort like '%行业新闻%') or (article_management.article_sort like '%专题荟萃%')) and datediff(day,input_time,getdate())=0";
        string strpushinfo = "";
        int count_num = 0;
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        DataSet ds = new DataSet();
        ds = con.GetDataSet(insql, "news_infoTable");
        DataTable news_infoTable = ds.Tables["news_infoTable"];
        if (news_infoTable != null && news_infoTable.Rows.Count > 0)
        {
            int dt_rows_count = news_infoTable.Rows.Count;
            if (dt_rows_count > 0)
            {
                count_num = dt_rows_count;
            }
        }
        strpushinfo += "{\"sub_sort\":\"company_news_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    private int get_article_news_count(string username)
    {
        string insql = "select id from article_management where not (article_sort like '%内部新闻%' or article_sort like '%单位新闻%' or article_sort like '%行业新闻%' or article_sort like '%行业新闻%' or article_sort like '%专题荟萃%') and datediff(day,input_time,getdate())=0";
    
        string strpushinfo = "";
        int count_num = 0;
        DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
        DataSet ds = new DataSet();
        ds = con.GetDataSet(insql, "news_infoTable");
        DataTable news_infoTable = ds.Tables["news_infoTable"];
        if (news_infoTable != null && news_infoTable.Rows.Count > 0)
        {
            int dt_rows_count = news_infoTable.Rows.Count;
            if (dt_rows_count > 0)
            {
                count_num = dt_rows_count;
            }
        }
        strpushinfo += "{\"sub_sort\":\"article_list\",\"count\":\"" + count_num + "\"}";
        return count_num;
    }
    //left(param,length) 截取字符串left函数
    private string Left(string param, int length)
    {
        //left(param,length)：从param的左边(首项开始)开始截取长度为length的字符
        string left = "";
        if (param.Length > 0)
        {
            left = param.Substring(0, length);
        }
        return left;
    }
    //right(param,length) 截取字符串right函数
    private string Right(string param, int length)
    {
        //right(param,length):从param的右边(倒数第一项)开始截取长度为length的字符
        string right = "";
        if (param.Length > 0)
        {
            right = param.Substring(param.Length - length, length);
        }
        return right;
    }
    private string output_new_ico(string file_sort, string file_id, string file_username)
    {
        string newicostr = "1";
        int total = 0;
        if ((file_sort + "CS").Length <= 20//文件格式不太长
             && (file_id + "CS").Length <= 30//文件id不太长
             && (file_sort + "CS").Length != 2 //文件格式不为空
             && (file_id + "CS").Length != 2) //文件id不为空
        {
           DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
           string strName = ",notice,overtrue_improving,meeting,news,article_management,work_liaison,";
           if (strName.IndexOf("," + file_sort + ",") > -1) //包含在上述名单里面的，需要检测时间
           {
              string checkdatetime = "2015-1-1";
              string sql = "SELECT joindate FROM userinf where username='" + file_username + "'";
              DataSet tempds = new DataSet();
              tempds = con.GetDataSet(sql, "getTable");
              DataTable getTable = tempds.Tables["getTable"];
              if (getTable != null && getTable.Rows.Count > 0)
              {
                checkdatetime = getTable.Rows[0]["joindate"].ToString();
              }
              if (file_sort == "notice")
              {
                sql = "SELECT id FROM newnotice where noticedate>'" + checkdatetime + "' and noticedate>'" + DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "' and id=" + file_id;
              } 
              else if (file_sort == "overtrue_improving")
              {
                sql = "SELECT id FROM overtrue_improving where input_time>'" + checkdatetime + "' and id=" + file_id;
              } 
              else if (file_sort == "meeting")
              {
                sql = "SELECT id FROM meetingsummary where input_time>'" + checkdatetime + "' and id=" + file_id;
              } 
              else if (file_sort == "work_liaison")
              {
                sql = "SELECT id FROM work_liaison where input_time>'" + checkdatetime + "' and id=" + file_id;
              } 
              else if ((file_sort == "news")|| (file_sort =="article_management"))
              {
                sql = "SELECT id FROM article_management where input_time>'" + checkdatetime + "' and id=" + file_id;
              } 
              DataSet tempds2 = new DataSet();
              tempds2 = con.GetDataSet(sql, "selectTable");
              DataTable selectTable = tempds2.Tables["selectTable"];
              if (selectTable == null || selectTable.Rows.Count < 1)
              {
                 total = 1;
                 newicostr = "";
              }
           }
         
           if (total == 0)
           {
              string sql = "SELECT id FROM file_brower_log where file_sort='" + file_sort + "' and file_id='" + file_id + "' and username='" + file_username + "' order by input_time desc";
              DataSet tempds = new DataSet();
              tempds = con.GetDataSet(sql, "readTable");
              DataTable readTable = tempds.Tables["readTable"];
              if (readTable != null && readTable.Rows.Count > 0)
              {
                 newicostr = "";   
              }
           }
        }
        
        return newicostr;
    }
    // Lists dispatched tasks (written on the base PageBase).
    private void show_send_task()
    {
        // The date is formatted as yyyy-MM-dd so it matches pat_date text exactly; any other
        // format finds no row and falls into the else branch.
        string sql = "select state from mis_data_state where kind=1 and code='" + SqlText(user_loginname) + "' and pat_date='" + DateTime.Today.ToString("yyyy-MM-dd") + "'";
        DataSet ds = ConnectSql.GetTab(sql);
        if (ds.Tables[0].Rows.Count > 0)
        {
            // A state of "0" is treated the same as having no status row at all: both mean today's
            // report is not yet submitted, so the task list is shown.
            if (ds.Tables[0].Rows[0]["state"].ToString() == "0")
            {
                //今天还没有提交
                int count = 0;
                string sqlq = "select a.title as title from mis_app_send a left join mis_work_send b on a.xid=b.tid where b.end_state=0 and b.affect_kind=0 and b.affect_code='" + SqlText(user_loginname) + "' and b.enabled=1 order by am_time desc";
                DataSet dsq = ConnectSql.GetTab(sqlq);
                if (dsq.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsq.Tables[0].Rows.Count; i++)
                    {
                        // At most five titles are listed: count runs 0..4, so the sixth row breaks
                        // out. With 8 open tasks, items 1 to 5 appear.
                        if (count > 4)
                        { break; }
                        else
                        {
                            // The heading is written only when the first row exists, so an empty
                            // result leaves send_content as "" and the panel shows nothing.
                            if (i == 0)
                            {
                                send_content += "<div style=\"border: 1px solid rgb(170, 238, 238);height:30px;width:98px;line-height:30px;text-align:center;font-weight:bold;text-decoration:underline;\">派发任务</div>";
                            }

                            // Titles are HTML-encoded because send_content is written raw into the
                            // page with <%= %>.
                            send_content += "<div style=\"float:left;height:27px;line-height:27px;width:100%;text-align:left;text-indent:60px;font-size:18px;\">" + (count + 1).ToString() + " . &nbsp; &nbsp; &nbsp; &nbsp;" + HttpUtility.HtmlEncode(dsq.Tables[0].Rows[i]["title"].ToString()) + "</div>";
                            count++;

                        }
                    }
                }
            }
        }
        else
        {
            //今天还没有提交
            int count = 0;
            string sqlq = "select a.title as title from mis_app_send a left join mis_work_send b on a.xid=b.tid where b.end_state=0 and b.affect_kind=0 and b.affect_code='" + SqlText(user_loginname) + "' and b.enabled=1 order by am_time desc";
            DataSet dsq = ConnectSql.GetTab(sqlq);
            if (dsq.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsq.Tables[0].Rows.Count; i++)
                {
                    if (count > 4)
                    { break; }
                    else
                    {
                        if (i == 0)
                        {
                            send_content += "<div style=\"border: 1px solid rgb(170, 238, 238);height:30px;width:98px;line-height:30px;text-align:center;font-weight:bold;text-decoration:underline;\">派发任务</div>";
                        }

                        send_content += "<div style=\"float:left;height:27px;line-height:27px;width:100%;text-align:left;text-indent:60px;font-size:18px;\">" + (count + 1).ToString() + " . &nbsp; &nbsp; &nbsp; &nbsp;" + HttpUtility.HtmlEncode(dsq.Tables[0].Rows[i]["title"].ToString()) + "</div>";
                        count++;

                    }
                }
            }


        }



    }

    private static string SqlText(string value)
    {
        // Doubling single quotes keeps the login name inside its SQL string literal; null becomes
        // "" so the concatenation never fails.
        return value == null ? "" : value.Replace("'", "''");
    }
}
