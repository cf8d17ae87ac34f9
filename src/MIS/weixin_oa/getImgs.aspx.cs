using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// 微信考勤地图页（kaoqin_weui.aspx）取一次考勤（id）的照片：由APP的 get_last_kaoqin 找出照片，
/// 答 {"imgs":"&lt;attachments&gt;&lt;attachment&gt;&lt;filename/&gt;&lt;src/&gt;&lt;/attachment&gt;...&lt;/attachments&gt;"}。
/// </summary>
public partial class MIS_weixin_oa_getImgs : System.Web.UI.Page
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
        //与 wx_localserver_save 一样带上本小时的 page_sn
        string page_sn = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(username + username + DateTime.Now.ToString("yyyyMMddHH"), "SHA1").ToLower();
        StringWriter result = new StringWriter();
        Server.Execute("/MIS/app_callback/get_last_kaoqin.aspx?username=" + HttpUtility.UrlEncode(username) + "&phone_sn=" + HttpUtility.UrlEncode(username) + "&page_sn=" + page_sn + "&id=" + HttpUtility.UrlEncode(Request["id"] + ""), result);
        string imglist = (string)JArray.Parse(result.ToString())[0]["imglist"];
        XElement imgs = new XElement("attachments", imglist.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(src => new XElement("attachment", new XElement("filename", src.Substring(src.LastIndexOf('/') + 1)), new XElement("src", src))));
        Response.Write(JsonConvert.SerializeObject(new { imgs = imgs.ToString(SaveOptions.DisableFormatting) }));
    }
}
