/*
 * Deletes or hides a chat message and writes one status word back as the whole response. Page_Load
 * reads five request values through the word filter and requires the user name and hardware check
 * to return 1. It then builds one SQL statement, chosen by act_flag. A message is picked either by
 * numeric id or, when msgid contains "code_", by that whole string used as a unique code. The
 * response stays "save_error" unless a statement runs and its result check passes.
 */
using System;
using System.Data;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.VisualBasic;

using System.Web.SessionState;

public partial class MIS_pc_desk_del_msg:System.Web.UI.Page,IRequiresSessionState
{
	protected System.Web.Profile.DefaultProfile Profile {
		get { return (System.Web.Profile.DefaultProfile) Context.Profile; }
	}

	protected ASP.global_asax ApplicationInstance {
		get { return (ASP.global_asax) Context.ApplicationInstance; }
	}

	protected void Page_Load(object sender, System.EventArgs e)
	{
		string backmsg="save_error";
		FilterWordNameSpace.FilterWord fw=new FilterWordNameSpace.FilterWord();
		string tokenusername=fw.GetFilterWord(Request["tokenusername"] ?? "");
		string hardware=fw.GetFilterWord(Request["hardware"] ?? "");
		string act_flag=fw.GetFilterWord(Request["act_flag"] ?? "");
		string msgid=fw.GetFilterWord(Request["msgid"] ?? "");
		string meeting_id=fw.GetFilterWord(Request["meeting_id"] ?? "");
		string unique_code="";

		int backFlag_veri=0;
		// Appending "CS" and comparing with "CS" is true only for a non-empty string. User names
		// longer than 25 characters skip verification, so the request ends with save_error.
		if(tokenusername+"CS"!="CS" && hardware+"CS"!="CS" && tokenusername.Length<=25)
		{
			VerifyUserHardwareNamespace.VerifyUserHardware verify_user_hardware=new VerifyUserHardwareNamespace.VerifyUserHardware();
			int code_veri=verify_user_hardware.GetVerifyUserHardware(tokenusername,hardware);
			if(code_veri==1)
			{
				backFlag_veri=1;
			}
		}

		if(backFlag_veri==1)
		{
			DbConnNameSpace.DbConn dbc=new DbConnNameSpace.DbConn();

			// A msgid such as "code_abc" moves into unique_code and msgid becomes "0". The later
			// TryParse then succeeds, and each branch below switches to its unique_code statement.
			if(msgid.IndexOf("code_")>-1)
			{
				unique_code=msgid;
				msgid="0";
			}

			// Single quotes are doubled because these values are placed inside quoted SQL literals
			// below.
			tokenusername=tokenusername.Replace("'","''");
			meeting_id=meeting_id.Replace("'","''");
			unique_code=unique_code.Replace("'","''");
			long msgid_number;
			// A non-numeric msgid falls back to "0", which the branches below treat as no message
			// unless a unique code was given.
			if(!long.TryParse(msgid,out msgid_number))
			{
				msgid="0";
			}


			if(act_flag=="meetingchat")
			{
				if(msgid!="0"||unique_code!="")
				{
					string member_sql="select id from multi_meeting where meeting_id='"+meeting_id+"' and username='"+tokenusername+"' and user_flag=0";
					System.Data.DataSet member_ds;
					System.Data.DataTable new_member;
					int member_count;
					member_ds=dbc.GetDataSet(member_sql,"user_infTable");
					new_member = member_ds.Tables["user_infTable"];
					member_count=new_member.Rows.Count;

					string sql;
					sql="delete from msg where meeting_id='"+meeting_id+"' and id="+msgid;
					if(unique_code!="")
					{
						sql="delete from msg where meeting_id='"+meeting_id+"' and unique_code='"+unique_code+"'";
					}

					// A user with no multi_meeting row for this meeting where user_flag is 0 may
					// delete only their own message, and only within 4 minutes of DateAndTime. A
					// matching member may delete any message in the meeting.
					if(member_count==0)
					{
						sql=sql+" and send='"+tokenusername+"' and datediff(minute,DateAndTime,getdate())<4";
					}
					int backCount=dbc.ExecSQL(sql);

					
					if(backCount==0)
					{
						backmsg="del_sucess";
					}
				
				}
			}


			if(act_flag=="msgchat")
			{
				if(msgid!="0"||unique_code!="")
				{
				string sql;
				// In one-to-one chat (meeting_id 'both'), only the sender may delete, and only in
				// the first 4 minutes after DateAndTime.
				sql="delete from msg where meeting_id='both' and id="+msgid+" and send='"+tokenusername+"' and datediff(minute,DateAndTime,getdate())<4";

				if(unique_code!="")
				{
					sql="delete from msg where meeting_id='both' and unique_code='"+unique_code+"' and send='"+tokenusername+"' and datediff(minute,DateAndTime,getdate())<4";
				}


				int backCount=dbc.ExecSQL(sql);
				
				if(backCount==0)
				{
					backmsg="del_sucess";
				}
				
				
				}

			}

			if(act_flag=="hidemsg")
			{
				if(msgid!="0"||unique_code!="")
				{
				// Hiding sets the sender or receiver flag, whichever side the calling user is on.
				string sql="update msg set Sender_Flag=1 where meeting_id='both' and id="+msgid+" and send='"+tokenusername+"';update msg set Receiver_Flag=1 where meeting_id='both' and id="+msgid+" and Receive='"+tokenusername+"';";
				if(unique_code!="")
				{
					sql="update msg set Sender_Flag=1 where meeting_id='both' and unique_code='"+unique_code+"' and send='"+tokenusername+"';update msg set Receiver_Flag=1 where meeting_id='both' and unique_code='"+unique_code+"' and Receive='"+tokenusername+"';";
				}

				// This delete removes every row in msg where both sides have hidden it, not only
				// this message.
				sql=sql+"delete from msg where Sender_Flag=1 and Receiver_Flag=1;";
				int backCount=dbc.ExecSQL(sql);

				
				if(backCount==0)
				{
					backmsg="del_sucess";
				}
				
				
				}

			}
		
			
			
		}

		

		// The body is only the status word, with no page markup.
		Response.Write(backmsg);
	}
}
