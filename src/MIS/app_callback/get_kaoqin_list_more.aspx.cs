/*
 * Answers a mobile-app request for older attendance records. It checks that username, phone_sn,
 * page_sn and min_id are present, validates them through CheckAppPagesn, then loads the user's
 * profile and returns up to ten records with ids below min_id as a JSON array. get_user_info must
 * run before get_kaoqin_list because it fills timecard_no and user_name, which the query filters
 * on and each record repeats. Failures are written as the plain strings info_error or check_error
 * instead of JSON.
 */
using System;
using System.Data;

public partial class MIS_app_callback_get_kaoqin_list_more : System.Web.UI.Page
{
    /// <summary>
    /// Set by get_user_info, which falls back to the username when no card number is stored.
    /// </summary>
    protected string timecard_no = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// get_user_info puts this same default back when the stored value is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string ls_username = Request["username"];

        user_username = ls_username;

        string ls_phone_sn = Request["phone_sn"];

        string ls_page_sn = Request["page_sn"];

        string min_id = Request["min_id"];

        // Appending "CS" makes null and empty compare alike, so either counts as missing; a min_id
        // of "0" is refused as well.
        if (ls_username + "CS" == "CS" || ls_phone_sn + "CS" == "CS" || ls_page_sn + "CS" == "CS" || min_id + "CS" == "CS" || min_id + "CS" == "0CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn_ = new CheckAppPagesnNamespace.CheckAppPagesn();

        int pagesn_result = CheckAppPagesn_.check_pagesn(ls_username, ls_phone_sn, ls_page_sn);

        // Only a result of 1 passes; any other value produces check_error.
        if (pagesn_result == 1)
        {
            get_user_info(ls_username);
            string return_info = "";

            string kaoqin_list = get_kaoqin_list(min_id);

            // return_info starts empty, so this always adds a leading comma that the next step
            // strips: ",{…},{…}" becomes "{…},{…}", and an empty list gives "," and then "".
            return_info = return_info + "," + kaoqin_list;

            if (return_info + "CS" != "CS" && Left(return_info, 1) == ",")
            {
                return_info = Right(return_info, return_info.Length - 1);
            }
            if (return_info + "CS" != "CS" && Right(return_info, 1) == ",")
            {
                return_info = Left(return_info, return_info.Length - 1);
            }

            // With no records the response is "[]".
            Response.Write("[" + return_info + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
            return;
        }

    }

    private string get_kaoqin_list(string minid)
    {
        string return_info = "";

        UserPopedomNameSpace.UserPopedom UserPopedom = new UserPopedomNameSpace.UserPopedom();

        string beginDate, endDate, strFilter1;

        DateTime dt = DateTime.Now;
        // The date window runs from twelve months ago up to, but not including, tomorrow's date,
        // so every time stamp of the current day falls inside it.
        DateTime Date1 = dt.AddDays(1);
        endDate = Date1.ToString("yyyy-MM-dd");

        DateTime now = System.DateTime.Now;
        DateTime future = now.AddMonths(-12);

        beginDate = future.ToString("yyyy-MM-dd");

        long min_id_value;
        // A non-numeric min_id yields an empty list rather than an error.
        if (!long.TryParse(minid, out min_id_value))
        {
            return return_info;
        }

        string safe_timecard_no = (timecard_no ?? "").Replace("'", "''");

        // imgcount counts all_personal_value rows with info_code T100518 from the same user that
        // are stamped within five minutes either side of the attendance time. The left join keeps
        // records with no match, giving them a count of 0.
        string tmpsql = "SELECT top 10 a.id,a.AttendanceTime,a.longitude,a.latitude,a.address,a.type,count(b.info_code) as imgcount from hr_attendance_time_list a left outer join all_personal_value b on a.inputor=b.username and info_code='T100518' and b.D_value > dateadd(mi,-5,a.AttendanceTime) and b.D_value <= dateadd(mi,5,a.AttendanceTime)";


        string sqlWhere = "";

        // Each condition starts with " and ". The block below drops those first four characters
        // and puts " where " in front, so " and a.id<120 …" becomes " where  a.id<120 …".
        sqlWhere = sqlWhere + " and a.id<" + min_id_value.ToString() + " and attendance_code='" + safe_timecard_no + "' and AttendanceTime>='" + beginDate + "' and AttendanceTime<'" + endDate + "'";

        // sqlWhere is never empty at this point, so this branch always runs.
        if (sqlWhere + "CS" != "CS")
        {
            sqlWhere = " where " + Right(sqlWhere, sqlWhere.Length - 4);
        }

        sqlWhere = sqlWhere + " group by a.id,a.AttendanceTime,a.longitude,a.latitude,a.address,a.type,b.info_code";


        // Descending id order combined with top 10 returns the ten highest ids below min_id. The
        // smallest id returned can be sent as the next min_id.
        sqlWhere = tmpsql + sqlWhere + " order by a.id desc";

        ClearHtmlNamespace.ClearHtml ClearHtml = new ClearHtmlNamespace.ClearHtml();
        HtmlToNtextNameSpace.HtmlToNtext HtmlToNtext = new HtmlToNtextNameSpace.HtmlToNtext();

        DbConnNameSpace.DbConn cnn = new DbConnNameSpace.DbConn();
        DataSet ds = cnn.GetDataSet(sqlWhere, "menuTable");
        DataTable data = ds.Tables["menuTable"];

        if (data != null && data.Rows.Count > 0)
        {

            for (int i = 0; i < data.Rows.Count; i++)
            {

                string id = data.Rows[i]["id"].ToString();

                string kq_time = data.Rows[i]["AttendanceTime"].ToString();

                string LONGITUDE = data.Rows[i]["longitude"].ToString();

                string LATITUDE = data.Rows[i]["latitude"].ToString();

                string ADDRESS = data.Rows[i]["address"].ToString();

                string type = data.Rows[i]["type"].ToString();

                string imgcount = data.Rows[i]["imgcount"].ToString();


                // Empty addresses get a label by type: "无考勤地址" for type 1 and "单位内考勤" for type 0.
                // Records of any other type keep an empty address.
                if (ADDRESS + "CS" == "CS" && type + "CS" == "1CS")
                {
                    ADDRESS = "无考勤地址";
                }
                if (ADDRESS + "CS" == "CS" && type + "CS" == "0CS")
                {
                    ADDRESS = "单位内考勤";
                }

                // Each record is assembled by hand and ends in "},". Text values are URL-encoded,
                // so the app must decode them, while id and imgcount are written as they are.
                return_info = return_info + "{\"id\":\"" + id + "\",";
                return_info = return_info + "\"user\":\"" + System.Web.HttpUtility.UrlEncode(user_name) + "\",";
                return_info = return_info + "\"timecard_no\":\"" + System.Web.HttpUtility.UrlEncode(timecard_no) + "\",";
                return_info = return_info + "\"AttendanceTime\":\"" + System.Web.HttpUtility.UrlEncode(kq_time) + "\",";
                return_info = return_info + "\"longitude\":\"" + System.Web.HttpUtility.UrlEncode(LONGITUDE) + "\",";
                return_info = return_info + "\"latitude\":\"" + System.Web.HttpUtility.UrlEncode(LATITUDE) + "\",";
                return_info = return_info + "\"imgcount\":\"" + imgcount + "\",";
                return_info = return_info + "\"address\":\"" + System.Web.HttpUtility.UrlEncode(ADDRESS) + "\"},";


            }

        }

        // Records never start with a comma, so in practice only the trailing comma after the last
        // record is removed here.
        if (return_info + "CS" != "CS" && Left(return_info, 1) == ",")
        {
            return_info = Right(return_info, return_info.Length - 1);
        }
        if (return_info + "CS" != "CS" && Right(return_info, 1) == ",")
        {
            return_info = Left(return_info, return_info.Length - 1);
        }

        return return_info;
    }

    private void get_user_info(string username)
    {
        string sql;

        // Single quotes are doubled so that the name stays inside the quoted literal.
        string safe_username = (username ?? "").Replace("'", "''");

        sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + safe_username + "'";

        DbConnNameSpace.DbConn cnn = new DbConnNameSpace.DbConn();
        DataSet ds = cnn.GetDataSet(sql, "menuTable");
        DataTable data = ds.Tables["menuTable"];

        if (data != null && data.Rows.Count > 0)
        {

            // Only the first matching row is read; if there is no row, the fields keep their
            // defaults.
            user_name = data.Rows[0]["name"].ToString();
            user_dept = data.Rows[0]["userdept"].ToString();

            user_position_all_code = data.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = data.Rows[0]["assist_position_all_code"].ToString();

            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }


        string sql2;

        // The card number is read from userinf rather than the view, using the same DbConn object.
        sql2 = "select timecard_no from userinf where username='" + safe_username + "'";

        DataSet ds2 = cnn.GetDataSet(sql2, "contact_nameTable");
        DataTable data2 = ds2.Tables["contact_nameTable"];

        if (data2 != null && data2.Rows.Count > 0)
        {
            timecard_no = data2.Rows[0]["timecard_no"].ToString();
        }

        // This is also reached when userinf has no row for the user.
        if (timecard_no + "CS" == "CS")
        {
            timecard_no = username;
        }

    }


    /// <summary>
    /// Returns "" for an empty string. Otherwise Substring throws if length is greater than param's
    /// length.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        //获取left(左边）向右截取lenth长度的字符串   
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;  //返回单个结果  ;  
    }

    //Right（右边）向左截取lenth长度的字符串   

    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters, so Right("ab,", 1) gives ",".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }  

  
}
