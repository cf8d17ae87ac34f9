/*
 * Answers a callback request with department and staff online information, written as hand-built
 * JSON text. Page_Load requires five non-empty request values, checks the username, phone_sn and
 * page_sn triple through CheckAppPagesn, and stamps the caller's app online time. It then
 * dispatches on get_inf: "up" describes the given department, and "down" lists its next-level
 * child departments plus the staff filed directly under it. The data helpers each create a DbConn
 * and run a query built by string concatenation, with text values passed through sql_str or
 * sql_like_str first. Online state combines a minute window read from a settings row with same-day
 * app activity, and hidden users are filtered against the caller's position rank.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DbConnNameSpace;
using AllAroundinfoNameSpace ;

using CheckAppPagesnNamespace;
public partial class MIS_app_callback_chat_dept_online_user_count : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];	   
        string phone_sn = Request["phone_sn"];	   
        string page_sn = Request["page_sn"];	   		
        string dept_all_code = Request["dept_all_code"];	   
        string get_inf = Request["get_inf"];	   
        int info_flag = 0;
        // Appending "" turns a null request value into an empty string, so a missing parameter and
        // a blank one both fail this check.
        if (username + "" == "" || phone_sn + "" == "" || page_sn + "" == "" || get_inf + "" == "" || dept_all_code + "" == "")
        {
            Response.Write("info_error");
            info_flag = 1;
            // Response.End stops the response here; info_flag also gates the later blocks, so no
            // further output or database work follows an error.
            Response.End() ;
        }
        if (info_flag == 0) 
        {    
            CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesnClass = new CheckAppPagesnNamespace.CheckAppPagesn();  
            // Only a return value of 1 lets the request continue; any other value answers
            // "check_error".
            int flag = CheckAppPagesnClass.check_pagesn(username, phone_sn, page_sn);
        
            if (flag != 1)
            {
                Response.Write( "check_error");
                info_flag = 1 ;
                Response.End() ;
            }
        }
        if (info_flag == 0)
        {	
            // The stamp is written before either branch runs, so in the queries below the caller's
            // own row already counts as seen by the app today.
            online_time(username);	
	       
            // Both comparisons are exact and case-sensitive. Any other get_inf value leaves the
            // body empty, although the online stamp has already been written.
            if(get_inf == "down")
            {
                get_dwon(dept_all_code,username);
            }			
            if(get_inf == "up")
            {
                get_up(dept_all_code, username);
            }			
		
        }	   	   
    }
    ///<summary>
    ///返回指定部门信息
    ///</summary>
    private void get_up(string dept_all_code, string username)
    {
        string strResult = "";

        DbConn MyConn = new DbConn();
        string show_dept_all_code = get_dept_short_name(dept_all_code);
        int total_users = get_dept_total_users(dept_all_code);	
        int online_user_number = get_dept_online_user_number(dept_all_code, username);			   
        int this_dept_level = get_dept_level(dept_all_code);
          
        // The code is echoed raw and only the short name is URL-encoded. Numbers are quoted,
        // giving for example
        // {"dept_all_code":"01","dept_short_name":"...","dept_total_users":"12","dept_online_user_number":"3","dept_level":"1"}.
        strResult = strResult + "{\"dept_all_code\":\"" + dept_all_code + "\",";
        strResult = strResult + "\"dept_short_name\":\"" + HttpUtility.UrlEncode(show_dept_all_code) + "\",";	
        strResult = strResult + "\"dept_total_users\":\"" + total_users + "\",";	
        strResult = strResult + "\"dept_online_user_number\":\"" + online_user_number + "\",";	
        strResult = strResult + "\"dept_level\":\"" + this_dept_level + "\"}";	
		   
        Response.Write(strResult);
    }
    ///<summary>
    ///下一级部门
    ///</summary>
    private void get_dwon(string dept_all_code, string username)
    {
        DbConn MyConn = new DbConn();
        string dept_inf = "";
        int this_dept_level = get_dept_level(dept_all_code);
        string sqlstr;
        // Children are rows one level deeper whose code starts with the escaped parent code
        // followed by at least one more character. The appended _% stays a wildcard. For example,
        // parent "01" at level 1 matches level-2 codes such as "0101", and the rows come back in
        // code order.
        sqlstr = "SELECT dept_all_code,dept_level,dept_short_name FROM dept WHERE dept_level=" + (this_dept_level + 1) + " and (dept_all_code like '" + sql_like_str(dept_all_code) + "_%') and label<7 ORDER BY dept_all_code ASC";
        DataSet ds = MyConn.GetDataSet(sqlstr, "user_infTable");
        DataTable dt = ds.Tables["user_infTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string show_dept_all_code = dt.Rows[i]["dept_all_code"].ToString();
                dept_inf = dept_inf + "{\"dept_all_code_i\":\"" + show_dept_all_code + "\",";
                string show_dept_level = dt.Rows[i]["dept_level"].ToString();
                // A child row with a NULL level is reported as level "2".
                if (show_dept_level + "" == "")
                {
                    show_dept_level = "2";
                }
                dept_inf = dept_inf + "\"dept_level_i\":\"" + show_dept_level + "\",";
                string show_dept_short_name = dt.Rows[i]["dept_short_name"].ToString();
                dept_inf = dept_inf + "\"dept_short_name_i\":\"" + HttpUtility.UrlEncode(show_dept_short_name) + "\",";
                int total_users = get_dept_total_users(show_dept_all_code);	
                dept_inf = dept_inf + "\"dept_total_users_i\":\"" + total_users + "\",";
                int online_user_number = get_dept_online_user_number(show_dept_all_code, username);

                // Every object ends with a comma, so the list always carries one trailing comma
                // that must be removed below.
                dept_inf = dept_inf + "\"dept_online_user_number_i\":\"" + online_user_number + "\"},";	   

            }
        }
        if (dept_inf + "" != "" && Left(dept_inf, 1) == ",")
        {
            dept_inf = Right(dept_inf, dept_inf.Length - 1);
        }
        // Dropping the final comma keeps the array valid JSON. When there are no children the text
        // stays empty and the array is written as [].
        if (dept_inf + "" != "" && Right(dept_inf, 1) == ",")
        {
            dept_inf = Left(dept_inf, dept_inf.Length - 1);
        }

        // Staff are listed only for the requested department itself. Child departments contribute
        // only their counts.
        string employment_show = get_employment(dept_all_code, username);

        string return_info = "";
        return_info = "{\"next_dept_inf\":[" + dept_inf + "],\"employment_show\":[" + employment_show + "]}";	
        Response.Write( return_info );
    }
    
    
    ///<summary>
    ///获得指定部门职员总数
    ///</summary>
    private int get_dept_total_users(string dept_all_code)
    {
        int result = 0;

        AllAroundinfo MyAllAroundinfo = new AllAroundinfo();
        DbConn MyConn = new DbConn();
        string sqlstr;
        // The prefix match with % includes every sub-department. Users with no matching dept row
        // are dropped despite the RIGHT OUTER JOIN, because the WHERE tests on dept columns fail
        // for NULL.
        sqlstr = "SELECT COUNT(userinf.ID) AS total_users FROM dept RIGHT OUTER JOIN userinf ON dept.inner_id = userinf.dept_inner_id WHERE (dept.label<7) and dept.dept_all_code like '" + sql_like_str(dept_all_code) + "%' and userinf.forbid='no'";	   
        DataSet ds = MyConn.GetDataSet(sqlstr, "user_infTable");
        DataTable dt = ds.Tables["user_infTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            result = Convert.ToInt32( dt.Rows[0]["total_users"].ToString() ) ;		   
        }
        return result;
    }
    ///<summary>
    ///获得指定部门当前在线人数
    ///</summary>
    private int get_dept_online_user_number(string dept_all_code, string username)
    {
        int result = 0;
	   
        AllAroundinfo MyAllAroundinfo = new AllAroundinfo();
        // The window comes from get_info_content_0 and is in minutes.
        int app_oabusyuser_online = get_info_content_0();//分钟
        // This value is concatenated into the SQL as a number. An empty setting is taken as 3,
        // the same cutoff that get_employment uses.
        string oabusyuser_pri = MyAllAroundinfo.Get_allaroundinfo(100074, 2);
        if (oabusyuser_pri + "" == "")
        {
            oabusyuser_pri = "3";
        }
        int cs_my_pri = get_oabusyuser_pri(username);
   
        DbConn MyConn = new DbConn();
        string sqlstr;
        // A user counts as online if online_time is at most the window old (window 3 gives "< 4",
        // so minutes 0 to 3 pass) or if app_online_time falls on today's calendar date. Hidden
        // users are counted only when their rank exceeds the setting or is at least the caller's.
        // For example, with setting 3 and caller 5, a hidden rank 4 counts and a hidden rank 2
        // does not.
        sqlstr = "select count(username) as online_user_number FROM userinf INNER JOIN dept ON (userinf.userdept = dept.dept) INNER JOIN userlevel ON (userinf.userlevel = userlevel.userlevel) WHERE (dept.label < 7) and (dept.dept_all_code like '" + sql_like_str(dept_all_code) + "%') and (datediff(n,online_time,getdate())<" + (app_oabusyuser_online + 1) + " or datediff(d,app_online_time,getdate())=0) and (userinf.hide_login='n' or (userinf.hide_login='y' and ((userlevel.pri-(" + oabusyuser_pri + "))>0 or (userlevel.pri-(" + cs_my_pri + "))>=0)))";	   
        DataSet ds = MyConn.GetDataSet(sqlstr, "user_infTable");
        DataTable dt = ds.Tables["user_infTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            result = Convert.ToInt32( dt.Rows[0]["online_user_number"].ToString() ) ;		   
        }
        return result;
    }
    ///<summary>
    ///获得指定部门职员列表
    ///</summary>
    private string get_employment(string dept_all_code, string username)
    {
        string result = "";
        int app_oabusyuser_online = get_info_content_0();//分钟
	   
        AllAroundinfo MyAllAroundinfo = new AllAroundinfo();
        int oabusyuser_online = 3;
        string oabusyuser_online_inf = MyAllAroundinfo.Get_allaroundinfo(100074, 2) ;
        if (oabusyuser_online_inf  + "" != "")
        {
            oabusyuser_online = Convert.ToInt32( oabusyuser_online_inf );
        }
	   
        int cs_my_pri = get_oabusyuser_pri(username);
        int this_dept_level = get_dept_level(dept_all_code);
	   
        DbConn MyConn = new DbConn();
        string sqlstr;
	   
        string user_inf = "(SELECT dept.deptcode, userinf.name, userinf.ID,userinf.inner_id, userinf.username, userinf.userdept, userinf.user_pic, userinf.online_time, userinf.forbid, userinf.class_name, userinf.user_status, dept.dept_all_code, userinf.post_name, mis_position_main.pri, mis_position_main.userlevel, dept.label, userinf.hide_login, userinf.pc_online_time, userinf.app_online_time FROM userinf LEFT OUTER JOIN mis_position AS mis_position_main ON userinf.position_inner_id = mis_position_main.inner_id LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id) cs_userinf_view";
        // Here the department match is exact, so staff in sub-departments are excluded. Disabled
        // users are skipped, and rows sort by rank, then username.
        sqlstr = "select username, name,inner_id, userdept, online_time, pc_online_time, app_online_time, user_status, pri, hide_login, userlevel, dept_all_code from " + user_inf + " where dept_all_code='" + sql_str(dept_all_code) + "' and forbid='no' order by pri,username ASC";
        string show_info = "";
        DataSet ds = MyConn.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string user_name = dt.Rows[i]["name"].ToString();
                string user_username = dt.Rows[i]["username"].ToString();
                string user_inner_id = dt.Rows[i]["inner_id"].ToString();
	   
                string hide_login = dt.Rows[i]["hide_login"].ToString();	   
                string pri = dt.Rows[i]["pri"].ToString();
                // A user with no position rank is treated as rank 12.
                if (pri + "" == "")
                {
                    pri = "12";
                }
                int pri_num = Convert.ToInt32( pri );		   
                string online_time = dt.Rows[i]["online_time"].ToString();
                // A missing time is replaced with the date 30 days back, which pushes the elapsed
                // minutes far past any window so the user reads as offline. The same substitution
                // follows for the PC and app times.
                if (online_time + "" == "")
                {
                    DateTime dt_now_time = DateTime.Now;
                    DateTime dtEnd = dt_now_time.AddDays(-30);
                    online_time = dtEnd.ToString("yyyy-MM-dd");
                }	   
                TimeSpan ts = DateTime.Now - Convert.ToDateTime( online_time ) ;
                double Minutes = Math.Floor( ts.TotalMinutes ) ;
                                
                string pc_online_time = dt.Rows[i]["pc_online_time"].ToString();
                if (pc_online_time + "" == "")
                {
                    DateTime dt_now_time = DateTime.Now;
                    DateTime dtEnd = dt_now_time.AddDays(-30);
                    pc_online_time = dtEnd.ToString("yyyy-MM-dd");
                }
                TimeSpan ts_pc = DateTime.Now - Convert.ToDateTime( pc_online_time );
                double Minutes_pc = Math.Floor( ts_pc.TotalMinutes );
                           
                string app_online_time = dt.Rows[i]["app_online_time"].ToString();
                if (app_online_time + "" == "")
                {
                    DateTime dt_now_time = DateTime.Now;
                    DateTime dtEnd = dt_now_time.AddDays(-30);
                    app_online_time = dtEnd.ToString("yyyy-MM-dd");
                }
                else
                {
                    DateTime online_dt = Convert.ToDateTime( app_online_time );
                    // The app time is cut to its date, so Days_app counts calendar days. For
                    // example, last seen yesterday 23:00 with now 09:00 gives midnight yesterday,
                    // 33 hours, and Days_app 1; today gives 0.
                    app_online_time = online_dt.ToString("yyyy-MM-dd");
                }
                TimeSpan ts_app = DateTime.Now - Convert.ToDateTime( app_online_time );
                double Days_app = Math.Floor( ts_app.TotalDays );
		   
                int offline_flag = 0;
                string show_pic = "offline.gif";
                string json_online_pic = "0";
                string show_user_status = "<font color=gray>（离线）</font>";
                // A user is forced offline when the online stamp is older than the window and the
                // app was not used today. A hidden user is also forced offline when their rank is
                // at most the setting and the caller's rank is strictly greater. For example, with
                // setting 3, a hidden rank 2 is offline to a rank-5 caller but not to a rank-2
                // caller.
                if ((((Minutes - app_oabusyuser_online) > 0 && Days_app > 0)) || (oabusyuser_online - pri_num >= 0 && hide_login == "y" && cs_my_pri - pri_num > 0))
                {
                    show_pic = "offline.gif";
                    json_online_pic = "0";
                    show_user_status = "<font color=gray>（离线）</font>";
                    offline_flag = 1;
                }
                if (offline_flag == 0)
                {
                    show_user_status = dt.Rows[i]["user_status"].ToString();	   
                    // Otherwise the stored status picks the icon: the online and offline texts map
                    // to online.gif, the three busy texts map to online_busy.gif, and anything
                    // else, including empty, maps to online_leave.gif. All of these set
                    // json_online_pic to "1".
                    if (show_user_status == "在线" || show_user_status == "离线")
                    {
                        show_pic = "online.gif";
                        json_online_pic = "1";
                    }
                    else if (show_user_status == "忙碌" || show_user_status == "接听电话" || show_user_status == "开会中")	   
                    {
                        show_pic = "online_busy.gif";
                        json_online_pic = "1";
                    }
                    else
                    {
                        show_pic = "online_leave.gif";
                        json_online_pic = "1";
                    }	   	   
                    show_user_status = "（" + show_user_status + "）";	
                    // This is the complement of the forced-offline hidden case. When the caller's
                    // rank is not greater, the hidden user is shown with an invisible-online label
                    // instead.
                    if (oabusyuser_online - pri_num >= 0 && hide_login == "y" && cs_my_pri - pri_num <= 0)
                    {
                        show_user_status = "（<font color=gray>隐身</font>在线）";
                    }		   
                }
                // Any status still containing the offline text, whether forced above or stored as
                // the user's own status, ends as offline here.
                if (show_user_status.IndexOf("离线") > -1)
                {
                    show_pic = "offline.gif";
                    json_online_pic = "0";
                    show_user_status = "<font color=gray>（离线）</font>";
                    offline_flag = 1;
                }
                // App activity on the current calendar day overrides every offline outcome above,
                // including the hidden-user rule, and shows the user online.
                if ((show_user_status.IndexOf("离线") > -1) && (Days_app - 0 == 0))
                {
                    show_pic = "online.gif";
                    json_online_pic = "1";
                    show_user_status = "（在线）";
                    offline_flag = 0;
                }
                string json_pc_ico = "0";
                string json_app_ico = "0";
                if (show_pic != "0")
                {
                    // The PC icon lights when the PC stamp is within the same minute window as the
                    // online check.
                    if (Minutes_pc - app_oabusyuser_online <= 0)
                    {
                        json_pc_ico = "1";
                    }
                    // App icon values: "2" when last app use is within the last three calendar
                    // days (Days_app 0 to 3), "0" from day 4 on. The next test upgrades today to
                    // "1". For example, Days_app 2 gives "2" and Days_app 5 gives "0".
                    if (Days_app - 0 < 4)
                    {
                        json_app_ico = "2";
                    }
                    if (Days_app - 0 ==0)
                    {
                        json_app_ico = "1";
                    }

                }

                // Each entry repeats the level of the requested department, not the user's own.
                // Only the name is URL-encoded.
                show_info = show_info + "{\"dept_level_i\":\"" + this_dept_level + "\",";
                show_info = show_info + "\"name_i\":\"" + HttpUtility.UrlEncode(user_name) + "\",";
                show_info = show_info + "\"username_i\":\"" + user_username + "\",";
                show_info = show_info + "\"inner_id_i\":\"" + user_inner_id + "\",";
                show_info = show_info + "\"json_online_pic_i\":\"" + json_online_pic + "\",";
                show_info = show_info + "\"json_pc_ico_i\":\"" + json_pc_ico + "\",";
                show_info = show_info + "\"json_app_ico_i\":\"" + json_app_ico + "\"},";

            }
        }
        if (show_info + "" != "" && Left(show_info, 1) == ",")
        {
            show_info = Right(show_info, show_info.Length - 1);
        }
        if (show_info + "" != "" && Right(show_info, 1) == ",")
        {
            show_info = Left(show_info, show_info.Length - 1);
        }

        // An empty list returns "", which the caller writes as [].
        if (show_info + "" != "")
        {
            result = show_info;
        }
        return result;
    }
    ///<summary>
    ///获得用户职位等级
    ///</summary>
    private int get_oabusyuser_pri(string username)
    {
        // The rank defaults to 12 for an unknown user. A user with no position row gives NULL pri,
        // which also keeps the default of 12.
        int result = 12 ;
        DbConn MyConn = new DbConn();
        string sqlstr;
        // The username match is exact and, after quote doubling, is embedded as a literal. If
        // several rows match, the first row's rank is used.
        sqlstr = "SELECT mis_position.pri FROM userinf LEFT OUTER JOIN  mis_position ON userinf.position_inner_id = mis_position.inner_id where userinf.username='" + sql_str(username) + "'";
        DataSet ds = MyConn.GetDataSet(sqlstr, "infoTable");
        DataTable dt = ds.Tables["infoTable"];
        if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["pri"].ToString() != "")
        {
            result = Convert.ToInt32(dt.Rows[0]["pri"].ToString());		   
        }
        return result;
    }
    ///<summary>
    ///返回部门等级
    ///</summary>
    private int get_dept_level(string dept_all_code)
    {
        // The level defaults to 1 for an unknown department code or a NULL level, so get_dwon then
        // looks for level 2 children.
        int result = 1 ;
        DbConn MyConn = new DbConn();
        string sqlstr;
        // The level lookup uses an exact code match, unlike the prefix LIKE used by the count
        // queries.
        sqlstr = "SELECT dept_level FROM dept WHERE dept_all_code='" + sql_str(dept_all_code) + "'";
        DataSet ds = MyConn.GetDataSet(sqlstr, "infoTable");
        DataTable dt = ds.Tables["infoTable"];
        if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["dept_level"].ToString() != "")
        {
            result = Convert.ToInt32(dt.Rows[0]["dept_level"].ToString());		   
        }
        return result;
    }
    ///<summary>
    ///返回在线判定分钟数
    ///</summary>
    private int get_info_content_0()
    {
        int result = 3 ;
        DbConn MyConn = new DbConn();
        string sqlstr;
        sqlstr = "SELECT info_content_0 FROM all_around_information WHERE interid=100087";

        DataSet ds = MyConn.GetDataSet(sqlstr, "infoTable");
        DataTable dt = ds.Tables["infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // The default of 3 applies only when the settings row is missing. An empty or
            // non-numeric info_content_0 makes Convert.ToInt32 throw a FormatException.
            result = Convert.ToInt32(dt.Rows[0]["info_content_0"].ToString());		   
        }
        return result;		
    }
    ///<summary>
    ///获得部门名称
    ///</summary>
    private string get_dept_short_name(string dept_all_code)
    {
        string result = "";
        DbConn MyConn = new DbConn();
        string sqlstr;
        sqlstr = "SELECT dept_short_name FROM dept WHERE dept_all_code='" + sql_str(dept_all_code) + "'";
        DataSet ds = MyConn.GetDataSet(sqlstr, "infoTable");
        DataTable dt = ds.Tables["infoTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // An unknown code yields "", which get_up writes as an empty short name.
            result = dt.Rows[0]["dept_short_name"].ToString();		   
        }
        return result;		
    }		
    private void online_time(string username)
    {
        DbConn MyRentarixConn = new DbConn();	   	   
        // Both updates run in one batch: userinf.app_online_time and userinf_app.app_apply_time
        // are set to the current server time for the caller.
        string condition = "update userinf set app_online_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + sql_str(username) + "';update userinf_app set app_apply_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + sql_str(username) + "';";
		   
        MyRentarixConn.ExecSQL(condition);
    }
    ///<summary>
    ///转义SQL字符串
    ///</summary>
    private string sql_str(string param)
    {
        string result = "";
        if (param != null)
        {
            // Doubling each single quote keeps the value inside its quoted SQL literal, so O'Neil
            // becomes O''Neil. A null value becomes an empty string.
            result = param.Replace("'", "''");
        }
        return result;
    }
    ///<summary>
    ///转义LIKE模式字符串
    ///</summary>
    private string sql_like_str(string param)
    {
        // After quote doubling, each LIKE metacharacter is wrapped in brackets so it matches
        // literally. "[" must be replaced first, or the brackets added for % and _ would be
        // escaped a second time. For example, "01_A" becomes "01[_]A".
        return sql_str(param).Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
    }
    ///<summary>
    ///返回左边字符串
    ///</summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Returns the first length characters, or "" for an empty input. Callers pass Length -
            // 1 to drop the final character. A length greater than the string's length makes
            // Substring throw.
            result = param.Substring(0, length);
        }
        return result;
    }
    ///<summary>
    ///返回右边字符串
    ///</summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Returns the last length characters, or "" for an empty input. With Length - 1 it
            // drops the first character.
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
