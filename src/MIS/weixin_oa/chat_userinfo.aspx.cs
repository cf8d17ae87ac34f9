/*
 * Shows one user's profile, chosen by the "target" request value, along with whether that user is
 * in the current viewer's favorites. Page_Load first calls checkCookie, which reads the viewer's
 * name from a cookie and ends the response if the login check fails. It then reads the target's
 * details into the protected fields. A second query joins the favorites table, matching myname to
 * the viewer and username to the target.
 */
using System;
using System.Data;

public partial class MIS_weixin_oa_chat_userinfo : System.Web.UI.Page
{
    /// <summary>
    /// Filled by checkCookie from the "oabusyusername" cookie and used as myname in the favorites
    /// query.
    /// </summary>
    protected string username = "";
    protected string target = "";
    protected string name = "";
    protected string menber_id = "";
    protected string inner_id = "";
    protected string post_name = "";
    protected string userdept = "";
    protected string page_content = "";
    protected string companytel = "";
    protected string sub_companytel = "";
    protected string handset = "";
    protected string sub_handset = "";
    /// <summary>
    /// Set to "1" only when the favorites query returns a row; otherwise it stays "".
    /// </summary>
    protected string allowAddFavour = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Must run first because it fills username. Its return value is ignored, so only
        // Response.End stops the page.
        checkCookie();
        target = Request["target"] ?? "";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string sql = "select name,username,menber_id,inner_id,userdept,post_name,companytel,sub_companytel,handset,sub_handset from userinf_view where username='" + SqlEscape(target) + "'";
        DataTable dt = db.GetDataSet(sql, "dt").Tables["dt"];
        // With no matching user, every field stays "". Only the first row is read.
        if (dt != null && dt.Rows.Count > 0)
        {
            name = dt.Rows[0]["name"].ToString();
            menber_id = dt.Rows[0]["menber_id"].ToString();
            inner_id = dt.Rows[0]["inner_id"].ToString();
            post_name = dt.Rows[0]["post_name"].ToString();
            userdept = dt.Rows[0]["userdept"].ToString();
            companytel = dt.Rows[0]["companytel"].ToString();
            sub_companytel = dt.Rows[0]["sub_companytel"].ToString();
            handset = dt.Rows[0]["handset"].ToString();
            sub_handset = dt.Rows[0]["sub_handset"].ToString();
        }

        string favoritesSql = "SELECT Onlineuser_Favorites.id FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN Onlineuser_Favorites ON userinf.username = Onlineuser_Favorites.username where myname='"
            + SqlEscape(username) + "' and Onlineuser_Favorites.username='" + SqlEscape(target) + "'";
        DataTable favorites = db.GetDataSet(favoritesSql, "dt2").Tables["dt2"];
        if (favorites != null && favorites.Rows.Count > 0)
        {
            allowAddFavour = "1";
        }
    }

    private static string SqlEscape(string value)
    {
        // Doubles each quote, so O'Brien becomes O''Brien. Null is returned unchanged.
        return value == null ? value : value.Replace("'", "''");
    }

    private int checkCookie()
    {
        int result = 1;
        int efficacy = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string reLoginUrl = new DDCommon().getReLoginIndex();
        // Any nonzero result writes an alert script that sends the browser to the re-login page.
        if (efficacy != 0)
        {
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reLoginUrl + "'</script>");
            // Response.End stops the request by throwing an exception, which this catch swallows
            // here.
            try
            {
                Response.End();
            }
            catch (Exception)
            {
            }
        }
        return result;
    }
}
