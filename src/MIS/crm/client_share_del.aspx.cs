/*
 * Takes a comma-separated list of client flow ids from the query string and, on postback, blanks
 * the check and edit columns of those CRM_client rows. Page_Load trims the list and then calls
 * get_user_info, which fills the user fields that assigne_client later writes into the action log,
 * so that call must come first. An empty list ends the page with a message. Otherwise the form
 * inputs are prefilled, and a postback runs the update, the log insert and a script that reloads
 * the management frame.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;

using BackGroundNameSpace;
using DbConnNameSpace;
using UserEfficacyNameSpace;
using HtmEndNameSpace;

public partial class MIS_crm_client_share_del : System.Web.UI.Page
{
	/// <summary>
	/// Read from the cookie when the page object is built, before Page_Load runs.
	/// </summary>
	protected string user_username = Common.GetCookie("oabusyusername");
	protected string user_name = "";
	protected string user_dept = "";
	/// <summary>
	/// get_user_info puts this value back when the looked-up assist code is empty.
	/// </summary>
	protected string user_assist_position_all_code = "jalnevik2015";
	protected string user_position_all_code = "";
	
	protected string index_top_content = "";
	protected string search_term_up_content = "";
	protected string search_term_down_content = "";
	protected string search_result_up_content = "";
	protected string search_result_down_content = "";
	
	protected HtmlInputText return_time;
	protected HtmlTextArea client_code;
	protected HtmlInputButton submit_button;
	
	protected void Page_Load(object sender, EventArgs e)
	{
		UserEfficacy userEfficacy = new UserEfficacy();
		userEfficacy.GetUserEfficacy();

		BackGround back_ground_form = new BackGround();
		HtmEnd htm_end=new HtmEnd();
		
		string back_urlstr="";
		search_result_up_content = back_ground_form.Search_result_up("查询结果", back_urlstr);
		search_result_down_content = back_ground_form.Search_result_down();
		
		string client_all_code = Request.QueryString["client_all_code"];
		// Appending "CS" makes null and "" compare equal to "CS", so this test passes only for a
		// non-empty string: null gives "CS", while "12," gives "12,CS".
		if (client_all_code + "CS" != "CS")
		{
			if (client_all_code + "CS" != "CS")
			{
				// Removes at most one leading and one trailing comma, so ",12,34," becomes
				// "12,34". A string of just "," becomes "" after the first strip, which the next
				// check catches.
				if (Left(client_all_code, 1) == ",")
					client_all_code = Right(client_all_code, client_all_code.Length - 1);
			}
			
			if (client_all_code + "CS" != "CS")
			{
				if (Right(client_all_code, 1) == ",")
					client_all_code = Left(client_all_code, client_all_code.Length - 1);
			}
		}
		
		//获取登录用户组信息
		this.get_user_info(user_username);
		
		// Runs after the user lookup, so the user fields are already set even when the page stops
		// here.
		if (client_all_code + "CS" == "CS")
		{
			htm_end.GetHtmEnd("未选择需要回收的客户，请先进行选择！");
			return;
		}
		else
		{
			client_code.Value = client_all_code;
			return_time.Value = DateTime.Now.ToString("yyyy-MM-dd");
		}
		
		// assigne_client is only reached when the list is non-empty, because the empty case
		// returned above.
		if (IsPostBack)
		{
			assigne_client(client_all_code);
		}
	}
	
	//回收客户
	private void assigne_client(string client_all_code)
	{
		string submit_str = Request.Form["submit_str"];
		string cUser = Request.Form["cUser"];
		string cUsername = Request.Form["cUsername"];
		string return_time = Request.Form["return_time"];//back time
		
		if (return_time + "CS" == "CS")
		{
			DateTime c_date = DateTime.Now;
			return_time = c_date.ToString("yyyy-MM-dd HH:mm:ss");
		}
		
		if (client_all_code + "CS" != "CS")
		{
			if (client_all_code + "CS" != "CS")
			{
				if (Left(client_all_code, 1) == ",")
					client_all_code = Right(client_all_code, client_all_code.Length - 1);
			}
			
			if (client_all_code + "CS" != "CS")
			{
				if (Right(client_all_code, 1) == ",")
					client_all_code = Left(client_all_code, client_all_code.Length - 1);
			}
		}
		
		//========================
		//保存客户信息
		//========================
		if (client_all_code + "CS" != "CS" && submit_str == "add")
		{
			// Quotes are doubled first, and then each comma becomes a closing quote plus an OR
			// clause. "12,34" turns into "12' or c_flow_id='34", so the WHERE clause reads
			// (c_flow_id='12' or c_flow_id='34').
			string client_code_arr = SqlQuote(client_all_code).Replace(",", "' or c_flow_id='");
			string sqlStr = "update CRM_client set check_name='',check_username='',check_position_name='',check_position_code='',edit_name='',edit_username='',edit_position_name='',edit_position_code='' where (c_flow_id='" + client_code_arr + "');";
			DbConn myConn = new DbConn();
			int sqlExec = myConn.ExecSQL(sqlStr);
			// The log row and the success script are written only when ExecSQL returns 0.
			if (sqlExec == 0)
			{
				//================================
				//记录操作者信息的日志 - 开始
				//================================
				string LogIP = Common.GetIP();
				string LogStr = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description,description_more) Values('CRM操作','','" + SqlQuote(user_username) + "',";
				LogStr = LogStr + "'" + SqlQuote(user_dept) + "',";
				LogStr = LogStr + "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',";
				LogStr = LogStr + "'" + SqlQuote(LogIP) + "',";
				// Name and fixed text are joined with no separator into description, and the
				// trimmed id list goes into description_more.
				LogStr = LogStr + "'" + SqlQuote(user_name);
				LogStr = LogStr + "操作回收客户：回收客户编号详见description_more字段信息','" + SqlQuote(client_all_code) + "')";
				myConn.ExecSQL(LogStr);
				//================================
				//记录操作者信息的日志 - 结束
				//================================
				
				Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('回收客户成功！');window.top.document.getElementById('maincontent').src='/mis/crm/client_share_management.aspx';window.top.top_dilog_close();</script>");
			}
		}
	}
	
	//获取登录用户组信息
	//=====================================================
	private void get_user_info(string username)
	{
		string sqlStr="select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='"+SqlQuote(username)+"'";
		DbConn myConn=new DbConn();
		DataSet myDs=myConn.GetDataSet(sqlStr,"menuTable");
		DataTable myDt=myDs.Tables["menuTable"];
		
		// With no matching row, the user fields keep their initial values.
		if (myDt!=null && myDt.Rows.Count>0)
		{
			user_name=myDt.Rows[0]["name"].ToString();
			user_dept=myDt.Rows[0]["userdept"].ToString();
			user_position_all_code=myDt.Rows[0]["position_all_code"].ToString();
			user_assist_position_all_code=(myDt.Rows[0]["assist_position_all_code"].ToString());
			
			if(user_assist_position_all_code + "CS" == "CS")
			{
				user_assist_position_all_code="jalnevik2015";
			}
		}
	}
	
	//转义SQL字符串中的单引号
	//=====================================================
	private string SqlQuote(string value)
	{
		if (value == null)
			return "";
		// Doubling single quotes keeps a value inside its SQL string literal: O'Neil becomes
		// O''Neil. Null becomes "".
		return value.Replace("'", "''");
	}
	
	//取左边length个字符
	//=====================================================
	private string Left(string param, int length)
	{
		string result = "";
		// Empty input gives "". Otherwise Substring throws if length is larger than the string.
		if (param.Length > 0)
			result = param.Substring(0, length);
		return result;
	}
	
	//取右边length个字符
	//=====================================================
	private string Right(string param, int length)
	{
		string result = "";
		// Takes the last length characters, so Right("12,34", 4) gives "2,34".
		if (param.Length > 0)
			result = param.Substring(param.Length - length, length);
		return result;
	}
}
