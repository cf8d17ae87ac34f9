/*
 * Serves a mobile-app callback that returns one attendance record for a user as a JSON array
 * string. Page_Load requires username, phone_sn and page_sn, has CheckAppPagesn validate them,
 * optionally maps the username through a mac lookup, and then calls get_area_list. That method
 * first purges attendance values and images older than a configured number of days. It then
 * resolves the user's attendance code with get_user_info, which also fills user_name, loads the
 * newest or the requested record, gathers photos taken within five minutes of it, and builds the
 * JSON by hand. The purge runs on every request, before the read.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_get_last_kaoqin : System.Web.UI.Page
{
    /// <summary>
    /// Taken from the "id" request value. When it is non-empty, get_area_list fetches that record
    /// instead of the latest one, still limited to the user's attendance code.
    /// </summary>
    protected string kaoqinlog_id = "";
    /// <summary>
    /// Filled from the Host header only when a record is found, and used to turn stored image paths
    /// into absolute http URLs.
    /// </summary>
    protected string park_url = "";
    /// <summary>
    /// Written by get_user_info as a side effect, so that call must run before the JSON is built or
    /// the name field stays empty.
    /// </summary>
    protected string user_name = "";




    protected void Page_Load(object sender, EventArgs e)
    {
        //1、从界面获取相关参数
        string path_check = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        kaoqinlog_id = Request["id"];   //考勤日志记录

        //2、参数安全性
        if (path_check + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            //没有提交参数，直接跳线返回
            Response.Write("info_error");
            return;
        }
        else
        {
            //3、检查客户端设备特征码
            CheckAppPagesnNamespace.CheckAppPagesn pagesn_obj = new CheckAppPagesnNamespace.CheckAppPagesn();

            // Validation uses the username as submitted, before any wx_aliyun mapping, and only a
            // return value of 1 passes.
            int iCheck=pagesn_obj.check_pagesn(path_check, phone_sn, page_sn);
            if(iCheck==1)
            {
                //检查通过，转到下面
            }
            else
            {
                Response.Write("check_error");
                return;
            }
        }
        //4、如果阿里云微信，需要转化ID
        if(Request["wx_aliyun"]+"CS"=="1CS"){
            path_check = get_username(path_check);
        }

        //5、主程序（业主版调用的模块）
        string ret_str = get_area_list(path_check);

        // get_area_list returns either one object or an empty string, so the client receives
        // "[{...}]" or "[]".
        Response.Write("[" + ret_str + "]");
        
    }


    /*
    获取最近一次考勤记录
    */
    private string get_area_list(string user_username)
    {
        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        string ret_str = "";
        string page_sn = "";

        
        string mysql = "";
        string Json = "";

        //先删除考勤表数据
        //读取系统的设置的保留天数
        string n100596 = "365";
        // Only admin's setting is read. When the row is missing, the value is empty, or it fails
        // Common.IsNumeric, retention stays at 365 days.
        DataTable dtN100596 = db_conn.GetDataSet("select N_value from all_personal_value where info_code='N100596' and username='admin'", "dtN100596").Tables["dtN100596"];
        
        if (dtN100596 != null && dtN100596.Rows.Count > 0)
        {
            n100596 = dtN100596.Rows[0]["N_value"].ToString();
            if(n100596+"CS"=="CS"){
                n100596 = "365";
            }
            if (!Common.IsNumeric(n100596))
            {
                n100596 = "365";
            }
        }
        string mintime = "2010-01-01";
        DateTime now_time = DateTime.Now;
        // Prefixing "-" turns the retention into a negative offset, so with 365 the cutoff is the
        // current time minus 365 days.
        DateTime the_time = now_time.AddDays(Convert.ToDouble("-" + n100596));
        string maxtime =the_time.ToString("yyyy-MM-dd HH:mm:ss");
        // Each statement removes at most 10000 rows whose input_time falls on a day from
        // 2010-01-01 through the cutoff day inclusive, because datediff counts day boundaries.
        // Larger backlogs shrink over successive requests.
        mysql = "delete top (10000) from all_personal_value where info_code='T100518' and datediff(day,'" + mintime + "',input_time)>=0 and datediff(day,input_time,'" + maxtime + "')>=0;";
        mysql += "delete top (10000) from hr_attendance_kqimg where datediff(day,'" + mintime + "',input_time)>=0 and datediff(day,input_time,'" + maxtime + "')>=0;";

        db_conn.ExecSQL(mysql);

        string user_info = get_user_info(user_username);
        if (user_info + "CS" != "CS")
        {

            //OA系统版本
            string oaversion = GetOaVersion();
            string n100580 = GetN100580();

            string address = "无记录";
            string attendancetime = "无记录";
            string wd = "";
            string jd = "";
            string coordsType = "";
            string type = "";
            string ImgList = "";
            // Without an id, the newest row by AttendanceTime is taken, still filtered by
            // attendance code.
            mysql = "select top 1 inputor,AttendanceTime,address,latitude,longitude,coordsType,type from hr_attendance_time_list where attendance_code='" + SqlSafe(user_info) + "' order by AttendanceTime desc";
            if (kaoqinlog_id + "CS" != "CS")
            {
                mysql = "select inputor,AttendanceTime,address,latitude,longitude,coordsType,type from hr_attendance_time_list where id='" + SqlSafe(kaoqinlog_id) + "' and attendance_code='" + SqlSafe(user_info) + "'";
            }
            DataSet kaoqinDs = db_conn.GetDataSet(mysql, "kaoqinTable");
            DataTable kaoqinTable = kaoqinDs.Tables["kaoqinTable"];

            if (kaoqinTable != null && kaoqinTable.Rows.Count > 0)
            {
                address = kaoqinTable.Rows[0]["address"].ToString();
                attendancetime = kaoqinTable.Rows[0]["AttendanceTime"].ToString();
                wd = kaoqinTable.Rows[0]["latitude"].ToString();
                jd = kaoqinTable.Rows[0]["longitude"].ToString();
                coordsType = kaoqinTable.Rows[0]["coordsType"].ToString();
                type = kaoqinTable.Rows[0]["type"].ToString();
                park_url = Request.ServerVariables["http_host"];
                // An empty address is replaced by a label chosen by type. Types "1" and "0" each
                // get their own text, and any other type keeps the empty string.
                if (address + "CS" == "CS" && type + "CS" == "1CS")
                {
                    address = "无考勤地址";
                }
                if (address + "CS" == "CS" && type + "CS" == "0CS")
                {
                    address = "单位内考勤";
                }
                // Matches photos by the record's inputor with D_value strictly inside plus or
                // minus five minutes. For example, an 08:30:00 punch matches times between
                // 08:25:00 and 08:35:00, exclusive. attendancetime must parse as a date at this
                // point.
                string sqlImg = "select T_value from hr_attendance_kqimg where D_value>'" + Convert.ToDateTime(attendancetime).AddMinutes(-5).ToString("yyyy-MM-dd HH:mm:ss") + "' and D_value<'" + Convert.ToDateTime(attendancetime).AddMinutes(5).ToString("yyyy-MM-dd HH:mm:ss") + "' and username='" + SqlSafe(kaoqinTable.Rows[0]["inputor"].ToString()) + "'";
                DataTable ImageTable = db_conn.GetDataSet(sqlImg, "dt1").Tables["dt1"];
                if (ImageTable != null && ImageTable.Rows.Count > 0)
                {
                    for (int r2 = 0; r2 < ImageTable.Rows.Count; r2++)
                    {
                        ImgList = ImgList + ",http://" + park_url + ImageTable.Rows[r2]["T_value"].ToString();
                    }
                    ImgList = ImgList.Trim(',');
                }

            }

            // page_sn is still empty here, so the object starts with "{". The first five values
            // are URL-encoded, while the rest are inserted as they are.
            Json = page_sn + "{\"address\":\"" + HttpUtility.UrlEncode(address) + "\",";                      //地址    
            Json = Json + "\"attendancetime\":\"" + HttpUtility.UrlEncode(attendancetime) + "\",";            //时间
            Json = Json + "\"wd\":\"" + HttpUtility.UrlEncode(wd) + "\",";                                    //纬度
            Json = Json + "\"jd\":\"" + HttpUtility.UrlEncode(jd) + "\",";                                    //经度
            Json = Json + "\"coordsType\":\"" + HttpUtility.UrlEncode(coordsType) + "\",";                    //坐标系
            Json = Json + "\"imglist\":\"" + ImgList + "\",";                                                //图片列表
            Json = Json + "\"oaversion\":\"" + oaversion + "\",";                                            //oa版本

            Json = Json + "\"N100580\":\"" + n100580 + "\",";                                            //N100580（代理OA版本）
            // The object ends in "}," and the trailing comma is removed below.
            Json = Json + "\"user_name\":\"" + user_name + "\"},";                                                     //姓名
            page_sn = Json;
        }

        //去掉首部,和结尾部的,
        if (page_sn + "CS" != "CS" && Left(page_sn, 1) == ",")
        {
            page_sn = Right(page_sn, page_sn.Length - 1);
        }
        if (page_sn + "CS" != "CS" && Right(page_sn, 1) == ",")
        {
            page_sn = Left(page_sn, page_sn.Length - 1);
        }



        if (page_sn + "CS" != "CS")
        {
            ret_str = page_sn;
        }
        return ret_str;
    }



    //根据RFID获取对应的员工账号
    private string get_username(string ID_Card)
    {
        string username = "";
        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        string sqlstr = "";
        //如果不是业主，就直接查员工的卡号
        sqlstr = "SELECT username FROM user_login_mac_table WHERE mac = '" + SqlSafe(ID_Card) + "'";
        DataSet ds = db_conn.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            username = dt.Rows[0]["username"].ToString();
            if (username + "CS" == "CS")
            {
                username = ID_Card;
            }
        }
        return username;
    }

    //根据系统账号获取对应的考勤编号
    private string get_user_info(string username)
    {
        // Falls back to the username when no userinf row exists or timecard_no is empty.
        string attendance_code = username;
        string strSql = "select timecard_no,name from userinf where username='" + SqlSafe(username) + "'";

        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        DataSet ds = db_conn.GetDataSet(strSql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            attendance_code = dt.Rows[0]["timecard_no"].ToString();
            if (attendance_code + "CS" == "CS")
            {
                attendance_code = username;
            }
        }
        return attendance_code;
    }

    //SQL字符串转义
    private static string SqlSafe(string value)
    {
        // Doubles single quotes so values stay inside quoted SQL literals; for example, O'Neil
        // becomes O''Neil, and null becomes "".
        return value == null ? "" : value.Replace("'", "''");
    }

    //左截取字符串
    private string Left(string param, int length)//param为目标字符串，length为左截取长度
    {
        string result = "";
        if (param.Length > 0)
        {
            // Substring throws if length exceeds param.Length, while empty input returns "".
            result = param.Substring(0, length);
        }
        return result;
    }
    //右截取字符串
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters, so Right(s, s.Length - 1) drops the first
            // character.
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    /******************查询系统版本************************/
    /*
     * 获取OA系统版本的方法
     * 
     */
    private string GetOaVersion()
    {
        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        DataTable dtOAVersion = db_conn.GetDataSet("select top 1 jalnevik_version from company_inf", "dt").Tables["dt"];
        if (dtOAVersion != null && dtOAVersion.Rows.Count > 0)
        {
            // Only the first row of company_inf is used, and with no row a fixed default string is
            // returned.
            return dtOAVersion.Rows[0]["jalnevik_version"].ToString();
        }
        else
        {
            return "V2101010";
        }
    }

    /*
     * 获取N100580（系统代理信息）
     * 
     */
    private string GetN100580()
    {
        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        //查询N100580的值
        DataTable dtn100580 = db_conn.GetDataSet("select N_value from all_personal_value where info_code='N100580'", "dt").Tables["dt"];
        if (dtn100580 != null && dtn100580.Rows.Count > 0)
        {
            return dtn100580.Rows[0]["N_value"].ToString();
        }
        else
        {
            return "0";
        }
    }


}
