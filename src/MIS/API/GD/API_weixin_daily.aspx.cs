using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// 微信考勤页（weixin_oa/kaoqin.aspx）的接口：getkaoqin 取本人最近一次（或 id 那次）考勤；
/// addkaoqin、addkaoqin_v2 交给APP的考勤保存（app_callback/save_kaoqin.aspx）记一次考勤；
/// addimg_v2 只收到文件的 key 和文件名，没有图片，不存任何东西。
/// </summary>
public partial class MIS_API_GD_API_weixin_daily : System.Web.UI.Page
{
    protected string username = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentType = "application/json";
        if (new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy() != 0)
        {
            Response.Write("{\"code\":0,\"msg\":\"账号信息已过期，请重新登录验证。\"}");
            return;
        }
        username = Common.GetCookie("oabusyusername");
        string action = Request["action"] + "";
        if (action == "getkaoqin")
        {
            Response.Write(get_kaoqin(Request["id"] + ""));
        }
        else if (action == "addkaoqin" || action == "addkaoqin_v2")
        {
            JObject info = (JObject)JArray.Parse(new StreamReader(Request.InputStream).ReadToEnd())[0];
            Response.Write(save_kaoqin(info["addressname"] + "" != "" ? info["addressname"] + "" : info["addressdetail"] + "", info["lng"] + "", info["lat"] + ""));
        }
        else if (action == "addimg_v2")
        {
            Response.Write("[]");
        }
        else
        {
            Response.Write("{\"code\":0,\"msg\":\"action error\"}");
        }
    }

    //最近一次考勤（带 id 时为本人的那一次）
    string get_kaoqin(string id)
    {
        string sql = "select top 1 a.AttendanceTime,a.address,b.name from hr_attendance_time_list a inner join userinf b on b.username=@username where a.attendance_code=case when isnull(b.timecard_no,'')='' then b.username else b.timecard_no end";
        if (id != "")
        {
            sql += " and a.id=@id";
        }
        DataTable dt = new DbConnNameSpace.DbConn().GetDataSet(sql + " order by a.AttendanceTime desc", "kaoqinTable", new string[,] { { "username", username }, { "id", id } }).Tables["kaoqinTable"];
        if (dt == null || dt.Rows.Count == 0)
        {
            return "{\"code\":0,\"msg\":\"未找到\"}";
        }
        return JsonConvert.SerializeObject(new { code = 1, data = new[] { new { create_time = Convert.ToDateTime(dt.Rows[0]["AttendanceTime"]).ToString("yyyy-MM-dd HH:mm:ss"), addressname = dt.Rows[0]["address"].ToString(), empname = dt.Rows[0]["name"].ToString() } } });
    }

    //与 wx_localserver_save 一样带上本小时的 page_sn，由 save_kaoqin 查权限、记考勤
    string save_kaoqin(string address, string lng, string lat)
    {
        string page_sn = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username + username + DateTime.Now.ToString("yyyyMMddHH"), "SHA1").ToLower();
        StringWriter result = new StringWriter();
        Server.Execute("/MIS/app_callback/save_kaoqin.aspx?username=" + HttpUtility.UrlEncode(username) + "&phone_sn=" + HttpUtility.UrlEncode(username) + "&page_sn=" + page_sn
            + "&get_address=" + HttpUtility.UrlEncode(address).Replace("%", "_||_") + "&user_longitude=" + HttpUtility.UrlEncode(lng) + "&user_latitude=" + HttpUtility.UrlEncode(lat), result);
        if (result.ToString() == "[{\"exe_result\":\"0\"},]")
        {
            return "{\"code\":1}";
        }
        return "{\"code\":0,\"msg\":\"" + (result.ToString().Contains("error2") ? "您没有考勤权限" : "保存失败") + "\"}";
    }
}
