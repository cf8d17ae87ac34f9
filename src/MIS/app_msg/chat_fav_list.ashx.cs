/*
 * Returns an HTML fragment listing the requesting user's saved chat contacts. ProcessRequest
 * rejects an empty username or page_sn, checks the page_sn against the database and then checks a
 * cell permission, stopping with a message when a check fails. It then queries the user's
 * favorites joined with user and position data and writes one tappable row per contact. The
 * request state it needs sits in the hc, username and park_url fields.
 */
using System;
using System.Web;
using System.Data;
using DbConnNameSpace;
using AppCellPopedomNamespace;
using CheckAppPagesnNamespace;

public class chat_fav_list : IHttpHandler
{
	protected HttpContext hc;
	public void ProcessRequest(HttpContext context)
	{
		this.hc = context;
		context.Response.ContentType = "text/plain";
		this.username = Common.FilterWord(this.hc.Request["username"]);
		string pageSn = Common.FilterWord(this.hc.Request["page_sn"]);
		// A null or empty value makes the sum exactly "CS", because null concatenates as an empty
		// string, so both missing and blank parameters are rejected.
		if ((this.username + "CS") == "CS" || (pageSn + "CS") == "CS")
		{
			this.hc.Response.Write("参数错误");
			return;
		}
		DbConn dbConn = new DbConn();
		CheckAppPagesn checkAppPagesn = new CheckAppPagesn();
		int pagesnCheck = checkAppPagesn.check_pagesn_db(this.username, pageSn);
		// Only a result of exactly 1 passes; any other value sends the disconnected message with
		// the current time.
		if (pagesnCheck != 1)
		{
			this.hc.Response.Write("连接已断开，请尝试重新打开本界面，或重新登录。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			return;
		}
		AppCellPopedom appCellPopedom = new AppCellPopedom();
		int pop = appCellPopedom.GetCell("100177", this.username);
		// Any positive result stops the request; zero or negative lets it continue.
		if (pop > 0)
		{
			this.hc.Response.Write("注册码过期或者超出人数");
			return;
		}
		// The request's host header is used to build absolute URLs for contact photos.
		this.park_url = HttpContext.Current.Request.ServerVariables["http_host"];
		// The right outer joins keep every favorites row even with no matching user or position,
		// so name and inner_id can come back empty. Doubling single quotes keeps the username
		// inside its SQL string literal.
		string sQLString = "SELECT Onlineuser_Favorites.myname, Onlineuser_Favorites.id, Onlineuser_Favorites.username, Onlineuser_Favorites.add_time,userinf.inner_id,userinf.name, userinf.userdept, userinf.online_time, userinf.user_status, mis_position.pri,userinf.inner_id, userinf.hide_login, mis_position.userlevel FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN Onlineuser_Favorites ON userinf.username = Onlineuser_Favorites.username where myname='" + this.username.Replace("'", "''") + "' order by Onlineuser_Favorites.username asc";
		DbConn dbConn2 = new DbConn();
		DataTable favoritesTable = dbConn2.GetDataSet(sQLString, "dt").Tables["dt"];
		string html = "";
		
		if (favoritesTable != null && favoritesTable.Rows.Count > 0)
		{
			html += "<div class=\"chatlist_title\">"+"联系人列表"+"</div>";
			html += "<div class=\"weui-cells\" style=\"margin-top:0;\">";
			for (int i = 0; i < favoritesTable.Rows.Count; i++)
			{
				string favId = favoritesTable.Rows[i]["id"].ToString();
				string favUsername = favoritesTable.Rows[i]["username"].ToString();
				string favName = favoritesTable.Rows[i]["name"].ToString();
				string favDept = favoritesTable.Rows[i]["userdept"].ToString();
				string favInnerId = favoritesTable.Rows[i]["inner_id"].ToString();
				// Values are JavaScript-escaped for the quoted call arguments, then HTML-encoded
				// because the whole call sits inside a double-quoted attribute.
				html = html + "<div class=\"weui-cell chatlist\" ontouchstart=\"this.style.backgroundColor='#eeeeee'\" ontouchend=\"this.style.backgroundColor='#fff'\" onclick=\"openChatPersonPage('" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(favUsername)) + "','" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(favName)) + "','" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(favInnerId)) + "')\">";
				// If the photo fails to load, onerror swaps in a default image.
				html = html + "<div class=\"weui-cell__hd\"><img class=\"chatlist_img\" src=\"http://" + HttpUtility.HtmlEncode(this.park_url) + "/files/user_pic/" + HttpUtility.HtmlEncode(favInnerId) + "_nEO_img.jpg\" onerror=\"this.src='images/userface3.png'\"></div>";
				html += "<div class=\"weui-cell__bd\">";
				html = html + "<p class=\"chatlistuser_name\" data-username=\"" + HttpUtility.HtmlEncode(favUsername) + "\">" + HttpUtility.HtmlEncode(favName) + "</p>";
				html += "</div>";
				html += "<div class=\"weui-cell__ft\"></div>";
				html += "</div>";
			}
			html += "</div>";
		}
		else
		{
			html += "暂无无记录，可点击聊天界面右上角添加。";
		}
		this.hc.Response.Write(html);
	}
	
	/// <summary>
	/// Returning false gives each request a new instance, so the per-request fields are never
	/// shared.
	/// </summary>
	public bool IsReusable
	{
		get
		{
			return false;
		}
	}

	protected string user_name = "";
	protected string user_dept = "";
	protected string user_assist_position_all_code = "jalnevik2015";
	protected string user_position_all_code = "";
	protected string user_position = "";
	protected string chat_user_name = "";
	protected string chat_user_dept = "";
	protected string chat_user_position = "";
	protected string username = "";
	protected string chat_username = "";
	protected string park_url = "";
}
