/*
 * Checks the visitor's login when the page loads. If the check fails, it writes a script that
 * alerts the user and sends them to a re-login page, then ends the response. The other methods
 * fill the page's protected fields. checkCompanySn reads a company code from a settings table.
 * getDeptUser builds an HTML contact list grouped by department into page_content.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System;
using System.Data;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_weixin_oa_index_chatlist : System.Web.UI.Page
{
    protected String username = "";
    /// <summary>
    /// Starts empty; getDeptUser appends each department's block in query order.
    /// </summary>
    protected String page_content = "";
    protected DataTable dt;
    protected DataTable dt2;
    protected String company_sn = "";
    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();


    protected void Page_Load(object sender, EventArgs e)
    {
        checkCookie();
    }

    int checkCookie()
    {
        int ret = 1;
        UserEfficacyNameSpace.UserEfficacy userEfficacy = new UserEfficacyNameSpace.UserEfficacy();
        // A nonzero result means the login check failed.
        int nLoginFailFlag = userEfficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        String reLoginIndex = new DDCommon().getReLoginIndex();
        if (nLoginFailFlag != 0)
        {
            ret = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reLoginIndex + "'</script>");   //已经过期,请重新登录
            // Response.End stops the rest of the page once the redirect script is written; the
            // exception it raises is caught here.
            try
            {
                Response.End();
            }
            catch (System.Exception)
            {
            }
        }
        // 1 when the login is still valid, 0 when it has expired.
        return ret;
    }

    /*
    记录公司代码
    */
    void checkCompanySn()
    {
        DbConnNameSpace.DbConn connInfo = new DbConnNameSpace.DbConn();
        // Only the first row is read; if no row matches, company_sn keeps its empty default.
        String ssql = "select info_content_1 from all_around_information where interid=100024";
        DataTable dtm = connInfo.GetDataSet(ssql, "dt").Tables["dt"];
        if (dtm != null && dtm.Rows.Count > 0)
        {
            company_sn = dtm.Rows[0]["info_content_1"].ToString();
        }
    }

    void getDeptUser()
    {
        // Ascending dept_all_code sets the order in which department sections appear.
        String ssql = "SELECT dept_all_code,dept_level,dept_short_name FROM dept where label<7 "
                + " ORDER BY dept_all_code ASC";
        dt = connf.GetDataSet(ssql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                String dept_all_code = dt.Rows[i]["dept_all_code"].ToString();
                String dept_short_name = dt.Rows[i]["dept_short_name"].ToString();

                // Single quotes are doubled so the code stays inside the SQL string literal. One
                // query runs per department.
                String ssql2 = "select name,username,inner_id from userinf_view where dept_all_code='" + dept_all_code.Replace("'", "''")
                    + "' and forbid='no' order by pri,username ASC";
                dt2 = connf.GetDataSet(ssql2, "dt2").Tables["dt2"];
                // A department with no active users produces no heading or section at all.
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    page_content += "<div class=\"chatlist_title\">" + HttpUtility.HtmlEncode(dept_short_name) + "</div>";
                    page_content += "<div class=\"top_border bottom_border\">";
                    page_content += "<div class=\"weui-cells\" style=\"margin-top:0;\">"; 
                    for (int k = 0; k < dt2.Rows.Count; k++)
                    {
                        String row_username = dt2.Rows[k]["username"].ToString();
                        String row_name = dt2.Rows[k]["name"].ToString();
                        String row_inner_id = dt2.Rows[k]["inner_id"].ToString();
                        // Username and name sit inside a JavaScript string within an HTML
                        // attribute, so they are JavaScript-encoded first, then HTML-encoded.
                        page_content += "<div class=\"weui-cell chatlist\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\" "
                            + "onclick=\"document.location.href='#page_lv1';open_chat_userinfo('" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(row_username)) + "','1','" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(row_name)) + "')\">";
                        // The photo path is derived from inner_id; if the file fails to load,
                        // onerror swaps in a default face image.
                        page_content += "<div class=\"weui-cell__hd\"><img class=\"chatlist_img\" src=\"/files/user_pic/" + HttpUtility.HtmlEncode(HttpUtility.UrlPathEncode(row_inner_id)) + "_nEO_img.jpg\" onerror=\"this.src='images/userface3.png'\"></div>";
                        page_content += "<div class=\"weui-cell__bd\">";
                        page_content += "<p class=\"chatlistuser_name\" data-username=\"" + HttpUtility.HtmlEncode(row_username) + "\">" + HttpUtility.HtmlEncode(row_name) + "</p>";
                        page_content += "</div>";
                        page_content += "<div class=\"weui-cell__ft\"></div>";
                        page_content += "</div>";
                    }
                    // These close the two wrappers opened before the user loop.
                    page_content += "</div>";
                    page_content += "</div>";
                }
            }
        }
    }
}
