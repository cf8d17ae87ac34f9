using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DbConnNameSpace;
using UserPopedomNameSpace;
using PopedomSqlNamespace;
using UserEfficacyNameSpace;


public class notice_list_ajax_content : IHttpHandler
{
    //声明全局变量。
    protected HttpContext hc;

    protected string username = "";
    protected string user_id = "";

    //其他用来处理业务的申明。
    protected string title = "";
    protected string notice_type = "";
    protected string sendusername = "";
    protected string all_popedom = "";

    //页面公共的变量。
    protected string page_sn = "";
    protected string page_content = "";
    protected string min_id = "";

    public void ProcessRequest(HttpContext context)
    {
        //把参数传进全局变量中。
        hc = context;

        int pass_status = 1;

        //UserEfficacy模块同时检测用户效能。
        UserEfficacyNameSpace.UserEfficacy ue1 = new UserEfficacyNameSpace.UserEfficacy();
        int invalid_count_1 = ue1.mbapp_GetUserEfficacy();
        if (invalid_count_1 > 0)
        {
            hc.Response.Write("info_error_oa");
            return;
        }

        //注意，ashx中不可以用session，如下采用cookie验证。
        username = Common.GetCookie("oabusyusername");

        if (username + "CS" == "CS" ||
            username + "CS" == "undefinedCS" ||
            username + "CS" == "nullCS")
        {
            pass_status = 0;
            hc.Response.Write("info_error");
            hc.Response.End();
        }

        //cookie可能被支持拦截。
        if (username.Length > 40)
        {
            pass_status = 0;
            hc.Response.Write("info_error");
            hc.Response.End();
        }

        //正式代码。
        if (pass_status == 1)
        {
            //取得该用户的角色和权限范围。
            get_user_info(username);

            get_notice_list();
        }
        else
        {
            hc.Response.Write("<br><div class=\"ub ub-ac ub-f1 ulev0\">验证未通过，请重新打开本页面。</div>");
        }

    }


    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    //以下处理通知的 ajax 调用

    private void get_notice_list()
    {
        //首先检查参数传值。
        string ajax_page = hc.Request["ajax_page"];
        ajax_page = Common.getCheckValue("ajaxpage", ajax_page, "int", 3, 0);
        if (ajax_page + "CS" == "CS")
        {
            ajax_page = "1";
        }
        int start_int = 0;
        int iPages = int.Parse(ajax_page);
        start_int = (iPages - 1) * 20;

        string title = hc.Request["title"];
        if (title + "CS" != "CS")
        {
            title = System.Web.HttpUtility.UrlDecode(title);
            title = Common.getCheckValue("title1", title, "text", 255, 0);
        }

        //2.查询用户权限视图。
        //读取权限3字符串。
        PopedomSqlNamespace.PopedomSql ps1 = new PopedomSqlNamespace.PopedomSql();
        UserPopedomNameSpace.UserPopedom up1 = new UserPopedomNameSpace.UserPopedom();

        int all_user_popedom = up1.AppGet_userpopedom(username, "00.100163");

        all_popedom = ps1.GetPopedomSql(username);

        //3. sql获取。
        string notice_sql = @"select * from (SELECT newnotice.ID, newnotice.sendusername, newnotice.moban_name, newnotice.Dept_code, newnotice.title, " +
                            " newnotice.[content], newnotice.noticedate, newnotice.readuserid, newnotice.documenttype, newnotice.reid, newnotice.filename, " +
                            " newnotice.fileContentType, newnotice.filevalue, newnotice.sendyear, newnotice.notice_no, newnotice.sort, newnotice.sendername, " +
                            " newnotice.inputor_username, newnotice.notice_type, newnotice.reci_sort, newnotice.allowfeedback, newnotice.re_content, " +
                            " newnotice.last_feedbacker, newnotice.last_feedback_time, newnotice.feedback_user, newnotice.popedom, " +
                            " newnotice.brower_popedom, " +
                            " newnotice.popedom_dept_only, newnotice.popedom_dept_like, newnotice.popedom_level_only, newnotice.popedom_level_like, " +
                            " newnotice.popedom_position_only, newnotice.popedom_position_like, newnotice.popedom_user, newnotice.inputor, newnotice.inputor_name, " +
                            " newnotice.input_time, newnotice.editor, newnotice.editor_name, newnotice.edit_time,  " +
                            " dept.dept_short_name AS deptshortname, dept.inner_id AS deptinnerid, dept.dept_all_code AS deptallcode, " +
                            " dept.dept_level AS deptlevel, dept.deptcode, newnotice.company_title, newnotice.fix_sort FROM newnotice LEFT OUTER JOIN  " + 
                            " dept ON newnotice.sendusername = dept.inner_id) DERIVEDTBL where 1=1 ";

        if (title != "")
        {
            notice_sql += " and title like '%" + SqlEscape(title) + "%'";
        }

        if (notice_type != "")
        {
            notice_sql += " and notice_type = '" + notice_type + "'";
        }

        if (sendusername != "")
        {
            notice_sql += " and deptallcode like '%" + sendusername + "%'";
        }

        if (all_user_popedom < 1 && all_popedom != "")
        {
            notice_sql += "  and ((" + all_popedom + ") or popedom='0' or inputor_username='" + SqlEscape(username) + "' or (feedback_user+',') like '%:" + SqlEscape(username) + ",%')";
        }

        notice_sql += "  order by fix_sort DESC, noticedate desc"; 
        DbConn conn01 = new DbConn();
        System.Data.DataSet ds01 = conn01.GetDataSetPage(notice_sql, start_int, 20, "news_infoTable");
        System.Data.DataTable dt01 = ds01.Tables["news_infoTable"];

        if (dt01 != null && dt01.Rows.Count > 0)
        {
            string[] colors = new string[] { "#4683CA", "#1AAD19" };
            Random r1 = new Random();
            int iss = r1.Next(2);

            int ii;
            for (ii = 0; ii < dt01.Rows.Count; ii= ii + 1)
            {
                string id = dt01.Rows[ii]["id"].ToString();
                string input_time = dt01.Rows[ii]["input_time"].ToString();

                string notice_date = dt01.Rows[ii]["noticedate"].ToString();
                if (notice_date + "CS" != "CS")
                {
                    notice_date = DateStringFromNow(Convert.ToDateTime(notice_date));
                }

                string mytitle = dt01.Rows[ii]["title"].ToString();
                string deptshortname = dt01.Rows[ii]["deptshortname"].ToString();
                string sendnew = "";
                if (output_new_ico("notice",id,username) + "CS" == "1CS")
                {
                    sendnew = "<span class=\"weui-badge weui-badge_dot\" style=\"margin-left: 5px;margin-right: 5px;\"></span>";
                }

                //for weui
                string main_color = colors[iss];
                string display_char = Common.Left(mytitle, 1);
                if (!Common.CheckChinese(display_char))
                {
                    display_char = display_char.ToUpper();
                    if (mytitle.Length >= 2)
                    {
                        string display_char2 = Common.Left(mytitle, 2);

                        if (!Common.CheckChinese(display_char2.Substring(1)))
                        {
                            display_char = display_char2.Substring(0, 1).ToUpper() + display_char2.Substring(1);
                        }
                    }
                }

                //wap的内容组合
                page_content += "<a href=\"#page_lv2\" class=\"weui-cell weui-cell_access\" style=\"min-height:2.8em;\" onclick=\"open_notice_content('" + id + "')\">" + 
                                "<div class=\"weui-cell__hd\">" +
                                "<div class=\"circle2_4-out\" style=\"margin-right:0.8em;border-color:" + main_color + ";\">" + 
                                "<div class=\"circle2_4-content\" style=\"color:" + main_color + "\">" + display_char + "</div></div></div>" + 
                                "<div class=\"weui-cell__bd\"><p style=\"line-height:1.2\">" + mytitle + "</p>" + 
                                "<ul style=\"color:#999999;line-height:1.2;margin-top:0.2em;font-size:0.9em;\"><li class=\"weui-media-box__info__meta\">" + deptshortname +
                                "</li><li class=\"weui-media-box__info__meta\">" + notice_date + "</li></ul></div>" +
                                "<div class=\"weui-cell__ft\" style=\"font-size:0;\" id=\"notice_td_news_" + id + "\">" + sendnew + "</div>" +
                                "<input type=\"hidden\" name=\"msg_id\" value=\"" + id + "\"/></a>";


            }

            page_content += "<input type=\"hidden\" id=\"searchcount" + iPages + "\" value=\"" + dt01.Rows.Count + "\">";
        }

        //返回数据。
        hc.Response.Write(page_content);
    }

    //提示图标可以看后最后的时间节点。
    private string output_new_ico(string file_sort,string file_id,string file_username)
    {
        string show_status = "1";

        int invalid_count = 0;
        if ((file_sort + "CS").Length > 20 || (file_id + "CS").Length > 30
            || (file_sort + "CS").Length == 2 || (file_id + "CS").Length == 2)
        {
            return "";
        }

        DbConn conn02 = new DbConn();

        // 增加用户的权限判断，只有在用户入职之后提示为新。
        string file_type_list = ",notice,overtrue_improving,meeting,news,article_management,work_liaison,";

        if (file_type_list.IndexOf("," + file_sort + ",") > -1)
        {
            // 查找该用户记录的时间
            string joindate = "2015-1-1";
            string sql_check = "SELECT joindate FROM userinf where username='" + SqlEscape(file_username) + "'";
            System.Data.DataSet ds_check = conn02.GetDataSet(sql_check, "getTable");
            System.Data.DataTable dt_check = ds_check.Tables["getTable"];
            if (dt_check != null && dt_check.Rows.Count > 0)
            {
                joindate = dt_check.Rows[0]["joindate"].ToString();
            }

            //查找文章限定的时间
            if (file_sort == "notice")
            {
                sql_check = "SELECT id FROM newnotice where noticedate>'" + joindate + "' and noticedate>'" +
                            DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd") + "' and id=" + file_id;
            }
            else if (file_sort == "overtrue_improving")
            {
                sql_check = "SELECT id FROM overtrue_improving where input_time>'" + joindate + "' and id=" + file_id;
            }
            else if (file_sort == "meeting")
            {
                sql_check = "SELECT id FROM meetingsummary where input_time>'" + joindate + "' and id=" + file_id;
            }
            else if (file_sort == "work_liaison")
            {
                sql_check = "SELECT id FROM work_liaison where input_time>'" + joindate + "' and id=" + file_id;
            }
            else if (file_sort == "news" || file_sort == "article_management")
            {
                sql_check = "SELECT id FROM article_management where input_time>'" + joindate + "' and id=" + file_id;
            }

            System.Data.DataSet ds_check2 = conn02.GetDataSet(sql_check, "selectTable");
            System.Data.DataTable dt_check2 = ds_check2.Tables["selectTable"];
            if (dt_check2 == null || dt_check2.Rows.Count <= 0)
            {
                invalid_count = 1;
                show_status = "";
            }
        }

        if (invalid_count == 0)
        {
            //查看阅读记录。
            string sql = "SELECT id FROM file_brower_log where file_sort='" + SqlEscape(file_sort) + "' and file_id='" +
                         SqlEscape(file_id) + "' and username='" + SqlEscape(file_username) + "' order by input_time desc";

            System.Data.DataSet ds = conn02.GetDataSet(sql, "readTable");
            System.Data.DataTable dt = ds.Tables["readTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                show_status = "";
            }
        }

        return show_status;
    }

    //增加登陆人的信息返回
    private void get_user_info(string username)
    {
        string sql = "select ID,name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlEscape(username) + "'";
        DbConn conn01 = new DbConn();
        System.Data.DataSet ds = conn01.GetDataSet(sql, "menuTable");
        System.Data.DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
        }
    }

    //按照微信写起来。月日，昨日，小时，分钟，10秒之前。
    private String DateStringFromNow(DateTime dt)
    {
        TimeSpan span = DateTime.Now - dt;
        if (span.TotalDays > 4)
        {
            return dt.Year + "年" + dt.Month + "月" + dt.Day + "日";
        }
        if (span.TotalDays > 1)
        {
            return String.Format("{0}天前", (int)Math.Floor(span.TotalDays));
        }
        if (span.TotalHours > 1)
        {
            return String.Format("{0}小时前", (int)Math.Floor(span.TotalHours));
        }
        if (span.TotalMinutes > 1)
        {
            return String.Format("{0}分钟前", (int)Math.Floor(span.TotalMinutes));
        }
        if (span.TotalSeconds >= 1)
        {
            return String.Format("{0}秒前", (int)Math.Floor(span.TotalSeconds));
        }
        return "1秒前";
    }

    //SQL字符串中的单引号转义。
    private static string SqlEscape(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }


}
