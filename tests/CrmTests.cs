using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// Shared helpers of the CRM page groups: an app user (page_sn signature) and a PC login (token cookies).
static class Crm
{
    public static string U(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

    // The app signs each call with SHA1(username + phone_sn + yyyyMMdd + HH), as CheckAppPagesn checks.
    public static string AppQuery(string user, string phone)
    {
        var s = user + phone + DateTime.Now.ToString("yyyyMMdd") + DateTime.Now.ToString("HH");
        using (var sha = SHA1.Create())
        {
            var h = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
            return "username=" + user + "&phone_sn=" + phone + "&page_sn=" + h;
        }
    }

    public static void AddUser(string user, string token)
    {
        Db.Exec("insert into userinf (username,name,userdept,temp_code,forbid,position_all_code,assist_position_all_code) values ('"
            + user + "','N" + user + "','销售部','" + token + "','no','0101','x')");
    }

    // PC login as the login job leaves it: username and token cookies matching userinf.temp_code.
    public static Http PcLogin(string user)
    {
        var token = Guid.NewGuid().ToString("N");
        AddUser(user, token);
        var h = new Http();
        h.Cookies.Add(new Cookie("oabusyusername", user, "/", "127.0.0.1"));
        h.Cookies.Add(new Cookie("oabusyusertoken", token, "/", "127.0.0.1"));
        return h;
    }
}

[Collection("site")]
public class CrmAppTests
{
    [Fact]
    public void AreaPicker_ListsAreasUnderCode_AndChecksSignature()
    {
        var code = Crm.U("A");
        Db.Exec("insert into crm_area (area,area_all_code,area_level,inner_id) values ('华东','" + code + "01',2,'i1')");
        Db.Exec("insert into crm_area (area,area_all_code,area_level,inner_id) values ('华北','Z" + code + "',2,'i2')");
        var h = new Http();
        var r = h.Get("/MIS/app_callback/get_crm_area_list_choose.aspx?" + Crm.AppQuery("u1", "p1") + "&search_value=" + code);
        Assert.Contains("\"area_all_code\":\"" + code + "01\"", r);
        Assert.Contains(System.Web.HttpUtility.UrlEncode("华东"), r);
        Assert.DoesNotContain("Z" + code, r);
        Assert.Equal("check_error", h.Get("/MIS/app_callback/get_crm_area_list_choose.aspx?username=u1&phone_sn=p1&page_sn=bad&search_value=" + code));
        Assert.Equal("info_error", h.Get("/MIS/app_callback/get_crm_area_list_choose.aspx?username=u1&search_value=" + code));
    }

    [Fact]
    public void ContactList_ReturnsActiveContactsOfClient()
    {
        var cf = Crm.U("CF");
        Db.Exec("insert into priverio_client_contact_inf (contact_flow_id,belong_client_flow_id,contact_name,contact_status) values ('K1','" + cf + "','张三',1)");
        Db.Exec("insert into priverio_client_contact_inf (contact_flow_id,belong_client_flow_id,contact_name,contact_status) values ('K2','" + cf + "','李四',0)");
        var r = new Http().Get("/MIS/app_callback/get_crm_contact.aspx?" + Crm.AppQuery("u2", "p2") + "&c_flow_id=" + cf);
        Assert.Contains("K1", r);
        Assert.DoesNotContain("K2", r);
    }

    [Fact]
    public void CityPicker_ListsCitiesOfProvince()
    {
        var pid = 900000 + new Random().Next(99999);
        Db.Exec("insert into address (all_name,all_code,sid,pid,deleted) values ('杭州市','" + pid + "01'," + pid + "1," + pid + ",0)");
        var r = new Http().Get("/MIS/app_callback/get_crm_city_list_choose.aspx?" + Crm.AppQuery("u3", "p3") + "&search_value=" + pid);
        Assert.Contains(System.Web.HttpUtility.UrlEncode("杭州市"), r);
    }

}

[Collection("site")]
public class CrmWebTests
{
    [Fact]
    public void RetiredPage_ShowsNotice()
    {
        Assert.Contains("此页面已作废", new Http().Get("/MIS/crm/client_info_view_order.aspx"));
    }

    [Fact]
    public void DatabaseSetup_ListsTableCodes_AndRefusesWithoutLogin()
    {
        var t = Crm.U("tbl_");
        Db.Exec("insert into mis_table_field_list (table_code,field_code) values ('" + t + "','f1')");
        Db.Exec("insert into mis_table_field_list (table_code,field_code) values ('" + t + "','f2')");
        var r = Crm.PcLogin(Crm.U("d")).Get("/MIS/crm/database_setup.aspx");
        Assert.Contains("database_setup_field_list.asp?table_code=" + t, r);
        Assert.Contains("请重新登录", new Http().Get("/MIS/crm/database_setup.aspx"));
    }

}
