/*
 * Answers an app request for one meeting's details as a JSON-style string. Page_Load requires
 * username, phone_sn, page_sn and meeting_id, then checks the pass through check_pagesn, writing
 * "info_error" or "check_error" on failure. Only when both checks pass does meeting_info run. It
 * confirms the caller is listed in multi_meeting for that meeting, then reads the meeting row,
 * with meeting_info "0" for found and "1" otherwise.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_chat_meeting_info : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
	protected string meeting_id = "";

	protected void Page_Load(object sender, EventArgs e)
	{
		string strUsername = Request["username"];
		user_username = strUsername;
		string strPhone_sn = Request["phone_sn"];
		string strPage_sn = Request["page_sn"];
		FilterWordNameSpace.FilterWord filterWord = new FilterWordNameSpace.FilterWord();
		ClearHtmlNamespace.ClearHtml clearHtml = new ClearHtmlNamespace.ClearHtml();
		meeting_id = Request["meeting_id"];

		//当下面任何一个为空时返回失败信息

		int return_error = 0;

		// Appending "CS" makes a null and an empty value both compare equal to "CS" (for example,
		// null + "CS" gives "CS"), so missing and blank parameters are rejected alike.
		if (strUsername + "CS" == "CS" || strPhone_sn + "CS" == "CS" || strPage_sn + "CS" == "CS" || meeting_id + "CS" == "CS")
		{
			Response.Write("info_error");
			return_error = 1;
			// Response.End stops the request, and return_error still guards the later blocks so no
			// second output is written.
			Response.End();
		}

		if (return_error == 0)
		{
			//判断通行证是否正确
			CheckAppPagesnNamespace.CheckAppPagesn checkAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
			// Any result other than 1 is treated as a failed pass check.
			int iResult = checkAppPagesn.check_pagesn(strUsername, strPhone_sn, strPage_sn);

			if (iResult != 1)
			{
				Response.Write("check_error");
				return_error = 1;
				Response.End();
			}

		}

		if (return_error == 0)
		{
			string strSql = meeting_info();
			Response.Write(strSql);
		}
	}

	private string meeting_info()
	{
		string json_data = "";
		string json_result = "";

		if (meeting_id + "CS" == "CS")
		{
			json_result = "{\"meeting_info\":\"1\"}";
		}

		if (meeting_id + "CS" != "CS")
		{
			DbConnNameSpace.DbConn dbCon = new DbConnNameSpace.DbConn();
			// Single quotes are doubled so the id stays inside the SQL string literal; the first
			// row with user_flag=0 supplies the meeting_add fields.
			string sql = "SELECT top 1 * from multi_meeting where meeting_id='" + meeting_id.Replace("'", "''") + "' and user_flag=0;";

			// The caller's username must have a row for this meeting; otherwise the failure JSON
			// is returned before the meeting row is read.
			DataTable dt_member = dbCon.GetDataSet("select id from multi_meeting where meeting_id=@meeting_id and username=@username", "dt_member", new string[,] { { "meeting_id", meeting_id }, { "username", user_username } }).Tables["dt_member"];
			if (dt_member == null || dt_member.Rows.Count == 0)
			{
				return "{\"meeting_info\":\"1\"}";
			}
			DataSet ds = dbCon.GetDataSet(sql, "menuTable");
			DataTable dt = ds.Tables["menuTable"];

			if (dt != null && dt.Rows.Count > 0)
			{
				string meeting_subject = dt.Rows[0]["meeting_subject"].ToString();
				string description = dt.Rows[0]["description"].ToString();
				string meeting_add_username = dt.Rows[0]["username"].ToString();
				string meeting_add_name = dt.Rows[0]["name"].ToString();
				json_result += "{\"meeting_info\":\"0\",";
	
				// Free-text fields are URL-encoded so quotes or spaces in them do not break the
				// hand-built JSON; the username is written as is.
				json_result = json_result + "\"meeting_subject\":\"" + HttpUtility.UrlEncode(meeting_subject) + "\",";
				json_result = json_result + "\"description\":\"" + HttpUtility.UrlEncode(description) + "\",";
				json_result = json_result + "\"meeting_add_username\":\"" + meeting_add_username + "\",";
				json_result = json_result + "\"meeting_add_name\":\"" + HttpUtility.UrlEncode(meeting_add_name) + "\"}";
			}
			else {
				json_result = "{\"meeting_info\":\"1\"}";
			}
		}

		if (json_result + "CS" != "CS")
		{
			json_data = json_result;
		}

		return json_data;
	}

	/// <summary>
	/// Returns the first length characters. Length must not exceed param's length or Substring
	/// throws, while an empty param yields "" for any length.
	/// </summary>
	private string Left(string param, int length)
	{
		// 返回 string String 的左边字符 
		// 从第一个位置开始取出长度为length的字符串 
		string result = "";

		// 当字符长度大于0的情况下进行查找 
		if (param.Length > 0)
		{
			result = param.Substring(0, length);
		}

		// 返回截取的子字符 
		return result;
	}

	/// <summary>
	/// Returns the last length characters, for example "meeting" with 3 gives "ing"; the same
	/// length rule as Left applies.
	/// </summary>
	private string Right(string param, int length)
	{
		// 返回 string String 的右边字符 
		string result = "";

		// 当字符长度大于0的情况下进行查找 
		if (param.Length > 0)
		{
			// 开始截取剩余的子字符串，从 后边开始截取 
			result = param.Substring(param.Length - length, length);
		}
		// 返回截取的子字符 
		return result;
	}
}
