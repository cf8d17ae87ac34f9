/*
 * Builds the markup of a mobile settings page for the user named in a cookie, accumulating it in
 * send_content. Page_Load first calls checkCookie, which sets username and gourl and reports
 * whether the session check passed, then runs a registration check through AppCellPopedom. Only if
 * both pass does it load the profile into the protected fields via get_user_info, read global
 * settings and a permission value, and append the page blocks. The protected fields are the state
 * these steps share, so checkCookie must run before get_user_info, and get_user_info before any
 * markup that uses the profile fields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class MIS_weixin_oa_index_setting : System.Web.UI.Page
{
    protected string user_id = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string username = "";
    protected string user_dept = "";
    /// <summary>
    /// Fallback value, also put back by get_user_info when the database column is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_post_name = "";
    protected string all_popedom = "";
    protected string send_content = "";
    protected string user_menber_id = "";
    /// <summary>
    /// Raw global setting 100241; the companion text field gets a notice whenever the setting is
    /// not exactly "1".
    /// </summary>
    protected string arninfo100241 = "";
    protected string arninfo100241txt = "";
    /// <summary>
    /// Permission result; only its sign matters, as a value above zero lets the admin menu block
    /// render.
    /// </summary>
    protected int popedom100185 = 0;
    protected string openid = "";
    protected string corpId = "";
    protected string nowLoginThirdPlatform = "";
    protected string teststr = "";
    /// <summary>
    /// Re-login target set by checkCookie and embedded in its redirect script.
    /// </summary>
    protected string gourl = "";
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Gate flag: 1 lets processing continue, and 0 stops it, so a failed check leaves
        // send_content empty.
        int checkok = 1;
        checkok = checkCookie();
        // Read whether or not the session check passed; filtered by Common.FilterWord before it is
        // used in the scan link.
        openid = Common.FilterWord(Common.GetCookie("oabusywxopenid"));
        nowLoginThirdPlatform = Common.GetCookie("nowLoginThirdPlatform");
        if (checkok == 1)
        {
            AppCellPopedomNamespace.AppCellPopedom lxbPopedomObj = new AppCellPopedomNamespace.AppCellPopedom();
            // Any positive result counts as a failed registration check: an alert is written
            // straight to the response and rendering is skipped.
            int result = lxbPopedomObj.GetCell("100177", username);
            if (result > 0)
            {
                Response.Write("<script>alert('注册码过期或者超出人数')</script>");
                checkok = 0;
            }
        }
        if (checkok == 1)
        {
            // corpId is set only for the dingding platform and stays empty otherwise.
            if (nowLoginThirdPlatform == "dingding")
            {
                var ddComm = new DDCommon();
                corpId = ddComm.CorpId;
            }
            //获取此人的个人资料
            get_user_info(username);
            //获取全局配置项
            arninfo100241 = new AllAroundinfoNameSpace.AllAroundinfo().Get_allaroundinfo(100241, 2);
            // Appending "CS" to both sides makes the test true only for exactly "1", and a null
            // value becomes "CS" instead of throwing. For example, "1" gives "1CS" and no notice,
            // while "" or "0" sets the notice text.
            if (arninfo100241 + "CS" != "1CS")
            {
                arninfo100241txt = "全局信息设置未开启推送提醒";
            }
            // Queried under permission code "00.100185" for the current username.
            popedom100185 = new UserPopedomNameSpace.UserPopedom().AppGet_userpopedom(username, "00.100185");
            // Setting 100024, compared against a fixed string when deciding whether to show the
            // admin menu.
            string hide_wxqiyebtn = new AllAroundinfoNameSpace.AllAroundinfo().Get_allaroundinfo(100024, 1);
            new HtmlToNtextNameSpace.HtmlToNtext();
            // openid is encoded from the innermost context outward: URL-encoded for the query
            // string, escaped for the quoted JavaScript string in onclick, then attribute-encoded
            // for the HTML attribute. Changing the order would break one of those layers. This
            // default link applies to platforms other than dingding and weixin_qiye.
            string backgroundStyle = "onclick=\"document.location.href='http://www.oa-portal.example/mis/weixin_oa/scan_code_wx_aliyun.aspx?open_id=" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(openid ?? ""))) + "'\"";
            // These platforms replace the entire onclick attribute with a client-side scan
            // function, so the openid link is dropped.
            if (nowLoginThirdPlatform == "dingding")
            {
                backgroundStyle = " onclick=\"openDDScan()\"";
            }
            else if (nowLoginThirdPlatform == "weixin_qiye")
            {
                backgroundStyle = " onclick=\"openWxQiyeScan()\"";
            }
            //添加隐藏的file
            send_content += "<div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\"><input type=\"file\" id=\"choose\" accept=\"image/*\" style=\"display:none\"></div>";

            //头部应用块
            send_content += "<div class=\"ub ub-ac ubb bc-border umh8 bg-white\" id=\"div_more_person_info\" onclick=\"openPicPicker()\">";
            // Tapping the profile header calls openPicPicker; the hidden file input "choose" added
            // just above feeds the upload script appended at the end.
            send_content += "<div class=\"ub ub-ac ub-f1 ulev0 umh8\"><a href=\"javascript:void(0);\" class=\"weui-btn weui-btn_default\" style=\"width:100%;\">";
            send_content += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"padding-left: 0.3em;padding-right: 0.3em;padding-top: 0.3em;padding-bottom: 0.3em;\">";
            send_content += "<tr>";
            send_content += "<td width=\"20%\" align=\"center\" style=\"padding: 0.3em;\">";
            // The timestamp query value changes every second, so the browser fetches a fresh
            // avatar instead of reusing a cached one. If no profile row was found, user_menber_id
            // is empty, the path becomes "/files/user_pic/_nEO_img.jpg", and onerror swaps in the
            // default image.
            send_content += "<img border=\"0\" src=\"/files/user_pic/" + HttpUtility.HtmlAttributeEncode(user_menber_id) + "_nEO_img.jpg?id=" + DateTime.Now.ToString("yyyyMMddHHmmss") + "\" style=\"width: 4em;height: 4em;border-radius:0.2em;\"  onerror=\"this.src='images/online_user.jpg';\" align=\"absmiddle\" id=\"user_pic\" alt=\"\"/>";
            send_content += "</td>";
            send_content += "<td width=\"70%\" align=\"left\" style=\"padding-left: 0.5em;\">";
            // Name, post and department come from the database, so they are HTML-encoded here.
            send_content += "<div style=\"font-size:1.7rem;\" id=\"name\">" + HttpUtility.HtmlEncode(user_name) + "</div><div style=\"font-size:1.3rem;color:#666666;margin-top:0.4em;\" id=\"dept\"><span>" + HttpUtility.HtmlEncode(user_post_name) + "<span><span style=\"margin:0 0.2em 0 0.2em;\">·</span><span>" + HttpUtility.HtmlEncode(user_dept) + "<span></div>";
            send_content += "</td>";
            send_content += "<td width=\"10%\" align=\"center\">";
            send_content += "<img border=\"0\" src=\"images/icon-go-act.png\" style=\"width: 0.8em;height: 0.8em;\" align=\"absmiddle\">";
            send_content += "</td>";
            send_content += "</tr>";
            send_content += "</table>";
            send_content += "</a></div>";
            send_content += "</div>";
            //首页设置
            send_content += "<div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\"></div>";
            //扫描识别条码
            send_content += "<div class=\"ub ub-ac ubb bc-border umh5 bg-white\" id=\"div_unlock_web_login\">";
            // backgroundStyle is inserted as-is because its only variable part, openid, was
            // already encoded when it was built. The touch handlers give visual press feedback.
            send_content += "<div class=\"ub ub-ac ub-f1 ulev0\" id=\"unlock_web_login_btn\" " + backgroundStyle + " ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\">";
            send_content += "<table width=\"100%\" height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
            send_content += "<tr>";
            send_content += "<td width=\"14%\" align=\"center\" >";
            send_content += "<i class=\"fa fa-qrcode\" style=\"color:#0BB20C;\"></i>";
            send_content += "</td>";
            send_content += "<td width=\"52%\" align=\"left\">扫描识别条码</td>";
            send_content += "<td width=\"34%\" align=\"center\"><span style=\"color:#999999;font-size:0.8em;\">条形码/二维码</span></td>";
            send_content += "</tr>";
            send_content += "</table>";
            send_content += "</div>";
            send_content += "</div>";
            // Both conditions must hold: a positive permission result and a setting value that
            // differs from the fixed string.
            if (popedom100185 > 0 && hide_wxqiyebtn != "7dc700ccc43f5df20ff0529ce060445ad40cfdf7")
            {
                //系统维护管理
                send_content += "<div class=\"ub ub-ac ubb bc-border umh5 bg-white\" id=\"div_admin_menu\">";
                send_content += "<div class=\"ub ub-ac ub-f1 ulev0\" id=\"admin_menu_btn\" onclick=\"open_admin_menu()\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\">";
                send_content += "<table width=\"100%\" height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
                send_content += "<tr>";
                send_content += "<td width=\"14%\" align=\"center\" >";
                send_content += "<i class=\"fa fa-cog\" style=\"color:orange;\"></i>";
                send_content += "</td>";
                send_content += "<td width=\"56%\" align=\"left\">系统维护管理</td>";
                send_content += "<td width=\"30%\" align=\"center\"><span style=\"color:#999999;font-size:0.8em;\">管理员专用</span></td>";
                send_content += "</tr>";
                send_content += "</table>";
                send_content += "</div>";
                send_content += "</div>";
            }
            //全局设置
            send_content += "<div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\"></div>";
            //主桌面显示设置
            send_content += "<div class=\"ub ub-ac ubb bc-border umh5 bg-white\" id=\"div_index_setup\">";
            // The hash is set to '#page_lv1' before the open function runs, in that order.
            send_content += "<div class=\"ub ub-ac ub-f1 ulev0\" id=\"desk_show_setting_btn\" onclick=\"document.location.href='#page_lv1';open_desk_show_setting()\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\">";
            send_content += "<table width=\"100%\" height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
            send_content += "<tr>";
            send_content += "<td width=\"14%\" align=\"center\" >";
            send_content += "<i class=\"fa fa-sort\" style=\"color:#0BB20C\"></i>";
            send_content += "</td>";
            send_content += "<td width=\"66%\" align=\"left\">主桌面显示设置</td>";
            send_content += "<td width=\"20%\" align=\"center\">&nbsp;</td>";
            send_content += "</tr>";
            send_content += "</table>";
            send_content += "</div>";
            send_content += "</div>";
            //修改登录密码
            send_content += "<div class=\"ub ub-ac ubb bc-border umh5 bg-white\" id=\"div_password_setup\">";
            send_content += "<div class=\"ub ub-ac ub-f1 ulev0\" id=\"pwd_setting_btn\" onclick=\"document.location.href='#page_lv1';open_pwd_change_setting()\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\">";
            send_content += "<table width=\"100%\" height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">";
            send_content += "<tr>";
            send_content += "<td width=\"14%\" align=\"center\" >";
            send_content += "<i class=\"fa fa-lock\" style=\"color:#EC971F\"></i>";
            send_content += "</td>";
            send_content += "<td width=\"66%\" align=\"left\">修改登录密码</td>";
            send_content += "<td width=\"20%\" align=\"center\">&nbsp;</td>";
            send_content += "</tr>";
            send_content += "</table>";
            send_content += "</div>";
            send_content += "</div>";
            send_content += "<div class=\"ubb bc-border t-gra-9f ulev-4 uinn-na4\"></div>";
            //退出登陆按钮
            send_content += "<div class=\"ub ub-ac ubb bc-border umh5 bg-white\"><div class=\"ub ub-ac ub-f1 ulev0\" style=\"background-color: rgb(255, 255, 255);\"><table style=\"background-color: rgb(255, 255, 255);\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" height=\"100%\" width=\"100%\"><tbody><tr><td width=\"100%\" align=\"center\" style=\"color: red;\" onclick=\"exitlogin()\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\">退出当前账号</td></tr></tbody></table></div></div>";
            // The text is empty when push reminders are enabled, leaving an empty div. The script
            // that follows wires the hidden "choose" input's change event to window.lzImgProcess,
            // with getCompressiveFileList as the callback, so both must exist in the page.
            send_content += "<div style=\"margin:1em auto;color:#888888;text-align:center;\">" + arninfo100241txt + "</div>";
            //脚本
            send_content += "<script>var filechooser = document.getElementById(\"choose\");var blobFileList;var imgdata = \"\";filechooser.onchange = function () {var fileList = this.files;var process = window.lzImgProcess();process(fileList, getCompressiveFileList,'0.1');}</script>";
        }
    }
    /// <summary>
    /// Loads the user's profile from userinf_view into the protected fields. Single quotes in
    /// username are doubled, so o'neil becomes o''neil, and null is treated as empty. Only the
    /// first row is used; if none is returned, every field keeps its initial value and the page
    /// renders with blanks.
    /// </summary>
    private void get_user_info(string username)
    {
        //获取个人信息
        string get_sql = "select ID,name,inner_id,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn get_dbc = new DbConnNameSpace.DbConn();
        DataSet ds = new DataSet();
        // The result table is named "menuTable" here and read back by that same name on the next
        // line.
        ds = get_dbc.GetDataSet(get_sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            this.user_id = dt.Rows[0]["ID"].ToString();
            this.user_name = dt.Rows[0]["name"].ToString();
            this.user_dept = dt.Rows[0]["userdept"].ToString();
            this.user_menber_id = dt.Rows[0]["inner_id"].ToString();
            this.user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            this.user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // The "CS" comparison is true only for an empty value, which includes a DBNull column,
            // since its ToString gives "". In that case the fallback from the field's initializer
            // is restored.
            if (this.user_assist_position_all_code + "CS" == "CS")
            {
                this.user_assist_position_all_code = "jalnevik2015";
            }
            this.user_post_name = dt.Rows[0]["post_name"].ToString();
        }
    }
    /// <summary>
    /// Returns 1 when the session check passes and 0 otherwise. Its side effects of setting
    /// username and gourl are what Page_Load depends on.
    /// </summary>
    private int checkCookie()
    {
        int checkok = 1;
        // wx_GetUserEfficacy returns 0 on success; any other value is treated as expired account
        // information.
        int checkok_ue = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // gourl is computed before the check so the redirect script below has a target.
        gourl = new DDCommon().getReLoginIndex();
        if (checkok_ue != 0)
        {
            checkok = 0;
            // The alert and redirect script are written into the response, but the server-side
            // code keeps running; it is the returned 0 that makes Page_Load skip all further
            // rendering.
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + gourl + "'</script>");
        }
        return checkok;
    }
}
