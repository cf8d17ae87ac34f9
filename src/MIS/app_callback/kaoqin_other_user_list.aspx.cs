/*
 * Answers a mobile app request with a JSON array of up to 30 recent attendance records of users
 * other than the caller. Page_Load reads the query values and requires username, phone_sn and
 * page_sn. It verifies them through CheckAppPagesn, then calls get_user_info, which fills the
 * caller's name, position codes and timecard number into page fields. get_kaoqin_list then reads
 * those fields to filter the SQL and build the JSON, so get_user_info must run first. Failures are
 * answered with the plain text info_error or check_error instead of JSON.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;

using CheckAppPagesnNamespace;
using UserPopedomNameSpace;
using DbConnNameSpace;
using ClearHtmlNamespace;
using HtmlToNtextNameSpace;

public partial class MIS_app_callback_kaoqin_other_user_list : System.Web.UI.Page
{
    /// <summary>
    /// Set by get_user_info and falls back to the username. get_kaoqin_list uses it to exclude the
    /// caller's own records.
    /// </summary>
    protected string timecard_no = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Both position codes start at this default and are reset to it when the database value is
    /// empty, so the LIKE filter always gets a non-empty prefix.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";
    protected string search_value = "";
    protected string searchtimeend = "";
    protected string searchtimestart = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"] == null ? "" : Request["username"].ToString();
        user_username = username;

        string phone_sn = Request["phone_sn"] == null ? "" : Request["phone_sn"].ToString();
        string page_sn = Request["page_sn"] == null ? "" : Request["page_sn"].ToString();

        //结束时间
        searchtimeend = Request["searchtimeend"] == null ? "" : Request["searchtimeend"].ToString();
        //开始时间
        searchtimestart = Request["searchtimestart"] == null ? "" : Request["searchtimestart"].ToString();
        search_value = Request["search_value"] == null ? "" : Request["search_value"].ToString();
        if (search_value + "" != "")
        {
            // "_||_" is turned into "%" before URL decoding, so the app can send percent escapes
            // in this form; for example "a_||_20b" becomes "a%20b" and then "a b".
            search_value = search_value.Replace("_||_", "%");
            search_value = HttpUtility.UrlDecode(search_value, System.Text.Encoding.UTF8);
        }

        if (username + "" == "" || phone_sn + "" == "" || page_sn + "" == "")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesn check_appsn = new CheckAppPagesn();
        // Only a result of 1 is accepted; any other value gets check_error.
        int ret_post = check_appsn.check_pagesn(username, phone_sn, page_sn);
        if (ret_post == 1)
        {
            get_user_info(username);
           
            string str_json = "";
            string kaoqin_json = get_kaoqin_list();
            // str_json starts with a comma joined to the list. With no records, "," is cut to ""
            // and the response is "[]".
            str_json = str_json + "," + kaoqin_json;
            if (str_json + "" != "" && Left(str_json, 1) == ",")
            {
                str_json = Right(str_json, str_json.Length - 1);
            }
            if (str_json + "" != "" && Right(str_json, 1) == ",")
            {
                str_json = Left(str_json, str_json.Length - 1);
            }
            Response.Write("[" + str_json + "]");

        }
        else
        {
            Response.Write("check_error");
            return;
        }
    }

    private string get_kaoqin_list()
    {
        string return_str = "";

        UserPopedom userpopedomclass = new UserPopedom();
        // A result above zero lifts the position restriction added further down.
        int ret_jurisdiction = userpopedomclass.AppGet_userpopedom(user_username, "00.100199");



        DateTime now_date = DateTime.Now;
        // The upper bound is exclusive and is one day after today, or after searchtimeend when
        // given, so the whole end day is included.
        DateTime deadline = now_date.AddDays(1);
        string deadlinestr = deadline.ToString("yyyy-MM-dd");
        if (searchtimeend + "" != "")
        {
            DateTime dtserch = Convert.ToDateTime(searchtimeend);
            DateTime searchdeadline = dtserch.AddDays(1);
            deadlinestr = searchdeadline.ToString("yyyy-MM-dd");
        }

        DateTime twelvemonthsnow = DateTime.Now;
        // The default lower bound is twelve months back; searchtimestart replaces it as sent.
        DateTime twelvemonths = twelvemonthsnow.AddMonths(-12);
        string twelvemonthstr = twelvemonths.ToString("yyyy-MM-dd");
        if (searchtimestart + "" != "")
        {
            twelvemonthstr = searchtimestart;
        }

        // Photos count for a record when the same inputor stored them in the window from more than
        // 5 minutes before the attendance time up to 5 minutes after it. The top 30 rows follow
        // the id descending order added below.
        string str_where = "SELECT top 30 count(hr_attendance_kqimg.username) as imgcount,hr_attendance_time_list.id,hr_attendance_time_list.AttendanceTime,hr_attendance_time_list.longitude,hr_attendance_time_list.latitude,hr_attendance_time_list.address,hr_attendance_time_list.type,userinf.name,userinf.userdept,mis_position.position_all_code,userinf.userdept,userinf.name FROM hr_emp_inf RIGHT OUTER JOIN  userinf ON hr_emp_inf.userinf_id = userinf.ID RIGHT OUTER JOIN  hr_attendance_time_list ON userinf.timecard_no = hr_attendance_time_list.attendance_code LEFT OUTER JOIN  mis_position ON userinf.position_inner_id = mis_position.inner_id left outer join hr_attendance_kqimg on hr_attendance_time_list.inputor=hr_attendance_kqimg.username and hr_attendance_kqimg.D_value > dateadd(mi,-5,hr_attendance_time_list.AttendanceTime) and hr_attendance_kqimg.D_value <= dateadd(mi,5,hr_attendance_time_list.AttendanceTime)";
        string where_all = "";
        // Every clause begins with " and" so that the first one can later be turned into the
        // WHERE.
        where_all = where_all + " and hr_attendance_time_list.attendance_code<>'" + SqlText(timecard_no) + "' and hr_attendance_time_list.AttendanceTime>='" + SqlText(twelvemonthstr) + "' and hr_attendance_time_list.AttendanceTime<'" + deadlinestr + "'";
        
        if (ret_jurisdiction <= 0)
        {
            // The pattern 'code_%' matches only position codes longer than the caller's code that
            // begin with it, not the caller's own position code.
            where_all = where_all + " and (mis_position.position_all_code like '" + SqlText(user_position_all_code) + "_%' or mis_position.position_all_code like '" + SqlText(user_assist_position_all_code) + "_%')";
        }

        if (search_value + "" != "")
        {
            where_all = where_all + " and (userinf.name like '%" + SqlText(search_value) + "%')";
        }
        if (where_all + "" != "")
        {
            // Cutting the first 4 characters removes the leading " and".
            where_all = " where " + Right(where_all, where_all.Length - 4);
        }
        // hr_attendance_kqimg.username is in the grouping, so rows with and without matching
        // photos can come back as separate rows for one record.
        where_all = where_all + " group by hr_attendance_time_list.id,hr_attendance_time_list.AttendanceTime,hr_attendance_time_list.longitude,hr_attendance_time_list.latitude,hr_attendance_time_list.address,hr_attendance_time_list.type,hr_attendance_kqimg.username,userinf.name,userinf.userdept,mis_position.position_all_code";

        string select_sql = str_where + where_all + " order by hr_attendance_time_list.id desc";
        ClearHtml ClearHtmlclass = new ClearHtml();
        HtmlToNtext HtmlToNtextclass = new HtmlToNtext();

        DbConn DbConnclass = new DbConn();
        DataSet DbConnDataSet = DbConnclass.GetDataSet(select_sql, "menuTable");
        DataTable menuTable = DbConnDataSet.Tables["menuTable"];
        if (menuTable != null && menuTable.Rows.Count > 0)
        {
            for (int i = 0; i < menuTable.Rows.Count; i++)
            {
                // Despite its name, this variable holds the record id.
                string AttendanceTime = menuTable.Rows[i]["id"].ToString();
                string time = menuTable.Rows[i]["AttendanceTime"].ToString();
                string longitude = menuTable.Rows[i]["longitude"].ToString();
                string latitude = menuTable.Rows[i]["latitude"].ToString();
                string address = menuTable.Rows[i]["address"].ToString();
                string kaoqin_name = menuTable.Rows[i]["name"].ToString();
                string kaoqin_dept = menuTable.Rows[i]["userdept"].ToString();
                string type = menuTable.Rows[i]["type"].ToString();

                string imgcount = menuTable.Rows[i]["imgcount"].ToString();

                // An empty address is replaced only for type 1 or type 0; other types stay empty.
                if (address + "" == "" && type + "" == "1")
                {
                    address = "无考勤地址";
                }
                if (address + "" == "" && type + "" == "0")
                {
                    address = "单位内考勤";
                }

                // Text values are URL-encoded, so quotes in them cannot break the hand-built JSON
                // strings. id and imgcount are written as they are. "user" repeats the caller's
                // name in every object.
                return_str = return_str + "{\"id\":\"" + AttendanceTime + "\",";
                return_str = return_str + "\"user\":\"" + HttpUtility.UrlEncode(user_name) + "\",";
                return_str = return_str + "\"kaoqin_name\":\"" + HttpUtility.UrlEncode(kaoqin_name) + "\",";
                return_str = return_str + "\"kaoqin_dept\":\"" + HttpUtility.UrlEncode(kaoqin_dept) + "\",";

                return_str = return_str + "\"timecard_no\":\"" + HttpUtility.UrlEncode(timecard_no) + "\",";
                return_str = return_str + "\"AttendanceTime\":\"" + HttpUtility.UrlEncode(time) + "\",";
                return_str = return_str + "\"longitude\":\"" + HttpUtility.UrlEncode(longitude) + "\",";
                return_str = return_str + "\"latitude\":\"" + HttpUtility.UrlEncode(latitude) + "\",";

                return_str = return_str + "\"imgcount\":\"" + imgcount + "\",";
                return_str = return_str + "\"address\":\"" + HttpUtility.UrlEncode(address) + "\"},";
            }
        }

        // Each object ends with a comma, which is trimmed from the last one. A non-empty result
        // starts with "{", so the leading-comma check does not match here.
        if (return_str + "" != "" && Left(return_str, 1) == ",")
        {
            return_str = Right(return_str, return_str.Length - 1);
        }
        if (return_str + "" != "" && Right(return_str, 1) == ",")
        {
            return_str = Left(return_str, return_str.Length - 1);
        }

        return return_str;
           
    }

    private void get_user_info(string username)
    {
        // If no row is found, the name fields stay empty and the position codes keep their
        // default.
        string select_sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConn DbConnclass = new DbConn();
        DataSet DbConnDataSet = DbConnclass.GetDataSet(select_sql, "menuTable");
        DataTable menuTable = DbConnDataSet.Tables["menuTable"];
        if (menuTable != null && menuTable.Rows.Count > 0)
        {
            user_name = menuTable.Rows[0]["name"].ToString();
            user_dept = menuTable.Rows[0]["userdept"].ToString();
            user_position_all_code = menuTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = menuTable.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "" == "")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            if (user_position_all_code + "" == "")
            {
                user_position_all_code = "jalnevik2015";
            }
        }

        // Reuses the same DbConn for a second lookup. The timecard number is what attendance_code
        // is compared against.
        string select_sqlu = "select timecard_no from userinf where username='" + SqlText(username) + "'";
        DataSet DbConnDataSetu = DbConnclass.GetDataSet(select_sqlu, "contact_nameTable");
        DataTable contact_nameTableu = DbConnDataSetu.Tables["contact_nameTable"];
        if (contact_nameTableu != null && contact_nameTableu.Rows.Count > 0)
        {
            timecard_no = contact_nameTableu.Rows[0]["timecard_no"].ToString();
        }
        if (timecard_no + "" == "")
        {
            timecard_no = username;
        }
    }

    private static string SqlText(string value)
    {
        // Doubles single quotes so a value stays inside its SQL string literal; for example a'b
        // becomes a''b.
        return value == null ? "" : value.Replace("'", "''");
    }

    private string Left(string param, int length)
    {
        //left为自定义要截取的左边的长度  
        string leftstr = "";
        // Returns "" for an empty string; otherwise length must not exceed param.Length or
        // Substring throws.
        if (param.Length > 0)
        {
            leftstr = param.Substring(0, length);
        }
        //返回左边的子符串  
        return leftstr;
    }

    private string Right(string param, int length)
    {
        string rightstr = "";
        if (param.Length > 0)
        {
            // Takes the last length characters; Right(s, s.Length - 1) therefore drops the first
            // character.
            rightstr = param.Substring(param.Length - length, length);
        }
        //返回右边的子符串  
        return rightstr;
    }

}
