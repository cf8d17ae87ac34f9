/*
 * Looks up the multi_meeting rows with enter_flag 0 for the requested meeting_id and writes one
 * UTF-8 URL-encoded reply. The reply holds the usernames and names, the subject, the description,
 * the starter and the over_flag, with "$@" between sections. An empty or over-50-character id
 * returns only "error@".
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

public partial class MIS_pc_desk_get_meeting_username : System.Web.UI.Page
{
	protected void Page_Load(object sender, EventArgs e)
	{
		FilterWordNameSpace.FilterWord pFilterWord = new FilterWordNameSpace.FilterWord();
		// A missing meeting_id becomes an empty string, so the request falls through to the bare
		// "error@" reply.
		string meeting_id = pFilterWord.GetFilterWord((Request["meeting_id"] == null) ? "" : Request["meeting_id"].ToString());


		string rsp = "error@";
		string name = "@";

		string meeting_subject = "";//会议主题
		string description = "";//会议说明
		string start_username = "";//会议发起者
		string start_name = "";//会议发起者

		if (!string.IsNullOrEmpty(meeting_id) && (meeting_id.Length <= 50))
		{
			DbConnNameSpace.DbConn pDbConn = new DbConnNameSpace.DbConn();
			string cmdText = "SELECT username, name, meeting_subject, description, user_flag, over_flag " +
							"FROM multi_meeting " +
							"WHERE (meeting_id = '" + meeting_id.Replace("'", "''") + "') AND (enter_flag = 0) order by Id";

			DataSet ds = pDbConn.GetDataSet(cmdText, "user_infTable");
			DataTable dtPerson = ds.Tables["user_infTable"];
			int rowCount = dtPerson.Rows.Count;

			string over_flag = "0";//结束标志
			if ((dtPerson != null) && (rowCount > 0))
			{
				// If no rows match, rsp keeps "error@" and the reply is still built with the
				// default subject and description.
				rsp = "";
				for (int i = 0; i < rowCount; i++)
				{
					rsp += dtPerson.Rows[i]["username"].ToString() + "@";
					name += dtPerson.Rows[i]["name"].ToString() + "@";
					if (dtPerson.Rows[i]["meeting_subject"].ToString() != "")
					{
						meeting_subject = dtPerson.Rows[i]["meeting_subject"].ToString();
					}
					if (dtPerson.Rows[i]["description"].ToString() != "")
					{
						description = dtPerson.Rows[i]["description"].ToString();
					}
					// If several rows have user_flag "0", the last one in Id order becomes the
					// starter. Subject and description likewise keep the last non-empty value.
					if (dtPerson.Rows[i]["user_flag"].ToString() == "0")
					{
						start_username = dtPerson.Rows[i]["username"].ToString();
						start_name = dtPerson.Rows[i]["name"].ToString();
					}
					over_flag = dtPerson.Rows[i]["over_flag"].ToString();
				}
			}

			if (meeting_subject == "")
			{
				meeting_subject = "群会议";
			}
			if (description == "")
			{
				description = "暂无说明";
			}

			// For rows alice/A and bob/B, the reply starts "alice@bob@$@@A@B@$@".
			rsp = rsp + "$@" + name + "$@" + meeting_subject + "@$@" + description + "@$@" + start_username + "@$@" + start_name + "@$@" + over_flag;
		}
		Response.Write(HttpUtility.UrlEncode(rsp, System.Text.Encoding.UTF8));
	}

}
