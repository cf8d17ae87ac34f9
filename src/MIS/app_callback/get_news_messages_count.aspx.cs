using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_callback_get_news_messages_count : System.Web.UI.Page
{
    protected string user_id = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string all_popedom = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string tmp_username = Request["username"]; user_username = tmp_username;
        string tmp_phone_sn = Request["phone_sn"];
        string tmp_page_sn = Request["page_sn"];

        if ((tmp_username + "CS" == "CS") || (tmp_phone_sn + "CS" == "CS") || (tmp_page_sn + "CS" == "CS"))
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn clsCPS = new CheckAppPagesnNamespace.CheckAppPagesn();
        int int_page_check = clsCPS.check_pagesn(tmp_username, tmp_phone_sn, tmp_page_sn);
        if (int_page_check == 1)
        {
            get_user_info(tmp_username);
            
            PopedomSqlNamespace.PopedomSql clsPopedom = new PopedomSqlNamespace.PopedomSql();
            all_popedom = clsPopedom.GetPopedomSql(tmp_username);

            string json_txt = "";

            //客户跟踪反馈
            string tmp_client_trace_msg = get_crm_client_trace_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_client_trace_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //内部通知
            string tmp_notice_msg = get_notice_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_notice_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //流程审批
            string tmp_workflow_msg = get_workflow_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_workflow_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //联系单审批
            string tmp_work_liaison_msg = get_work_liaison_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_work_liaison_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //备忘录
            string tmp_memo_msg = get_memo_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_memo_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //工作计划
            string tmp_work_plan_msg = get_work_plan_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_work_plan_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //业绩指标完成情况
            string tmp_business_plan_msg = get_business_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_business_plan_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //超限警示
            string tmp_overtrue_msg = get_overtrue_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_overtrue_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            //行业及公司新闻
            string tmp_company_news_msg = get_company_news_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_company_news_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            string tmp_article_msg = get_article_news_count(tmp_username);
            json_txt = json_txt + "," + tmp_article_msg;

            if (json_txt + "CS" != "CS")
            {
                if (Left(json_txt, 1) == ",")
                {
                    json_txt = Right(json_txt, json_txt.Length - 1);
                }
            }
            if (json_txt + "CS" != "CS")
            {
                if (Right(json_txt, 1) == ",")
                {
                    json_txt = Left(json_txt, json_txt.Length - 1);
                }
            }

            Response.Write("[" + json_txt + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_crm_client_trace_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        //客户跟踪反馈
        string SQLString = "select count(id) as count_num from crm_file_brower_log where username='" + SqlStr(username) + "' and file_sort='follow_up_feedback' and flag=0";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = Convert.ToInt32(dt.Rows[0]["count_num"].ToString());
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"follow_up_feedback\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_notice_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        //内部通知
        string SQLString = "select id from newnotice where (readuserid NOT LIKE '%(" + SqlStr(user_id) + ")%') and ((" + all_popedom + ") or popedom='0' or inputor_username='" + SqlStr(username) + "' or feedback_user like '%" + SqlStr(username) + "%')";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"notice_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_meeting_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        //会议纪要
        string SQLString = "select id from meetingsummary where datediff(day,meetingday,getdate())=0 and ((','+ attendstuff3 +',') like '%," + SqlStr(username) + ",%')";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"meeting_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_workflow_news_count(string username)
    {
        string sql_1 = "SELECT mis_workflow_step.flow_order_id, mis_workflow_step.audit_username, mis_workflow_step.audit_state, mis_workflow_forms_list.apply_state, mis_workflow_step.next_alert_time FROM mis_workflow_forms_list RIGHT OUTER JOIN mis_workflow_step ON mis_workflow_forms_list.flow_order_id = mis_workflow_step.flow_order_id";
        string json_txt = "";

        int tmp_msg_count = 0;

        //流程审批
        string SQLString = "SELECT distinct flow_order_id FROM (" + sql_1 + ") DERIVEDTBL where audit_username='" + SqlStr(username) + "' and apply_state=0 and audit_state=0";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"workflow_check\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_work_liaison_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        //联系单审批
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        string SQLString = "select id from work_liaison_audit where auditor='" + SqlStr(username) + "' and audit_state='待审'";
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_msg_count + tmp_DSlength;
            }
        }

        string sql_1 = "SELECT dbo.work_liaison.ID, dbo.work_liaison_readable.work_liaison_id,dbo.work_liaison_readable.work_readable_user_name,dbo.work_liaison_readable.readable, dbo.work_liaison.state FROM dbo.work_liaison RIGHT OUTER JOIN dbo.work_liaison_readable ON dbo.work_liaison.ID = dbo.work_liaison_readable.send_id WHERE (dbo.work_liaison_readable.readable = 0) AND (dbo.work_liaison.state = '已发送' or dbo.work_liaison.state = '已送达' or dbo.work_liaison.state = '进行中' or dbo.work_liaison.state = '已结案') and dbo.work_liaison_readable.work_readable_user_name='" + SqlStr(username) + "'";
        DataSet DS_read = clsDB.GetDataSet(sql_1, "news_infoTable2");
        DataTable dt_read = DS_read.Tables["news_infoTable2"];
        if (dt_read != null && dt_read.Rows.Count > 0)
        {
            int tmp_DSlength = dt_read.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_msg_count + tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"work_liaison_check\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_memo_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        //备忘录
        string SQLString = "select id from new_memo where username='" + SqlStr(username) + "' and memo_type=0 and wait_deal=1";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"memo_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_work_plan_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        //工作计划
        string SQLString = "SELECT distinct title, recdate, task_id FROM workrep where (delflag = 0) AND (superior='" + SqlStr(username) + "' or username='" + SqlStr(username) + "') and state<2 order by recdate desc";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"work_plan_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_business_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        json_txt = json_txt + "{\"sub_sort\":\"business_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_overtrue_news_count(string username)
    {
        UserPopedomNameSpace.UserPopedom clsUp = new UserPopedomNameSpace.UserPopedom();
        int ret = clsUp.AppGet_userpopedom(username, "00.100125");

        string json_txt = "";

        int tmp_msg_count = 0;

        //超限警示
        string SQLString = "select id from overtrue_improving where delable<>1 and datediff(day,update_time,getdate())=0";
        if (ret < 1)
        {
            SQLString = SQLString + " and ((" + all_popedom + ") or inputor_username='" + SqlStr(username) + "' or popedom='0' or (tracker_email like '%," + SqlStr(username) + "@%'))";
        }
        SQLString = SQLString + " order by update_time desc";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"overtrue_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_car_news_count(string username)
    {
        UserPopedomNameSpace.UserPopedom clsUp = new UserPopedomNameSpace.UserPopedom();
        int ret1 = clsUp.AppGet_userpopedom(username, "00.100537");
        int ret2 = clsUp.AppGet_userpopedom(username, "00.100538");

        string json_txt = "";

        int tmp_msg_count = 0;

        if (ret1 > 0 || ret2 > 0)
        {
            //车辆审批
            string SQLString = "select id from booking where delable<>1 and ((auditing=1 and confirmed=0) or auditing=0) order by starttime";
            if (ret1 > 0 && ret2 < 1)
            {
                SQLString = "select id from booking where delable<>1 and auditing=1 and confirmed=0 order by starttime";
            }
            if (ret1 < 1 && ret2 > 0)
            {
                SQLString = "select id from booking where delable<>1 and auditing=0 order by starttime";
            }

            DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
            DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
            DataTable dt = DS.Tables["news_infoTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                int tmp_DSlength = dt.Rows.Count;
                if (tmp_DSlength > 0)
                {
                    tmp_msg_count = tmp_DSlength;
                }
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"car_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_company_news_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        string SQLString = "select id from article_management where ((article_management.article_sort like '%内部新闻%') or (article_management.article_sort like '%单位新闻%') or (article_management.article_sort like '%行业新闻%') or (article_management.article_sort like '%专题荟萃%')) and datediff(day,input_time,getdate())=0";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"company_news_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string get_article_news_count(string username)
    {
        string json_txt = "";

        int tmp_msg_count = 0;

        string SQLString = "select id from article_management where not (article_sort like '%内部新闻%' or article_sort like '%单位新闻%' or article_sort like '%行业新闻%' or article_sort like '%行业新闻%' or article_sort like '%专题荟萃%') and datediff(day,input_time,getdate())=0";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "news_infoTable");
        DataTable dt = DS.Tables["news_infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int tmp_DSlength = dt.Rows.Count;
            if (tmp_DSlength > 0)
            {
                tmp_msg_count = tmp_DSlength;
            }
        }

        json_txt = json_txt + "{\"sub_sort\":\"article_list\",\"count\":\"" + tmp_msg_count + "\"}";

        return json_txt;
    }

    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    private string SqlStr(string param)
    {
        if (param == null)
        {
            return "";
        }
        return param.Replace("'", "''");
    }

    private void get_user_info(string username)
    {
        string SQLString = "select ID,name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlStr(username) + "'";
        DbConnNameSpace.DbConn clsDB = new DbConnNameSpace.DbConn();
        DataSet DS = clsDB.GetDataSet(SQLString, "menuTable");
        DataTable dt = DS.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }

        }
    }
}
