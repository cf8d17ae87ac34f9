/*
 * Serves one notice to a mobile app caller. It first requires the username, phone_sn, page_sn and
 * notice_id request values, then passes the first three to CheckAppPagesn.check_pagesn. On
 * success, get_user_info loads the caller's record into the page fields, and get_notice_show reads
 * the notice, reshapes its HTML content and URL-encodes each column into a JSON object. When a
 * notice row is found, the caller's feedback entry is marked as browsed and the caller's ID is
 * appended to the notice's read list. The response is plain text: info_error, check_error, or a
 * bracketed array.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_notice_show : System.Web.UI.Page
{
    /// <summary>
    /// These fields are filled by get_user_info and stay empty when no userinf_view row matches.
    /// user_id is later written into the notice's read list.
    /// </summary>
    protected string user_id = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Starts at a fixed non-empty value and is reset to it when the view returns an empty code, so
    /// it is never empty after lookup.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        string notice_id = Request["notice_id"];

        // Appending "CS" catches null and empty in one test, because null + "CS" is also "CS". If
        // any one of the four values is missing, the key check is never reached.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || notice_id + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        //检查key码是否有效
        CheckAppPagesnNamespace.CheckAppPagesn check = new CheckAppPagesnNamespace.CheckAppPagesn();
        // Only a result of 1 lets the request continue; any other value ends with check_error.
        int json_result = check.check_pagesn(username, phone_sn, page_sn);
        if (json_result == 1)
        {
            // This must run before get_notice_show, because get_readuserid appends user_id. If
            // this lookup finds no row, user_id is still empty.
            get_user_info(username);

            string jsonreturn = get_notice_show(username, notice_id);

            // When no notice is returned, the body is "[]".
            Response.Write("[" + jsonreturn + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_notice_show(string nowusername, string notice_id)
    {
        string optionstr = "";

        long notice_id_value;
        // Text that does not parse as long returns an empty string at once. Only text that parses
        // is concatenated into the WHERE clauses below.
        if (!long.TryParse(notice_id, out notice_id_value))
        {
            return optionstr;
        }

        AllAroundinfoNameSpace.AllAroundinfo getinfo = new AllAroundinfoNameSpace.AllAroundinfo();
        // The fallback company title, used when the notice row has none.
        string innertable_name = getinfo.Get_allaroundinfo(100024, 0);

        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        PopedomSqlNamespace.PopedomSql getpopedomsql = new PopedomSqlNamespace.PopedomSql();
        string popedom_sql = getpopedomsql.GetPopedomSql(nowusername);

      
        UserPopedomNameSpace.UserPopedom getpopedom = new UserPopedomNameSpace.UserPopedom();
        int userpopedom_num = getpopedom.AppGet_userpopedom(nowusername, "00.100163");
        string safe_username = SqlText(nowusername);
        string option = "";
        string innerselect = "SELECT newnotice.id, newnotice.sendusername, newnotice.Dept_code, newnotice.title, newnotice.content, newnotice.noticedate, newnotice.readuserid, newnotice.documenttype, newnotice.reid, newnotice.filename, newnotice.fileContentType, newnotice.filevalue, newnotice.sendyear, newnotice.notice_no, newnotice.sort, newnotice.sendername, newnotice.inputor_username, newnotice.notice_type, newnotice.allowfeedback, newnotice.re_content, newnotice.last_feedbacker, newnotice.last_feedback_time, newnotice.feedback_user, newnotice.popedom, newnotice.brower_popedom, newnotice.popedom_dept_only, newnotice.popedom_dept_like, newnotice.popedom_level_only, newnotice.popedom_level_like, newnotice.popedom_position_only, newnotice.popedom_position_like, newnotice.popedom_user, newnotice.inputor, newnotice.inputor_name, newnotice.input_time, newnotice.editor, newnotice.editor_name, newnotice.edit_time, dept.dept_short_name AS deptshortname, dept.inner_id AS deptinnerid, dept.dept_all_code AS deptallcode, dept.dept_level AS deptlevel, dept.deptcode, newnotice.company_title, newnotice.moban_name FROM newnotice LEFT OUTER JOIN dept ON newnotice.sendusername = dept.inner_id";
        // A result below 1 for permission code 00.100163 restricts the query. The row must match
        // the caller's permission SQL, be public (popedom '0'), have been entered by the caller,
        // or list the caller as a feedback user.
        if (userpopedom_num < 1)
        {
            // Appending ',' lets the last list entry match too. For example, feedback_user
            // "a:bob,c:amy" becomes "a:bob,c:amy,", which contains ":amy,".
            option = "SELECT moban_name,brower_popedom,company_title,notice_type,sendyear,notice_no,noticedate,deptshortname,Dept_code,title,content FROM (" + innerselect + ") cs_notice where id=" + notice_id + " and ((" + popedom_sql + ") or popedom='0' or inputor_username='" + safe_username + "' or (feedback_user+',') like '%:" + safe_username + ",%') order by id desc ";
        }
        else
        {
            // With the permission, the notice is read by id alone, without visibility filters.
            option = "SELECT moban_name,brower_popedom,company_title,notice_type,sendyear,notice_no,noticedate,deptshortname,Dept_code,title,content FROM (" + innerselect + ") cs_notice where id=" + notice_id + " order by id desc ";
        }
        string jsonreturn = "";
        DataSet ds = MyConn.GetDataSet(option, "menuTable");
        DataTable myTable = ds.Tables["menuTable"];
        if (myTable != null && myTable.Rows.Count > 0)
        {
            string moban_name = myTable.Rows[0]["moban_name"].ToString();
            string brower_popedom = myTable.Rows[0]["brower_popedom"].ToString();
            // An empty or null visibility field is replaced by a fixed default label.
            if (brower_popedom + "CS" == "CS")
            {
                brower_popedom = "全体员工";
            }
            string company_title = myTable.Rows[0]["company_title"].ToString();
            if (company_title + "CS" == "CS")
            {
                company_title = innertable_name;
            }
            string notice_type = myTable.Rows[0]["notice_type"].ToString();
            string sendyear = myTable.Rows[0]["sendyear"].ToString();
            string notice_no = myTable.Rows[0]["notice_no"].ToString();
            string noticedate = myTable.Rows[0]["noticedate"].ToString();
            string deptshortname = myTable.Rows[0]["deptshortname"].ToString();
            string Dept_code = myTable.Rows[0]["Dept_code"].ToString();
            string title = myTable.Rows[0]["title"].ToString();
            string content = myTable.Rows[0]["content"].ToString();
            // The replacements run in this order. "&quot;" becomes a single quote after the
            // style-attribute strip, so any style written with &quot; is not matched by that
            // strip.
            content = content.Replace("TOP", "top");
            content = content.Replace("LEFT", "left");
            content = content.Replace(" style=\"FONT-SIZE: 10pt\"", "");
            content = content.Replace("<!--[if !supportLists]-->", "");
            content = content.Replace("<!--[endif]-->", "");
            int move_left_location = content.Length > 0 ? content.IndexOf("absolute; top:", 1) : -1;
            content = content.Replace("&quot;", "'");

            // Each value is URL-encoded, so quotes, line breaks and non-ASCII text in the content
            // cannot break the hand-built JSON. The client receives encoded strings.
            jsonreturn = jsonreturn + "{\"company_title\":\"" + HttpUtility.UrlEncode(company_title) + "\",";
            jsonreturn = jsonreturn + "\"notice_type\":\"" + HttpUtility.UrlEncode(notice_type) + "\",";
            jsonreturn = jsonreturn + "\"Dept_code\":\"" + HttpUtility.UrlEncode(Dept_code) + "\",";
            jsonreturn = jsonreturn + "\"sendyear\":\"" + HttpUtility.UrlEncode(sendyear) + "\",";
            jsonreturn = jsonreturn + "\"notice_no\":\"" + HttpUtility.UrlEncode(notice_no) + "\",";
            jsonreturn = jsonreturn + "\"noticedate\":\"" + HttpUtility.UrlEncode(noticedate) + "\",";
            jsonreturn = jsonreturn + "\"deptshortname\":\"" + HttpUtility.UrlEncode(deptshortname) + "\",";
            jsonreturn = jsonreturn + "\"title\":\"" + HttpUtility.UrlEncode(title) + "\",";
            jsonreturn = jsonreturn + "\"noticecontent\":\"" + HttpUtility.UrlEncode(content) +
                      "\",";
            // The object ends with "},", and the trailing comma is trimmed below.
            jsonreturn = jsonreturn + "\"brower_popedom\":\"" + HttpUtility.UrlEncode(brower_popedom) + "\"},";


            // These updates run only when a row was returned. A caller filtered out by the
            // permission query therefore changes no read or feedback state.
            update_feedback_state(notice_id, user_username);
            get_readuserid(notice_id);
        }

        if (jsonreturn + "CS" != "CS" && Left(jsonreturn, 1) == ",")
        {
            jsonreturn = Right(jsonreturn, jsonreturn.Length - 1);
        }
        // For example, "{...}," becomes "{...}". An empty string skips both trims, because Left
        // and Right would otherwise be called with length -1.
        if (jsonreturn + "CS" != "CS" && Right(jsonreturn, 1) == ",")
        {
            jsonreturn = Left(jsonreturn, jsonreturn.Length - 1);
        }
        if (jsonreturn + "CS" != "CS")
        {
            optionstr = jsonreturn;
        }
        return optionstr;
    }

    /// <summary>
    /// Returns "" for empty input; otherwise it takes the first length characters. Substring throws
    /// if length exceeds the string, and callers here pass only 1 or Length-1.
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
    /// Returns the last length characters, so Right("abc", 2) is "bc". Empty input gives "".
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

    /// <summary>
    /// Doubles single quotes so a value stays inside a quoted SQL literal; for example O'Neil
    /// becomes O''Neil. Null becomes "".
    /// </summary>
    private string SqlText(string value)
    {
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }

    private void get_user_info(string username)
    {
        // Only the first matching row is read, so duplicate usernames resolve to whichever row the
        // database returns first.
        string option = "select ID,name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        DataSet ds = MyConn.GetDataSet(option, "menuTable");
        DataTable myTable = ds.Tables["menuTable"];
        if (myTable != null && myTable.Rows.Count > 0)
        {
            user_id = myTable.Rows[0]["ID"].ToString();
            user_name = myTable.Rows[0]["name"].ToString();
            user_dept = myTable.Rows[0]["userdept"].ToString();
            user_position_all_code = myTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = myTable.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    //更新相应的反馈状态
    private void update_feedback_state(string file_id, string username)
    {

        //获取当前系统时间
        DateTime currentTime = System.DateTime.Now;
        // Local server time, formatted as a sortable text timestamp for the string column.
        string ftime = currentTime.ToString("yyyy-MM-dd HH:mm:ss");

        // Only the feedback row for this notice and this user changes. If there is no such row,
        // the update affects nothing and raises no error.
        string strcmd = "update inf_feedback set browsed='已签收', now_status='已理解！', remark='APP浏览', feedback_time='" + ftime + "' where sort='notice' and sort_id='" + SqlText(file_id) + "' and feedback_user='" + SqlText(username) + "';";

        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        MyConn.ExecSQL(strcmd);
    }

    //更改标记为已读的用户
    private void get_readuserid(string id)
    {
        string option = "select readuserid from newnotice where ID='" + SqlText(id) + "'";
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        DataSet ds = MyConn.GetDataSet(option, "menuTable");
        DataTable myTable = ds.Tables["menuTable"];
        if (myTable != null && myTable.Rows.Count > 0)
        {
            string readuserid = myTable.Rows[0]["readuserid"].ToString();
            // The ID is appended in parentheses on every view. For example, "(3)" with user_id 7
            // becomes "(3)(7)", and an unknown user adds "()".
            readuserid = readuserid + "(" + user_id + ")";
            string sqlstr = "update newnotice set readuserid='" + SqlText(readuserid) + "' where ID='" + SqlText(id) + "'";
            MyConn.ExecSQL(sqlstr);
        }
    }

    /// <summary>
    /// Returns "&amp;nbsp;" for null or empty content, presumably so an empty HTML cell still
    /// renders. Any other content is returned unchanged.
    /// </summary>
    private string keepformat1(string content)
    {
        string convertedcontent = content;
        if (content + "CS" == "CS")
        {
            convertedcontent = "&nbsp;";
        }
        return convertedcontent;
    }

}
