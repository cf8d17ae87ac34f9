/*
 * Serves an app callback that returns one customer trace record as a JSON array string, or one of
 * the plain words info_error, check_error or no_popedom. Page_Load first requires all four request
 * values to be non-empty, then checks the page serial through CheckAppPagesn, then loads the
 * caller's name, department and position codes into the page fields through get_user_info. Those
 * fields feed the later permission SQL, so get_user_info has to run before
 * get_client_trace_view_popedom and get_finish_popedom. Access comes from an app-level right or,
 * failing that, from record-level rules. get_client_view then reads the record, adds names, a
 * position flag and attendance punches, and returns the object that Page_Load wraps in brackets.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_get_crm_client_trace_log_info : System.Web.UI.Page
{
    /// <summary>
    /// Holds the requested username; get_client_trace_view_popedom matches record owners and comma
    /// lists against it.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Both position codes start with a fixed value and keep it unless get_user_info finds the user
    /// with a non-empty code, so they never reach the SQL as an empty string.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";
   
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"] ?? "";
        this.user_username = username;

        string phone_sn = Request["phone_sn"] ?? "";
        string page_sn = Request["page_sn"] ?? "";
        string rId = Request["rId"] ?? "";
        // (x + "CS") == "CS" holds only when x is empty or null, so any missing or blank parameter
        // ends the request with info_error before any database work.
        if ((username + "CS")=="CS"||(phone_sn + "CS")=="CS" || (page_sn+ "CS")=="CS"||(rId+ "CS")=="CS")//验证是否有效参数
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn oCheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        // Only a return value of 1 counts as a passed check; every other value falls through to
        // check_error.
        int check_flag = oCheckAppPagesn.check_pagesn(username, phone_sn, page_sn);//验证是否有权限
        if (check_flag == 1)//验证成功
        {
            // Must run before the permission and record queries, which read the position-code
            // fields it fills.
            get_user_info(username);

            UserPopedomNameSpace.UserPopedom oUserPopedom = new UserPopedomNameSpace.UserPopedom();

            int popedom = 0;//查询权限判断，0为未取得相应权限，1为取得权限
            int app_popedom_value = oUserPopedom.AppGet_userpopedom(username, "19.101724");//MB作业-客户中心-客户详细信息-查看客户跟踪记录
            // Values below 1 mean no app-level right, so the record-level rules decide instead; 1
            // or more skips that query.
            if (app_popedom_value < 1)//没有权限
            {
                popedom = get_client_trace_view_popedom(rId);//查看相关客户里的客户跟踪记录权限
            }
            else
            {
                popedom = 1;
            }
            if (popedom == 0)
            {
                Response.Write("no_popedom");
                return;
            }

            string app_level_data = get_client_view(rId);
            // When no record matches, get_client_view returns an empty string and the response is
            // [].
            string ret_str = "[" + app_level_data + "]";
            Response.Write(ret_str);
        }
        else
        {
            Response.Write("check_error");
        }
    }

    /// <summary>
    /// Reads the CRM_records row with the given rId and builds one JSON object from its first row
    /// by string concatenation. Free-text fields go through HttpUtility.UrlEncode, so quotes and
    /// spaces become %22 and +, and the client has to URL-decode them; ids, status, picture paths
    /// and finish_popedom are written as they stand. zf_username and zf_name are sent under keys
    /// ending in _old.
    /// </summary>
    private string get_client_view(string rId)
    {
        string ret_str = "";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string str_sql = "";
        str_sql = "select  rid, client_flow_id, client_name, contact_flow_id_list, contact_name_list,together_name, rUsername, rUser, rDate, rKind, rType, rResult, rContent,popedom_username,zf_username,zf_name,record_innerid,record_status,pic_src3, pic_src2, pic_src1 from CRM_records where rId='" + SqlText(rId) + "'";
        string app_level_data = "";

        ClearHtmlNamespace.ClearHtml oClearHtml = new ClearHtmlNamespace.ClearHtml();
        HtmlToNtextNameSpace.HtmlToNtext oHtmlToNtext = new HtmlToNtextNameSpace.HtmlToNtext();

        DataSet ds_menu = db.GetDataSet(str_sql, "menuTable");
        DataTable tb_menu = ds_menu.Tables["menuTable"];
        if (tb_menu != null && tb_menu.Rows.Count > 0)
        {
            string client_flow_id = tb_menu.Rows[0]["client_flow_id"].ToString();
            string client_name = tb_menu.Rows[0]["client_name"].ToString();
            string contact_name_list = tb_menu.Rows[0]["contact_name_list"].ToString();
            string together_name = tb_menu.Rows[0]["together_name"].ToString();
            string rUser = tb_menu.Rows[0]["ruser"].ToString();
            string rUsername = tb_menu.Rows[0]["rUsername"].ToString();
            string rDate = tb_menu.Rows[0]["rDate"].ToString();
            string rKind = tb_menu.Rows[0]["rKind"].ToString();
            string rType = tb_menu.Rows[0]["rType"].ToString();
            string rResult = tb_menu.Rows[0]["rResult"].ToString();
            // The content goes through HtmlToNtext.GetHtml first, then ClearHtml.GetClearHtml, and
            // is URL-encoded further down.
            string rContent = oClearHtml.GetClearHtml(oHtmlToNtext.GetHtml(tb_menu.Rows[0]["rContent"].ToString()));//要转换来防止客户端错误
            string record_innerid = tb_menu.Rows[0]["record_innerid"].ToString();
            string popedom_username = tb_menu.Rows[0]["popedom_username"].ToString();
            // popedom_username is a comma list; get_popedom_name turns it into display names
            // joined by 、.
            string popedom_name = get_popedom_name(tb_menu.Rows[0]["popedom_username"].ToString());
            string zf_username = tb_menu.Rows[0]["zf_username"].ToString();
            string zf_name = tb_menu.Rows[0]["zf_name"].ToString();
            string record_status = tb_menu.Rows[0]["record_status"].ToString();
            string pic_src1 = tb_menu.Rows[0]["pic_src1"].ToString();
            string pic_src2 = tb_menu.Rows[0]["pic_src2"].ToString();
            string pic_src3 = tb_menu.Rows[0]["pic_src3"].ToString();

            int finish_popedom = 0;//是否下级或同级用户
            // Set to 1 when the record's author holds a position code that extends one of the
            // caller's codes, else 0.
            finish_popedom = get_finish_popedom(record_innerid);

            string kaoqin_info = get_kaoqin_info(rUsername, rDate);


            app_level_data = app_level_data + "{\"rId\":\"" + rId + "\",";
            app_level_data = app_level_data + "\"client_flow_id\":\"" + client_flow_id + "\",";
            app_level_data = app_level_data + "\"client_name\":\"" + HttpUtility.UrlEncode(client_name) + "\",";
            app_level_data = app_level_data + "\"contact_name_list\":\"" + HttpUtility.UrlEncode(contact_name_list) + "\",";
            app_level_data = app_level_data + "\"together_name\":\"" + HttpUtility.UrlEncode(together_name) + "\",";
            app_level_data = app_level_data + "\"rUser\":\"" + HttpUtility.UrlEncode(rUser) + "\",";
            app_level_data = app_level_data + "\"rUsername\":\"" + HttpUtility.UrlEncode(rUsername) + "\",";
            app_level_data = app_level_data + "\"rDate\":\"" + HttpUtility.UrlEncode(rDate) + "\",";
            app_level_data = app_level_data + "\"rKind\":\"" + HttpUtility.UrlEncode(rKind) + "\",";
            app_level_data = app_level_data + "\"rType\":\"" + HttpUtility.UrlEncode(rType) + "\",";
            app_level_data = app_level_data + "\"rResult\":\"" + HttpUtility.UrlEncode(rResult) + "\",";
            app_level_data = app_level_data + "\"rContent\":\"" + HttpUtility.UrlEncode(rContent) + "\",";
            app_level_data = app_level_data + "\"popedom_username\":\"" + HttpUtility.UrlEncode(popedom_username) + "\",";
            app_level_data = app_level_data + "\"popedom_name\":\"" + HttpUtility.UrlEncode(popedom_name) + "\",";
            app_level_data = app_level_data + "\"zf_username_old\":\"" + HttpUtility.UrlEncode(zf_username) + "\",";
            app_level_data = app_level_data + "\"zf_name_old\":\"" + HttpUtility.UrlEncode(zf_name) + "\",";
            app_level_data = app_level_data + "\"finish_popedom\":\"" + finish_popedom + "\",";
            app_level_data = app_level_data + "\"record_status\":\"" + record_status + "\",";
            app_level_data = app_level_data + "\"pic_src3\":\"" + pic_src3 + "\",";
            app_level_data = app_level_data + "\"pic_src2\":\"" + pic_src2 + "\",";
            app_level_data = app_level_data + "\"pic_src1\":\"" + pic_src1 + "\",";
            app_level_data = app_level_data + "\"kaoqin_info\":\"" + HttpUtility.UrlEncode(kaoqin_info) + "\",";
            app_level_data = app_level_data + "\"record_innerid\":\"" + record_innerid + "\"}";
        }
        // The (x + "CS") != "CS" test skips the trims when no row was found, so an empty result
        // stays empty.
        if ((app_level_data + "CS") != "CS" && Left(app_level_data, 1) == ",")
        {
            app_level_data = Right(app_level_data, app_level_data.Length - 1);
        }
        if ((app_level_data + "CS") != "CS" && Right(app_level_data, 1) == ",")
        {
            app_level_data = Left(app_level_data, app_level_data.Length - 1);
        }

        if ((app_level_data + "CS") != "CS")
        {
            ret_str = app_level_data;
        }

        return ret_str;
    }

    /// <summary>
    /// Returns 1 if the record with record_innerid was written by a user whose position_all_code
    /// starts with either of the caller's codes and has at least one more character, because LIKE
    /// 'code_%' needs one character after the prefix. With a caller code 0102, an author at 010203
    /// counts and an author at 0102 itself does not.
    /// </summary>
    private int get_finish_popedom(string record_innerid)//是否下级或同级用户
    {

        int finish_popedom = 0;
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string str_sql = "";
        // The nested joins link each record's rusername to userinf and then to that user's
        // mis_position row through position_inner_id.
        str_sql = "SELECT CRM_records.rId FROM CRM_records LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_records.rusername = userinf.username where CRM_records.record_innerid='" + SqlText(record_innerid) + "' and (mis_position.position_all_code like '" + SqlText(this.user_position_all_code) + "_%' or mis_position.position_all_code like '" + SqlText(this.user_assist_position_all_code) + "_%')";
        DataSet ds_menu = db.GetDataSet(str_sql, "menuTable");
        DataTable tb_menu = ds_menu.Tables["menuTable"];
        if (tb_menu != null && tb_menu.Rows.Count > 0)
        {
            finish_popedom = 1;
        }

        return finish_popedom;

    }

    /// <summary>
    /// Lists the author's attendance punches for the calendar day of rDate as time－address entries
    /// joined by 、. It returns the fixed no-attendance text when the author or the date is empty or
    /// no punch exists.
    /// </summary>
    private string get_kaoqin_info(string rusername, string rDate)
    {
        string kaoqin_info = "";
        // Falls back to the username itself when no timecard number is stored.
        string timecard_no = get_timecard_no(rusername);

        if ((rusername + "CS") != "CS" && (rDate + "CS") != "CS")
        {
            // Convert.ToDateTime parses with the current culture and throws on text it cannot
            // parse, so rDate must be a readable date.
            DateTime trace_date_time = Convert.ToDateTime(rDate);

            string trace_date = trace_date_time.ToString("yyyy-MM-dd");

            // Reparsing the yyyy-MM-dd text drops the time of day. A trace at 14:20 on day D gives
            // the range from D 00:00 inclusive to D+1 00:00 exclusive, which covers every punch on
            // D.
            DateTime trace_next_date_time = Convert.ToDateTime(trace_date);
            trace_next_date_time = trace_next_date_time.AddDays(1);

            string trace_next_date = trace_next_date_time.ToString("yyyy-MM-dd");
            string str_sql = "";

            str_sql = "select AttendanceTime,address from hr_attendance_time_list where attendance_code='" + SqlText(timecard_no) + "' and AttendanceTime>='" + trace_date + "' and AttendanceTime<'" + trace_next_date + "'";
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            DataSet ds_menu = db.GetDataSet(str_sql, "menuTable");
            DataTable tb_menu = ds_menu.Tables["menuTable"];
            if (tb_menu != null && tb_menu.Rows.Count > 0)
            {
                for (int i = 0; i < tb_menu.Rows.Count; i++)
                {
                    // Each entry is prefixed with 、, so the string starts with one that is cut
                    // below.
                    kaoqin_info = kaoqin_info + "、" + tb_menu.Rows[i]["AttendanceTime"].ToString() + '－' + tb_menu.Rows[i]["address"].ToString();
                }
            }
            else
            {
                kaoqin_info = "无考勤信息";
            }
        }
        else
        {
            kaoqin_info = "无考勤信息";
        }


        // Only one leading and one trailing separator are removed; separators between entries
        // stay.
        if ((kaoqin_info + "CS") != "CS" && Left(kaoqin_info, 1) == "、")
        {
            kaoqin_info = Right(kaoqin_info, kaoqin_info.Length - 1);
        }
        if ((kaoqin_info + "CS") != "CS" && Right(kaoqin_info, 1) == "、")
        {
            kaoqin_info = Left(kaoqin_info, kaoqin_info.Length - 1);
        }


        return kaoqin_info;
    }

    /// <summary>
    /// Returns the first length characters, or empty for an empty input; length must lie between 0
    /// and the string length or Substring throws.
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
    /// Returns the last length characters, or empty for an empty input; the same range rule on
    /// length applies.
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
    /// Doubles each single quote so the value stays inside a quoted SQL string literal; null
    /// becomes empty.
    /// </summary>
    private string SqlText(string param)
    {
        string result = "";

        if (param != null)
        {
            result = param.Replace("'", "''");
        }

        return result;
    }


    /// <summary>
    /// Turns a comma-wrapped username list into display names joined by 、. One leading and one
    /// trailing comma are stripped, then each inner comma becomes ' or username=', so ,a,b, yields
    /// where username='a' or username='b'. Names come back in the order the database returns them,
    /// and unknown usernames are simply absent.
    /// </summary>
    private string get_popedom_name(string username)
    {
        string result = "";
        if ((username + "CS") != "CS" && Left(username, 1) == ",")
        {
            username = Right(username, username.Length - 1);
        }
        if ((username + "CS") != "CS" && Right(username, 1) == ",")
        {
            username = Left(username, username.Length - 1);
        }

        if ((username + "CS") != "CS")
        {
            // Quotes are doubled before the commas are replaced, so the quotes this replacement
            // adds stay as SQL syntax.
            string username_list = SqlText(username).Replace(",", "' or username='");
            string str_sql = "select name from userinf where username='" + username_list + "'";
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            DataSet ds_menu = db.GetDataSet(str_sql, "menuTable");
            DataTable tb_menu = ds_menu.Tables["menuTable"];
            if (tb_menu != null && tb_menu.Rows.Count > 0)
            {
                for (int i = 0; i < tb_menu.Rows.Count; i++)
                {
                    result = result + "、" + tb_menu.Rows[i]["name"].ToString();
                }
            }
        }

        if ((result + "CS") != "CS" && Left(result, 1) == "、")
        {
            result = Right(result, result.Length - 1);
        }
        if ((result + "CS") != "CS" && Right(result, 1) == "、")
        {
            result = Left(result, result.Length - 1);
        }


        return result;
    }


    /// <summary>
    /// Loads the caller's name, department and both position codes; if no row matches, the fields
    /// keep their current values.
    /// </summary>
    private void get_user_info(string username)
    {
        string str_sql = "";
        str_sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataSet ds_menu = db.GetDataSet(str_sql, "menuTable");
        DataTable tb_menu = ds_menu.Tables["menuTable"];
        if (tb_menu != null && tb_menu.Rows.Count > 0)
        {
            this.user_name = tb_menu.Rows[0]["name"].ToString();
            this.user_dept = tb_menu.Rows[0]["userdept"].ToString();
            this.user_position_all_code = tb_menu.Rows[0]["position_all_code"].ToString();
            this.user_assist_position_all_code = tb_menu.Rows[0]["assist_position_all_code"].ToString();
            // An empty code is reset to the fixed initial value; left empty, the pattern code_%
            // would become _% and match every non-empty position code.
            if ((user_assist_position_all_code + "CS") == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            if ((user_position_all_code + "CS") == "CS")
            {
                user_position_all_code = "jalnevik2015";
            }
        }
    }

    /// <summary>
    /// Returns the stored timecard number, or the username when the user is not found or the number
    /// is empty.
    /// </summary>
    private string get_timecard_no(string rusername)
    {
        string timecard_no = rusername;
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string str_sql = "";
        str_sql = "select timecard_no from userinf where username='" + SqlText(rusername) + "'";
        DataSet ds_contact_name = db.GetDataSet(str_sql, "contact_nameTable");
        DataTable tb_contact_name = ds_contact_name.Tables["contact_nameTable"];
        if (tb_contact_name != null && tb_contact_name.Rows.Count > 0)
        {
            timecard_no = tb_contact_name.Rows[0]["timecard_no"].ToString();
        }

        if ((timecard_no + "CS") == "CS")
        {
            timecard_no = rusername;
        }
        return timecard_no;
    }

    /// <summary>
    /// Returns 1 when the caller may see the record by any one of these rules. The caller wrote it,
    /// or appears in popedom_username or zf_username. The client is unprotected (status 0), or
    /// protected with cUsername equal to the caller. The caller or one of their position codes is
    /// in the client's edit or check lists. Or the author's position code extends one of the
    /// caller's codes. Comma lists must be stored with leading and trailing commas for the '%,x,%'
    /// patterns to match.
    /// </summary>
    private int get_client_trace_view_popedom(string rid)
    {
        int popedom = 0;

        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string str_sql = "";
        // The right outer join onto CRM_records keeps records whose client row is missing; for
        // those, only the record-level and position rules can grant access.
        str_sql = "select CRM_records.rid FROM CRM_client RIGHT OUTER JOIN CRM_records ON CRM_client.c_flow_id = CRM_records.client_flow_id LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_records.rusername = userinf.username where CRM_records.rid='" + SqlText(rid) + "' and (CRM_records.rusername='" + SqlText(this.user_username) + "' or (CRM_records.popedom_username like '%," + SqlText(this.user_username) + ",%') or (CRM_records.zf_username like '%," + SqlText(this.user_username) + ",%') or (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + SqlText(this.user_username) + "') or CRM_client.edit_username like '%," + SqlText(this.user_username) + ",%' or CRM_client.edit_position_code like '%," + SqlText(this.user_position_all_code) + ",%' or CRM_client.edit_position_code like '%," + SqlText(this.user_assist_position_all_code) + ",%' or CRM_client.check_username like '%," + SqlText(this.user_username) + ",%' or CRM_client.check_position_code like '%," + SqlText(this.user_position_all_code) + ",%' or CRM_client.check_position_code like '%," + SqlText(this.user_assist_position_all_code) + ",%' or mis_position.position_all_code like '" + SqlText(this.user_position_all_code) + "_%' or mis_position.position_all_code like '" + SqlText(this.user_assist_position_all_code) + "_%'))";

        DataSet ds_client = db.GetDataSet(str_sql, "menuTable");
        DataTable tb_client = ds_client.Tables["menuTable"];
        if (tb_client.Rows.Count > 0)
        {
            popedom = 1;
        }

        return popedom;
    }
    
}
