/*
 * Searches users by name and returns the matches as HTML fragments in a plain-text response.
 * ProcessRequest requires username and page_sn, checks the page session in one of two ways
 * depending on phone_sn, then checks access before calling query_user. Any failed step writes a
 * message and stops. hc keeps the context so query_user can read the same request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class chat_search_person : System.Web.IHttpHandler
{
    /// <summary>
    /// Set at the start of each request; query_user reads input and writes output through it.
    /// </summary>
    protected HttpContext hc;

    public void ProcessRequest(HttpContext context)
    {
        hc = context;
        hc.Response.ContentType = "text/plain";

        username = Common.FilterWord(hc.Request["username"]);
        string page_sn = Common.FilterWord(hc.Request["page_sn"]);
        string phone_sn = Common.FilterWord(hc.Request["phone_sn"]);
        // Appending "CS" turns null into "CS", so each test is true for a null or empty value.
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            hc.Response.Write("参数错误");
            return;
        }

        int re = 1;
        // Only the exact value "wxoa" takes the check that also uses phone_sn; any other value
        // uses the database check.
        if (phone_sn + "CS" == "wxoaCS")
        {
            re = new CheckAppPagesnNamespace.CheckAppPagesn().check_pagesn(username, phone_sn, page_sn);
        }
        else
        {
            re = new CheckAppPagesnNamespace.CheckAppPagesn().check_pagesn_db(username, page_sn);
        }

        // Any result other than 1 counts as a lost session.
        if (re != 1)
        {
            hc.Response.Write("连接已断开，请尝试重新打开本界面，或重新登录。" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return;
        }

        //验证注册码 是不是还有 权限已有访问权限
        int can_access = new AppCellPopedomNamespace.AppCellPopedom().GetCell("100177", username);
        // A positive result means access is refused.
        if (can_access > 0)//没有权限
        {
            hc.Response.Write("注册码过期或者超出人数");
            return;
        }
        query_user();
    }

    /// <summary>
    /// 按姓名查找人员
    /// </summary>
    private void query_user()
    {
        string keyword = System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(hc.Request["sendcontent"]));
        string new_li = "";
        keyword = Common.FilterWord(keyword);
        // Doubling single quotes keeps the keyword inside the SQL literal, e.g. O'Neil becomes
        // O''Neil; a null keyword becomes an empty pattern matching any non-null name.
        string sql_keyword = (keyword ?? "").Replace("'", "''");

        // At most 50 users whose name contains the keyword, in no set order.
        DataTable dt = (new DbConnNameSpace.DbConn()).GetDataSet("select top 50 name,username,inner_id from userinf where name like '%" + sql_keyword + "%'", "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int cdo = 0; cdo < dt.Rows.Count; cdo++)
            {

                string bdo_username = dt.Rows[cdo]["username"].ToString();
                string bdo_name = Common.FilterWord(dt.Rows[cdo]["name"].ToString());
                string bdo_inner_id = dt.Rows[cdo]["inner_id"].ToString();

                // Each row becomes one clickable cell passing username, filtered name and inner_id
                // to openChatPersonPage.
                new_li = new_li
                      + "<div class=\"weui-cell weui-cell_access\" onclick=\"javascript:openChatPersonPage('"
                      + bdo_username + "','" + bdo_name + "','" + bdo_inner_id + "',this);return false;\"><div class=\"weui-cell__bd weui-cell_primary\">"
                      + "<p>" + bdo_name + "</p></div></div>";
            }

            hc.Response.Write(new_li);

        }
        else
        {
            // new_li is still empty here, so only the not-found message is written.
            hc.Response.Write(new_li + "未找到有关联系人“" + keyword + "”");
        }
    }

    public bool IsReusable
    {
        get
        {
            // False stops ASP.NET from reusing this instance, so hc is not carried across
            // requests.
            return false;
        }
    }

    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "examplecode2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected string username = "";
    protected string chat_username = "";
    protected string park_url = "";
}
