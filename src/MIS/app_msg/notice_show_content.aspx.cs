/*
 * Shows one notice to a signed-in user, both as an on-screen view and as a printable body filled
 * in from a template. Page_Load picks one of two login checks by the app_msg request value. It
 * then loads the user's details into fields and calls show_notice, which reads the notice by id,
 * marks it read, logs the view, fills the template placeholders and builds the feedback box and
 * sign-off button as HTML strings. Its output lives in protected string fields (doc_content,
 * print_body, commentdiv, confirmbtn, water_css and others) that the page markup reads.
 * get_user_info must run before show_notice, because user_id, user_dept, user_name and user_level
 * feed the read mark and the view log.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using UserEfficacyNameSpace;
using DbConnNameSpace;
using HtmEndNameSpace;
using UserPopedomNameSpace;
using PopedomSqlNamespace;
using AllAroundinfoNameSpace;
using System.Text.RegularExpressions;

public class MIS_app_msg_notice_show_content : System.Web.UI.Page
{
    /// <summary>
    /// Hidden input that Page_Load fills with the login name read from the cookie.
    /// </summary>
    protected HtmlInputHidden user_username;
    protected HtmlInputHidden check_result;
    protected string username = "", now_time = "", user_id = "", user_name = "", user_dept = "", user_position_all_code = "", user_assist_position_all_code = "";
    /// <summary>
    /// inf_feedback_popedom holds A, B or C as set in show_notice; inf_feedback_id is the id of
    /// this user's feedback row for the notice, or empty if the user has none.
    /// </summary>
    protected string user_level = "", all_popedom = "", page_content = "", print_body = "", feedback_content = "", id = "", inf_feedback_popedom = "", inf_feedback_id = "";
    /// <summary>
    /// HTML fragments and texts built by show_notice for the page to print; water_css is the inline
    /// style for the page background.
    /// </summary>
    protected string  confirmbtn = "", commentdiv = "", company_title = "", doc_content = "", doc_title = "", water_css = "";
    /// <summary>
    /// 1 means the login check passed; any other value ends the response.
    /// </summary>
    protected int checkresult = 1;
    /// <summary>
    /// Separate connection, used only for the feedback-status query in show_notice.
    /// </summary>
    protected DbConn conn_fd = new DbConn();
    protected DataTable dt_fd;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Appending "CS" lets a missing request value compare without a null check. Only the exact
        // value "1" picks the helper check. The same x + "CS" == "CS" test is used across the file
        // to mean "null or empty".
        if (Request["app_msg"] + "CS" == "1CS")
        {
            //小助手调用的版本
            checkresult = checkXxtCookie();
        }
        else
        {
            checkresult = checkCookie();
        }
        if (checkresult == 1)
        {
            // The user details must be loaded before show_notice, since the read mark and the view
            // log use user_id and the other user fields.
            user_username.Value = username;
            get_user_info(username);
            show_notice();
        }
        else
        {
            // Ends the page after a failed check, so the script alert written by the check method
            // is the only output.
            Response.End();
        }
    }

    /// <summary>
    /// Returns 1 when AppXxt_GetUserEfficacy reports 0 and 0 otherwise. username is read from the
    /// cookie in both cases. On failure it writes an alert with no redirect.
    /// </summary>
    private int checkXxtCookie()
    {
        int returnint = 1;
        UserEfficacy theUserEfficacy = new UserEfficacy();
        int app_notice_msg = theUserEfficacy.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        if (app_notice_msg != 0)
        {
            returnint = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return returnint;
    }
    /// <summary>
    /// Same contract as checkXxtCookie, but it uses wx_GetUserEfficacy, and on failure the alert
    /// also sends the browser to the page address from getReLoginIndex.
    /// </summary>
    private int checkCookie()
    {
        int returnint = 1;
        UserEfficacy theUserEfficacy = new UserEfficacy();
        int wxnoticemsg = theUserEfficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        DDCommon theDDCommon = new DDCommon();
        string reloginIndex = theDDCommon.getReLoginIndex();
        if (wxnoticemsg != 0)
        {
            returnint = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reloginIndex + "'</script>");
        }
        return returnint;
    }
	
    /// <summary>
    /// Fills the page fields for the notice named by the id request value. If the query finds no
    /// row, the user sees an alert and every output field stays empty.
    /// </summary>
    private void show_notice()
    {
        UserPopedom theUserPopedom = new UserPopedom();

        int noticeuserpopedom = theUserPopedom.AppGet_userpopedom(username, "00.100533");// 浏览公告判断
        int noticeuserpopedomX = theUserPopedom.AppGet_userpopedom(username, "00.100534");// 反馈公告判断 接受指定浏览
        int deptautoadduser = theUserPopedom.AppGet_userpopedom(username, "00.100185");// 是否根据部门自动添加

        // The value starts at A. Because the second check runs after the first, a user who passes
        // both codes ends with C, not B.
        inf_feedback_popedom = "A";
        if (noticeuserpopedom > 0)
        {
            //可反馈
            inf_feedback_popedom = "B";
        }

        if (noticeuserpopedomX > 0)
        {
            //可管理反馈
            inf_feedback_popedom = "C";
        }

        // Current server time in 24-hour form with seconds.
        now_time = Convert.ToDateTime(DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");

        AllAroundinfo aroundinfo = new AllAroundinfo();
        string town_name = aroundinfo.Get_allaroundinfo(100024, 0);

        // A missing id becomes an empty string, so the query below looks for id '' and finds
        // nothing instead of throwing.
        id = Request["id"] + "" == "" ? "" : Request["id"];

        // The view is logged before the notice is queried, so the log entry is written whether or
        // not the notice exists or is visible to this user.
        file_brower_log("notice", id);

        PopedomSql thePopedomSql = new PopedomSql();
        all_popedom = thePopedomSql.GetPopedomSql(username);
        
        int showwithdraw = 0;
        string allowfb = "";
        string strGetDoc = "";
        string allowpic = "";
        string flag = "";

        // With the department-auto-add code granted, the notice is matched by id alone. Otherwise
        // it must also pass the permission fragment from GetPopedomSql, be open to all (popedom
        // '0'), have this user as the inputor, or list this user in feedback_user.
        if (deptautoadduser > 0)
        {
            strGetDoc = "select * from (SELECT newnotice.ID, newnotice.sendusername, newnotice.Dept_code, newnotice.title, newnotice.[content], newnotice.noticedate, newnotice.readuserid, newnotice.documenttype, newnotice.reid, newnotice.filename, newnotice.fileContentType, newnotice.filevalue, newnotice.sendyear, newnotice.notice_no, newnotice.sort, newnotice.sendername, newnotice.inputor_username, newnotice.notice_type, newnotice.reci_sort, newnotice.allowfeedback, newnotice.re_content, newnotice.last_feedbacker, newnotice.last_feedback_time, newnotice.feedback_user, newnotice.popedom, newnotice.brower_popedom, newnotice.popedom_dept_only, newnotice.popedom_dept_like, newnotice.popedom_level_only, newnotice.popedom_level_like, newnotice.popedom_position_only, newnotice.popedom_position_like, newnotice.popedom_user, newnotice.inputor, newnotice.inputor_name, newnotice.input_time, newnotice.editor, newnotice.editor_name, newnotice.edit_time, dept.dept_short_name AS deptshortname, dept.inner_id AS deptinnerid, dept.dept_all_code AS deptallcode, dept.dept_level AS deptlevel, dept.deptcode, newnotice.company_title, newnotice.moban_name FROM newnotice LEFT OUTER JOIN dept ON newnotice.sendusername = dept.inner_id) DERIVEDTBL where id='" + sql_safe(id) + "'";
        }
        else
        {
            // all_popedom is placed into the WHERE clause as raw SQL, so it must be a complete
            // boolean condition.
            strGetDoc = "select * from (SELECT newnotice.ID, newnotice.sendusername, newnotice.Dept_code, newnotice.title, newnotice.[content], newnotice.noticedate, newnotice.readuserid, newnotice.documenttype, newnotice.reid, newnotice.filename, newnotice.fileContentType, newnotice.filevalue, newnotice.sendyear, newnotice.notice_no, newnotice.sort, newnotice.sendername, newnotice.inputor_username, newnotice.notice_type, newnotice.reci_sort, newnotice.allowfeedback, newnotice.re_content, newnotice.last_feedbacker, newnotice.last_feedback_time, newnotice.feedback_user, newnotice.popedom, newnotice.brower_popedom, newnotice.popedom_dept_only, newnotice.popedom_dept_like, newnotice.popedom_level_only, newnotice.popedom_level_like, newnotice.popedom_position_only, newnotice.popedom_position_like, newnotice.popedom_user, newnotice.inputor, newnotice.inputor_name, newnotice.input_time, newnotice.editor, newnotice.editor_name, newnotice.edit_time, dept.dept_short_name AS deptshortname, dept.inner_id AS deptinnerid, dept.dept_all_code AS deptallcode, dept.dept_level AS deptlevel, dept.deptcode, newnotice.company_title, newnotice.moban_name FROM newnotice LEFT OUTER JOIN dept ON newnotice.sendusername = dept.inner_id) DERIVEDTBL where ((" + all_popedom + ") or popedom='0' or inputor_username='" + sql_safe(username) + "' or feedback_user like '%" + sql_safe(username) + "%') and id='" + sql_safe(id) + "'";
        }

        // This connection is also used for the read-mark update and the template lookup below.
        DbConn conn = new DbConn();
        DataSet ds = conn.GetDataSet(strGetDoc, "news_infoTable");
        DataTable dt = ds.Tables["news_infoTable"];

        if (dt != null && dt.Rows.Count > 0)
        {

            string moban_name = dt.Rows[0]["moban_name"].ToString();
            string reci_sort = dt.Rows[0]["reci_sort"].ToString();
            string brower_popedom = dt.Rows[0]["brower_popedom"].ToString();
            string feedback_user = dt.Rows[0]["feedback_user"].ToString();
            string readuserid = dt.Rows[0]["readuserid"].ToString();
            // 如未读，则进行已读处理
            if (readuserid.Contains("(" + user_id + ")") == false)
            {
                conn.ExecSQL("update newnotice set readuserid='" + sql_safe(readuserid) + "(" + sql_safe(user_id) + ")' where id='" + sql_safe(id) + "'");
            }
            // An empty viewing scope is shown as 全体员工 in the {发布范围} placeholder.
            if (brower_popedom + "CS" == "CS")
            {
                brower_popedom = "全体员工";
            }
            //替换内容格式

            company_title = dt.Rows[0]["company_title"].ToString();
            doc_title = dt.Rows[0]["title"].ToString();

            // A notice with no company title of its own uses the site-wide value read into
            // town_name.
            if (company_title + "CS" == "CS")
            {
                company_title = town_name;
            }

            string strtxt = dt.Rows[0]["content"].ToString();
            strtxt = Common.TextToHtml(strtxt);

            strtxt = Common.TextToHtml(strtxt);
            // Replace is case-sensitive, so uppercase TOP and LEFT are lowered for the lowercase
            // marker searches below to find them.
            strtxt = strtxt.Replace("TOP", "top");
            strtxt = strtxt.Replace("LEFT", "left");

            strtxt = strtxt.Replace(" style=\"FONT-SIZE: 10pt\"", "");

            int ptop;
            // Moves the first absolutely positioned element down by 350. For example, "absolute;
            // top:120px; left:30px" becomes "absolute; top:470px; left:30px". A match at index 0
            // is not handled, because the test is > 0.
            ptop = strtxt.IndexOf("absolute; top:");
            if (ptop > 0)
            {
                int pleft;
                pleft = strtxt.IndexOf("px; left:");
                // pleft is the first "px; left:" anywhere in the text, so the shift only happens
                // when that comes after the top marker. The text between the markers, with spaces
                // removed, must be an integer, or Convert.ToInt32 throws FormatException (12.5,
                // for example).
                if (pleft > ptop)
                {
                    // strleft keeps everything up to and including "top:", and strright keeps
                    // everything from "px; left:" to the end, so only the number is replaced.
                    string strleft = Left(strtxt, ptop + "absolute; top:".Length);
                    string strright = Right(strtxt, strtxt.Length - pleft);
                    strtxt = strleft + (Convert.ToInt32(strtxt.Substring(ptop + "absolute; top:".Length, pleft - ptop - "absolute; top:".Length).Replace(" ", "")) + 350) + strright;
                }
            }

            //根据不同的页脚配置，进行打印处理
            allowpic = aroundinfo.Get_allaroundinfo(100036, 2);

            // An empty template name or 系统标准模板 uses the standard print body. Any other name is
            // looked up in all_personal_value, whose M_value is the template and N_value the
            // background-picture flag. If no row is found, it falls back to the standard body.
            if (moban_name + "CS" == "系统标准模板CS" || moban_name + "CS" == "CS")
            {
                print_body = aroundinfo.Get_allaroundinfo(100036, 1);
            }
            else
            {
                string strsql = "SELECT * FROM all_personal_value WHERE info_code='cs_notice' and T_value='" + sql_safe(moban_name) + "' order by T_value";

                DataTable dttemp = conn.GetDataSet(strsql, "dt").Tables["dt"];

                if (dttemp != null && dttemp.Rows.Count > 0)
                {
                    //替换模版                    
                    print_body = dttemp.Rows[0]["M_value"].ToString();
                    allowpic = dttemp.Rows[0]["N_value"].ToString();
                }
                else
                {
                    //无此模版用标准
                    print_body = aroundinfo.Get_allaroundinfo(100036, 1);
                }
            }
            // The background defaults to white. A picture is used only when the template flag is
            // "1" and a PNG named after the username exists under Files/user_pic.
            water_css = "background-color:#FFFFFF;";
            if (allowpic + "CS" == "1CS")
            {
                if (System.IO.File.Exists(Server.MapPath("~") + "/Files/user_pic/notice_bg_" + username + ".png".TrimStart('/').Replace(@"/", @"\")))
                {
                    water_css = "-webkit-print-color-adjust:exact;background-image:url(/files/user_pic/notice_bg_" + username + ".png);background-repeat:repeat;";
                }
            }

            // keepformat1 turns each empty value into &nbsp;, so an empty field still prints a
            // space in the template. Placeholders with longer names, such as {发布日期年}, are not hit
            // by {发布日期}, because the closing brace differs.
            print_body = print_body.Replace("{抬头单位}", keepformat1(company_title));
            print_body = print_body.Replace("{公文类别}", keepformat1(dt.Rows[0]["notice_type"].ToString()));
            print_body = print_body.Replace("{公文年份}", keepformat1(dt.Rows[0]["sendyear"].ToString()));
            print_body = print_body.Replace("{公文编号}", keepformat1(dt.Rows[0]["notice_no"].ToString()));
            print_body = print_body.Replace("{发布日期}", keepformat1(dt.Rows[0]["noticedate"].ToString()));
            // noticedate is parsed again for each date part. An empty or unparsable date throws
            // FormatException here.
            print_body = print_body.Replace("{发布日期年}", keepformat1(Convert.ToDateTime(dt.Rows[0]["noticedate"].ToString()).Year.ToString()));
            print_body = print_body.Replace("{发布日期月}", keepformat1(Convert.ToDateTime(dt.Rows[0]["noticedate"].ToString()).Month.ToString()));
            print_body = print_body.Replace("{发布日期日}", keepformat1(Convert.ToDateTime(dt.Rows[0]["noticedate"].ToString()).Day.ToString()));
            // Right("0" + n, 2) pads to two digits. Hour 7 gives "07", and hour 15 gives "015",
            // which is cut to "15".
            print_body = print_body.Replace("{发布日期时}", keepformat1(Right("0" + Convert.ToDateTime(dt.Rows[0]["noticedate"].ToString()).Hour, 2)));
            print_body = print_body.Replace("{发布日期分}", keepformat1(Right("0" + Convert.ToDateTime(dt.Rows[0]["noticedate"].ToString()).Minute, 2)));
            print_body = print_body.Replace("{发布日期秒}", keepformat1(Right("0" + Convert.ToDateTime(dt.Rows[0]["noticedate"].ToString()).Second, 2)));
            print_body = print_body.Replace("{发起部门}", keepformat1(dt.Rows[0]["deptshortname"].ToString()));
            print_body = print_body.Replace("{发起部门代码}", keepformat1(dt.Rows[0]["Dept_code"].ToString()));
            print_body = print_body.Replace("{公文标题}", keepformat1(dt.Rows[0]["title"].ToString()));

            string doc_content1 = strtxt;
            // Rewrites links that use the download-page address into the /files/webfile path.
            doc_content1 = doc_content1.Replace("/mis/web_file_server/download_file.asp?file=", "/files/webfile");
            // Removes every img tag that shows open_book.gif. Replace drops all identical copies
            // of the matched tag at once.
            Regex r = new Regex("<img.*?>", RegexOptions.IgnoreCase);
            MatchCollection matches = r.Matches(doc_content1); ;
            foreach (Match m in matches)
            {
                string strs = m.Value;
                if (strs.IndexOf("images/open_book.gif") > -1)
                {
                    doc_content1 = doc_content1.Replace(strs, "");//关闭公文夹
                }
            }


            // The screen view goes through deal_html, but the print body gets doc_content1 without
            // it. So /mis/common/ links stay in print and print images keep their own widths.
            doc_content = deal_html(doc_content1);

            print_body = print_body.Replace("{公文内容}", keepformat1(doc_content1));

            // Drops the word 可浏览 from the scope and joins its entries with 、 instead of commas.
            print_body = print_body.Replace("{发布范围}", keepformat1(brower_popedom.Replace("可浏览", "").Replace(",", "、")));
            allowfb = dt.Rows[0]["allowfeedback"].ToString();
            string re_content = dt.Rows[0]["re_content"].ToString();

            //获取签收人及反馈人，只读者
            string sqlfb = "SELECT dept_1.dept_all_code, dbo.newnotice.id, dbo.mis_position.position_all_code, dbo.inf_feedback.sort,  dbo.inf_feedback.feedback_user,dbo.inf_feedback.now_status,dbo.inf_feedback.id as inf_feedback_id FROM dbo.dept dept_1 RIGHT OUTER JOIN dbo.inf_feedback ON dept_1.dept = dbo.inf_feedback.feedback_dept LEFT OUTER JOIN dbo.mis_position RIGHT OUTER JOIN dbo.userinf ON dbo.mis_position.inner_id = dbo.userinf.position_inner_id ON dbo.inf_feedback.feedback_user = dbo.userinf.username RIGHT OUTER JOIN dbo.newnotice ON dbo.inf_feedback.sort_id = dbo.newnotice.ID WHERE (dbo.inf_feedback.sort = N'notice' and dbo.newnotice.id ='" + sql_safe(id) + "' and dbo.inf_feedback.feedback_user='" + sql_safe(username) + "') order by dept_1.dept_all_code,dbo.mis_position.position_all_code asc";

            // Feedback rows of this user for this notice, sorted by department code and then
            // position code. Only the first row is read.
            DataTable dtfb = conn_fd.GetDataSet(sqlfb, "dt").Tables["dt"];

            if (dtfb.Rows.Count > 0)
            {
                flag = dtfb.Rows[0]["now_status"].ToString();
                inf_feedback_id = dtfb.Rows[0]["inf_feedback_id"].ToString();
                // Only these two statuses make the sign-off button active. A user with no feedback
                // row keeps showwithdraw at 0 and sees the grey 已签收 button.
                if (flag == "学习中..." || flag == "仍未浏览")
                {
                    showwithdraw = 1;
                }
            }
            // When feedback is allowed, the stored reply text is appended under the content, with
            // carriage returns turned into <br>.
            if (allowfb + "CS" == "1CS")
            {
                doc_content += "<table border=\"0\" align=\"center\" width=\"100%\" cellspacing=\"0\" cellpadding=\"0\" bordercolorlight=\"#AAAAAA\" bordercolordark=\"#AAAAAA\" style=\"border-collapse: collapse;\"><tr height=\"40\"><td colspan=\"3\"><br>";
                if (re_content != "")
                {
                    doc_content = doc_content + "<br><br>" + re_content.Replace("\r", "<br>");
                }
                doc_content += "<br></td></tr></table>";
            }
            // lenall sets the width of the send button and of the sign-off button. It is 100% with
            // no comment box and 20% beside the 78% input.
            string lenall = "width:100%;";
            if (allowfb + "CS" == "1CS")
            {
                lenall = "width:20%;";
                commentdiv = "<div style=\"float:left;width:78%;height: 100%;\"><input type=\"text\" name=\"re_content\" id=\"re_content\" value=\"\" style=\"width:100%;height: 100%;border:1px solid #bababa;background-color:#ffffff;border-radius:0.2em;padding:0.4em;\" onfocus=\"changebtn(this)\" onblur=\"resetbtn(this)\"></div><div style=\"float:left;width:1%;\">&nbsp;</div><div id=\"comment_sendbtn\" style=\"display:none;" + lenall + "float:left;text-align:center;line-height:2.4em;height: 100%;border-radius:0.2em;background-color:#00a1ea;color:#ffffff;\" onclick=\"comment_send()\">提交</div>";
            }
            if (showwithdraw == 1)
            {
                // The active button calls confirm_receive_notice in the page script. The grey one
                // below has no click handler.
                confirmbtn = "<div id=\"confirmbtn\" style=\"" + lenall + "line-height:2.4em;float:left;text-align:center;height: 100%;border-radius:0.2em;background-color:#00a1ea;color:#fff;\" onclick=\"confirm_receive_notice()\">签收</div>";
            }
            else
            {
                confirmbtn = "<div id=\"confirmbtn\" style=\"" + lenall + "line-height:2.4em;float:left;text-align:center;height: 100%;border-radius:0.2em;background-color:#d7d7d7;color:#ffffff;\">已签收</div>";
            }

            print_body += "<br><br>";
        }
        else
        {

            // Shown when the query finds no row, whether the notice was deleted or the user lacks
            // permission.
            HtmEnd webend = new HtmEnd();

            webend.GetAlert("无权限浏览或该文档已被删除！");
        }
    }
    /// <summary>
    /// The first pattern removes each link whose href starts with /mis/common/, through the nearest
    /// &lt;/a&gt;. Since . does not match a newline, a link that spans lines stays. The second adds
    /// a max-width style to the start of every img tag.
    /// </summary>
    private string deal_html(string htmlcontent)
    {
        Regex r = new Regex("<a href=\"/mis/common/.*?</a>", RegexOptions.IgnoreCase);
        htmlcontent = r.Replace(htmlcontent, ""); //把公文夹去除
        Regex r1 = new Regex("<img", RegexOptions.IgnoreCase);
        htmlcontent = r1.Replace(htmlcontent, "<img style=\"max-width:100%;\"");
        return htmlcontent;
    }
    /// <summary>
    /// Returns &amp;nbsp; for null or empty input and the input unchanged otherwise.
    /// </summary>
    private string keepformat1(string str)
    {
        if (str + "CS" == "CS")
        {
            str = "&nbsp;";
        }
        return str;
    }
    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal (it's becomes it''s). Null becomes
    /// an empty string.
    /// </summary>
    private string sql_safe(string str)
    {
        return (str + "").Replace("'", "''");
    }
    /// <summary>
    /// 写日志
    /// </summary>
    private void file_brower_log(string file_sort, string file_id)
    {
        // Skips logging only for the user named exactly admin. Wrapping both sides in commas stops
        // partial names from matching.
        if (",admin,".IndexOf("," + username + ",") == -1)
        {
            DbConn conn = new DbConn();
            // Inserts a row only if this user has no entry for the same sort and id in the last
            // ten minutes. It then deletes rows whose input_time lies more than one year boundary
            // back, as SQL Server datediff counts them.
            conn.ExecSQL("if not exists (SELECT id FROM file_brower_log where username='" + sql_safe(username) + "' and datediff(minute,input_time,getdate())<10 and file_sort='" + sql_safe(file_sort) + "' and file_id='" + sql_safe(file_id) + "') INSERT INTO file_brower_log (file_sort,file_id,userdept,username,user_name,user_postion_name,user_IP) values ('" + sql_safe(file_sort) + "','" + sql_safe(file_id) + "','" + sql_safe(user_dept) + "','" + sql_safe(username) + "','" + sql_safe(user_name) + "','" + sql_safe(user_level) + "','" + sql_safe(Request.ServerVariables["REMOTE_ADDR"]) + "');delete from file_brower_log where datediff(year,input_time,getdate())>1;");
        }
    }

    /// <summary>
    /// Fills the user fields from userinf_view. If the username has no row, they keep their empty
    /// defaults.
    /// </summary>
    private void get_user_info(string str1)
    {
        string strGetUserInfo = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + sql_safe(str1) + "'";

        DbConn conn = new DbConn();
        DataSet ds = conn.GetDataSet(strGetUserInfo, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code is swapped for a fixed literal, so the field is never
            // left empty.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }
    /// <summary>
    /// Same rule as keepformat1: null or empty becomes &amp;nbsp; and anything else is returned as
    /// is.
    /// </summary>
    protected string checked3(string str)
    {
        string returnstr = str;
        if (returnstr + "CS" == "CS")
        {
            returnstr = "&nbsp;";
        }
        return returnstr;
    }

    #region 更改字符颜色
    /// <summary>
    /// Maps a feedback status to coloured bold HTML. Null, empty, 未签收 and 未浏览 all show as red 未签收,
    /// and 已浏览 shows as green 已签收. Any other value is returned unchanged.
    /// </summary>
    protected string change_color(string value)
    {
        string str = value;
        if (value + "CS" == "未签收CS" || value + "CS" == "CS" || value + "CS" == "未浏览CS")
        {
            str = "<b><span style=\"font-size: 9pt; color: red\">未签收</span></b>";
        }
        if (value == "仍未浏览")
        {
            str = "<b><span style=\"font-size: 9pt; color: red\">仍未浏览</span></b>";
        }
        if (value == "学习中...")
        {
            str = "<b><span style=\"font-size: 9pt; color: blue\">学习中...</span></b>";
        }
        if (value == "已签收" || value + "CS" == "已浏览CS")
        {
            str = "<b><span style=\"font-size: 9pt; color: green\">已签收</span></b>";
        }
        if (value == "已理解！")
        {
            str = "<b><span style=\"font-size: 9pt; color: green\">已理解！</span></b>";
        }
        return str;
    }
    #endregion

    #region 截取字符
    /// <summary>
    /// Returns "" for an empty string and otherwise the first length characters. Substring throws
    /// if length is longer than the string.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    /// <summary>
    /// Returns the last length characters, or "" for an empty string. Substring throws if length is
    /// longer than the string.
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    #endregion


}
