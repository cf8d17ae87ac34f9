/*
 * Answers a mobile client's request for that user's recent attendance records as a JSON array. The
 * request must carry a username, phone serial and page serial, and CheckAppPagesn must return 1
 * for the three before any data is read. Page_Load then calls get_user_info, which fills the page
 * fields with the user's name and timecard number. Only after that does it call get_kaoqin_list,
 * which queries with those fields and builds the array body. Missing parameters produce the plain
 * text "info_error", and a failed check produces "check_error".
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using UserPopedomNameSpace;
using DbConnNameSpace;
using ClearHtmlNamespace;
using HtmlToNtextNameSpace;
using CheckAppPagesnNamespace;

public class MIS_app_callback_get_kaoqin_list : System.Web.UI.Page
{
    /// <summary>
    /// Filled by get_user_info and read by get_kaoqin_list, so get_user_info must run first;
    /// otherwise the query filters on an empty code.
    /// </summary>
    protected string timecard_no = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Starts at this fixed default and is reset to it by get_user_info whenever the database value
    /// is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"] == null ? "" : Request["username"];
        user_username = username;
        string phone_sn = Request["phone_sn"] == null ? "" : Request["phone_sn"];
        string page_sn = Request["page_sn"] == null ? "" : Request["page_sn"];

        // Appending "CS" and comparing to "CS" is this code's test for an empty string, so each of
        // the three parameters must be non-empty.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn check_app_pagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int falgCountPagesn;
        falgCountPagesn = check_app_pagesn.check_pagesn(username, phone_sn, page_sn);
        // Only a result of exactly 1 counts as passing; any other value falls through to
        // "check_error".
        if (falgCountPagesn == 1)
        {
            get_user_info(username);
            string jsonString = "";

            string tmpStr_myzp = get_kaoqin_list();
            // Prefixing a comma means the string always starts with one, which the next block
            // strips. With no records the string is just ",", which becomes "" and yields "[]".
            jsonString = jsonString + "," + tmpStr_myzp;
            if (jsonString + "CS" != "CS")
            {
                if (Left(jsonString, 1) == ",")
                {
                    jsonString = Right(jsonString, jsonString.Length - 1);
                }
            }
            if (jsonString + "CS" != "CS")
            {
                if (Right(jsonString, 1) == ",")
                {
                    jsonString = Left(jsonString, jsonString.Length - 1);
                }
            }
            Response.Write("[" + jsonString + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }
    /// <summary>
    /// Returns up to ten comma-separated JSON objects without the enclosing brackets. They are the
    /// newest by id, limited to the user's timecard code within the past twelve months.
    /// </summary>
    private string get_kaoqin_list()
    {
        string jsonString = "";
        UserPopedom user_popedom;
        user_popedom = new UserPopedomNameSpace.UserPopedom();

        DateTime nowDate = DateTime.Now;
        DateTime nowDateAdd1 = nowDate.AddDays(1);
        // The upper bound is tomorrow's date used with a strict "<", so every record from today is
        // included regardless of its time of day.
        string nowDateString = nowDateAdd1.ToString("yyyy-MM-dd");
        DateTime beforeDate = DateTime.Now;
        DateTime beforeAddMonths = beforeDate.AddMonths(-12);
        string beforeDateString = beforeAddMonths.ToString("yyyy-MM-dd");

        string sqlList;
        // The left join counts, for each attendance row, the images logged by the same inputor
        // within five minutes either side of AttendanceTime. Rows with no matching image still
        // appear with imgcount 0.
        sqlList = "SELECT top 10 a.id,a.AttendanceTime,a.longitude,a.latitude,a.address,a.type,count(b.username) as imgcount "
            + "from hr_attendance_time_list a left outer join hr_attendance_kqimg b on a.inputor=b.username and b.D_value > dateadd(mi,-5,a.AttendanceTime) and b.D_value <= dateadd(mi,5,a.AttendanceTime)";

        string sqlWhere = "";
        // Apostrophes are doubled so the timecard value stays inside its quoted SQL literal.
        sqlWhere = sqlWhere + " and attendance_code='" + timecard_no.Replace("'", "''") + "' and AttendanceTime>='" + beforeDateString + "' and AttendanceTime<'" + nowDateString + "'";

        if (sqlWhere + "CS" != "CS")
        {
            // The condition string begins with " and", so dropping its first four characters and
            // prefixing " where " turns it into a valid WHERE clause.
            sqlWhere = " where " + Right(sqlWhere, sqlWhere.Length - 4);
        }
        sqlWhere = sqlWhere + " group by a.id,a.AttendanceTime,a.longitude,a.latitude,a.address,a.type,b.username";

        string sqlCount;
        sqlCount = sqlList + sqlWhere + " order by a.id desc";

        ClearHtml ClearHtml;
        ClearHtml = new ClearHtmlNamespace.ClearHtml();

        HtmlToNtext HtmlToNtext;
        HtmlToNtext = new HtmlToNtextNameSpace.HtmlToNtext();

        DbConn dbconn_AttendanceRecord_AccLoad;
        dbconn_AttendanceRecord_AccLoad = new DbConnNameSpace.DbConn();

        System.Data.DataSet ds_AttendanceRecord_AccLoad;
        ds_AttendanceRecord_AccLoad = dbconn_AttendanceRecord_AccLoad.GetDataSet(sqlCount, "menuTable");
        System.Data.DataTable dt_AttendanceRecord_AccLoad;
        dt_AttendanceRecord_AccLoad = ds_AttendanceRecord_AccLoad.Tables["menuTable"];
        if (dt_AttendanceRecord_AccLoad != null && dt_AttendanceRecord_AccLoad.Rows.Count > 0)
        {
            for (int i = 0; i < dt_AttendanceRecord_AccLoad.Rows.Count; i++)
            {
                string id = dt_AttendanceRecord_AccLoad.Rows[i]["id"].ToString();
                string AttendanceTime = dt_AttendanceRecord_AccLoad.Rows[i]["AttendanceTime"].ToString();
                string longitude = dt_AttendanceRecord_AccLoad.Rows[i]["longitude"].ToString();
                string latitude = dt_AttendanceRecord_AccLoad.Rows[i]["latitude"].ToString();
                string address = dt_AttendanceRecord_AccLoad.Rows[i]["address"].ToString();
                string type = dt_AttendanceRecord_AccLoad.Rows[i]["type"].ToString();
                string imgcount = dt_AttendanceRecord_AccLoad.Rows[i]["imgcount"].ToString();

                // An empty address is replaced by fixed text chosen by type: one text for type 1,
                // another for type 0. Any other type keeps the empty address.
                if (address + "CS" == "CS" && type + "CS" == "1CS")
                {
                    address = "无考勤地址";
                }
                if (address + "CS" == "CS" && type + "CS" == "0CS")
                {
                    address = "单位内考勤";
                }

                jsonString = jsonString + "{\"id\":\"" + id + "\",";
                // Every value except id and imgcount is URL-encoded, so the client has to decode
                // them. Each object ends with "}," and the trailing comma is trimmed after the
                // loop.
                jsonString = jsonString + "\"user\":\"" + HttpUtility.UrlEncode(user_name) + "\",";
                jsonString = jsonString + "\"timecard_no\":\"" + HttpUtility.UrlEncode(timecard_no) + "\",";
                jsonString = jsonString + "\"AttendanceTime\":\"" + HttpUtility.UrlEncode(AttendanceTime) + "\",";
                jsonString = jsonString + "\"longitude\":\"" + HttpUtility.UrlEncode(longitude) + "\",";
                jsonString = jsonString + "\"latitude\":\"" + HttpUtility.UrlEncode(latitude) + "\",";
                jsonString = jsonString + "\"imgcount\":\"" + imgcount + "\",";
                jsonString = jsonString + "\"address\":\"" + HttpUtility.UrlEncode(address) + "\"},";
            }
        }

        if (jsonString + "CS" != "CS")
        {
            if (Left(jsonString, 1) == ",")
            {
                jsonString = Right(jsonString, jsonString.Length - 1);
            }
        }
        if (jsonString + "CS" != "CS")
        {
            if (Right(jsonString, 1) == ",")
            {
                jsonString = Left(jsonString, jsonString.Length - 1);
            }
        }
        return jsonString;
    }
    /// <summary>
    /// Loads the user's profile from userinf_view and the timecard number from userinf. Only the
    /// first row of each result is used.
    /// </summary>
    private void get_user_info(string username)
    {
        string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + username.Replace("'", "''") + "'";
        DbConn dbconn_attd = new DbConn();
        System.Data.DataSet ds_attd = dbconn_attd.GetDataSet(sql, "menuTable");
        System.Data.DataTable dt_attd = ds_attd.Tables["menuTable"];
        if (dt_attd != null && dt_attd.Rows.Count > 0)
        {
            user_name = dt_attd.Rows[0]["name"].ToString();
            user_dept = dt_attd.Rows[0]["userdept"].ToString();
            user_position_all_code = dt_attd.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt_attd.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code falls back to the same fixed default the field starts
            // with.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
        string sql_timecard_no = "select timecard_no from userinf where username='" + username.Replace("'", "''") + "'";
        System.Data.DataSet ds_timecard_no = dbconn_attd.GetDataSet(sql_timecard_no, "contact_nameTable");
        System.Data.DataTable dt_timecard_no = ds_timecard_no.Tables["contact_nameTable"];
        if (dt_timecard_no != null && dt_timecard_no.Rows.Count > 0)
        {
            timecard_no = dt_timecard_no.Rows[0]["timecard_no"].ToString();
        }
        // A user with no timecard number, or no userinf row, is looked up by username instead. For
        // example, a user "wang" with no number queries attendance_code='wang'.
        if (timecard_no + "CS" == "CS")
        {
            timecard_no = username;
        }
    }
    /// <summary>
    /// Emulates a VB-style Left. An empty input returns "", but Substring throws if length exceeds
    /// param.Length.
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
    /// Takes the last length characters. For example, Right("abc,", 3) gives "bc,". An empty input
    /// returns "", and a length over param.Length throws.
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
}
