/*
 * Loads the data the chat page needs. It reads the target username from the request, checks the
 * signed-in user's status, and looks up both users in the database. Page_Load must set target
 * before the lookups and call checkCookie before getInnerId, because the queries are built from
 * target and username. Each lookup keeps the first matching row and otherwise leaves its field at
 * the empty default.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

public class MIS_weixin_oa_chat_person : System.Web.UI.Page, IRequiresSessionState
{
    protected string target = "";
    protected string target_name = "";
    protected string target_innerid = "";
    protected string target_openid = "";
    protected string username = "";
    protected string user_innerid = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing target parameter becomes an empty string, so the lookups then match only rows
        // whose username is empty.
        target = Request["target"] ?? "";
        checkCookie();
        getTargetOpenid();
        getInnerId();
    }

    private int checkCookie()
    {
        int result = 1;
        // Any nonzero result is treated as an expired login; only zero lets the page continue
        // normally.
        int efficacy = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string reLoginUrl = new DDCommon().getReLoginIndex();
        if (efficacy != 0)
        {
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reLoginUrl + "'</script>");
            try
            {
                // Stops the page after the alert and redirect script is written.
                Response.End();
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    private static string EscapeSql(string value)
    {
        // Doubles each single quote, so a'b becomes a''b inside the quoted literal; null becomes
        // an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    private void getInnerId()
    {
        string sql = "select inner_id,name from userinf where username='" + EscapeSql(target) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        // A null table or zero rows leave target_innerid and target_name at their previous values.
        DataTable dt = db.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            target_innerid = dt.Rows[0]["inner_id"].ToString();
            target_name = dt.Rows[0]["name"].ToString();
        }
        // Reuses the same connection object; username is the cookie value read earlier in
        // checkCookie.
        string sql2 = "select inner_id from userinf where username='" + EscapeSql(username) + "'";
        DataTable dt2 = db.GetDataSet(sql2, "dt2").Tables["dt2"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            user_innerid = dt2.Rows[0]["inner_id"].ToString();
        }
    }

    private void getTargetOpenid()
    {
        string sql = "select openid from userinf_weixin where username='" + EscapeSql(target) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataTable dt = db.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // If several rows share the username, only the first one is used.
            target_openid = dt.Rows[0]["openid"].ToString();
        }
    }
}
