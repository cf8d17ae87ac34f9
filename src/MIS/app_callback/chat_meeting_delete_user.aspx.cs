/*
 * Removes one participant from a multi-person meeting for a mobile app and writes back a small
 * JSON status string. Page_Load checks that every request parameter is present and that the page
 * serial passes check_pagesn. It then fills the requester and target fields from userinf_view and
 * calls delete_favorites. That method requires the requester to have a multi_meeting row with
 * user_flag=0, then removes the target's rows, posts a notice to Msg and resets flags in one
 * batch.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


using System.Net.Mail;
using System.Net.Sockets;


public partial class MIS_app_callback_chat_meeting_delete_user : System.Web.UI.Page
{
	protected string user_username = "";
	protected string user_name = "";
	protected string user_dept = "";
	/// <summary>
	/// Kept when the requester has no row, and restored by get_user_info when the looked-up value
	/// is empty.
	/// </summary>
	protected string user_assist_position_all_code = "jalnevik2015";
	protected string user_position_all_code = "";
	protected string user_position = "";

	/// <summary>
	/// Set from the chat_username parameter, and names the participant whose multi_meeting rows are
	/// deleted.
	/// </summary>
	protected string chat_username = "";
	protected string chat_user_name = "";
	protected string chat_user_dept = "";
	protected string chat_user_position = "";
	
	protected string meeting_id = "";
	
	
	protected void Page_Load(object sender, EventArgs e)
	{
		//------CheckLegalSession----
		string username = Request["username"];
		user_username = username;
		string phone_sn = Request["phone_sn"];
		string page_sn = Request["page_sn"];
		chat_username = Request["chat_username"];
		meeting_id = Request["meeting_id"];
		
		int info_error_flag = 0;
        // Appending "CS" makes null and "" both compare equal to "CS", so one test rejects a
        // missing or empty value for any of the five parameters.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS"  || chat_username + "CS" == "CS"  || meeting_id + "CS" == "CS" )
        {
            Response.Write("info_error");
            info_error_flag = 1;
            Response.End();
        }

        if (info_error_flag == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn check_app_pagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return of exactly 1 counts as a valid serial; any other value ends the
            // response with check_error.
            int web_pagesn_flag = check_app_pagesn.check_pagesn(username, phone_sn, page_sn);
            if (web_pagesn_flag != 1)
            {
                Response.Write("check_error");
                info_error_flag = 1;
                Response.End();
            }
        }
		//----CheckLegalSession----
		
		if (info_error_flag == 0)
        {
			// Both lookups must run before delete_favorites, because the notice it inserts uses
			// user_name and chat_user_name.
			get_user_info(user_username);
			get_chat_user_info(chat_username);
			
			string delete_favorites_var = delete_favorites();
			
			
			Response.Write(delete_favorites_var);
		}
	}
	
	private string delete_favorites()
	{
		 string return_str = "";
		 string delete_chat_friend_result = "{\"send_sucess\":\"1\"}";
		 
		 // Page_Load already rejects an empty chat_username, so this branch only matters for other
		 // callers.
		 if( chat_username + "CS" == "CS")
		 {
			 delete_chat_friend_result = "{\"send_sucess\":\"1\"}";
			 
		 }else{
			
			 DbConnNameSpace.DbConn DbConn_1 = new DbConnNameSpace.DbConn();
			 // Only a requester with a row where user_flag=0 for this meeting may remove someone;
			 // with no such row the method returns status 0 and changes nothing.
			 DataTable dt_org = DbConn_1.GetDataSet("select id from multi_meeting where meeting_id=@meeting_id and username=@username and user_flag=0", "dt_org", new string[,] { { "meeting_id", meeting_id }, { "username", user_username } }).Tables["dt_org"];
			 if (dt_org == null || dt_org.Rows.Count == 0)
			 {
				 return "{\"send_sucess\":\"0\"}";
			 }
			 
			 // Each value is wrapped in quotes with single quotes doubled by sql_escape, so O'Neil
			 // becomes O''Neil.
			 string sql_str_del_multi_meeting = "delete from multi_meeting where username='"+sql_escape(chat_username)+"' and meeting_id='"+sql_escape(meeting_id)+"';";

			 // Inserts an HTML notice that names the host and the removed user. Receive is the
			 // literal text organizer_username, not a variable.
			 string sql_Msg = "insert into Msg (Send,Receive,meeting_id,Content) values('"+sql_escape(user_username)+"','organizer_username','"+sql_escape(meeting_id)+"','<b><font color=blue>与会人员更新通知：</font></b>主持人"+sql_escape(user_name)+"已将“<font color=red>"+sql_escape(chat_user_name)+"</font>”彻底移出本次多人会议！');";
			 
			 
			 
			 // Clears add_user_flag and read_flag on every row of the meeting that still has
			 // enter_flag=0.
			 string sql_update_flag = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='"+sql_escape(meeting_id)+"';";
			 
			 // The three statements are sent as one batch, and the code treats any nonzero return
			 // as failure (status 0).
			 int exec_result = DbConn_1.ExecSQL(sql_str_del_multi_meeting+sql_Msg+sql_update_flag);
			 
			 
			 if(exec_result != 0)
			 {
				 delete_chat_friend_result = "{\"send_sucess\":\"0\"}";
			 }else{
				 delete_chat_friend_result = "{\"send_sucess\":\"1\"}";
			 }
		 }
		 
		 if(delete_chat_friend_result+"CS" != "CS")
		 {
			return_str = delete_chat_friend_result;
		 }
		 
		return return_str;
	}
	
	private string sql_escape(string value)
	{
		if (value == null)
		{
			return "";
		}
		return value.Replace("'", "''");
	}
	
	
	/// <summary>
	/// Returns the first length characters, so Left("abcd", 2) gives "ab"; an empty input gives "".
	/// </summary>
	private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Returns the last length characters, so Right("abcd", 2) gives "cd"; an empty input gives "".
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
	private void get_user_info(string username)
	{
		string check_command_str="select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='"+sql_escape(username)+"'";
        DbConnNameSpace.DbConn check_command_dbconn = new DbConnNameSpace.DbConn();
        DataSet check_command_myDataSet = check_command_dbconn.GetDataSet(check_command_str, "menuTable"); 
        DataTable check_command_login_DataTable = check_command_myDataSet.Tables["menuTable"];
        if (check_command_login_DataTable != null)
        {
            if (check_command_login_DataTable.Rows.Count > 0)
            {
                // Only the first row is used. If there is no row, the fields keep their initial
                // values, so the notice then carries an empty name.
                user_name = check_command_login_DataTable.Rows[0]["name"].ToString();
				user_dept = check_command_login_DataTable.Rows[0]["userdept"].ToString();
				user_position_all_code = check_command_login_DataTable.Rows[0]["position_all_code"].ToString();
				user_assist_position_all_code = check_command_login_DataTable.Rows[0]["assist_position_all_code"].ToString();
				
				if(user_assist_position_all_code+"CS" == "CS")
				{
					user_assist_position_all_code = "jalnevik2015";
				}
			}
		}
	}
	
	private void get_chat_user_info(string chat_username)
	{
		string check_command_str="select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='"+sql_escape(chat_username)+"'";
        DbConnNameSpace.DbConn check_command_dbconn = new DbConnNameSpace.DbConn();
        DataSet check_command_myDataSet = check_command_dbconn.GetDataSet(check_command_str, "menuTable"); 
        DataTable check_command_login_DataTable = check_command_myDataSet.Tables["menuTable"];
        if (check_command_login_DataTable != null)
        {
            if (check_command_login_DataTable.Rows.Count > 0)
            {
                chat_user_name = check_command_login_DataTable.Rows[0]["name"].ToString();
				chat_user_dept = check_command_login_DataTable.Rows[0]["userdept"].ToString();
				// The position shown for the target comes from post_name, not from
				// position_all_code.
				chat_user_position = check_command_login_DataTable.Rows[0]["post_name"].ToString();
			}
		}
	}

}
