/*
 * Serves an ASP.NET Web Forms page for adding a visit plan for one CRM client, identified by the
 * client_id request value. Page_Load first checks identity through either the WeChat openid cookie
 * or the app verify-code cookie, then reads permissions, loads the current user's row and the
 * client's code and name, and refuses the page unless the user holds the supervisor permission or
 * passes the per-client visibility query. It then fills protected HTML strings and server controls
 * with the client, its active contacts, the contact methods and the contact purposes. On a
 * postback whose submit_str is "add", save_info inserts a CRM_recordsPlan row built from the
 * posted form.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Text.RegularExpressions;

public partial class MIS_mb_app_crm_client_trace_plan_add_info : System.Web.UI.Page
{
	/// <summary>
	/// The user fields start with defaults and are overwritten by get_user_info. They must be
	/// filled before get_client_info_view_popedom runs, because its query is built from them.
	/// </summary>
	protected string user_username = Common.GetCookie("oabusyusername");
	protected string user_name = "";
	protected string user_dept = "";
	/// <summary>
	/// Same default that get_user_info puts back when the stored code is empty, so the LIKE
	/// patterns built from it never shrink to a bare '_%' that would match every non-empty position
	/// code.
	/// </summary>
	protected string user_assist_position_all_code = "jalnevik2015";
	protected string user_position_all_code = "jalnevik2015";
	protected string user_position_inner_id = "";
	protected string user_assist_position_inner_id = "";	
	/// <summary>
	/// Permission levels from Get_userpopedom; only "less than 1" is tested, so 0 and negative
	/// values both mean no permission.
	/// </summary>
	protected int popedom101724 = 0;
	protected int popedom101730 = 0;
	//页面顶部搜索框
	protected string index_top_content = "";
	//查询结果
	protected string search_result_up_content = "";
	/// <summary>
	/// These strings are protected so the .aspx markup, which derives from this class, can write
	/// them out as raw HTML.
	/// </summary>
	protected string search_result_down_content = "";
	//读取客户联系人列表
	protected string client_contact_list = "";
	//读取接触目的
	protected string rType_list = "";
	//客户信息
	protected string c_code = "";
	/// <summary>
	/// Filled by get_client_code; they stay empty when no CRM_client row matches.
	/// </summary>
	protected string c_name = "";
	
    protected void Page_Load(object sender, EventArgs e)
    {
		//身份验证
		int authentication = 0;
		// Appending "CS" and comparing with "CS" is true only for a null or empty value, because
		// null + "CS" is "CS". So the test means "cookie present and non-empty".
		if (Common.GetCookie("oabusywxopenid") + "CS" != "CS") {
			authentication = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
			// A positive result from the check is treated as a failure: an error token is written
			// and the response ends.
			if (authentication > 0) {
				Response.Write("info_error_wxoa");
				Response.End();
			}
		}else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS") {
			int free_verify = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
			if (free_verify > 0) {
				Response.Write("info_error_app_dqxxt");
				Response.End();
			}
		}else{
			Response.Write("info_error");
			Response.End();
		}
		
		string client_id = Request["client_id"];
		HtmEndNameSpace.HtmEnd a = new HtmEndNameSpace.HtmEnd();
		// Same null-or-empty test as above, applied to the client id.
		if (client_id + "CS" == "CS") {
			a.GetHtmEnd("联系人ID参数传入错误！");
		}		
		if (client_id.Length > 20) {
			a.GetHtmEnd("参数非法赋值！");
		}
		UserPopedomNameSpace.UserPopedom b = new UserPopedomNameSpace.UserPopedom();
		popedom101724 = b.Get_userpopedom("19.101724");//主管权限
		popedom101730 = b.Get_userpopedom("19.101730");//业务代表权限
		// Order matters here. The user info must be loaded before the visibility check, and c_code
		// must be loaded before get_client_contact_info, which searches by it.
		get_user_info(user_username);
		get_client_code(client_id);		

		// Users with the supervisor permission skip the per-client visibility query entirely.
		if (popedom101724 < 1) {
			if (get_client_info_view_popedom(client_id) < 1) {
				a.GetHtmEnd("您没有查看该客户的权限！");
			}
		}
		//页面顶部文件搜索区域
		BackGroundNameSpace.BackGround c = new BackGroundNameSpace.BackGround();
		index_top_content = c.Index_top("添加拜访计划", "当前位置：CRM->&nbsp;拜访管理", "8769", "", "");
		string searchurl = "";
		search_result_up_content = c.Search_result_up("查询结果", searchurl);
		search_result_down_content = c.Search_result_down();
		get_client_info(client_id);
		//读取客户联系人
		get_client_contact_info(c_code);
		//读取接触方式
		string rKind_list = get_base_inf_detail("client_follow_up_way_base_inf_id");
		if (rKind_list + "CS" != "CS") {
			get_rKind(rKind_list);
		}
		//读取接触目的
		get_rType_list();
		rUser.Value = user_name;
		rUsername.Value = user_username;
		
		// The lists above are rebuilt on every request, postbacks included, before the save is
		// tried.
		if (IsPostBack)
		{
			string submit_str = Request.Form["submit_str"];
			if (submit_str == "add") {
				save_info();
			}
		}		
    }
	
	/// <summary>
	/// Reads submit_str again even though Page_Load has already tested it, so a direct call still
	/// inserts only for "add".
	/// </summary>
	private void save_info(){
		string submit_str = Request.Form["submit_str"];
		
		if (submit_str == "add") {	
			FilterWordNameSpace.FilterWord filterword=new FilterWordNameSpace.FilterWord();
			
			DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
			HtmEndNameSpace.HtmEnd html = new HtmEndNameSpace.HtmEnd();
			HtmlToNtextNameSpace.HtmlToNtext htmlTo = new HtmlToNtextNameSpace.HtmlToNtext();
			string Sql;
			string S_Sql;
			string user_IP;
			
			// Each field goes through Common.getReqValue with its own type tag and length.
			// rContent is the only field taken straight from Request.Form, and it is passed
			// through HtmlToNtext instead.
			string cId = Common.getReqValue("cId", "int", 15, 0);
			string client_flow_id = Common.getReqValue("client_flow_id", "text", 50, 0);
			string client_name = Common.getReqValue("client_name", "text", 50, 0);
			string contact_flow_id_list = Common.getReqValue("contact_flow_id_list", "text", 1000, 0);
			string contact_name_list = Common.getReqValue("contact_name_list", "text", 1000, 0);
			string together_name = Common.getReqValue("together_name", "text", 255, 0);
			string rDate = Common.getReqValue("rDate", "time", 19, 0);
			string rKind = Common.getReqValue("rKind", "text", 50, 0);
			string rType = Common.getReqValue("rType", "text", 1000, 0);
			string checked_rtype_list = Common.getReqValue("checked_rtype_list", "text", 1000, 0);
			string rDay = Common.getReqValue("rDay", "int", 10, 0);
			string rUser = Common.getReqValue("rUser", "text", 100, 0);
			string rUsername = Common.getReqValue("rUsername", "text", 100, 0);
			string rContent = htmlTo.GetNtext(Request.Form["rContent"]);

			// The value list below must keep the same order as this column list. Note that the
			// rType column receives checked_rtype_list, and rDone is written as the literal '0'.
			Sql = "insert into CRM_recordsPlan (cId, client_flow_id, client_name, contact_flow_id_list, contact_name_list, rUsername, rUser, rDate, rKind, rType, rContent, rDay, rDone, input_time, inputor, inputor_name,together_name) values ('";
			Sql = Sql + SqlText(cId) + "','";
			Sql = Sql + SqlText(client_flow_id) + "','";
			Sql = Sql + SqlText(client_name) + "','";
			Sql = Sql + SqlText(contact_flow_id_list) + "','";
			Sql = Sql + SqlText(contact_name_list) + "','";
			Sql = Sql + SqlText(rUsername) + "','";
			Sql = Sql + SqlText(rUser) + "','";
			Sql = Sql + SqlText(rDate) + "','";
			Sql = Sql + SqlText(rKind) + "','";
			Sql = Sql + SqlText(checked_rtype_list) + "','";
			Sql = Sql + SqlText(rContent) + "','";
			Sql = Sql + SqlText(rDay) + "','0','";
			// The insert time comes from the server clock, formatted as yyyy-MM-dd HH:mm:ss.
			Sql = Sql + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','";
			Sql = Sql + SqlText(user_username) + "','";
			Sql = Sql + SqlText(user_name) + "','";
			Sql = Sql + SqlText(together_name) + "');";
			int RowsAffected = conn.ExecSQL(Sql);
			if (RowsAffected == 0) {
				// When an HTTP_VIA header is present the address comes from Common.GetIP;
				// otherwise REMOTE_ADDR is used directly.
				if (Request.ServerVariables["HTTP_VIA"] != null) {
					user_IP = Common.GetIP();
				} else {
					user_IP = Request.ServerVariables["REMOTE_ADDR"].ToString();
				}
				// The action log records the client flow id, the user, the department, the time,
				// the IP and a description built from the user's name.
				S_Sql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('CRM操作','" + SqlText(client_flow_id) + "','" + SqlText(user_username) + "','" + SqlText(user_dept) + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(user_IP) + "','" + SqlText(user_name) + "新增拜访计划')";
				conn.ExecSQL(S_Sql);
				Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('拜访计划保存成功！');document.location.href=\"crm_client_management.asp\";</script>");
			}else{
				html.GetAlert("拜访计划保存失败，请检查表单填写是否正确！");
			}
		}
	}	
	
	/// <summary>
	/// Only the first row is used. When no row matches, every field keeps its initializer value.
	/// </summary>
	private void get_user_info(string username){
		string Sql;
		Sql = "select name,userdept,position_all_code,assist_position_all_code,position_inner_id,assist_position_inner_id from userinf_view where username='" + SqlText(username) + "'";
		DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
		DataSet ds = conn.GetDataSet(Sql,"menuTable");
		DataTable Dt = ds.Tables["menuTable"];
		if(null != Dt && Dt.Rows.Count > 0){
			user_name = Dt.Rows[0]["name"].ToString();
			user_dept = Dt.Rows[0]["userdept"].ToString();
			user_position_all_code = Dt.Rows[0]["position_all_code"].ToString();
			user_assist_position_all_code = Dt.Rows[0]["assist_position_all_code"].ToString();
			// An empty stored code is replaced with the shared default, for the LIKE reason given
			// at the field declarations.
			if (user_assist_position_all_code + "CS" == "CS") {
				user_assist_position_all_code = "jalnevik2015";
			}
			if (user_position_all_code + "CS" == "CS") {
				user_position_all_code = "jalnevik2015";
			}
			user_position_inner_id = Dt.Rows[0]["position_inner_id"].ToString();
			user_assist_position_inner_id = Dt.Rows[0]["assist_position_inner_id"].ToString();
		}	
	}
	
	/// <summary>
	/// The client is looked up by cid. Its c_flow_id becomes c_code, which is the key used later
	/// for contacts and for the saved plan.
	/// </summary>
	private void get_client_code(string client_id){
		string sql;
		sql = "select c_flow_id,cCompany from CRM_client where cid='" + SqlText(client_id) + "'";
		DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
		DataSet ds = conn.GetDataSet(sql,"menuTable");
		DataTable dt = ds.Tables["menuTable"];
		if(null != dt && dt.Rows.Count > 0){
			c_code = dt.Rows[0]["c_flow_id"].ToString();
			c_name = dt.Rows[0]["cCompany"].ToString();
		}
	}	
	
	//查看客户权限
	private int get_client_info_view_popedom(string client_id){
		// The query returns the client's cid only if at least one branch of the OR group holds:
		// the client is unprotected, protected but owned by this user, shared through the edit or
		// check lists, owned by someone in a subordinate position, or in an area granted through
		// permission 05.101949.
		int result = 0;
		string Condition = "SELECT CRM_client.cid FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername where CRM_client.cid='" + SqlText(client_id) + "'";
		Condition = Condition + " and (";
		//自己的客户
		Condition = Condition + "(CRM_client.client_protect_status='0')";
		// A protected client matches this branch only when its cUsername equals the current user.
		Condition = Condition + " or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + SqlText(user_username) + "')";

		//分享客户
		Condition = Condition + " or (CRM_client.edit_username like '%," + SqlText(user_username) + ",%' or CRM_client.edit_position_code like '%," + SqlText(user_position_all_code) + ",%' or CRM_client.edit_position_code like '%," + SqlText(user_assist_position_all_code) + ",%' or CRM_client.check_username like '%," + SqlText(user_username) + ",%' or CRM_client.check_position_code like '%," + SqlText(user_position_all_code) + ",%' or CRM_client.check_position_code like '%," + SqlText(user_assist_position_all_code) + ",%')";

		//下属员工的客户
		Condition = Condition + " or (mis_position.position_all_code like '" + SqlText(user_position_all_code) + "_%' or mis_position.position_all_code like '" + SqlText(user_assist_position_all_code) + "_%')";
		
		//大客户下属
		Condition = Condition + " or (cArea_all_code in (SELECT DISTINCT mis_resource.resource_name_code FROM mis_resource RIGHT OUTER JOIN popedom_user ON mis_resource.resource_all_code = popedom_user.Y_InterID WHERE (mis_resource.popedom_inner_id = N'05.101949') AND (popedom_user.popedom > 0) and (popedom_user.username = '" + SqlText(user_username) + "' OR popedom_user.position_inner_id = '" + SqlText(user_position_inner_id) + "' OR popedom_user.position_inner_id = '" + SqlText(user_assist_position_inner_id) + "')))";
		Condition = Condition + ")";		

		DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
		DataSet ds = conn.GetDataSet(Condition, "menuTable");
		DataTable dt = ds.Tables["menuTable"];
		
		// Any returned row grants visibility, giving 1. No rows gives 0.
		if (dt.Rows.Count > 0) {
			result = 1;
		}
		
		return result;
	}	

	/// <summary>
	/// Copies the id, code and name into form controls so that the postback sends them back as cId,
	/// client_flow_id and client_name.
	/// </summary>
	private void get_client_info(string client_id){
		cId.Value = client_id;
		client_flow_id.Value = c_code;
		client_name.Value = c_name;
	}
	
	//读取联系人列表
	private void get_client_contact_info(string client_code){
		DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
	    // Only contacts with contact_status '1' that belong to the client code are listed.
	    string Sql = "select contact_flow_id,contact_name,contact_nick_name,contact_email from priverio_client_contact_inf where belong_client_flow_id='" + SqlText(client_code) + "' and contact_status='1'";
	    DataSet ds = conn.GetDataSet(Sql, "menuTable");
	    DataTable Dt = ds.Tables["menuTable"];
		int contact_num;
		int i;
		string contact_flow_id;
		string contact_name;
		string contact_nick_name;
		string contact_email;
	    if (Dt.Rows.Count > 0)
	    {
			// Inputs are numbered from 1 in row order. For example, three contacts give
			// f_contact_1..3, f_contact_code_1..3 and f_contact_name_1..3, and contact_count is
			// set to 3 so client script can walk them.
			contact_num = 1;
		    for (i = 0; i < Dt.Rows.Count; i++)
		    {
				contact_flow_id = HttpUtility.HtmlEncode(Dt.Rows[i]["contact_flow_id"].ToString());
				contact_name = HttpUtility.HtmlEncode(Dt.Rows[i]["contact_name"].ToString());
				contact_nick_name = Dt.Rows[i]["contact_nick_name"].ToString();
				contact_email = Dt.Rows[i]["contact_email"].ToString();
				if (string.IsNullOrEmpty(contact_nick_name))
				{
					client_contact_list = client_contact_list + "<div style=\"float:left\"><div style=\"float:left\"><input type=\"checkbox\" name=\"f_contact_" + contact_num + "\" id=\"f_contact_" + contact_num + "\" value=\"\" onclick=\"javascript:change_follow_up_contact_list_f();\" runat=\"server\"/><label for=\"f_contact_" + contact_num + "\"></label></div><div style=\"float:left;\"><font color=\"#999999\">" + contact_name + "</font><font color=gray><" + contact_nick_name + "></font>、</div></div><input type=\"hidden\" name=\"f_contact_code_" + contact_num + "\" id=\"f_contact_code_" + contact_num + "\" value=\"" + contact_flow_id + "\"/><input type=\"hidden\" name=\"f_contact_name_" + contact_num + "\" id=\"f_contact_name_" + contact_num + "\" value=\"" + contact_name + "\"/>";
				}else{
					client_contact_list = client_contact_list + "<div style=\"float:left\"><div style=\"float:left\"><input type=\"checkbox\" name=\"f_contact_" + contact_num + "\" id=\"f_contact_" + contact_num + "\" value=\"\" onclick=\"javascript:change_follow_up_contact_list_f();\" runat=\"server\"/><label for=\"f_contact_" + contact_num + "\"></label></div><div style=\"float:left;\"><font color=\"#999999\">" + contact_name + "、</font></div></div><input type=\"hidden\" name=\"f_contact_code_" + contact_num + "\" id=\"f_contact_code_" + contact_num + "\" value=\"" + contact_flow_id + "\"/><input type=\"hidden\" name=\"f_contact_name_" + contact_num + "\" id=\"f_contact_name_" + contact_num + "\" value=\"" + contact_name + "\"/>&nbsp;";
				}
				contact_num = contact_num + 1;
		    }
		    if (client_contact_list + "CS" != "CS" && Left(client_contact_list, 1) == "、") {
				client_contact_list = Right(client_contact_list, client_contact_list.Length - 1);
			}
		    if (client_contact_list + "CS" != "CS" && Right(client_contact_list, 1) == "、") {
				client_contact_list = Left(client_contact_list, client_contact_list.Length - 1);
			}
	    }
		// With frm=parent, the page answers with a script that writes the count and the list into
		// the parent window, escaped by JavaScriptStringEncode, and then ends the response.
		// Otherwise the count goes into the contact_count control.
		string frm = Request["frm"] ?? "";
		if (frm == "parent") {
			Response.Write("<script>window.parent.document.getElementById('contact_count').value='" + Dt.Rows.Count.ToString() + "';window.parent.document.getElementById('contact_area').innerHTML='" + HttpUtility.JavaScriptStringEncode(client_contact_list) + "';</script>");
			Response.End();
		}else{
			contact_count.Value = Dt.Rows.Count.ToString();
		}
	}
	
    //读取接触目的列表
    private void get_rType_list()
    {
		string Sql;
		DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
		// Reads active purposes (state '0') of sort 1005, level 2, in sort_number order. Each one
		// becomes a check_rtype_N checkbox whose value is the purpose name.
		Sql = "select sort_content_name from priverio_base_inf where state='0' and sort_id='1005' and sort_level='2' order by sort_number asc";
		DataSet ds = conn.GetDataSet(Sql, "menuTable");
		DataTable Dt = ds.Tables["menuTable"];
		int rtype_num;
		if (Dt.Rows.Count > 0) {
			rtype_num = 1;
			for (int i = 0; i < Dt.Rows.Count; i++) {
				string rtype_content = Dt.Rows[i]["sort_content_name"].ToString();
				rType_list = rType_list + "<div style=\"float:left\"><div style=\"float:left\"><input type=\"checkbox\" name=\"check_rtype_" + rtype_num + "\" id=\"check_rtype_" + rtype_num + "\" value=\"" + rtype_content + "\"  onclick=\"javascript:check_rtype();\" runat=\"server\"/><label for=\"check_rtype_" + rtype_num + "\"></label></div><div style=\"float:left;\"><font color=#999999>" + rtype_content + "、</font></div></div>";
				rtype_num = rtype_num + 1;
			}
		    if (rType_list + "CS" != "CS" && Left(rType_list, 1) == "、") {
				rType_list = Right(rType_list, rType_list.Length - 1);
			}
		    if (rType_list + "CS" != "CS" && Right(rType_list, 1) == "、") {
				rType_list = Left(rType_list, rType_list.Length - 1);
			}			
		}
		// Set even when there are no rows, so the page always gets a count, possibly 0.
		rtype_count.Value = Dt.Rows.Count.ToString();
    }	
	
	//读取接触方式列表
	private void get_rKind(string detail_list){
		// An empty-valued first item comes before the real entries.
		rKind.Items.Add(new ListItem("请选择", "")); 
		// ",," has no regex metacharacters, so this is a plain split. For example, "Phone,,Visit"
		// gives Phone and Visit.
		string[] str_Array = Regex.Split(detail_list, ",,", RegexOptions.IgnoreCase);
		for(int array_count = 0; array_count < str_Array.Length; array_count++){
			rKind.Items.Add(new ListItem(str_Array[array_count] + "", str_Array[array_count] + ""));
		}
	}
	
	//读取基础参数
	private string get_base_inf_detail(string base_inf){
		string base_inf_value = "";
		string sort_id = "";
		if (base_inf == "client_source_base_inf_id") {
			sort_id = "1001";
		}
		if (base_inf == "client_grade_base_inf_id") {
			sort_id = "1002";
		}
		if (base_inf == "client_trade_base_inf_id") {
			sort_id = "1003";
		}
		if (base_inf == "client_group_base_inf_id") {
			sort_id = "1008";
		}
		if (base_inf == "client_follow_up_purpose_base_inf_id") {
			sort_id = "1005";
		}
		if (base_inf == "client_follow_up_way_base_inf_id") {
			sort_id = "1004";
		}
		string sql = "select sort_content_name from priverio_base_inf where sort_id='" + sort_id + "' and sort_level=2 order by sort_number asc";
		DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
		DataSet ds = conn.GetDataSet(sql, "menuTable");
		DataTable dt = ds.Tables["menuTable"];
		
		if (null != dt && dt.Rows.Count > 0) {
			for (int i = 0; i < dt.Rows.Count; i++) {
				// Each name gets a ",," prefix and the leading one is then stripped. For example,
				// rows A and B give ",,A,,B" and then "A,,B". No rows gives "".
				base_inf_value = base_inf_value + ",," + dt.Rows[i]["sort_content_name"].ToString();
			}
		    if (base_inf_value + "CS" != "CS" && Left(base_inf_value, 2) == ",,") {
				base_inf_value = Right(base_inf_value, base_inf_value.Length - 2);
			}
		    if (base_inf_value + "CS" != "CS" && Right(base_inf_value, 2) == ",,") {
				base_inf_value = Left(base_inf_value, base_inf_value.Length - 2);
			}
		}
		return base_inf_value;
	}	
	
	//左截取
	private string Left(string param,int length){
		// Substring throws when length exceeds the string's length, so callers check for non-empty
		// first and ask for at most 2 characters.
		string result = param.Substring(0, length);
		return result;
	}
	//右截取
	private string Right(string param,int length){
		// Returns the last length characters. For example, Right("abc", 2) gives "bc".
		string result = param.Substring(param.Length - length, length);
		return result;
	}	
	
	//SQL文本转义
	private string SqlText(string value){
		// Doubles each single quote so the value stays inside a quoted SQL literal. For example,
		// O'Neil becomes O''Neil, and null becomes an empty string.
		return (value ?? "").Replace("'", "''");
	}
}
