using System;
using System.Data;
using System.Web;

/// <summary>
/// 微信“我的桌面”（index_mydesk.aspx）的待办：等我审批的工作流（与 index_newmsg 的“审批工作流”同一条件）。
/// act_type=dosum 回总页数；act_type=dolist 回第 normalPageNo 页的条目，id 为 normalDoto_序号。
/// </summary>
public class MIS_weixin_oa_show_doto : System.Web.UI.Page
{
    protected string list_id = "normalDoto";
    protected string page_no_name = "normalPageNo";
    protected string list_where = "current_auditor like '%,'+@username+',%'";
    protected string link_page = "/mis/mb_app/workflow_check_wxoa.asp";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy() != 0)
        {
            Response.End();
        }
        int doLimit, page_no;
        if (!int.TryParse(Request.Form["doLimit"], out doLimit) || doLimit < 1) { doLimit = 15; }
        if (!int.TryParse(Request.Form[page_no_name], out page_no) || page_no < 1) { page_no = 1; }
        string sql = "select flow_order_id,subject,inputor,input_time from mis_workflow_forms_list where " + list_where + " and apply_state=0 and (flow_simulation is null or flow_simulation=0) order by input_time desc";
        DataTable dt = new DbConnNameSpace.DbConn().GetDataSet(sql, "dt", new string[,] { { "username", Common.GetCookie("oabusyusername") } }).Tables["dt"];
        if (Request.QueryString["act_type"] == "dosum")
        {
            Response.Write((dt.Rows.Count + doLimit - 1) / doLimit);
            return;
        }
        for (int i = (page_no - 1) * doLimit; i < page_no * doLimit && i < dt.Rows.Count; i++)
        {
            DataRow row = dt.Rows[i];
            Response.Write("<a class=\"weui-cell weui-cell_access\" id=\"" + list_id + "_" + (i + 1) + "\" href=\"javascript:change_page_link('" + link_page + "?flow_order_id=" + HttpUtility.UrlEncode(row["flow_order_id"].ToString()) + "');\">"
                + "<div class=\"weui-cell__bd\"><p>" + HttpUtility.HtmlEncode(row["subject"].ToString()) + "</p>"
                + "<ul style=\"color:#999999;line-height:1.2;font-size:0.85em;\"><li class=\"weui-media-box__info__meta\">" + HttpUtility.HtmlEncode(row["inputor"].ToString()) + "</li>"
                + "<li class=\"weui-media-box__info__meta\">" + Convert.ToDateTime(row["input_time"]).ToString("yyyy-MM-dd HH:mm") + "</li>"
                + "<li class=\"weui-media-box__info__meta\">编号：" + HttpUtility.HtmlEncode(row["flow_order_id"].ToString()) + "</li></ul></div>"
                + "<div class=\"weui-cell__ft\"></div></a>");
        }
    }
}

