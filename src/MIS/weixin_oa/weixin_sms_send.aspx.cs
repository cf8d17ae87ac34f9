/*
 * Drains a push queue table on each page load by reading up to 15 pending rows and turning each
 * into a template message sent through Weixinfuwu.SendWexinMsgNew. Each row's content is split on
 * the "$@$" separator. The first segment picks the click URL, and the second segment becomes the
 * message body. After its send call returns, each row is deleted by id, so a row leaves the queue
 * only once its send has run. checkSortCn and getRandomNum are not called from the page load.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_weixin_oa_weixin_sms_send : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string output = Request["output"];
        DbconnPriverioNameSpace.DbconnPriverio dbconn = new DbconnPriverioNameSpace.DbconnPriverio();
        WeixinfuwuNameSpace.Weixinfuwu weix = new WeixinfuwuNameSpace.Weixinfuwu();

        // TOP 15 with no ORDER BY takes an unspecified 15 rows, and rows beyond that wait for a
        // later request.
        string sql = "select top 15 id,push_openid,push_content,company_sn from weixin_sms_push_list";

        DataSet ds = dbconn.GetDataSet(sql, "userTable");

        DataTable dt = ds.Tables["userTable"];
        // A null or empty table sends nothing and deletes nothing.
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string id = dt.Rows[i]["id"].ToString();
                string push_openid = dt.Rows[i]["push_openid"].ToString();
                string push_content = dt.Rows[i]["push_content"].ToString();

                string push_content_cp = push_content;
                // StringSplitOptions.None keeps empty segments. Content without the separator
                // yields a one-element array, so index 0 always exists. For example,
                // "hsp$@$Approved" gives ["hsp", "Approved"].
                string[] split_array = push_content_cp.Split(new string[] { "$@$" }, StringSplitOptions.None);

                string first = "您好，您有新的消息！";
                string keyword = push_content;
                string end = "请点击查看详情";

                // The body comes from the second segment, or the default text when there is only
                // one segment.
                end = checkContent(split_array);

                // The timestamp is the server's local time at the moment of sending, not the time
                // the row was queued.
                string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string remark = "感谢您使用点晴管理！";

                // The keyword field that is sent is this fixed label, not the row content.
                keyword = "点晴MIS系统提醒";
                string url = checkClickUrl(split_array[0], push_openid);

                // If this call throws, the delete below is never reached, so the row stays queued
                // and is picked up again on a later load.
                weix.SendWexinMsgNew(first, keyword, time, end, remark, push_openid, url);

                // Doubling any single quote keeps the id inside the quoted SQL literal.
                string sqldel = "delete from weixin_sms_push_list where id='" + id.Replace("'", "''") + "';";
                dbconn.ExecSQL(sqldel);
            }
        }
    }

    //检查信息来源类型中文表述
    private string checkSortCn(string sort)
    {
        // Matching is exact and case-sensitive, and unknown codes come back unchanged. For
        // example, "CRM" gets a label, while "crm" returns "crm".
        string sort_cn = sort;
        if (sort == "chat_person")
        {
            sort_cn = "个人聊天新消息";
        }
        else if (sort == "chat_group")
        {
            sort_cn = "群会议新消息";
        }
        else if (sort == "newmsg")
        {
            sort_cn = "点晴MIS系统提醒";
        }
        else if (sort == "work_log")
        {
            sort_cn = "工作日志提醒";
        }
        else if (sort == "work_liaison")
        {
            sort_cn = "工作联络单提醒";
        }
        else if (sort == "work_plan")
        {
            sort_cn = "工作计划提醒";
        }
        else if (sort == "workflow")
        {
            sort_cn = "工作流提醒";
        }
        else if (sort == "business")
        {
            sort_cn = "项目跟踪提醒";
        }
        else if (sort == "bookcar")
        {
            sort_cn = "车辆预约提醒";
        }
        else if (sort == "cheap_store")
        {
            sort_cn = "低值易耗品提醒";
        }
        else if (sort == "bookrescource")
        {
            sort_cn = "资源预约提醒";
        }
        else if (sort == "job_explain_staff")
        {
            sort_cn = "共性岗位职责提醒";
        }
        else if (sort == "email")
        {
            sort_cn = "新邮件提醒";
        }
        else if (sort == "sales_order")
        {
            sort_cn = "销售订单提醒";
        }
        else if (sort == "overture")
        {
            sort_cn = "改善提案提醒";
        }
        else if (sort == "quality_complain")
        {
            sort_cn = "客户投诉提醒";
        }
        else if (sort == "work_report")
        {
            sort_cn = "工作报告提醒";
        }
        else if (sort == "netdisk")
        {
            sort_cn = "单位网盘提醒";
        }
        else if (sort == "worker_info_audit")
        {
            sort_cn = "员工信息审核提醒";
        }
        else if (sort == "client_mgn ")
        {
            sort_cn = "客户资源管理提醒";
        }
        else if (sort == "bookmgn")
        {
            sort_cn = "书籍分享管理提醒";
        }
        else if (sort == "capital_assets")
        {
            sort_cn = "固定资产管理提醒";
        }
        else if (sort == "PRIVERIO")
        {
            sort_cn = "CDM提醒";
        }
        else if (sort == "CRM")
        {
            sort_cn = "CRM提醒";
        }
        else if (sort == "DRP")
        {
            sort_cn = "DRP提醒";
        }
        else if (sort == "file_mgn")
        {
            sort_cn = "档案资料管理提醒";
        }
        else if (sort == "hr")
        {
            sort_cn = "人力资源管理提醒";
        }
        else if (sort == "ERP")
        {
            sort_cn = "ERP提醒";
        }
        else if (sort == "check_onwork")
        {
            sort_cn = "考勤管理提醒";
        }
        else if (sort == "LIS")
        {
            sort_cn = "LIS提醒";
        }
        else if (sort == "meeting")
        {
            sort_cn = "会议管理提醒";
        }
        else if (sort == "MRP")
        {
            sort_cn = "会议管理提醒";
        }
        else if (sort == "notice")
        {
            sort_cn = "单位通知提醒";
        }
        else if (sort == "official_doc")
        {
            sort_cn = "公文收发管理提醒";
        }
        else if (sort == "online_exam")
        {
            sort_cn = "在线考试管理提醒";
        }
        else if (sort == "order_print")
        {
            sort_cn = "往来单据管理提醒";
        }
        else if (sort == "overtrue")
        {
            sort_cn = "改善提案管理提醒";
        }

        return sort_cn;
    }

    //检查内容
    private string checkContent(string[] contentarray)
    {
        // Only index 1 is used, so "a$@$b$@$c" yields "b". "hsp$@$" yields an empty string rather
        // than the default text, because the split keeps the empty segment.
        string haderinfo = "";
        string content = "";

        content = "请点击查看详情。";

        if (contentarray.Length > 1)
        {
            haderinfo = contentarray[1];

            content = haderinfo;
        }

        return content;
    }

    //检查URL
    private string checkClickUrl(string sort1, string openid)
    {
        // The openid is appended as-is to the query string. Only an exact first segment "hsp"
        // switches to the fixed link, which carries no openid.
        string url = "https://www.oa-portal.example/mis/weixin_oa/login_client.aspx?curpg=index_newmsg&openid=" + openid;

        if (sort1 == "hsp")
        {
            url = "https://www.oa-portal.example/mis/weixin_hsp/index.aspx";
        }

        return url;
    }

    //获取区间随机数
    private int getRandomNum(int minValue, int maxValue)
    {
        // Seeding a new Random from the tick count on each call means two calls within the same
        // tick return the same number. Next treats maxValue as exclusive, returns minValue when
        // both bounds are equal, and throws ArgumentOutOfRangeException when minValue exceeds
        // maxValue.
        Random myNumber = new Random(unchecked((int)DateTime.Now.Ticks));

        //理论值属于左或右开区间
        return myNumber.Next(minValue, maxValue);
    }
}
