/*
 * Builds the current user's favourite-contacts list as an HTML fragment. Page_Load first calls
 * checkCookie, which sets username from a cookie and ends the response with a re-login script if
 * the session check fails. It then queries that user's favourites, joined with user and position
 * data, and appends one clickable cell per row to page_content. When no rows come back, searchrs
 * is set to "1" instead.
 */
using System;
using System.Data;
using System.Web;


public partial class MIS_weixin_oa_chat_favourite : System.Web.UI.Page
{
    /// <summary>
    /// Empty until checkCookie copies the cookie value in; the favourites query filters on it.
    /// </summary>
    protected string username = "";
    protected string page_content="";


    /// <summary>
    /// Stays empty when contacts are found and becomes "1" only when the query yields a null table
    /// or zero rows.
    /// </summary>
    protected string searchrs = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        // Must run before the query because it sets username; on a failed check it writes a
        // redirect script and ends the response.
        checkCookie();
                // The right outer joins keep every favourite row even without a matching userinf
                // record, so name, dept and inner_id may come back as DBNull. Doubling single
                // quotes keeps the username inside the SQL string literal, and a null username
                // becomes an empty string.
                string sql = "SELECT Onlineuser_Favorites.myname, Onlineuser_Favorites.id, Onlineuser_Favorites.username, Onlineuser_Favorites.add_time,userinf.inner_id,userinf.name, userinf.userdept, userinf.online_time, userinf.user_status, mis_position.pri,userinf.inner_id, userinf.hide_login, mis_position.userlevel FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN Onlineuser_Favorites ON userinf.username = Onlineuser_Favorites.username where myname='" + (username ?? "").Replace("'", "''") + "' order by Onlineuser_Favorites.username asc";
                DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
                DataTable dt = db.GetDataSet(sql, "dt").Tables["dt"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    page_content += "<div class=\"chatlist_title\">联系人列表</div>";
                    page_content += "<div class=\"weui-cells\" style=\"margin-top:0;\">";
        
                                
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // DBNull.ToString() gives "", so unmatched favourites yield empty names
                        // rather than exceptions.
                        string favId = dt.Rows[i]["id"].ToString();
                        string favUserName = dt.Rows[i]["username"].ToString();
                        string favUserTrueName = dt.Rows[i]["name"].ToString();
                        string favUserDept = dt.Rows[i]["userdept"].ToString();
                        // Encoded once here because it is only placed inside the src attribute;
                        // for example, inner_id 42 gives /files/user_pic/42_nEO_img.jpg.
                        string favUserId = HttpUtility.HtmlAttributeEncode(dt.Rows[i]["inner_id"].ToString());

                        // Values are JavaScript-string encoded first, because they sit inside
                        // quoted JS arguments, then attribute encoded, because that script lives
                        // in a double-quoted onclick attribute.
                        page_content += "<div class=\"weui-cell chatlist\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\" onclick=\"document.location.href='#page_lv2';open_chat_userinfo('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(favUserName)) + "','2','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(favUserTrueName)) + "')\">";
                        // If the photo file fails to load, onerror replaces it with the inline
                        // image.
                        page_content += "<div class=\"weui-cell__hd\"><img class=\"chatlist_img\" src=\"/files/user_pic/" + favUserId + "_nEO_img.jpg\" onerror=\"this.src='data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAACXBIWXMAAASdAAAEnQF8NGuhAAAABGdBTUEAALGOfPtRkwAAACBjSFJNAAB6JQAAgIMAAPn/AACA6QAAdTAAAOpgAAA6mAAAF2+SX8VGAAAEbUlEQVR42mJ89+4dw1AGAAHExDDEAUAADXkPAATQkPcAQABRzQOMYPD//38gCeQCGRBxOINGACCAqOaB/2AA8QPEP3CPYVWMS4pUABBATJQEOdkBTIleNAAQQEyUBDm1QpESABBAgygTw/MPSQAggAaRB+D5hyQAEECDsRglKSoAAmgwegDo+n///hGpGCCAmIgsMejvByJVAgQQExUDY0B8AhBALARzFRkxAPTz9+/ff/z48fv3byYmJhYWFg4ODk5OTjKMIpitAQKIhRLNWJ3+/v37z58/Y8Yb0CeCgoJ8fHzUTZMAAUTNTAx09PPnzz9+/Ig11QEF3759++LFCzLCBY+fAQKIiYquf/bs2c+fP/ErAyatly9fUjEhAQQQ1TwADN1fv34Ro/Lbt2/AZEYtewECiIkq5SbQ6cB0T7x6YDL7+/cvVWo3gABiokreJcn1kPT29etXqjQ0AAKIiSrVFjBVkKoFmBmokhMAAoiJ8uAHAlLTAxAAqwiqlEUAAcRErSKI6jUUkQAggKjjAWZmZjpowQoAAog6HmBnZydVCxsbG1WsBggg6niAm5ubDlqwAoAAYqJKuuTh4SEpSQBjDNi2o4oHAAKIiSpNf6BGUVFRYq1kYiJeMcHcDxBAVGtKcHFxEeMsoFfFxMSolQGAACCAWKjYGuXl5QWSb968wZUUgclMXFwc2DegoqUAAcRC4aAAph+AuRPY1AG2FJDbdsBED8wnQFlg+qFulw0ggBjh8wNU8QBa7QasboHGsrKyUrETg9aqAwggJqpXjcgGQsykaa8aIIBYqGvcnz9/gC1TYG8Y2LNBdjcw5UCKTmBCAnaRqWgjQAAxUmuKCehooFFAkqBKoDdERESA6YoqSQgggKjgAWBIv379mqT2PdAFQkJC/Pz8lAccQABRWiYAG9LArjCpvRNgKEI6+JRnD4AAoigGIB15zK4wMHkAUzywtgIyIOUmsMcD9CQwh6CpBNYJkpKSlJRRAAFEvgeAoYg5DAF0NzB942qcAr0BtA7Nw8DKgfiWBWbPGCCAyC8Q3r9/j+Z6QTDA39wAAmDiAdZ0yP1pYN0HFCevUwYQQGTmAWAN9eHDB2QRYKbE73o4EBYWRsu+r169IjszAAQQmZ16NNcDg1BAQIB4W4F+QG4RAV1PzLgG1qoWIIDI7NQjFzvAJhoZzWNgmxQ5sL58+UJepx4ggJiIH4FBK2eQkz4ZTTRgfYyckAhWz7gGtgACiIl4pWjhBylqIAPO5CVfoF5IvwyYAoFlF3kDWwABxDgkVqvgCVOAABoaayXwJFGAABoaHsCTJwECiInUXD94nA4BAAHERDDl0Xq5PriverioJBwIAAoiJYABQvRdLUtgTDD6AAGKiPBJpBIhMwAABNEgzMfHZDyCAmKibpeiWcuAAIICYaBQwZNdWpFoBEEBDfrkNQAANzJIzKgKAABqYJWdUXK4GEEADs+ySirEHEEAs1C09iFx2SUUAEEBDfuUuQAANeQ8ABNCQ9wBAgAEA+JngBGwaTHUAAAAASUVORK5CYII='\"></div>";
                        page_content += "<div class=\"weui-cell__bd\">";
                        // data-username carries the login name, while the visible text is the
                        // HTML-encoded real name.
                        page_content += "<p class=\"chatlistuser_name\" data-username=\"" + HttpUtility.HtmlAttributeEncode(favUserName) + "\">" + HttpUtility.HtmlEncode(favUserTrueName) + "</p>";
                        page_content += "</div>";
                        page_content += "<div class=\"weui-cell__ft\"></div>";
                        page_content += "</div>";
                    }
                    page_content += "</div>";
                }
                else
                {
                    searchrs = "1";                    
                }

    }

    /// <summary>
    /// Returns 1 when the session check passes and 0 otherwise.
    /// </summary>
    private int checkCookie()
    {
        int flag = 1;


        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();

        // Any nonzero result is treated as an expired or invalid login.
        int isgo = ue.wx_GetUserEfficacy();

        // Read whether or not the check passed.
        username = Common.GetCookie("oabusyusername");

        //获取转向登陆跳转页面
        string tsurl = new DDCommon().getReLoginIndex();


        if (isgo != 0)
        {
            flag = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + tsurl + "'</script>");
            try
            {
                // Response.End stops the request by throwing; the empty catch keeps that exception
                // from being reported from here.
                Response.End();
            }
            catch (Exception)
            {
            }

        }

        return flag;
    }
}
