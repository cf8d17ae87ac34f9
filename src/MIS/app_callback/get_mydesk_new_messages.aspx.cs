/*
 * Serves an app callback that returns a user's new desk items (notices, memos, meetings and work
 * liaisons) as one bracketed list of JSON-style objects. Page_Load rejects empty input, passes
 * username, phone_sn and page_sn to CheckAppPagesn, then parses mydesk_menu into a fixed table of
 * sort, sub_sort and last-seen id. For each table row it reads or creates the row's new_flag in
 * app_menu_flag, and only when that flag is 0 calls the matching get_* query. Each get_* query
 * returns only ids above the given one and builds its objects by string concatenation,
 * URL-encoding free-text fields. SqlText and SqlNumber prepare values for the SQL strings, and
 * Left and Right do the comma trimming.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_get_mydesk_new_messages : System.Web.UI.Page
{
    /// <summary>
    /// Writes exactly one of three responses: "info_error" when a required value is missing,
    /// "check_error" when check_pagesn does not return 1, or a list of the form "[{...},{...}]".
    /// With no items the list is "[]".
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string mydesk_menu = Request["mydesk_menu"];
        // Appending "CS" and comparing with "CS" is true for both null and the empty string, so an
        // absent and a blank request value are both rejected. mydesk_menu is not checked here and
        // may be missing.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }
        CheckAppPagesnNamespace.CheckAppPagesn mycheckappnum = new CheckAppPagesnNamespace.CheckAppPagesn();
        // Only a result of exactly 1 continues; every other value falls through to "check_error"
        // at the end of the method.
        int check_pagesn_result = mycheckappnum.check_pagesn(username, phone_sn, page_sn);
        if (check_pagesn_result == 1)
        {
            // Each row holds the menu_sort, the menu_sub_sort and the id to read after. Only rows
            // 0 to 5 are filled below. Rows 6 to 15 stay null, so they match none of the branches
            // in the loop and add nothing.
            string[,] menu_case = new string[16, 3];
            string response_string = "";
            // Wrapping the list in commas lets the first entry match ",name/" the same way as the
            // later ones, and stops a name that merely ends with the same text from matching. For
            // example "notice_list/57,memo_list/3" becomes ",notice_list/57,memo_list/3," and
            // contains ",notice_list/". A null mydesk_menu gives ",," here, so every row takes its
            // default id "0".
            string mydesk_menu_tmp = "," + mydesk_menu + ",";
            if (mydesk_menu_tmp.IndexOf(",kaoqin_list/") < 0)
            {
                menu_case[0, 0] = "kaoqin_info";
                menu_case[0, 1] = "kaoqin_list";
                menu_case[0, 2] = "0";
            }
            else
            {
                // When an entry appears more than once, the last one in the list sets the row. An
                // entry "kaoqin_list/" with nothing after the slash stores "" rather than "0", so
                // the query later takes its no-limit branch.
                foreach (string split_str in mydesk_menu.Split(','))
                {
                    string[] split_str0 = split_str.Split('/');
                    if (split_str0[0] == "kaoqin_list")
                    {
                        menu_case[0, 0] = "kaoqin_info";
                        menu_case[0, 1] = "kaoqin_list";
                        menu_case[0, 2] = split_str0[1];
                    }
                }
            }
            // The same parsing is repeated for each of the six sub-sorts. Only the row index and
            // the name strings differ.
            if (mydesk_menu_tmp.IndexOf(",notice_list/") < 0)
            {
                menu_case[1, 0] = "notice_info";
                menu_case[1, 1] = "notice_list";
                menu_case[1, 2] = "0";
            }
            else
            {
                foreach (string split_str in mydesk_menu.Split(','))
                {
                    string[] split_str0 = split_str.Split('/');
                    if (split_str0[0] == "notice_list")
                    {
                        menu_case[1, 0] = "notice_info";
                        menu_case[1, 1] = "notice_list";
                        menu_case[1, 2] = split_str0[1];
                    }
                }
            }
            if (mydesk_menu_tmp.IndexOf(",memo_list/") < 0)
            {
                menu_case[2, 0] = "memo_info";
                menu_case[2, 1] = "memo_list";
                menu_case[2, 2] = "0";
            }
            else
            {
                foreach (string split_str in mydesk_menu.Split(','))
                {
                    string[] split_str0 = split_str.Split('/');
                    if (split_str0[0] == "memo_list")
                    {
                        menu_case[2, 0] = "memo_info";
                        menu_case[2, 1] = "memo_list";
                        menu_case[2, 2] = split_str0[1];
                    }
                }
            }
            if (mydesk_menu_tmp.IndexOf(",meeting_list/") < 0)
            {
                menu_case[3, 0] = "meeting_info";
                menu_case[3, 1] = "meeting_list";
                menu_case[3, 2] = "0";
            }
            else
            {
                foreach (string split_str in mydesk_menu.Split(','))
                {
                    string[] split_str0 = split_str.Split('/');
                    if (split_str0[0] == "meeting_list")
                    {
                        menu_case[3, 0] = "meeting_info";
                        menu_case[3, 1] = "meeting_list";
                        menu_case[3, 2] = split_str0[1];
                    }
                }
            }
            // Both work-liaison rows share the menu_sort "work_liaison_info" and are told apart
            // only by menu_sub_sort, so each keeps its own app_menu_flag row.
            if (mydesk_menu_tmp.IndexOf(",work_liaison_check/") < 0)
            {
                menu_case[4, 0] = "work_liaison_info";
                menu_case[4, 1] = "work_liaison_check";
                menu_case[4, 2] = "0";
            }
            else
            {
                foreach (string split_str in mydesk_menu.Split(','))
                {
                    string[] split_str0 = split_str.Split('/');
                    if (split_str0[0] == "work_liaison_check")
                    {
                        menu_case[4, 0] = "work_liaison_info";
                        menu_case[4, 1] = "work_liaison_check";
                        menu_case[4, 2] = split_str0[1];
                    }
                }
            }
            if (mydesk_menu_tmp.IndexOf(",work_liaison_follow/") < 0)
            {
                menu_case[5, 0] = "work_liaison_info";
                menu_case[5, 1] = "work_liaison_follow";
                menu_case[5, 2] = "0";
            }
            else
            {
                foreach (string split_str in mydesk_menu.Split(','))
                {
                    string[] split_str0 = split_str.Split('/');
                    if (split_str0[0] == "work_liaison_follow")
                    {
                        menu_case[5, 0] = "work_liaison_info";
                        menu_case[5, 1] = "work_liaison_follow";
                        menu_case[5, 2] = split_str0[1];
                    }
                }
            }
            // Rows are visited in table order, so the response lists kaoqin, notice, memo,
            // meeting, liaison-check and liaison-follow items in that order. Each row's branch
            // still calls check_menu_status, which creates the flag row if it is missing, even
            // when the list it leads to comes back empty.
            for (int i = 0; i < menu_case.GetLength(0); i++)
            {
                if (menu_case[i, 1] == "kaoqin_list")
                {
                    int check_menu_status_result = check_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    if (check_menu_status_result == 0)
                    {
                        string kaoqin_list_string = get_kaoqin_list(username, menu_case[i, 2]);
                        if (kaoqin_list_string + "CS" != "CS")
                        {
                            // A leading comma is added before every non-empty piece. The trim
                            // after the loop removes the single comma this leaves at the very
                            // start.
                            response_string = response_string + "," + kaoqin_list_string;
                        }
                    }
                }
                if (menu_case[i, 1] == "notice_list")
                {
                    int check_menu_status_result = check_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    if (check_menu_status_result == 0)
                    {
                        string notice_list_string = get_notice_list(username, menu_case[i, 2]);
                        if (notice_list_string + "CS" != "CS")
                        {
                            response_string = response_string + "," + notice_list_string;
                        }
                        // Only the notice and meeting branches set the flag to 1 after fetching.
                        // Later calls then get 1 from check_menu_status and skip these lists until
                        // something sets new_flag back to 0. Memo and both liaison lists are
                        // fetched on every call while their flag stays 0.
                        update_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    }
                }
                if (menu_case[i, 1] == "memo_list")
                {
                    int check_menu_status_result = check_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    if (check_menu_status_result == 0)
                    {
                        string memo_list_string = get_memo_list(username, menu_case[i, 2]);
                        if (memo_list_string + "CS" != "CS")
                        {
                            response_string = response_string + "," + memo_list_string;
                        }
                    }
                }
                if (menu_case[i, 1] == "meeting_list")
                {
                    int check_menu_status_result = check_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    if (check_menu_status_result == 0)
                    {
                        string meeting_list_string = get_meeting_list(username, menu_case[i, 2]);
                        if (meeting_list_string + "CS" != "CS")
                        {
                            response_string = response_string + "," + meeting_list_string;
                        }
                        update_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    }
                }
                if (menu_case[i, 1] == "work_liaison_check")
                {
                    int check_menu_status_result = check_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    if (check_menu_status_result == 0)
                    {
                        string work_liaison_check_string = get_work_liaison_check(username, menu_case[i, 2]);
                        if (work_liaison_check_string + "CS" != "CS")
                        {
                            response_string = response_string + "," + work_liaison_check_string;
                        }
                    }
                }
                if (menu_case[i, 1] == "work_liaison_follow")
                {
                    int check_menu_status_result = check_menu_status(menu_case[i, 0], menu_case[i, 1], username);
                    if (check_menu_status_result == 0)
                    {
                        string work_liaison_follow_string = get_work_liaison_follow(username, menu_case[i, 2]);
                        if (work_liaison_follow_string + "CS" != "CS")
                        {
                            response_string = response_string + "," + work_liaison_follow_string;
                        }
                    }
                }
            }
            // A string like ",{a},{b}" becomes "{a},{b}". Each piece ends with "}", so the
            // trailing-comma check leaves it unchanged.
            if (response_string + "CS" != "CS" && Left(response_string, 1) == ",")
            {
                response_string = Right(response_string, response_string.Length - 1);
            }
            if (response_string + "CS" != "CS" && Right(response_string, 1) == ",")
            {
                response_string = Left(response_string, response_string.Length - 1);
            }
            // The get_* methods return comma-joined objects with no brackets. Only here is the
            // list closed, so an empty result still produces the valid "[]".
            response_string = "[" + response_string + "]";
            Response.Write(response_string);
            return;
        }
        Response.Write("check_error");
    }
    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal. For example
    /// O'Neil becomes O''Neil. Null becomes "".
    /// </summary>
    private string SqlText(string value)
    {
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }
    /// <summary>
    /// Any value that does not parse as a long becomes "0". For example "12abc" gives "0", " 42 "
    /// gives "42" because surrounding whitespace is accepted, and "-5" stays "-5". An empty or
    /// missing maxid therefore reads every id above 0.
    /// </summary>
    private string SqlNumber(string value)
    {
        long number;
        if (long.TryParse(value, out number))
        {
            return number.ToString();
        }
        return "0";
    }
    /// <summary>
    /// Reads new_flag for the user, menu_sort and menu_sub_sort combination. If no row exists, it
    /// inserts one with new_flag '0' and returns 0, so the first call for a menu always lets its
    /// items through. With several matching rows only the first returned row counts. The stored
    /// value must parse as an integer.
    /// </summary>
    private int check_menu_status(string menu_name, string menu_sub_name, string username)
    {
        int menu_status = 0;
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "select new_flag from app_menu_flag where username='" + SqlText(username) + "' and menu_sort='" + SqlText(menu_name) + "' and menu_sub_sort='" + SqlText(menu_sub_name) + "'";
        DataSet ds = myconn.GetDataSet(sql, "menu_statusTable");
        DataTable dt = ds.Tables["menu_statusTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            menu_status = Convert.ToInt32(dt.Rows[0]["new_flag"].ToString());
        }
        else
        {
            menu_status = 0;
            string insert_sql = "insert into app_menu_flag (menu_sort,menu_sub_sort,new_flag,username) values ('" + SqlText(menu_name) + "','" + SqlText(menu_sub_name) + "','0','" + SqlText(username) + "')";
            myconn.ExecSQL(insert_sql);
        }
        return menu_status;
    }
    /// <summary>
    /// Sets new_flag to '1' on every row that matches the three keys. It inserts nothing, so it
    /// relies on check_menu_status having run first in Page_Load to create the row.
    /// </summary>
    private void update_menu_status(string menu_name, string menu_sub_name, string username)
    {
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string update_sql = "update app_menu_flag set new_flag='1' where username='" + SqlText(username) + "' and menu_sort='" + SqlText(menu_name) + "' and menu_sub_sort='" + SqlText(menu_sub_name) + "'";
        myconn.ExecSQL(update_sql);
    }
    /// <summary>
    /// Always returns "", so the kaoqin row never adds to the response. Page_Load still reads or
    /// creates its flag row.
    /// </summary>
    private string get_kaoqin_list(string username, string maxid)
    {
        return "";
    }
    /// <summary>
    /// Returns the user's notices above maxid as comma-joined objects with sort, sub_sort, id,
    /// URL-encoded title, a yyyy-MM-dd input_time, URL-encoded send_name (the department short
    /// name) and read_flag. It returns "" when nothing matches.
    /// </summary>
    private string get_notice_list(string nowusername, string maxid)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        PopedomSqlNamespace.PopedomSql Pop = new PopedomSqlNamespace.PopedomSql();
        // Pop_sql is a SQL condition produced by PopedomSql for this user and is pasted as-is
        // inside parentheses in the WHERE clause below.
        string Pop_sql = Pop.GetPopedomSql(nowusername);
        UserPopedomNameSpace.UserPopedom userpop = new UserPopedomNameSpace.UserPopedom();
        // A result below 1 selects the filtered queries. A result of 1 or more drops all
        // visibility conditions and lists every notice above maxid.
        int isLimitPop = userpop.AppGet_userpopedom(nowusername, "00.100163");
        string sql = "";
        // The left join keeps notices whose sendusername has no dept row. Their dept_short_name is
        // null, which becomes an empty send_name.
        string viewsql = "SELECT newnotice.id, newnotice.sendusername, newnotice.title, newnotice.input_time, dept.dept_short_name, newnotice.popedom_user, newnotice.popedom_position_like, newnotice.popedom_position_only, newnotice.popedom_level_like, newnotice.popedom_level_only, newnotice.popedom_dept_like, newnotice.popedom_dept_only, newnotice.brower_popedom, newnotice.popedom ," +
                 "newnotice.inputor_username , newnotice.feedback_user " +
                 "FROM newnotice LEFT OUTER JOIN dept ON newnotice.sendusername = dept.inner_id";
        // Only a maxid of exactly "0" limits the result to the newest 10. Any other value, ""
        // included, returns every matching row above it, newest first.
        if (maxid + "CS" == "0CS")
        {
            if (isLimitPop < 1)
            {
                // A notice is visible if Pop_sql matches, popedom is '0', the user entered it, or
                // feedback_user holds ":username," once a comma is appended. With feedback_user
                // "x:ann,y:bob", the user bob matches because the text becomes "x:ann,y:bob,".
                sql = "SELECT top 10 id, title, input_time, dept_short_name FROM (" + viewsql + ") cs_notice where id>" + SqlNumber(maxid) + " and ((" + Pop_sql + ") or popedom='0' or inputor_username='" + SqlText(nowusername) + "' or (feedback_user+',') like '%:" + SqlText(nowusername) + ",%') order by id desc ";
            }
            else
            {
                sql = "SELECT top 10 id, title, input_time, dept_short_name FROM (" + viewsql + ") cs_notice where id>" + SqlNumber(maxid) + " order by id desc ";
            }
        }
        else
        {
            if (isLimitPop < 1)
            {
                sql = "SELECT id, title, input_time, dept_short_name FROM (" + viewsql + ") cs_notice where id>" + SqlNumber(maxid) + " and ((" + Pop_sql + ") or popedom='0' or inputor_username='" + SqlText(nowusername) + "' or (feedback_user+',') like '%:" + SqlText(nowusername) + ",%') order by id desc ";
            }
            else
            {
                sql = "SELECT id, title, input_time, dept_short_name FROM (" + viewsql + ") cs_notice where id>" + SqlNumber(maxid) + " order by id desc ";
            }
        }
        string result_string = "";
        DataSet ds = myconn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id_tmp = "";
            string title_tmp = "";
            string input_time_tmp = "";
            string send_name_tmp = "";
            int read_flag = 0;
            // Each object is written with a trailing comma. The trims below remove the last one so
            // the caller can join pieces with a single comma.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                result_string += "{\"sort\":\"notice_info\",";
                result_string += "\"sub_sort\":\"notice_list\",";
                id_tmp = dt.Rows[i]["id"].ToString();
                result_string = result_string + "\"id\":\"" + id_tmp + "\","; ;
                // URL-encoding turns quotes, commas and non-ASCII characters into %xx or + forms.
                // Such characters then cannot end the hand-built string value early.
                title_tmp = HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                result_string = result_string + "\"title\":\"" + title_tmp + "\","; ;
                // An empty input_time is replaced by a fixed fallback date string, and the age
                // check below also runs on that fallback.
                string orgnDate = dt.Rows[i]["input_time"].ToString();
                if (orgnDate + "CS" != "CS")
                {
                    DateTime tmp_data = Convert.ToDateTime(orgnDate);
                    input_time_tmp = tmp_data.ToString("yyyy-MM-dd");
                }
                else
                {
                    input_time_tmp = "2010-01-01";
                }
                result_string = result_string + "\"input_time\":\"" + input_time_tmp + "\","; ;
                send_name_tmp = HttpUtility.UrlEncode(dt.Rows[i]["dept_short_name"].ToString());
                result_string = result_string + "\"send_name\":\"" + send_name_tmp + "\","; ;
                // The age is measured from midnight of the input date, because input_time_tmp kept
                // only the date. Convert.ToInt32 rounds TotalDays to the nearest whole number, so
                // 90.6 days counts as 91 and forces read_flag 1.
                TimeSpan ts = System.DateTime.Now - Convert.ToDateTime(input_time_tmp);
                int datanum = Convert.ToInt32(ts.TotalDays);
                // Notices older than 90 days count as read without the file_brower_log lookup,
                // which saves one query per old row.
                if (datanum > 90)
                {
                    read_flag = 1;
                }
                else
                {
                    read_flag = notice_readflag(id_tmp, nowusername);
                }
                result_string = result_string + "\"read_flag\":\"" + read_flag + "\"},";
            }
        }
        if (result_string + "CS" != "CS" && Left(result_string, 1) == ",")
        {
            result_string = Right(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS" && Right(result_string, 1) == ",")
        {
            result_string = Left(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS")
        {
            return_value = result_string;
        }
        return return_value;
    }
    /// <summary>
    /// Returns 1 when file_brower_log has any row with file_sort 'notice' for this notice id and
    /// user, otherwise 0.
    /// </summary>
    private int notice_readflag(string notice_id, string username)
    {
        int read_flag = 0;
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "select id from file_brower_log where file_sort='notice' and file_id='" + SqlText(notice_id) + "' and username='" + SqlText(username) + "'";
        DataSet ds = myconn.GetDataSet(sql, "notice_readTable");
        DataTable dt = ds.Tables["notice_readTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            read_flag = 1;
        }
        return read_flag;
    }
    /// <summary>
    /// Lists the user's own memos above maxid whose wait_deal is '1', newest first. Unlike the
    /// notice and meeting lists, it has no top-10 branch for maxid "0" and no read_flag.
    /// </summary>
    private string get_memo_list(string nowusername, string maxid)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "";
        sql = "SELECT id, memo_sort,memo_type, title, input_time,wait_deal FROM new_memo where id>" + SqlNumber(maxid) + " and username='" + SqlText(nowusername) + "' and wait_deal='1' order by id desc ";
        string result_string = "";
        DataSet ds = myconn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id_tmp = "";
            string title_tmp = "";
            string input_time_tmp = "";
            string memo_type_tmp = "";
            string wait_deal_tmp = "";
            string memo_sort_tmp = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                result_string += "{\"sort\":\"memo_info\",";
                result_string += "\"sub_sort\":\"memo_list\",";
                id_tmp = dt.Rows[i]["id"].ToString();
                result_string = result_string + "\"id\":\"" + id_tmp + "\","; ;
                title_tmp = HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                result_string = result_string + "\"title\":\"" + title_tmp + "\","; ;
                string orgnDate = dt.Rows[i]["input_time"].ToString();
                if (orgnDate + "CS" != "CS")
                {
                    DateTime tmp_data = Convert.ToDateTime(orgnDate);
                    input_time_tmp = tmp_data.ToString("yyyy-MM-dd");
                }
                else
                {
                    input_time_tmp = "2010-01-01";
                }
                result_string = result_string + "\"input_time\":\"" + input_time_tmp + "\","; ;
                // memo_sort is URL-encoded, while memo_type and wait_deal are written as stored.
                memo_sort_tmp = HttpUtility.UrlEncode(dt.Rows[i]["memo_sort"].ToString());
                result_string = result_string + "\"memo_sort\":\"" + memo_sort_tmp + "\","; ;
                memo_type_tmp = dt.Rows[i]["memo_type"].ToString();
                result_string = result_string + "\"memo_type\":\"" + memo_type_tmp + "\","; ;
                wait_deal_tmp = dt.Rows[i]["wait_deal"].ToString();
                result_string = result_string + "\"wait_deal\":\"" + wait_deal_tmp + "\"},";
            }
        }
        if (result_string + "CS" != "CS" && Left(result_string, 1) == ",")
        {
            result_string = Right(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS" && Right(result_string, 1) == ",")
        {
            result_string = Left(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS")
        {
            return_value = result_string;
        }
        return return_value;
    }
    /// <summary>
    /// Works the same way as get_notice_list, but reads view_meetingsummary and uses a different
    /// popedom code. Attendees are matched as a whole comma-separated entry of attendstuff3.
    /// </summary>
    private string get_meeting_list(string nowusername, string maxid)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        PopedomSqlNamespace.PopedomSql Pop = new PopedomSqlNamespace.PopedomSql();
        string Pop_sql = Pop.GetPopedomSql(nowusername);
        UserPopedomNameSpace.UserPopedom userpop = new UserPopedomNameSpace.UserPopedom();
        // This permission code is checked the same way as in get_notice_list: below 1 uses the
        // filtered queries, 1 or more sees every meeting above maxid.
        int isLimitPop = userpop.AppGet_userpopedom(nowusername, "00.100183");
        string sql = "";
        if (maxid + "CS" == "0CS")
        {
            if (isLimitPop < 1)
            {
                sql = "SELECT top 10 id, meetingname, input_time, dept_short_name FROM view_meetingsummary where id>" + SqlNumber(maxid) + " and ((" + Pop_sql + ") or popedom='0' or inputor_username='" + SqlText(nowusername) + "' or (','+attendstuff3+',') like '%," + SqlText(nowusername) + ",%') order by id desc ";
            }
            else
            {
                sql = "SELECT top 10 id, meetingname, input_time, dept_short_name FROM view_meetingsummary where id>" + SqlNumber(maxid) + " order by id desc ";
            }
        }
        else
        {
            if (isLimitPop < 1)
            {
                sql = "SELECT id, meetingname, input_time, dept_short_name FROM view_meetingsummary where id>" + SqlNumber(maxid) + " and ((" + Pop_sql + ") or popedom='0' or inputor_username='" + SqlText(nowusername) + "' or (','+attendstuff3+',') like '%," + SqlText(nowusername) + ",%') order by id desc ";
            }
            else
            {
                sql = "SELECT id, meetingname, input_time, dept_short_name FROM view_meetingsummary where id>" + SqlNumber(maxid) + " order by id desc ";
            }
        }
        string result_string = "";
        DataSet ds = myconn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id_tmp = "";
            string title_tmp = "";
            string input_time_tmp = "";
            string send_name_tmp = "";
            int read_flag = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                result_string += "{\"sort\":\"meeting_info\",";
                result_string += "\"sub_sort\":\"meeting_list\",";
                id_tmp = dt.Rows[i]["id"].ToString();
                result_string = result_string + "\"id\":\"" + id_tmp + "\","; ;
                // The meetingname column is sent under the key "title", so clients read notices
                // and meetings with the same field names.
                title_tmp = HttpUtility.UrlEncode(dt.Rows[i]["meetingname"].ToString());
                result_string = result_string + "\"title\":\"" + title_tmp + "\","; ;
                string orgnDate = dt.Rows[i]["input_time"].ToString();
                if (orgnDate + "CS" != "CS")
                {
                    DateTime tmp_data = Convert.ToDateTime(orgnDate);
                    input_time_tmp = tmp_data.ToString("yyyy-MM-dd");
                }
                else
                {
                    input_time_tmp = "2010-01-01";
                }
                result_string = result_string + "\"input_time\":\"" + input_time_tmp + "\","; ;
                send_name_tmp = HttpUtility.UrlEncode(dt.Rows[i]["dept_short_name"].ToString());
                result_string = result_string + "\"send_name\":\"" + send_name_tmp + "\","; ;
                // As in get_notice_list, ages over 90 days after rounding count as read. Younger
                // meetings are looked up through meeting_readflag.
                TimeSpan ts = System.DateTime.Now - Convert.ToDateTime(input_time_tmp);
                int datanum = Convert.ToInt32(ts.TotalDays);
                if (datanum > 90)
                {
                    read_flag = 1;
                }
                else
                {
                    read_flag = meeting_readflag(id_tmp, nowusername);
                }
                result_string = result_string + "\"read_flag\":\"" + read_flag + "\"},";
            }
        }
        if (result_string + "CS" != "CS" && Left(result_string, 1) == ",")
        {
            result_string = Right(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS" && Right(result_string, 1) == ",")
        {
            result_string = Left(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS")
        {
            return_value = result_string;
        }
        return return_value;
    }
    /// <summary>
    /// Returns 1 when file_brower_log has any row with file_sort 'meeting' for this meeting id and
    /// user, otherwise 0.
    /// </summary>
    private int meeting_readflag(string meeting_id, string username)
    {
        int read_flag = 0;
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "select id from file_brower_log where file_sort='meeting' and file_id='" + SqlText(meeting_id) + "' and username='" + SqlText(username) + "'";
        DataSet ds = myconn.GetDataSet(sql, "meeting_readTable");
        DataTable dt = ds.Tables["meeting_readTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            read_flag = 1;
        }
        return read_flag;
    }
    /// <summary>
    /// Lists liaisons above maxid that have an audit row assigned to this user in the pending
    /// audit_state. The inner join yields one object per matching audit row, so a liaison with two
    /// such rows for the user appears twice.
    /// </summary>
    private string get_work_liaison_check(string nowusername, string maxid)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "";
        if (maxid + "CS" == "0CS")
        {
            // Only a maxid of exactly "0" adds "top 10". Otherwise every matching liaison above
            // maxid is returned.
            sql = "SELECT top 10 work_liaison.id,work_liaison.title,work_liaison.input_time,work_liaison.sender_name,work_liaison.sendto_zs_name,work_liaison.sendto_cs_name FROM work_liaison INNER JOIN work_liaison_audit ON (work_liaison.work_liaison_id = work_liaison_audit.work_liaison_id) where work_liaison.id>" + SqlNumber(maxid) + " and work_liaison_audit.audit_state='待审' and work_liaison_audit.auditor='" + SqlText(nowusername) + "' order by work_liaison.id desc";
        }
        else
        {
            sql = "SELECT work_liaison.id,work_liaison.title,work_liaison.input_time,work_liaison.sender_name,work_liaison.sendto_zs_name,work_liaison.sendto_cs_name FROM work_liaison INNER JOIN work_liaison_audit ON (work_liaison.work_liaison_id = work_liaison_audit.work_liaison_id) where work_liaison.id>" + SqlNumber(maxid) + " and work_liaison_audit.audit_state='待审' and work_liaison_audit.auditor='" + SqlText(nowusername) + "' order by work_liaison.id desc";
        }
        string result_string = "";
        DataSet ds = myconn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id_tmp = "";
            string title_tmp = "";
            string input_time_tmp = "";
            string send_name_tmp = "";
            string send_state = "";
            string send_audit_name = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                result_string += "{\"sort\":\"work_liaison_info\",";
                result_string += "\"sub_sort\":\"work_liaison_check\",";
                id_tmp = dt.Rows[i]["id"].ToString();
                result_string = result_string + "\"id\":\"" + id_tmp + "\","; ;
                title_tmp = HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                result_string = result_string + "\"title\":\"" + title_tmp + "\","; ;
                string orgnDate = dt.Rows[i]["input_time"].ToString();
                if (orgnDate + "CS" != "CS")
                {
                    DateTime tmp_data = Convert.ToDateTime(orgnDate);
                    // Both work-liaison lists keep the time of day in input_time, unlike the
                    // date-only notice, memo and meeting lists. The empty-value fallback stays
                    // date-only.
                    input_time_tmp = tmp_data.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    input_time_tmp = "2010-01-01";
                }
                result_string = result_string + "\"input_time\":\"" + input_time_tmp + "\","; ;
                send_name_tmp = HttpUtility.UrlEncode(dt.Rows[i]["sender_name"].ToString());
                result_string = result_string + "\"send_name\":\"" + send_name_tmp + "\","; ;
                // work_liaison.id is passed as the send_id for the audit-name lookup.
                send_audit_name = HttpUtility.UrlEncode(work_liaison_check_audit_name(id_tmp));
                result_string = result_string + "\"audit_name\":\"" + send_audit_name + "\","; ;
                // Every row here came from the pending-state filter in the query, so the same
                // literal is written for all of them, URL-encoded like the other text fields.
                send_state = HttpUtility.UrlEncode("待审");
                result_string = result_string + "\"audit_state\":\"" + send_state + "\"},";
            }
        }
        if (result_string + "CS" != "CS" && Left(result_string, 1) == ",")
        {
            result_string = Right(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS" && Right(result_string, 1) == ",")
        {
            result_string = Left(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS")
        {
            return_value = result_string;
        }
        return return_value;
    }
    /// <summary>
    /// Joins the audit_name of every pending audit row for send_id with "、" and returns "" when
    /// there are none. For example, rows A and B build "、A、B", which the leading trim turns into
    /// "A、B".
    /// </summary>
    private string work_liaison_check_audit_name(string send_id)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "select audit_name from work_liaison_audit where send_id='" + SqlText(send_id) + "' and audit_state='待审'";
        DataSet ds = myconn.GetDataSet(sql, "audit_nameTable");
        DataTable dt = ds.Tables["audit_nameTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                return_value = return_value + "、" + dt.Rows[i]["audit_name"].ToString();
            }
        }
        if (return_value + "CS" != "CS" && Left(return_value, 1) == "、")
        {
            return_value = Right(return_value, return_value.Length - 1);
        }
        if (return_value + "CS" != "CS" && Right(return_value, 1) == "、")
        {
            return_value = Left(return_value, return_value.Length - 1);
        }
        return return_value;
    }
    /// <summary>
    /// Lists liaisons above maxid that are sent to the user through any of the three recipient
    /// username columns and whose state is one of the two listed values. Each object adds
    /// feedback_time and the pending audit names.
    /// </summary>
    private string get_work_liaison_follow(string nowusername, string maxid)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "";
        if (maxid + "CS" == "0CS")
        {
            // Unlike the meeting query, the stored column is not wrapped in commas here. A name
            // matches only when the stored list already has a comma before and after it, as in
            // ",ann,bob,".
            sql = "SELECT top 10 id,title,input_time,sender_name,state from work_liaison where (sendto_zs_username like '%," + SqlText(nowusername) + ",%' or sendto_cs_username like '%," + SqlText(nowusername) + ",%' or sendto_zf_username like '%," + SqlText(nowusername) + ",%') and (state='已送达' or state='进行中') and id>" + SqlNumber(maxid) + " order by id desc";
        }
        else
        {
            sql = "SELECT id,title,input_time,sender_name,state from work_liaison where (sendto_zs_username like '%," + SqlText(nowusername) + ",%' or sendto_cs_username like '%," + SqlText(nowusername) + ",%' or sendto_zf_username like '%," + SqlText(nowusername) + ",%') and (state='已送达' or state='进行中') and id>" + SqlNumber(maxid) + " order by id desc";
        }
        string result_string = "";
        DataSet ds = myconn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id_tmp = "";
            string title_tmp = "";
            string input_time_tmp = "";
            string send_name_tmp = "";
            string send_state = "";
            string send_audit_name = "";
            string send_feedback_time = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                result_string += "{\"sort\":\"work_liaison_info\",";
                result_string += "\"sub_sort\":\"work_liaison_follow\",";
                id_tmp = dt.Rows[i]["id"].ToString();
                result_string = result_string + "\"id\":\"" + id_tmp + "\","; ;
                title_tmp = HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                result_string = result_string + "\"title\":\"" + title_tmp + "\","; ;
                string orgnDate = dt.Rows[i]["input_time"].ToString();
                if (orgnDate + "CS" != "CS")
                {
                    DateTime tmp_data = Convert.ToDateTime(orgnDate);
                    input_time_tmp = tmp_data.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    input_time_tmp = "2010-01-01";
                }
                result_string = result_string + "\"input_time\":\"" + input_time_tmp + "\","; ;
                send_name_tmp = HttpUtility.UrlEncode(dt.Rows[i]["sender_name"].ToString());
                result_string = result_string + "\"send_name\":\"" + send_name_tmp + "\","; ;
                // feedback_time is written exactly as the database returns it. It is neither
                // reformatted nor URL-encoded, and is "" when no feedback exists.
                send_feedback_time = work_liaison_follow_feedback_time(id_tmp);
                result_string = result_string + "\"feedback_time\":\"" + send_feedback_time + "\","; ;
                send_audit_name = HttpUtility.UrlEncode(work_liaison_follow_audit_name(id_tmp));
                result_string = result_string + "\"audit_name\":\"" + send_audit_name + "\","; ;
                // Here audit_state carries the liaison's own state column, not the audit row's
                // state as in the check list.
                send_state = HttpUtility.UrlEncode(dt.Rows[i]["state"].ToString());
                result_string = result_string + "\"audit_state\":\"" + send_state + "\"},";
            }
        }
        if (result_string + "CS" != "CS" && Left(result_string, 1) == ",")
        {
            result_string = Right(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS" && Right(result_string, 1) == ",")
        {
            result_string = Left(result_string, result_string.Length - 1);
        }
        if (result_string + "CS" != "CS")
        {
            return_value = result_string;
        }
        return return_value;
    }
    /// <summary>
    /// Builds the same "、"-joined list of pending audit names as work_liaison_check_audit_name,
    /// from the same query.
    /// </summary>
    private string work_liaison_follow_audit_name(string send_id)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "select audit_name from work_liaison_audit where send_id='" + SqlText(send_id) + "' and audit_state='待审'";
        DataSet ds = myconn.GetDataSet(sql, "audit_nameTable");
        DataTable dt = ds.Tables["audit_nameTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                return_value = return_value + "、" + dt.Rows[i]["audit_name"].ToString();
            }
        }
        if (return_value + "CS" != "CS" && Left(return_value, 1) == "、")
        {
            return_value = Right(return_value, return_value.Length - 1);
        }
        if (return_value + "CS" != "CS" && Right(return_value, 1) == "、")
        {
            return_value = Left(return_value, return_value.Length - 1);
        }
        return return_value;
    }
    /// <summary>
    /// Returns feedback_time from the first row the query returns for send_id. The query has no
    /// ordering, so with several feedback rows any one of them may come back. It returns "" when
    /// there are none.
    /// </summary>
    private string work_liaison_follow_feedback_time(string send_id)
    {
        string return_value = "";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        string sql = "select feedback_time from work_liaison_feedback where send_id='" + SqlText(send_id) + "'";
        DataSet ds = myconn.GetDataSet(sql, "feedback_timeTable");
        DataTable dt = ds.Tables["feedback_timeTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            return_value = dt.Rows[0]["feedback_time"].ToString();
        }
        return return_value;
    }
    /// <summary>
    /// Substring throws when length is negative or greater than the string's length, and a null
    /// param throws as well. Callers therefore test for a non-empty string before trimming.
    /// </summary>
    public string Left(string param, int length)
    {
        //left函数
        return param.Substring(0, length);
    }
    /// <summary>
    /// Takes the last length characters. For example Right("abc", 2) gives "bc". The same range
    /// limits as Left apply.
    /// </summary>
    public string Right(string param, int length)
    {
        //right函数
        return param.Substring(param.Length - length, length);
    }
}
