/*
 * Builds an HTML fragment that shows one person's contact card, sent with a text/plain content
 * type. The handler first checks that the caller's username and page_sn are present and that the
 * page-permission check accepts them. It then loads the person named by chat_username from
 * userinf_view and checks Onlineuser_Favorites to see whether the caller has already saved that
 * person. The loaded values go into instance fields, which the later markup steps read to fill the
 * avatar, name, staff number, department, post and optional phone rows. The card ends with a
 * button whose label and style depend on that favourite lookup.
 */
using System;
using System.Web;

public class chat_person_inf : IHttpHandler
{
    protected HttpContext hc;
    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        hc = context;
        username = hc.Request["username"];
        username = Common.FilterWord(hc.Request["username"]);
        string page_sn = Common.FilterWord(hc.Request["page_sn"]);
        // Appending "CS" and comparing with "CS" is true for both null and "", so a missing query
        // parameter and an empty one are rejected the same way. For example, null + "CS" gives
        // "CS".
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            hc.Response.Write("参数错误");
            return;
        }
        DbConnNameSpace.DbConn Conn_GY = new DbConnNameSpace.DbConn();
        int check_pagesn = 1;
        //验证模块权限
        check_pagesn = new CheckAppPagesnNamespace.CheckAppPagesn().check_pagesn_db(username, page_sn);
        if (check_pagesn != 1)
        {
            hc.Response.Write("验证未通过，请重新登录后再试。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return;
        }

        // http_host holds the Host header of this request, and it becomes the host part of the
        // avatar URL further down.
        park_url = System.Web.HttpContext.Current.Request.ServerVariables["http_host"];
        string find_userinf_sql;
        System.Data.DataTable dt_userinf;
        username = Common.FilterWord(context.Request["username"]);
        target = Common.FilterWord(context.Request["chat_username"]);
        // username is read again, and chat_username is required as well. Without a target there is
        // no row to look up, so the request stops here.
        if (target + "CS" == "CS" || username + "CS" == "CS")
        {
            context.Response.Write("参数遗失，禁止访问。");
            return;
        }
        DbConnNameSpace.DbConn Conn_GY2 = new DbConnNameSpace.DbConn();
        // Each single quote in the target is doubled before being placed inside the quoted
        // literal, so a name like O'Neil is sent as O''Neil.
        find_userinf_sql = "select name,username,menber_id,inner_id,userdept,post_name,companytel,sub_companytel,handset,sub_handset from userinf_view where username='" + target.Replace("'", "''") + "'";
        dt_userinf = Conn_GY2.GetDataSet(find_userinf_sql, "dt").Tables["dt"];
        // When no row matches, every profile field keeps its "" default and the card renders with
        // blank values. Because IsReusable returns false, ASP.NET does not pool this instance, so
        // these defaults belong to this request alone. Only the first row is read if several
        // match.
        if (dt_userinf != null && dt_userinf.Rows.Count > 0)
        {
            name = dt_userinf.Rows[0]["name"].ToString();
            menber_id = dt_userinf.Rows[0]["menber_id"].ToString();
            inner_id = dt_userinf.Rows[0]["inner_id"].ToString();
            post_name = dt_userinf.Rows[0]["post_name"].ToString();
            userdept = dt_userinf.Rows[0]["userdept"].ToString();
            companytel = dt_userinf.Rows[0]["companytel"].ToString();
            sub_companytel = dt_userinf.Rows[0]["sub_companytel"].ToString();
            handset = dt_userinf.Rows[0]["handset"].ToString();
            sub_handset = dt_userinf.Rows[0]["sub_handset"].ToString();
        }
        string find_favours_sql;
        System.Data.DataTable dt_favours;
        int has_favour = 0;
        // A row exists only when the caller (myname) has saved the target (username). has_favour
        // stays 0 otherwise and picks the button variant at the end.
        find_favours_sql = "select username from Onlineuser_Favorites where myname='" + username.Replace("'", "''") + "' and username='" + target.Replace("'", "''") + "'";
        dt_favours = Conn_GY2.GetDataSet(find_favours_sql, "dt2").Tables["dt2"];
        if (dt_favours != null && dt_favours.Rows.Count > 0)
        {
            has_favour = 1;
        }

        page_content = "";
        page_content = page_content + "<div>";
        page_content = page_content + "<table align=\"center\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\" style=\"border-collapse: collapse;font-size:1em;background-color: #fff;\">";
        page_content = page_content + "<tr style=\"height: 5.8em;\">";
        page_content = page_content + "<td style=\"width: 4%;\">&nbsp;</td>";
        page_content = page_content + "<td style=\"width: 24%;\">";
        page_content = page_content + "\t<div style=\"width: 4.4em;height: 4.4em;overflow: hidden;\">";
        page_content = page_content + "\t\t<img style=\"width: 100%;height: 100%;border-radius:0.3em;\" src=\"http://" + park_url + "/files/user_pic/" + inner_id + "_nEO_img.jpg\" onerror=\"this.src='images/userface3.png'\">";
        page_content = page_content + "\t</div>";
        page_content = page_content + "</td>";
        page_content = page_content + "<td style=\"width: 68%;line-height:1.6;\">";
        page_content = page_content + "\t  <div>" + name + "</div>";
        page_content = page_content + "    <div style=\"font-size: 1em;color: #999999;\"><span>工号：</span><span>" + menber_id + "</span></div>";
        page_content = page_content + "</td>";
        page_content = page_content + "  <td style=\"width: 4%;\"></td>";
        page_content = page_content + "</tr>";
        page_content = page_content + "</table>";
        page_content = page_content + "</div>";

        page_content = page_content + "<div class=\"weui-cells\" style=\"font-size:0.9em;\">";
        page_content = page_content + "    <div class=\"weui-cell\">";
        page_content = page_content + "        <div class=\"weui-cell__hd\" style=\"width:26%;\">";
        page_content = page_content + "            <p style=\"margin-left:5%;\">部门</p>";
        page_content = page_content + "        </div>";
        page_content = page_content + "        <div class=\"weui-cell__bt\">";
        page_content = page_content + "            <p>" + userdept + "</p>";
        page_content = page_content + "        </div>";
        page_content = page_content + "    </div>";
        page_content = page_content + "    <div class=\"weui-cell\">";
        page_content = page_content + "        <div class=\"weui-cell__hd\" style=\"width:26%;\">";
        page_content = page_content + "            <p style=\"margin-left:5%;\">岗位</p>";
        page_content = page_content + "        </div>";
        page_content = page_content + "        <div class=\"weui-cell__bt\">";
        page_content = page_content + "            <p>" + post_name + "</p>";
        page_content = page_content + "        </div>";
        page_content = page_content + "    </div>";
        // The desk-phone row is emitted only when companytel is non-empty. The extension is
        // checked only inside this block, so an extension without a main number is never shown.
        if (companytel + "CS" != "CS")
        {
            page_content = page_content + "    <div class=\"weui-cell\">";
            page_content = page_content + "        <div class=\"weui-cell__hd\" style=\"width:26%;\">";
            page_content = page_content + "            <p style=\"margin-left:5%;\">电话</p>";
            page_content = page_content + "        </div>";
            page_content = page_content + "        <div class=\"weui-cell__bt\">";
            // Both the ASCII comma and the full-width comma separate numbers, and each becomes a
            // line break. For example, "123,456" renders as 123, a break, then 456, with any
            // extension appended after the last number.
            page_content = page_content + "            <p>" + companytel.Replace(",", "<br>").Replace("，", "<br>");
            if (sub_companytel + "CS" != "CS")
            {
                page_content = page_content + " 分机:" + sub_companytel;
            }
            page_content = page_content + "            </p>";
            page_content = page_content + "        </div>";
            page_content = page_content + "    </div>";
        }
        // The mobile row follows the same rule as the desk phone: it appears only if handset is
        // non-empty, and the short number is shown only inside it.
        if (handset + "CS" != "CS")
        {
            page_content = page_content + "    <div class=\"weui-cell\">";
            page_content = page_content + "        <div class=\"weui-cell__hd\" style=\"width:26%;\">";
            page_content = page_content + "            <p style=\"margin-left:5%;\">手机</p>";
            page_content = page_content + "        </div>";
            page_content = page_content + "        <div class=\"weui-cell__bt\">";
            page_content = page_content + "            <p>" + handset.Replace(",", "<br>").Replace("，", "<br>");
            if (sub_handset + "CS" != "CS")
            {
                page_content = page_content + " 短号:" + sub_handset;
            }
            page_content = page_content + "            </p>";
            page_content = page_content + "        </div>";
            page_content = page_content + "    </div>";
        }
        page_content = page_content + "</div>";
        page_content = page_content + "<div class=\"page__bd page__bd_spacing\" style=\"margin:1em;\">";
        // Both variants keep the id addfavbtn and call add_favorites(). Only the label and the
        // primary or warn style change, according to whether a favourites row was found.
        if (has_favour == 0)
        {
            page_content = page_content + "    <a href=\"javascript:void(0);\" id=\"addfavbtn\" class=\"weui-btn weui-btn_primary\" onclick=\"add_favorites()\">加入常用联系人</a>";
        }
        else
        {
            page_content = page_content + "    <a href=\"javascript:void(0);\" id=\"addfavbtn\" class=\"weui-btn weui-btn_warn\" onclick=\"add_favorites()\">移出常用联系人</a>";
        }
        page_content = page_content + "</div>";
        context.Response.Write(page_content);
    }
    /// <summary>
    /// Returning false tells ASP.NET to create a new handler instance for each request rather than
    /// pooling it. The instance fields below depend on this, because they carry one request's data
    /// between steps.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
    /// <summary>
    /// Each of these fields starts as "" and is filled during ProcessRequest. The final markup
    /// reads them as they stand, so a field the lookup never set renders as empty text.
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
    protected string allowAddFavour = "";
    /// <summary>
    /// This holds the request's host name, which is read once from the server variables and used
    /// only to build the avatar URL.
    /// </summary>
    protected string park_url = "";
}
