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
    static string Enc(string v) { return System.Web.HttpUtility.UrlEncode(v); }

    // An app user (userinf row) calling /MIS/app_callback/<page> with its signed query string.
    static string App(string page, string user, string extra)
    {
        Login.User(user);
        return new Http().Get("/MIS/app_callback/" + page + "?" + Crm.AppQuery(user, "p-" + user) + extra);
    }

    static string Client(string u, string suffix, int protect, string owner)
    {
        Db.Exec("insert into CRM_client (c_flow_id,cCompany,client_status,cUser,cUsername,client_protect_status,history_time) values ('"
            + u + suffix + "','公司" + u + suffix + "',1,'业务员','" + owner + "'," + protect + ",dateadd(d,1,getdate()))");
        return Db.Scalar("select cid from CRM_client where c_flow_id='" + u + suffix + "'").ToString();
    }

    static string Record(string u, string client, string user)
    {
        Db.Exec("insert into CRM_records (client_flow_id,client_name,rUsername,rUser,rDate,rType,rContent,record_innerid,record_status,popedom_username) values ('"
            + client + "','公司" + client + "','" + user + "','访客',getdate(),'拜访','内容" + u + "','RI" + u + "',0,',')");
        return Db.Scalar("select rId from CRM_records where record_innerid='RI" + u + "'").ToString();
    }

    [Fact]
    public void VisitSave_AddsRecordPerPurposeWithPhoto_AndClosesPlan()
    {
        var u = Crm.U("vs");
        Login.User(u);
        Client(u, "A", 1, u);
        Db.Exec("insert into CRM_recordsPlan (client_flow_id,rUsername,rDone) values ('" + u + "A','" + u + "',0)");
        var plan = Db.Scalar("select rId from CRM_recordsPlan where client_flow_id='" + u + "A'");
        var pic = "/Files/upload/image/" + u + ".jpg";
        var r = new Http().Post("/MIS/app_callback/save_crm_client_trace_add.aspx?" + Crm.AppQuery(u, "p"),
            "c_flow_id=" + u + "A&client_name=" + Enc("公司" + u + "A") + "&rkind=" + Enc("上门") + "&rtype=" + Enc("目的一,目的二")
            + "&rresult=" + Enc("好,中") + "&rcontent=" + Enc("谈了" + u + ",又谈") + "&pic_name=" + Enc(pic + ",") + "&rId=" + plan + "&cUsername=" + u + "&cUser=x");
        Assert.Equal("[{\"exe_result\":\"0\"}]", r);
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from CRM_records where client_flow_id='" + u + "A' and record_innerid<>''")));
        Assert.Equal(pic, Convert.ToString(Db.Scalar("select pic_src1 from CRM_records where client_flow_id='" + u + "A' and rType='目的一'")));
        Assert.Equal("目的一,目的二", Convert.ToString(Db.Scalar("select client_last_follow_up_record from CRM_client where c_flow_id='" + u + "A'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select rDone from CRM_recordsPlan where rId=" + plan)));
    }

    [Fact]
    public void ClientAddForm_GivesOptionListsAndSimilarNames()
    {
        var u = Crm.U("ca");
        Db.Exec("insert into priverio_base_inf (sort_id,sort_level,sort_content_name) values (1014,2,'规模" + u + "')");
        Client(u, "A", 0, u);
        var r = App("get_crm_client_add.aspx", u, "");
        Assert.StartsWith("[{\"name\":\"" + u + "\"}", r);
        Assert.Contains(Enc("规模" + u), r);
        Assert.Equal("[{\"name\":\"公司" + u + "A\"}]", App("get_crm_client_add.aspx", u, "&getnearly=yes&cname=" + Enc(u)));
    }

    [Fact]
    public void ClientPicker_FindsVisibleClientsByName()
    {
        var u = Crm.U("cp");
        var cid = Client(u, "A", 0, "someone");
        Client(u, "B", 1, "someone");   // protected, another owner's: hidden
        // also when that owner holds a position and the caller (as u here) has none
        Db.Exec("insert into mis_position (inner_id,position_all_code) values ('P" + u + "','0101')");
        Db.Exec("insert into userinf (username,name,forbid,position_inner_id) values ('o" + u + "','o','no','P" + u + "')");
        Client(u, "C", 1, "o" + u);
        var r = App("get_crm_client_list_choose.aspx", u, "&search_value=" + Enc(u));
        Assert.Contains("\"c_flow_id\":\"" + u + "A\",\"cid\":\"" + cid + "\"", r);
        Assert.DoesNotContain(u + "B", r);
        Assert.DoesNotContain(u + "C", r);
        Assert.Contains(u + "A", App("get_crm_client_list_choose.aspx", u, ""));
    }

    [Fact]
    public void ClientView_GivesCardAndEditRight()
    {
        var u = Crm.U("cv");
        var cid = Client(u, "A", 0, u);
        var r = App("get_crm_client_view.aspx", u, "&cId=" + cid);
        Assert.Contains("\"c_flow_id\":\"" + u + "A\"", r);
        Assert.Contains(Enc("公司" + u + "A"), r);
        Assert.Contains("\"edit_popedom\":\"1\"", r);
    }

    [Fact]
    public void ContactPickerAndView_ListActiveContacts()
    {
        var u = Crm.U("ct");
        Client(u, "A", 0, u);
        Db.Exec("insert into priverio_client_contact_inf (contact_flow_id,belong_client_flow_id,belong_client_name,contact_name,contact_mobile,contact_status) values ('K"
            + u + "','" + u + "A','公司" + u + "A','联系人" + u + "','13900000000',1)");
        var id = Db.Scalar("select id from priverio_client_contact_inf where contact_flow_id='K" + u + "'").ToString();
        var r = App("get_crm_contact_list_choose.aspx", u, "&search_value=" + Enc(u));
        Assert.Contains("\"client_contact_id\":\"" + id + "\",\"contact_name\":\"" + Enc("联系人" + u) + "\"", r);
        var v = App("get_crm_contact_view.aspx", u, "&client_contact_id=" + id);
        Assert.Contains(Enc("联系人" + u), v);
        Assert.Contains("13900000000", v);
        // a contact of another user's protected client stays hidden
        Client(u, "B", 1, "other" + u);
        Db.Exec("insert into priverio_client_contact_inf (contact_flow_id,belong_client_flow_id,contact_name,contact_status) values ('L" + u + "','" + u + "B','联系人B" + u + "',1)");
        var other = Db.Scalar("select id from priverio_client_contact_inf where contact_flow_id='L" + u + "'").ToString();
        Assert.Equal("[]", App("get_crm_contact_view.aspx", u, "&client_contact_id=" + other));
    }

    [Fact]
    public void VisitLog_ListsRecordsOfClient_AndMoreBelowMinId()
    {
        var u = Crm.U("vl");
        var cid = Client(u, "A", 0, u);
        var rid = Record(u, u + "A", u);
        var r = App("get_crm_client_trace_log.aspx", u, "&cid=" + cid);
        Assert.Contains("\"id\":\"" + rid + "\"", r);
        Assert.Contains(Enc("内容" + u), r);
        Assert.Contains("\"id\":\"" + rid + "\"", App("get_crm_client_trace_log_more.aspx", u, "&min_id=" + (int.Parse(rid) + 1)));
        Assert.DoesNotContain("\"id\":\"" + rid + "\"", App("get_crm_client_trace_log_more.aspx", u, "&min_id=" + rid));
    }

    [Fact]
    public void VisitInfo_GivesRecordDetailAndItsReplies()
    {
        var u = Crm.U("vi");
        Client(u, "A", 0, u);
        var rid = Record(u, u + "A", u);
        Db.Exec("insert into scm_feedback (source_sort,source_id,feedbackor,feedback_content) values ('CDM客户信息交互','" + rid + "','答复人','回复" + u + "')");
        var r = App("get_crm_client_trace_log_info.aspx", u, "&rId=" + rid);
        Assert.Contains("\"rId\":\"" + rid + "\",\"client_flow_id\":\"" + u + "A\"", r);
        Assert.Contains("\"record_innerid\":\"RI" + u + "\"", r);
        var f = App("get_crm_client_trace_feedback_info.aspx", u, "&rId=" + rid);
        Assert.Contains(Enc("回复" + u), f);
    }

    [Fact]
    public void VisitFeedback_SavesReplyAndClosesRecord()
    {
        var u = Crm.U("fb");
        Client(u, "A", 0, u);
        var rid = Record(u, u + "A", u);
        Login.User(u);
        var r = new Http().Post("/MIS/app_callback/save_crm_client_trace_follow_up_feedback.aspx?" + Crm.AppQuery(u, "p"),
            "rId=" + rid + "&r_state=1&record_innerid=RI" + u + "&client_name=" + Enc("公司" + u + "A") + "&feedback_content=" + Enc("好" + u)
            + "&rUsername=" + u + "&rUser=x");
        Assert.Equal("[{\"exe_result\":\"0\"}]", r);
        Assert.Contains("好" + u, Convert.ToString(Db.Scalar("select feedback_content from scm_feedback where source_id='" + rid + "'")));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select record_status from CRM_records where rId=" + rid)));
        Assert.Equal(u, Convert.ToString(Db.Scalar("select last_feedback_username from CRM_records where rId=" + rid)));
        // a record of u's protected client: another user may close it only with right 19.101724
        Client(u, "B", 1, u);
        var rid2 = Record(u + "b", u + "B", u);
        var v = Crm.U("fv");
        Login.User(v);
        var url = "/MIS/app_callback/save_crm_client_trace_follow_up_feedback.aspx?" + Crm.AppQuery(v, "p");
        var form = "rId=" + rid2 + "&r_state=1&record_innerid=RI" + u + "b&client_name=" + Enc("公司" + u + "B") + "&feedback_content=" + Enc("阅") + "&rUsername=" + u + "&rUser=x";
        Assert.Equal("[{\"exe_result\":\"error\"}]", new Http().Post(url, form));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select record_status from CRM_records where rId=" + rid2)));
        Db.Exec("insert into popedom_user (username,Y_InterID,popedom) values ('" + v + "','19.101724',3)");
        Assert.Equal("[{\"exe_result\":\"0\"}]", new Http().Post(url, form));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select record_status from CRM_records where rId=" + rid2)));
    }

    [Fact]
    public void VisitPhoto_SavedUnderUsername_OtherNamesRefused()
    {
        var u = Crm.U("ph");
        Login.User(u);
        var dir = System.IO.Path.Combine(SiteFixture.Repo, "web/Files/upload/image");
        var q = "/MIS/app_callback/uploadimg_crm_client_trace_log_add.aspx?" + Crm.AppQuery(u, "p");
        var b = "----crm" + u;
        var body = "--" + b + "\r\nContent-Disposition: form-data; name=\"f\"; filename=\"a.jpg\"\r\nContent-Type: image/jpeg\r\n\r\nJPEG" + u + "\r\n--" + b + "--\r\n";
        var h = new Http();
        h.Send("POST", q + "&pic_name=" + u, body, "multipart/form-data; boundary=" + b);
        Assert.Equal(200, h.Status);
        Assert.Equal("JPEG" + u, System.IO.File.ReadAllText(System.IO.Path.Combine(dir, u + ".jpg")));
        Assert.Equal("非法入侵！", h.Send("POST", q + "&pic_name=other", body, "multipart/form-data; boundary=" + b));
    }

    [Fact]
    public void Pickers_ListDeptsProvincesIndustriesAreasResultsAndUsers()
    {
        var u = Crm.U("pk");
        Login.User(u);
        Db.Exec("insert into dept (dept_all_code,dept_level,dept_short_name,label) values ('D" + u + "',1,'部门" + u + "',1)");
        Db.Exec("update userinf set dept_all_code='D" + u + "',label=1 where username='" + u + "'");
        Db.Exec("insert into address (all_name,all_code,sid,pid,deleted) values ('省" + u + "','S" + u + "',1,1,0)");
        Db.Exec("insert into crm_industry (industry,industry_all_code,industry_level,inner_id) values ('行业" + u + "','I" + u + "',1,'x')");
        Db.Exec("insert into crm_industry (industry,industry_all_code,industry_level,inner_id) values ('子行业" + u + "','I" + u + "01',2,'y')");
        Db.Exec("insert into crm_area (area,area_all_code,area_level,inner_id) values ('区域" + u + "','R" + u + "',1,'z')");
        Db.Exec("insert into priverio_base_inf (sort_id,sort_level,sort_content_name,sort_number) values (1006,2,'结果" + u + "',1)");
        Db.Exec("insert into priverio_base_inf (sort_id,sort_level,sort_content_name,sort_number) values (1005,2,'目的" + u + "',1)");
        Assert.Contains("\"dept_all_code\":\"D" + u + "\"", App("get_crm_dept_list_choose.aspx", u, ""));
        Assert.Contains(Enc("省" + u), App("get_crm_frist_city_list_choose.aspx", u, ""));
        Assert.Contains("\"industry_all_code\":\"I" + u + "\"", App("get_crm_frist_industry_list_choose.aspx", u, ""));
        Assert.Contains("\"industry_all_code\":\"I" + u + "01\"", App("get_crm_industry_list_choose.aspx", u, "&search_value=I" + u));
        Assert.Contains("\"area_all_code\":\"R" + u + "\"", App("get_crm_frist_area_list_choose.aspx", u, ""));
        Assert.Contains(Enc("结果" + u), App("get_crm_rresult.aspx", u, ""));
        Assert.Contains(Enc("目的" + u), App("get_crm_rtype.aspx", u, "&sort_id=1005"));
        Assert.Contains("\"username\":\"" + u + "\"", App("get_crm_user_list_choose.aspx", u, "&search_value=D" + u));
    }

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
public partial class CrmWebTests
{
    static string Hidden(string html, string name)
    {
        var m = System.Text.RegularExpressions.Regex.Match(html, "id=\"" + name + "\" value=\"([^\"]*)\"");
        return m.Success ? Uri.EscapeDataString(m.Groups[1].Value) : "";
    }

    static Http Pc(string u, params string[] rights)
    {
        var h = Crm.PcLogin(u);
        foreach (var r in rights) Db.Exec("insert into popedom_user (username,Y_InterID,popedom) values ('" + u + "','" + r + "',3)");
        return h;
    }

    static void Client(string flow, string extra, string values)
    {
        Db.Exec("insert into CRM_client (c_flow_id,cCompany,client_status,client_protect_status" + extra + ") values ('" + flow + "','公司" + flow + "',1,0" + values + ")");
    }

    static string PostBack(Http h, string url, string page, string form)
    {
        return h.Post(url, "__VIEWSTATE=" + Hidden(page, "__VIEWSTATE") + "&__EVENTVALIDATION=" + Hidden(page, "__EVENTVALIDATION") + "&" + form);
    }

    [Fact]
    public void ClientAdd_ShowsConfiguredTabs_AndRefusesWithoutRight()
    {
        var u = Crm.U("ad");
        Db.Exec("insert into priverio_base_inf (sort_name,sort_level,state,sort_number,sort_content_name,template_content) values ('客户信息选项卡',2,0,1,'选项" + u + "','<b>" + u + "</b>')");
        var r = Pc(u, "19.101722").Get("/MIS/crm/client_add.aspx");
        Assert.Contains(">选项" + u + "</td>", r);
        Assert.Contains("19.101722", Pc(u + "n").Get("/MIS/crm/client_add.aspx"));
    }

    [Fact]
    public void ClientAdd_LoadsTheXmlHttpScriptItsTabsNeed()
    {
        var u = Crm.U("ax");
        Assert.Contains("src=\"../../inc/js/xmlhttp.js\"", Pc(u, "19.101722").Get("/MIS/crm/client_add.aspx"));
        var h = new Http();
        Assert.Contains("function createXmlHttp(", h.Get("/inc/js/xmlhttp.js"));
        Assert.Equal(200, h.Status);
    }

    [Fact]
    public void ShareManagement_ListsSharedClients()
    {
        var u = Crm.U("sm");
        Client(u + "S", ",check_username,check_name", ",',x,','看" + u + "'");
        Client(u + "N", "", "");
        var r = Pc(u, "19.101728").Post("/MIS/crm/client_share_management.aspx", "is_share_state=1&cCompany=" + u);
        Assert.Contains(">" + u + "S<", r);
        Assert.Contains("看" + u, r);
        Assert.DoesNotContain(">" + u + "N<", r);
        Assert.Contains("recovery_order();", r);
        Assert.Contains("name=\"is_share_state\"", r);
    }

    [Fact]
    public void ShareDel_PostBackClearsSharing()
    {
        var u = Crm.U("sd");
        Client(u + "A", ",check_username,edit_username", ",',x,',',y,'");
        Client(u + "B", ",check_username", ",',x,'");
        var h = Pc(u);
        var url = "/MIS/crm/client_share_del.aspx?client_all_code=," + u + "A,";
        var r = PostBack(h, url, h.Get(url), "submit_str=add");
        Assert.Contains("回收客户成功", r);
        Assert.Equal("", Convert.ToString(Db.Scalar("select check_username+edit_username from CRM_client where c_flow_id='" + u + "A'")));
        Assert.Equal(",x,", Convert.ToString(Db.Scalar("select check_username from CRM_client where c_flow_id='" + u + "B'")));
    }

    [Fact]
    public void PlanFinishPage_ShowsPlan_AndPostBackDeletesIt()
    {
        var u = Crm.U("pd");
        Client(u, ",cUsername", ",'" + u + "'");
        Db.Exec("insert into CRM_recordsPlan (client_flow_id,client_name,rUsername,rUser,rDate,rType,rDone) values ('" + u + "','公司" + u + "','" + u + "','x',getdate(),'目的',0)");
        var rid = Db.Scalar("select rId from CRM_recordsPlan where client_flow_id='" + u + "'");
        var h = Pc(u, "19.101730");
        var url = "/MIS/crm/client_trace_plan_finish.aspx?rId=" + rid;
        var page = h.Get(url);
        Assert.Contains("value=\"" + u + "\"", page);
        Assert.Contains("拜访计划删除成功", PostBack(h, url, page, "submit_str=delete&client_flow_id=" + u));
        Assert.Equal(0, Convert.ToInt32(Db.Scalar("select count(*) from CRM_recordsPlan where client_flow_id='" + u + "'")));
    }

    [Fact]
    public void PlanFinishPage_PostBackClosesPlanIntoRecords()
    {
        var u = Crm.U("pc");
        Client(u, ",cUsername", ",'" + u + "'");
        Db.Exec("insert into CRM_recordsPlan (client_flow_id,client_name,rUsername,rUser,rDate,rType,rDone) values ('" + u + "','公司" + u + "','" + u + "','x',getdate(),'目的',0)");
        var rid = Db.Scalar("select rId from CRM_recordsPlan where client_flow_id='" + u + "'");
        var h = Pc(u, "19.101730");
        var url = "/MIS/crm/client_trace_plan_finish.aspx?rId=" + rid;
        var r = PostBack(h, url, h.Get(url), "submit_str=finish&client_flow_id=" + u + "&client_name=" + Uri.EscapeDataString("公司" + u)
            + "&checked_rtype_list=" + Uri.EscapeDataString("目的") + "&rtype_count=1&rtype_name_1=" + Uri.EscapeDataString("目的") + "&rtype_no_1=1&follow_up_effect1=ok&follow_up_result1="
            + Uri.EscapeDataString("结果" + u) + "&rUser=x&rUsername=" + u + "&rKind=visit&follow_up_time=2030-01-01");
        Assert.Contains("拜访计划结案成功", r);
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select rDone from CRM_recordsPlan where rId=" + rid)));
        Assert.Equal("目的", Convert.ToString(Db.Scalar("select rType from CRM_records where client_flow_id='" + u + "'")));
    }

    [Fact]
    public void WeixinGroupSave_AddsClientsToGroup()
    {
        var u = Crm.U("wg");
        Client(u, "", "");
        Db.Exec("insert into priverio_base_inf (sort_id,sort_level,sort_content_name,template_content) values (2001,2,'群" + u + "',',old,')");
        var id = Db.Scalar("select id from priverio_base_inf where sort_content_name='群" + u + "'");
        var r = Pc(u).Post("/MIS/crm/iframe_client_management_weixin_group_save.aspx", "sort_id=" + id + "&add_client=" + u);
        Assert.Contains("添加成功", r);
        Assert.Equal(",群" + u + ",", Convert.ToString(Db.Scalar("select weixin_group from CRM_client where c_flow_id='" + u + "'")));
        Assert.Equal(",old," + u + ",", Convert.ToString(Db.Scalar("select template_content from priverio_base_inf where id=" + id)));
    }

    [Fact]
    public void OutExcel_ReturnsPostedHtmlAsAttachment()
    {
        var u = Crm.U("oe");
        var h = Pc(u);
        var page = h.Get("/MIS/crm/out_excel.aspx");
        var req = (HttpWebRequest)WebRequest.Create(SiteFixture.Url + "/MIS/crm/out_excel.aspx");
        req.Method = "POST";
        req.CookieContainer = h.Cookies;
        req.ContentType = "application/x-www-form-urlencoded";
        var body = Encoding.UTF8.GetBytes("__VIEWSTATE=" + Hidden(page, "__VIEWSTATE") + "&__EVENTVALIDATION=" + Hidden(page, "__EVENTVALIDATION")
            + "&textarea_content=" + Uri.EscapeDataString("<table><tr><td>表" + u + "</td></tr></table>"));
        using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
        using (var resp = (HttpWebResponse)req.GetResponse())
        using (var rd = new System.IO.StreamReader(resp.GetResponseStream(), Encoding.GetEncoding("gb2312")))
        {
            Assert.StartsWith("attachment", resp.Headers["Content-Disposition"]);
            Assert.Contains("<td>表" + u + "</td>", rd.ReadToEnd());
        }
    }

    [Fact]
    public void ReleaseCuser_ReleasesClientsWithoutRecentTrace()
    {
        var u = Crm.U("rc");
        Db.Exec("delete from all_around_information where interid=100307");
        Db.Exec("insert into all_around_information (interid,info_content_2,info_content_3) values (100307,'3000','" + DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") + "')");
        Client(u + "O", ",cUsername,history_time", ",'" + u + "',dateadd(d,-4000,getdate())");
        Client(u + "N", ",cUsername,history_time", ",'" + u + "',getdate()");
        new Http().Get("/MIS/crm/release_cuser.ashx");
        Assert.Equal("", Convert.ToString(Db.Scalar("select cUsername from CRM_client where c_flow_id='" + u + "O'")));
        Assert.Equal(u, Convert.ToString(Db.Scalar("select cUsername from CRM_client where c_flow_id='" + u + "N'")));
        Assert.True(Convert.ToDateTime(Db.Scalar("select info_content_3 from all_around_information where interid=100307")) > DateTime.Now.AddHours(-1));
    }

    [Fact]
    public void PropertyRight_FillsParentForm()
    {
        var u = Crm.U("pr");
        Db.Exec("insert into crm_client_property_right_inf (property_right_flow_id,property_right_status,property_right_type,property_right_remark) values ('" + u + "',1,'专利','备注" + u + "')");
        var r = Pc(u).Get("/MIS/crm/iframe_client_info_add_property_right.aspx?property_right_code=" + u);
        Assert.Contains("getElementById('property_right_remark').value='备注" + u + "'", r);
    }

    [Fact]
    public void ClientManagement_SearchesPagesAndExports()
    {
        var u = Crm.U("cm");
        var h = Crm.PcLogin(u);
        Db.Exec("insert into popedom_user (username,Y_InterID,popedom) values ('" + u + "','19.101723',3)");
        // a configured result column: custom field 1 named 合同<u>
        Db.Exec("insert into scm_page_setup_filed (page_code,show_filed_id,defined_filed_name,filed_sort) values ('crm_client_management','custom_field_1','合同" + u + "','自定义文本')");
        for (int i = 1; i <= 3; i++)
            Db.Exec("insert into CRM_client (c_flow_id,cCompany,client_status,cUser,cUsername,client_protect_status,history_time,custom_field_1) values ('"
                + u + "F" + i + "','公司" + u + "_" + i + "',1,'业务员','" + u + "',0,dateadd(hh,-" + i + ",getdate()),'值" + u + i + "')");
        // protected and owned by someone else: hidden from a user without right 19.101724
        Db.Exec("insert into CRM_client (c_flow_id,cCompany,client_status,cUsername,client_protect_status,history_time) values ('"
            + u + "F9','公司" + u + "_9',1,'other',1,getdate())");
        var form = "cCompany=" + Uri.EscapeDataString("公司" + u) + "&show_row=2";
        var r = h.Post("/MIS/crm/client_management.aspx", form);
        Assert.Contains(u + "F1", r);
        Assert.Contains(u + "F2", r);
        Assert.DoesNotContain(u + "F3", r);
        Assert.DoesNotContain(u + "F9", r);
        Assert.Contains("当前第1/2页 共3条记录 每页2条", r);
        Assert.Contains(">合同" + u + "</td>", r);
        Assert.Contains(">值" + u + "1</td>", r);
        // the search form and the result buttons
        Assert.Contains("查询条件", r);
        Assert.Contains("id=\"cCompany_td\"", r);
        Assert.Contains("edit_order();", r);
        // the pager's link posts back with the page's view state
        var r2 = h.Post("/MIS/crm/client_management.aspx", form + "&__EVENTTARGET=AspNetPager1&__EVENTARGUMENT=2&__VIEWSTATE="
            + Hidden(r, "__VIEWSTATE") + "&__EVENTVALIDATION=" + Hidden(r, "__EVENTVALIDATION"));
        Assert.Contains(u + "F3", r2);
        Assert.DoesNotContain(u + "F1", r2);
        Assert.Contains("当前第2/2页", r2);
        // export of the current page as .xlsx
        var req = (HttpWebRequest)WebRequest.Create(SiteFixture.Url + "/MIS/crm/client_management.aspx");
        req.Method = "POST";
        req.CookieContainer = h.Cookies;
        req.ContentType = "application/x-www-form-urlencoded";
        var body = Encoding.UTF8.GetBytes(form + "&word=yes");
        using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
        var ms = new System.IO.MemoryStream();
        using (var resp = (HttpWebResponse)req.GetResponse())
        {
            resp.GetResponseStream().CopyTo(ms);
            Assert.Contains(".xlsx", Uri.UnescapeDataString(resp.Headers["content-disposition"]));
        }
        using (var zip = new System.IO.Compression.ZipArchive(ms))
        {
            var strings = new System.IO.StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd();
            Assert.Contains("客户全称", strings);
            Assert.Contains("公司" + u + "_2", strings);
            Assert.DoesNotContain("公司" + u + "_3", strings);
        }
    }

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

// Mobile-web CRM pages under /MIS/mb_app/, opened inside the app (cookies oabusyusername + oabusyappverifycode).
public partial class CrmWebTests
{
    static Http App(string u) { var h = new Http(); Login.App(h, u); return h; }

    static string Client(string u)
    {
        Db.Exec("insert into CRM_client (c_flow_id,cCompany,client_status,cUser,cUsername,client_protect_status) values ('"
            + u + "','公司" + u + "',1,'业务员','" + u + "',0)");
        return Db.Scalar("select cid from CRM_client where c_flow_id='" + u + "'").ToString();
    }

    static string Plan(string u, string cid)
    {
        Db.Exec("insert into CRM_recordsPlan (cId,client_flow_id,client_name,rUsername,rUser,rDate,rType,rContent,rDone,inputor) values ('"
            + cid + "','" + u + "','公司" + u + "','" + u + "','业务员',dateadd(d,3,getdate()),'目的" + u + "','计划" + u + "',0,'" + u + "')");
        return Db.Scalar("select rId from CRM_recordsPlan where client_flow_id='" + u + "'").ToString();
    }

    static string Field(string html, string id)
    {
        var m = System.Text.RegularExpressions.Regex.Match(html, "id=\"" + id + "\"[^>]*value=\"([^\"]*)\"");
        return m.Success ? System.Net.WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    [Fact]
    public void Shells_CarryLoginFields_AndRefuseWithoutLogin()
    {
        var u = Crm.U("sh");
        var h = App(u);
        foreach (var p in new[] { "crm_client_trace_follow_up_feedback", "crm_client_trace_log", "crm_contact_edit", "crm_contact_info" })
        {
            var r = h.Get("/MIS/mb_app/" + p + ".aspx?cid=1&id=1");
            Assert.True(u == Field(r, "username"), p + ": " + r);
            Assert.Equal("info_error", new Http().Get("/MIS/mb_app/" + p + ".aspx?cid=1&id=1"));
        }
    }

    [Fact]
    public void TraceAddShells_CopyAppCookiesAndSelection()
    {
        var h = new Http();
        foreach (var c in new[] { "oabusyusername=u1", "oabusyphonesn=ph1", "oabusylogintype=app", "oabusyposturl=%2Fx" })
            h.Cookies.Add(new Uri(SiteFixture.Url), new Cookie(c.Split('=')[0], c.Split('=')[1]));
        var r = h.Get("/MIS/mb_app/crm_client_trace_log_add.aspx?all_check_box_id=7,8");
        Assert.Equal("ph1", Field(r, "phone_sn"));
        Assert.Equal("/x", Field(r, "post_url"));
        Assert.Equal("7,8", Field(r, "all_check_box_id"));
        r = h.Get("/MIS/mb_app/crm_client_trace_add.aspx");
        Assert.Equal("ph1", Field(r, "phone_sn"));
        Assert.Equal("app", Field(r, "login_type"));
    }

    [Fact]
    public void MobileClientAdd_LoadsTheScriptsItsSaveCalls()
    {
        var u = Crm.U("cj");
        var h = App(u);
        var r = h.Get("/MIS/mb_app/crm_client_add.aspx");
        Assert.Contains("src=\"/content/js/jquery-1.11.1.min.js?v=20221011\"", r);
        Assert.Contains("jQuery v1.11.1", h.Get("/content/js/jquery-1.11.1.min.js?v=20221011"));
        Assert.Contains("src=\"/js/common.js?v=20230906\"", r);
        string js = h.Get("/js/common.js?v=20230906");
        foreach (var f in new[] { "changebg", "getCookie", "show_alert" }) Assert.Contains("function " + f + "(", js);
    }

    [Fact]
    public void ClientAddAndEdit_FillSalespersonAndClient()
    {
        var u = Crm.U("ce");
        var h = App(u);
        Assert.Equal(u, Field(h.Get("/MIS/mb_app/crm_client_add.aspx"), "cUsername"));
        var cid = Client(u);
        var r = h.Get("/MIS/mb_app/crm_client_edit.aspx?cid=" + cid);
        Assert.Equal("公司" + u, Field(r, "cCompany"));
        Assert.Equal(u, Field(r, "c_flow_id"));
    }

    // The form's script posts each field as encodeURIComponent(value) with "%" written "_||_".
    static string Js(string v) { return Uri.EscapeDataString(Uri.EscapeDataString(v).Replace("%", "_||_")); }

    [Fact]
    public void ClientAddHandler_SavesTheMobileForm_AndOpensTheClient()
    {
        var u = Crm.U("ca");
        var h = App(u);
        Db.Exec("insert into crm_industry (industry,industry_all_code) values ('行业" + u + "','I" + u + "')");
        Db.Exec("insert into scm_page_setup_filed (page_code,show_filed_id,defined_filed_name,filed_sort) values ('crm_client_management','custom_field_2','备注" + u + "','自定义文本')");
        var r = h.Post("/mis/crm/client_add_mb.ashx?timestamp=1", "cCompany=" + Js("新公司 " + u) + "&cTel=" + Js("0571-1") + "&cUsername=" + u + "&cUser=" + Js("张三")
            + "&industry_all_code=I" + u + "&client_status=2&client_protect_status=1&client_property=0&cAddress=" + Js("路1号") + "&custom_field_2=" + Js("值&" + u));
        Assert.StartsWith("save_data_true", r);
        var cid = r.Substring(14);
        Assert.Equal("新公司 " + u + "|0571-1|行业" + u + "|2|值&" + u + "|" + u, Convert.ToString(Db.Scalar(
            "select cCompany+'|'+cTel+'|'+industry+'|'+ltrim(client_status)+'|'+custom_field_2+'|'+inputor from CRM_client where cid=" + cid)));
        Assert.StartsWith("KH", Convert.ToString(Db.Scalar("select c_flow_id from CRM_client where cid=" + cid)));
        // the script then opens ?client_id=<new id>&modid=: the new client's page
        h.Get("/mis/crm/client_add_mb.ashx?client_id=" + cid + "&modid=");
        Assert.Equal("新公司 " + u, Field(h.Get(h.Location), "cCompany"));
        Assert.Equal("info_error", new Http().Post("/mis/crm/client_add_mb.ashx", "cCompany=x"));
    }

    [Fact]
    public void ContactAdd_PrefillsClient()
    {
        var u = Crm.U("cc");
        var h = App(u);
        var r = h.Get("/MIS/mb_app/crm_contact_add_content.aspx?cid=" + Client(u));
        Assert.Equal(u, Field(r, "belong_client_flow_id"));
        Assert.Equal("公司" + u, Field(r, "belong_client_name"));
    }

    [Fact]
    public void FeedbackAdd_EditRightForOwnOpenRecord()
    {
        var u = Crm.U("fa");
        var h = App(u);
        Db.Exec("insert into CRM_records (client_flow_id,rUsername,record_innerid,record_status) values ('x','" + u + "','A" + u + "',0)");
        Db.Exec("insert into CRM_records (client_flow_id,rUsername,record_innerid,record_status) values ('x','" + u + "','B" + u + "',1)");
        var open = Db.Scalar("select rId from CRM_records where record_innerid='A" + u + "'");
        var closed = Db.Scalar("select rId from CRM_records where record_innerid='B" + u + "'");
        Assert.Equal("1", Field(h.Get("/MIS/mb_app/crm_client_trace_follow_up_feedback_add.aspx?id=" + open), "edit_popedom"));
        Assert.Equal("0", Field(h.Get("/MIS/mb_app/crm_client_trace_follow_up_feedback_add.aspx?id=" + closed), "edit_popedom"));
    }

    [Fact]
    public void PlanAdd_PostBackSavesPlan()
    {
        var u = Crm.U("pa");
        var h = App(u);
        var cid = Client(u);
        var url = "/MIS/mb_app/crm_client_trace_plan_add_info.aspx?client_id=" + cid;
        var r = h.Get(url);
        Assert.Equal(u, Field(r, "client_flow_id"));
        h.Post(url, "__VIEWSTATE=" + Uri.EscapeDataString(Field(r, "__VIEWSTATE")) + "&__EVENTVALIDATION=" + Uri.EscapeDataString(Field(r, "__EVENTVALIDATION") ?? "")
            + "&submit_str=add&cId=" + cid + "&client_flow_id=" + u + "&client_name=" + Uri.EscapeDataString("公司" + u)
            + "&rDate=2030-01-02+10:00:00&checked_rtype_list=" + Uri.EscapeDataString("目的") + "&rDay=3&rUser=x&rUsername=" + u + "&rContent=" + Uri.EscapeDataString("计划" + u));
        Assert.Equal("计划" + u, Convert.ToString(Db.Scalar("select rContent from CRM_recordsPlan where client_flow_id='" + u + "' and rDone=0 and inputor='" + u + "'")));
    }

    [Fact]
    public void PlanFinishAndNotice_ShowThePlan()
    {
        var u = Crm.U("pf");
        var h = App(u);
        var cid = Client(u);
        var rid = Plan(u, cid);
        var r = h.Get("/MIS/mb_app/crm_client_trace_plan_finish.aspx?rId=" + rid);
        Assert.Equal("text/html; charset=utf-8", h.ContentType);   // the page names no charset of its own
        Assert.Equal(u, Field(r, "c_flow_id"));
        Assert.Equal("目的" + u, Field(r, "all_check_box_id"));
        foreach (var js in new[] { "jquery-2.2.4.min.js|jQuery v2.2.4", "sha1.min.js|sha1", "api_finish.js|function select_plan(" })
        {
            Assert.Contains("src=\"js/" + js.Split('|')[0] + "\"", r);
            Assert.Contains(js.Split('|')[1], h.Get("/MIS/mb_app/js/" + js.Split('|')[0]));
            Assert.Equal(200, h.Status);
        }
        Assert.Contains("19.101731", h.Get("/MIS/mb_app/crm_client_trace_plan_notice.aspx?cid=" + cid));
        Db.Exec("insert into popedom_user (username,Y_InterID,popedom) values ('" + u + "','19.101731',3)");
        Assert.Contains("公司" + u, h.Get("/MIS/mb_app/crm_client_trace_plan_notice.aspx?cid=" + cid));
    }

    [Fact]
    public void PlanFinish_ShowsAnotherUsersProtectedClientPlan_OnlyWithTheBrowseRight()
    {
        var u = Crm.U("pg");
        var v = Crm.U("ph");
        var cid = Client(u);
        Db.Exec("update CRM_client set client_protect_status=1 where cid=" + cid);
        var url = "/MIS/mb_app/crm_client_trace_plan_finish.aspx?rId=" + Plan(u, cid);
        Assert.Equal(u, Field(App(u).Get(url), "c_flow_id"));
        var h = App(v);
        Assert.Equal("", Field(h.Get(url), "c_flow_id"));
        Db.Exec("insert into popedom_user (username,Y_InterID,popedom) values ('" + v + "','19.101724',3)");
        Assert.Equal(u, Field(h.Get(url), "c_flow_id"));
    }
}
