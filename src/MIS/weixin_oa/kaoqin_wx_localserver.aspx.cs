/*
 * Shows a logged-in WeChat user the time and address of their latest attendance record. Page_Load
 * reads the query parameters and stops if open_id is missing. It then checks the session through
 * checkCookie, and only if that passes does it look up the record. get_user_info maps the OA
 * username to an attendance code, and getLastKaoqinLocal uses that code to fill the protected
 * fields the markup reads.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_weixin_oa_kaoqin_wx_localserver : System.Web.UI.Page
{
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

	/// <summary>
	/// These page fields start as empty strings, so the markup renders blanks whenever a step below
	/// leaves one unset.
	/// </summary>
	protected string id="";
    protected string client_server_url="";
	protected string openid = "";
    protected string oa_username = "";
    protected string company_all_name = "";
    protected string lastAddress = "";
    protected string lastKaoqinTime = "";
    protected string nowLoginThirdPlatform = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        id = Common.FilterWord(Request["id"] ?? "");
        openid = Common.FilterWord(Request["open_id"] ?? "");
        // Appending "CS" turns both null and "" into "CS", so this one comparison catches a
        // missing or empty open_id.
        if (openid + "CS" == "CS")
        {
            Common.HtmEnd("参数丢失，请重新登录");
        }
        nowLoginThirdPlatform = Common.GetCookie("nowLoginThirdPlatform");
        // When checkCookie returns 0 it has already written the redirect script, so the page ends
        // here without querying attendance.
        if (checkCookie() == 0)
        {
            Response.End();
            return;
        }       
        getLastKaoqinLocal();
    }

    private int checkCookie()
    {
        int r = 1;
        // Any non-zero result from wx_GetUserEfficacy is treated as an expired login.
        int check2 = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        oa_username = Common.GetCookie("oabusyusername");
        string reloginIndex = new DDCommon().getReLoginIndex();
        if (check2 != 0)
        {
            r = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reloginIndex + "'</script>");
            // The exception from Response.End is swallowed so that the method can still return 0
            // to Page_Load.
            try
            {
                Response.End();
            }
            catch (Exception)
            {

            }
        }
        return r;
    }

    /// <summary>
    /// 获取上次考勤信息
    /// </summary>
    private void getLastKaoqinLocal()
    {
        DbConnNameSpace.DbConn oaDbConn = new DbConnNameSpace.DbConn();
        string attendanceCode = get_user_info(oa_username);                                         //获取用户考勤账号
        // An empty code skips the query, leaving lastAddress and lastKaoqinTime as "".
        if (attendanceCode + "CS" != "CS")
        {
            string lastAddress1 = "无记录";
            string lastKaoqinTime1 = "无记录";
            string type = "";
            // Single quotes are doubled before the code is placed in the SQL literal. The newest
            // AttendanceTime comes first, so top 1 is the latest punch.
            string sw2 = "select top 1 AttendanceTime,address,latitude,longitude,type from hr_attendance_time_list where attendance_code='" + attendanceCode.Replace("'", "''") + "' order by AttendanceTime desc";
            DataSet ds_wb2 = oaDbConn.GetDataSet(sw2, "kaoqinTable");
            DataTable dt_wb_copy2 = ds_wb2.Tables["kaoqinTable"];
            if (dt_wb_copy2 != null && dt_wb_copy2.Rows.Count > 0)
            {
                lastAddress1 = dt_wb_copy2.Rows[0]["address"].ToString();
                lastKaoqinTime1 = dt_wb_copy2.Rows[0]["AttendanceTime"].ToString();
                string latitude = dt_wb_copy2.Rows[0]["latitude"].ToString();
                string longitude = dt_wb_copy2.Rows[0]["longitude"].ToString();
                type = dt_wb_copy2.Rows[0]["type"].ToString();

                // An empty address is labelled by type: "1" gives "无考勤地址", "0" gives "单位内考勤", and
                // any other type stays empty.
                if (lastAddress1 + "CS" == "CS" && type + "CS" == "1CS")
                {
                    lastAddress1 = "无考勤地址";
                }
                if (lastAddress1 + "CS" == "CS" && type + "CS" == "0CS")
                {
                    lastAddress1 = "单位内考勤";
                }
                // The "无记录" defaults are never copied to the fields, because assignment happens
                // only when a row exists.
                lastAddress = lastAddress1;
                lastKaoqinTime = lastKaoqinTime1;
            }
            return;
        }
    }

    /// <summary>
    /// 根据用户名查找ehr账号
    /// </summary>
    /// <param name="username"></param>
    /// <returns></returns>
    private string get_user_info(string username)
    {
        // Defaults to the username itself, so a user with no userinf row still gets a code to
        // query with.
        string attendanceCode = username;                                                           //考勤账号

        string sqlKaoqinAccount = "select timecard_no from userinf where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn oaDbConn = new DbConnNameSpace.DbConn();
        DataSet ds_user_id2 = oaDbConn.GetDataSet(sqlKaoqinAccount, "menuTable");
        DataTable dt_user_id2 = ds_user_id2.Tables["menuTable"];
        if (dt_user_id2 != null && dt_user_id2.Rows.Count > 0)
        {
            attendanceCode=dt_user_id2.Rows[0]["timecard_no"].ToString();
            // An empty timecard_no also falls back to the username, e.g. "alice" with no timecard
            // yields "alice".
            if (attendanceCode + "CS" == "CS")
            {
                attendanceCode = username;
            }
        }
        return attendanceCode;
    }
}
