/*
 * Sends a client that arrives with an openid and state to its OA site's login-check page, using
 * the active weixin_client row for that openid. Page_Load reads the request values into the shared
 * fields, optionally deletes that row first, then calls checkOpenid. If openid or state is
 * missing, it redirects to a fixed page whose request_url is chosen from curpg.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using DbConnNameSpace;
using Base64NameSpace;
public partial class MIS_weixin_oa_login_client : System.Web.UI.Page
{
    /// <summary>
    /// Request values shared by Page_Load and the helpers; Request can set them to null, hence the
    /// + "" checks.
    /// </summary>
    protected string openid = "";
    protected string state = ""; 
    protected string curpg = "";
    protected string clinf = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        // now_openid wins; openid is read only when now_openid is null or empty.
        openid = Request["now_openid"];
        if (openid + "" == "")
        {
            openid = Request["openid"];
        }

        state = Request["state"];
        curpg = Request["curpg"];
        clinf = Request["clinf"];
        // Runs before the lookup, so checkOpenid then sees the remaining active rows only.
        if (clinf + "" == "yes")
        {
            del_login_log();
        }
        if ((openid + "" != "") && (state + "" != ""))
        {
            // A redirect here ends the response by default; with no matching row or an empty
            // oa_website, the page renders normally.
            checkOpenid();
        }
        if ((openid + "" == "") || (state + "" == ""))
        {
            string request_url_str = "";
            // A missing or unknown curpg falls back to the news target.
            if (curpg == "index_mydesk")
            {
                request_url_str = "weixin_mydesk_redirect";
            }
            else if (curpg == "index_email")
            {
                request_url_str = "weixin_email_redirect";
            }
            else if (curpg == "index_newmsg")
            {
                request_url_str = "weixin_news_redirect";
            }
            else if (curpg == "index_chatlist")
            {
                request_url_str = "weixin_chat_redirect";
            }
            else if (curpg == "index_setting")
            {
                request_url_str = "weixin_setup_redirect";
            }
            else
            {
                request_url_str = "weixin_news_redirect";
            }
            Response.Redirect("http://www.jalnevik.com.cn/mis/weixin_oa/weixin_redirect.aspx?request_url="+request_url_str);
        }

    }
    private static string sql_str(string s)
    {
        // Doubles single quotes for use inside a quoted SQL literal; null becomes "".
        return s == null ? "" : s.Replace("'", "''");
    }
    private void checkOpenid()
    {
        string sql = "select top 1 * from weixin_client where openid='" + sql_str(openid) + "' and status=0";
        DbConn db = new DbConn();
        DataTable dt = db.GetDataSet(sql, "dt").Tables["dt"];
        if (dt.Rows.Count > 0)
        {
            string id = dt.Rows[0]["id"].ToString();
            string oa_url = dt.Rows[0]["oa_url"].ToString();
            string oa_website = dt.Rows[0]["oa_website"].ToString();
            string username = new Base64().enCode_base64(dt.Rows[0]["username"].ToString());
            string lus = Request["lus"];
            // Drops one trailing slash, so "x/" plus "/mis/..." does not produce "//".
            if (oa_website != "" && Common.Right(oa_website, 1) == "/")
            {
                oa_website = Common.Left(oa_website, oa_website.Length - 1);
            }
            string openid_code = new Base64().enCode_base64(dt.Rows[0]["openid"].ToString());
            // These locals shadow the fields, so the field values need this.
            string state = new Base64().enCode_base64(this.state);
            string curpg = new Base64().enCode_base64(this.curpg);
            // The parts are joined with fixed literals, HTML-encoded, then URL-encoded, and sent
            // as a query string with no key.
            string urlencode = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(username + "csuncsun" + openid_code + "csuncsun" + state + "fenvalia" + curpg));
            if (oa_website != "")
            {
                string str = oa_website + "/mis/weixin_oa/login_check_user.aspx?" + urlencode;
                Response.Redirect(str);
            }
        }
    }
    private void del_login_log()
    {
        string sql = "select top 1 * from weixin_client where openid='" + sql_str(openid) + "' and status=0";
        DbConn db = new DbConn();
        DataTable dt = db.GetDataSet(sql, "dt").Tables["dt"];
        if (dt.Rows.Count > 0)
        {
            string id = dt.Rows[0]["id"].ToString();
            // Only the first matching row is deleted, by its id.
            db.ExecSQL("delete from weixin_client where id='" + sql_str(id) + "'");
        }
    }
}
