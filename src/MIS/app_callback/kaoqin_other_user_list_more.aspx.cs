/*
 * Serves a mobile client a JSON page of attendance punches made by other users, newest first, at
 * most 30 at a time below a caller-supplied id. Page_Load validates the query parameters and the
 * caller's page credentials. It then calls get_user_info, which fills the caller's name, position
 * codes and time-card number into fields. get_kaoqin_list reads those fields to build the filtered
 * SQL and returns URL-encoded JSON objects. Page_Load wraps them in brackets, or writes
 * "info_error" or "check_error" instead.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class MIS_app_callback_kaoqin_other_user_list_more : System.Web.UI.Page
{
    protected string timecard_no = "";

    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";

    /// <summary>
    /// Stays at this initial value when get_user_info finds no userinf_view row for the caller.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";//确保2级部门经理有2个部门权限
    protected string user_position_all_code = "";

    protected string search_value = "";
    protected string min_id = "";
    protected string searchtimeend = "";
    protected string searchtimestart = "";
    /// <summary>
    /// The idiom x + "CS" == "CS" throughout is true exactly when x is null or empty, because null
    /// concatenates as an empty string.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        this.user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        min_id = Request["min_id"];
        searchtimeend = Request["searchtimeend"];
        searchtimestart = Request["searchtimestart"];
        search_value = Request["search_value"];

        // The client writes "%" as "_||_", so it is restored before UrlDecode turns the
        // percent-escapes back into UTF-8 text.
        if (search_value + "CS" != "CS")
        {
            search_value = search_value.Replace("_||_", "%");
            search_value = System.Web.HttpUtility.UrlDecode(search_value, System.Text.Encoding.UTF8);
        }



        // A min_id of "0" is rejected as well: it is the exclusive upper bound on record ids, and
        // 0 could return nothing.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || min_id + "CS" == "CS" || min_id + "CS" == "0CS") //一个参数为空
        {
            Response.Write("info_error");
            return;
        }

        long min_id_num;
        // After this parse min_id is known to be numeric, so it can go into the SQL text unquoted.
        if (!long.TryParse(min_id, out min_id_num))
        {
            Response.Write("info_error");
            return;
        }

        //check param
        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int return_sn = CheckAppPagesn.check_pagesn(username, phone_sn, page_sn);
        // Only a result of 1 lets the request proceed.
        if (return_sn == 1)  //正确	
        {
            // Must run before get_kaoqin_list, which reads timecard_no, user_name and both
            // position codes from the fields set here.
            this.get_user_info(username);
            string return_html = "";

            string tmp_html = this.get_kaoqin_list();
            return_html = return_html + "," + tmp_html;


            // With no rows return_html is just ","; stripping it leaves "", and the response
            // becomes "[]".
            if (return_html + "CS" != "CS" && Left(return_html, 1) == ",")
            {
                return_html = Right(return_html, return_html.Length - 1);
            }
            if (return_html + "CS" != "CS" && Right(return_html, 1) == ",")
            {
                return_html = Left(return_html, return_html.Length - 1);
            }

            Response.Write("[" + return_html + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
            return;
        }

    }


    /// <summary>
    /// Each row becomes one object ending in "},"; the trailing comma is cut off before returning.
    /// </summary>
    private string get_kaoqin_list()
    {
        string return_js = "";


        //权限控制：当前职位没有分配子权限00.100199时，显示的打卡记录范围由部门决定
        UserPopedomNameSpace.UserPopedom myUserPopedom = new UserPopedomNameSpace.UserPopedom();

        // A positive value lets the caller see punches from every department; otherwise results
        // are limited by position code below.
        long user_child_popedom = myUserPopedom.AppGet_userpopedom(user_username, "00.100199");


        string searchtimeend1 = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
        if (searchtimeend + "CS" != "CS")
        {

            // The end date is made exclusive one day later, so an end of day D keeps every punch
            // made on D; without one, the bound is tomorrow.
            DateTime searchtimeend0 = System.Convert.ToDateTime(searchtimeend);
            DateTime searchtimeend2 = searchtimeend0.AddDays(1);
            searchtimeend1 = searchtimeend2.ToString("yyyy-MM-dd");
        }

        // Without a start date, the window reaches back twelve months.
        string searchtimestart1 = DateTime.Now.AddMonths(-12).ToString("yyyy-MM-dd");
        if (searchtimestart + "CS" != "CS")
        {
            searchtimestart1 = searchtimestart;
        }



        // imgcount counts all_personal_value rows with the given info_code entered by the same
        // inputor within five minutes either side of the punch time.
        string mysql = "SELECT top 30 count(all_personal_value.info_code) as imgcount,hr_attendance_time_list.id,hr_attendance_time_list.AttendanceTime,hr_attendance_time_list.longitude,hr_attendance_time_list.latitude,hr_attendance_time_list.address,hr_attendance_time_list.type,userinf.name,userinf.userdept,mis_position.position_all_code,userinf.userdept,userinf.name FROM hr_emp_inf RIGHT OUTER JOIN  userinf ON hr_emp_inf.userinf_id = userinf.ID RIGHT OUTER JOIN  hr_attendance_time_list ON userinf.timecard_no = hr_attendance_time_list.attendance_code LEFT OUTER JOIN  mis_position ON userinf.position_inner_id = mis_position.inner_id left outer join all_personal_value on hr_attendance_time_list.inputor=all_personal_value.username and info_code='T100518' and all_personal_value.D_value > dateadd(mi,-5,hr_attendance_time_list.AttendanceTime) and all_personal_value.D_value <= dateadd(mi,5,hr_attendance_time_list.AttendanceTime)";

        string where_sql = "";
        // Paging: the client sends the smallest id it has already shown, and rows are taken in
        // descending id order, so each call returns the next 30 older punches.
        where_sql = where_sql + " and hr_attendance_time_list.id<" + min_id + "";

        // Excludes the caller's own punches, matched by time-card number or by the username
        // fallback.
        where_sql = where_sql + " and hr_attendance_time_list.attendance_code<>'" + Sql_escape(timecard_no) + "'";
        where_sql = where_sql + " and hr_attendance_time_list.AttendanceTime>='" + Sql_escape(searchtimestart1) + "' and hr_attendance_time_list.AttendanceTime<'" + searchtimeend1 + "'";

        if (user_child_popedom <= 0)
        {
            // "_%" requires at least one more character after the code, so only positions below
            // the caller's own code or assist code match, not the same code exactly.
            where_sql = where_sql + " and (mis_position.position_all_code like '" + Sql_escape(user_position_all_code) + "_%' or mis_position.position_all_code like '" + Sql_escape(user_assist_position_all_code) + "_%')";//如果没权限就获取,当前部门权限，如果是副部长则获取2级部门的权限
        }

        if (search_value + "CS" != "CS")
        {
            where_sql = where_sql + " and (userinf.name like '%" + Sql_escape(search_value) + "%')";
        }


        if (where_sql + "CS" != "CS")
        {
            // Every clause begins with " and", and the min_id clause is always present, so cutting
            // the first four characters always leaves a valid condition after "where".
            where_sql = " where " + Right(where_sql, where_sql.Length - 4);
        }



        // info_code is grouped so the count column stays valid even when no matching
        // all_personal_value row joins.
        where_sql = where_sql + " group by hr_attendance_time_list.id,hr_attendance_time_list.AttendanceTime,hr_attendance_time_list.longitude,hr_attendance_time_list.latitude,hr_attendance_time_list.address,hr_attendance_time_list.type,all_personal_value.info_code,userinf.name,userinf.userdept,mis_position.position_all_code";

        mysql = mysql + where_sql + " order by hr_attendance_time_list.id desc";

        ClearHtmlNamespace.ClearHtml ClearHtml1 = new ClearHtmlNamespace.ClearHtml();

        HtmlToNtextNameSpace.HtmlToNtext HtmlToNtext1 = new HtmlToNtextNameSpace.HtmlToNtext();

        DbConnNameSpace.DbConn DbConn1 = new DbConnNameSpace.DbConn();
        System.Data.DataSet ds = DbConn1.GetDataSet(mysql, "menuTable");

        DataTable userinfTable = ds.Tables["menuTable"];
        if (userinfTable != null && userinfTable.Rows.Count > 0)
        {
            for (int i = 0; i < userinfTable.Rows.Count; i++)
            {

                string tmp_id = userinfTable.Rows[i]["id"].ToString();
                string AttendanceTime = userinfTable.Rows[i]["AttendanceTime"].ToString();
                string longitude = userinfTable.Rows[i]["longitude"].ToString();
                string latitude = userinfTable.Rows[i]["latitude"].ToString();
                string address = userinfTable.Rows[i]["address"].ToString();
                string kaoqin_name = userinfTable.Rows[i]["name"].ToString();
                string kaoqin_dept = userinfTable.Rows[i]["userdept"].ToString();
                string kaoqin_type = userinfTable.Rows[i]["type"].ToString();
                string kaoqin_imgcount = userinfTable.Rows[i]["imgcount"].ToString();

                // An empty address gets a fixed label based on the punch type: type 1 and type 0
                // each get their own label.
                if (address + "CS" == "CS" && kaoqin_type + "CS" == "1CS")
                {
                    address = "无考勤地址";
                }
                if (address + "CS" == "CS" && kaoqin_type + "CS" == "0CS")
                {
                    address = "单位内考勤";
                }



                return_js = return_js + "{\"id\":\"" + tmp_id + "\",";

                // user is the caller's name, repeated in every object, and timecard_no is the
                // caller's own number.
                return_js = return_js + "\"user\":\"" + HttpUtility.UrlEncode(user_name) + "\",";
                return_js = return_js + "\"kaoqin_name\":\"" + HttpUtility.UrlEncode(kaoqin_name) + "\",";
                return_js = return_js + "\"kaoqin_dept\":\"" + HttpUtility.UrlEncode(kaoqin_dept) + "\",";
                return_js = return_js + "\"timecard_no\":\"" + HttpUtility.UrlEncode(timecard_no) + "\",";


                return_js = return_js + "\"AttendanceTime\":\"" + HttpUtility.UrlEncode(AttendanceTime) + "\",";
                return_js = return_js + "\"longitude\":\"" + HttpUtility.UrlEncode(longitude) + "\",";
                return_js = return_js + "\"latitude\":\"" + HttpUtility.UrlEncode(latitude) + "\",";
                // Left unencoded because it is an integer count.
                return_js = return_js + "\"imgcount\":\"" + kaoqin_imgcount + "\",";
                return_js = return_js + "\"address\":\"" + HttpUtility.UrlEncode(address) + "\"},";
            }
        }

        if (return_js + "CS" != "CS" && Left(return_js, 1) == ",")
        {
            return_js = Right(return_js, return_js.Length - 1);
        }
        if (return_js + "CS" != "CS" && Right(return_js, 1) == ",")
        {
            return_js = Left(return_js, return_js.Length - 1);
        }



        return return_js;

    }


    /// <summary>
    /// Fills the caller's details. An empty position code or assist code is replaced so the LIKE
    /// patterns built from it cannot reduce to "_%", which would match any position.
    /// </summary>
    private void get_user_info(string username)
    {
        string mysql5 = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + Sql_escape(username) + "'";
        DbConnNameSpace.DbConn DbConn3 = new DbConnNameSpace.DbConn();
        System.Data.DataSet ds5 = DbConn3.GetDataSet(mysql5, "menuTable");
        DataTable userinfTable5 = ds5.Tables["menuTable"];
        if (userinfTable5 != null && userinfTable5.Rows.Count > 0)
        {
            this.user_name = userinfTable5.Rows[0]["name"].ToString();
            this.user_dept = userinfTable5.Rows[0]["userdept"].ToString();
            this.user_position_all_code = userinfTable5.Rows[0]["position_all_code"].ToString();
            this.user_assist_position_all_code = userinfTable5.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";//如果为空就取一个无法取到数据的值，防止query语句中出现admin_all%这样的值
            }
        }

        if (user_position_all_code + "CS" == "CS")
        {
            user_position_all_code = "jalnevik2015";//如果为空就取一个无法取到数据的值
        }

        // Reuses the same DbConn for a second lookup in userinf.
        string mysql6 = "select timecard_no from userinf where username='" + Sql_escape(username) + "'";
        System.Data.DataSet ds6 = DbConn3.GetDataSet(mysql6, "contact_nameTable");
        DataTable userinfTable6 = ds6.Tables["contact_nameTable"];
        if (userinfTable6 != null && userinfTable6.Rows.Count > 0)
        {
            this.timecard_no = userinfTable6.Rows[0]["timecard_no"].ToString();
        }


        // With no time-card number, the username is used, so the exclusion in get_kaoqin_list
        // still has a value to compare.
        if (timecard_no + "CS" == "CS")
        {
            timecard_no = username;
        }
    }






    /// <summary>
    /// Returns "" for an empty string; otherwise Substring throws if length exceeds the string's
    /// length.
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
    /// Takes the last length characters, so Right(s, s.Length - 1) drops the first character. ",ab"
    /// becomes "ab".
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
    /// Doubles single quotes so a value stays inside its SQL string literal; null becomes "".
    /// </summary>
    private string Sql_escape(string param)
    {
        if (param == null)
        {
            return "";
        }
        return param.Replace("'", "''");
    }
}
