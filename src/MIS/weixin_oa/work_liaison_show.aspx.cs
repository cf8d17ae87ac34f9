/*
 * Shows one work liaison record. It checks function right 5102 and requires a numeric id in the
 * query string. It then reads the first matching row of the content view into protected fields for
 * the page markup. Finally it sets isMyHandler when the current user appears in the recipient view
 * for that liaison or is its sender. Each failed check writes an alert script that navigates to
 * index.aspx and ends the method early.
 */
using System;
using System.Data;
using System.Web;

public partial class MIS_weixin_oa_work_liaison_show:MIS_weixin_oa_work_liaison_list
{
    /// <summary>
    /// First holds the content row, then is overwritten by the recipient lookup, so markup sees
    /// only the second result.
    /// </summary>
    protected DataSet ds;
    /// <summary>
    /// Reset to false on every load; either the recipient match or the sender match can set it
    /// true.
    /// </summary>
    protected bool isMyHandler;             //登录人是否主送人（处理人）
    protected string id;
    protected string work_liaison_id;
    protected string need_audit;            //审批流程情况
    protected string senduserid;            //发出人
    protected string senduserdept;          //发出人部门
    protected string user_name;             //发出人姓名
    protected string type_name;             //类型
    protected string title;                 //标题
    protected string content;               //内容
    protected string input_time;            //发文日期
    protected string sendto_zs_name;        //主送
    protected string sendto_cs_name;        //抄送
    /// <summary>
    /// The row's value must not be DBNull, because Convert.ToDateTime throws on DBNull.
    /// </summary>
    protected DateTime feedback_time;    //希望回复日期
    protected string audit_html;            //领导审阅意见html
    protected string audit_types_name;      //流程情况
    protected string reply_html;            //回复意见html


    protected void Page_Load(object sender, EventArgs e)
    {
        isMyHandler = false;

        // Response.Redirect with one argument ends the response, so unauthorized users never reach
        // the query code.
        if (!dbc.FunctionAuth(userid, "5102"))
        {
            Response.Redirect("no_auth.aspx");
        }
        else
        {
            int idValue;
            // "15" passes, but "15a" or a missing id takes the alert path; id keeps the raw text,
            // while the SQL uses the parsed int.
            if (Request.QueryString["id"] != null && int.TryParse(Request.QueryString["id"], out idValue))
            {
                id = Request.QueryString["id"];
            }
            else
            {
                Response.Write("<script>alert('页面参数不正确！');window.location.href='index.aspx'</script>");
                return;
            }

            sqlStr = "SELECT * FROM [View_work_liaison_content_auditTypes] WHERE id=" + idValue;
            ds = dbc.GetDataSet(sqlStr);
            
            // Only the first row is read if the view returns several.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The value is compared as text, so only exactly "1" stops the page.
                if (ds.Tables[0].Rows[0]["is_del"].ToString() == "1")
                {
                    Response.Write("<script>alert('该联系单通知已被删除，如有问题请联系发文人。');window.location.href='index.aspx'</script>");
                    return;
                }
                else
                {
                    work_liaison_id = ds.Tables[0].Rows[0]["work_liaison_id"].ToString();
                    need_audit = ds.Tables[0].Rows[0]["need_audit"].ToString();
                    senduserdept = ds.Tables[0].Rows[0]["senduserdept_other"].ToString();
                    senduserid = ds.Tables[0].Rows[0]["senduserid"].ToString();
                    user_name = ds.Tables[0].Rows[0]["user_name"].ToString();
                    type_name = ds.Tables[0].Rows[0]["type_name"].ToString();
                    title = ds.Tables[0].Rows[0]["title"].ToString();
                    content = ds.Tables[0].Rows[0]["content"].ToString();
                    // Renders as year 年 month 月 day 日 with 24-hour time; DBNull formats to an
                    // empty string.
                    input_time = String.Format("{0:yyyy年MM月dd日 HH:mm:ss}", ds.Tables[0].Rows[0]["input_time"]);
                    sendto_zs_name = ds.Tables[0].Rows[0]["sendto_zs_name"].ToString();
                    sendto_cs_name = ds.Tables[0].Rows[0]["sendto_cs_name"].ToString();
                    feedback_time = Convert.ToDateTime(ds.Tables[0].Rows[0]["feedback_time"]);
                    audit_html = ds.Tables[0].Rows[0]["audit_html"].ToString();
                    audit_types_name = ds.Tables[0].Rows[0]["audit_types_name"].ToString();
                    reply_html = ds.Tables[0].Rows[0]["reply_html"].ToString();
                }
            }
            else
            {
                Response.Write("<script>alert('未查到请求的数据！');window.location.href='index.aspx'</script>");
                return;
            }

            // Single quotes are doubled in both values before they are concatenated into the SQL
            // text.
            sqlStr = "select * from view_work_liaison_sendto where work_liaison_id='" + work_liaison_id.Replace("'", "''") + "' and sendtouserid='" + Convert.ToString(userid).Replace("'", "''") + "'";
            ds = dbc.GetDataSet(sqlStr);
            if (ds.Tables[0].Rows.Count > 0)
            {
                isMyHandler = true;
            }

            if(userid == senduserid)
            {
                isMyHandler = true;         //如果本人是发出人，那么也是本人的待办事项
            }
        }
    }
}
