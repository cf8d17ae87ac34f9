using System;
using System.Data;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// 微信考勤地图页（kaoqin_weui.aspx）的 getKaoqinLocation：本人最近一次考勤的 id、时间、地址、经纬度；
/// 没有考勤时各项为 null。
/// </summary>
public partial class MIS_weixin_oa_kaoqin_AjaxService : System.Web.UI.Page
{
    protected string username = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy() != 0)
        {
            Response.Write("账号信息已过期，请重新登录验证。");
            return;
        }
        username = Common.GetCookie("oabusyusername");
        if (Request["option"] + "" == "getKaoqinLocation")
        {
            string sql = "select top 1 a.id,a.AttendanceTime as kaoqintime,a.address,a.longitude,a.latitude from hr_attendance_time_list a inner join userinf b on b.username=@username where a.attendance_code=case when isnull(b.timecard_no,'')='' then b.username else b.timecard_no end order by a.AttendanceTime desc";
            DataTable dt = new DbConnNameSpace.DbConn().GetDataSet(sql, "kaoqinTable", new string[,] { { "username", username } }).Tables["kaoqinTable"];
            if (dt.Rows.Count == 0)
            {
                dt.Rows.Add(dt.NewRow());
            }
            Response.Write(JsonConvert.SerializeObject(dt, new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" }));
        }
    }
}
