using System;
using System.Data;
using System.Web;

/// <summary>
/// 移动版新增客户：/MIS/mb_app/crm_client_add.aspx 提交的字段写入 CRM_client
/// </summary>
public class client_add_mb : IHttpHandler {

    public void ProcessRequest(HttpContext context) {
        // 保存成功后页面转到 ?client_id=新客户id：打开该客户
        string client_id = context.Request.QueryString["client_id"];
        if (client_id + "CS" != "CS") {
            context.Response.Redirect("/MIS/mb_app/crm_client_edit.aspx?cid=" + HttpUtility.UrlEncode(client_id));
            return;
        }
        if (new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy() > 0) {
            context.Response.Write("info_error");
            return;
        }
        string username = Common.GetCookie("oabusyusername");
        string cCompany = Field(context, "cCompany");
        if (cCompany + "CS" == "CS") {
            context.Response.Write("alert:客户名称不能为空");
            return;
        }
        DbConnNameSpace.DbConn mydb = new DbConnNameSpace.DbConn();
        string c_flow_id = new OrderFlowIdNameSpace.OrderFlowId().Get_flow_id(username, "CRM_client");
        string[] names = { "cCompany", "cTel", "cFax", "cUsername", "cUser", "client_post", "area_innerid", "area_all_code", "cEmail", "city_innerid", "city_all_code", "client_property", "industry_innerid", "industry_all_code", "client_size", "client_status", "client_operation", "client_protect_status", "client_finances", "cAddress" };
        string[,] p = new string[names.Length + 2, 2];
        for (int i = 0; i < names.Length; i++) { p[i, 0] = names[i]; p[i, 1] = Field(context, names[i]); }
        p[names.Length, 0] = "c_flow_id"; p[names.Length, 1] = c_flow_id;
        p[names.Length + 1, 0] = "username"; p[names.Length + 1, 1] = username;
        // 区域、省市、行业只传来编码，名称按编码取自各自的表
        string sql = "insert into CRM_client (c_flow_id,cCompany,cTel,cFax,cUsername,cUser,client_post,cArea_innerid,cArea_all_code,cArea,cEmail,city_innerid,city_all_name,client_property,industry_innerid,industry_all_code,industry,client_size,client_status,client_operation,client_protect_status,client_finances,cAddress,inputor,inputor_name,input_time,history_time)"
            + " values (@c_flow_id,@cCompany,@cTel,@cFax,@cUsername,@cUser,@client_post,@area_innerid,@area_all_code,(select max(area) from crm_area where area_all_code=@area_all_code),@cEmail,@city_innerid,(select max(all_name) from address where all_code=@city_all_code),@client_property,@industry_innerid,@industry_all_code,(select max(industry) from crm_industry where industry_all_code=@industry_all_code),@client_size,@client_status,@client_operation,@client_protect_status,@client_finances,@cAddress,@username,(select max(name) from userinf where username=@username),getdate(),getdate())";
        if (mydb.ExecSQL(sql, p) != 0) {
            context.Response.Write("alert:客户保存失败");
            return;
        }
        DataTable dt = mydb.GetDataSet("select cid from CRM_client where c_flow_id=@c_flow_id", "dt", new string[,] { { "c_flow_id", c_flow_id } }).Tables["dt"];
        string cid = dt.Rows[0]["cid"].ToString();
        // 页面设置的自定义字段（与 crm_client_add.aspx 生成的输入框相同）
        DataTable dt_filed = mydb.GetDataSet("SELECT show_filed_id FROM scm_page_setup_filed WHERE page_code='crm_client_management' and (filed_sort='自定义文本' or filed_sort='自定义数字' or filed_sort='自定义时间' or filed_sort='自定义富文本') and (defined_filed_name not like '自定义字段%')", "dt").Tables["dt"];
        foreach (DataRow row in dt_filed.Rows) {
            string filed = row["show_filed_id"].ToString();
            if (context.Request.Form[filed] != null) {
                mydb.ExecSQL("update CRM_client set " + filed + "=@v where cid=" + cid, new string[,] { { "v", Field(context, filed) } });
            }
        }
        context.Response.Write("save_data_true" + cid);
    }

    // 页面把 encodeURIComponent 结果中的 % 换成 _||_ 后提交
    private static string Field(HttpContext context, string name) {
        return HttpUtility.UrlDecode((context.Request.Form[name] ?? "").Replace("_||_", "%"), System.Text.Encoding.UTF8);
    }

    public bool IsReusable {
        get {
            return false;
        }
    }
}
