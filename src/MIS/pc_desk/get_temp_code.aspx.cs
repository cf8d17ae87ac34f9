/*
 * Issues a short-lived code to a caller whose username and hardware code match a row in userinf,
 * and writes it as the response. On a match it stores the code on the user row, logs it in
 * userinf_temp_code and prunes older log rows. Any other request gets the fixed default string.
 */
using System;
using System.Data;
using DbConnNameSpace;
using System.Data.SqlClient;
using System.Security.Cryptography;
using FilterWordNameSpace;

public partial class MIS_pc_desk_get_temp_code : System.Web.UI.Page
{
	protected void Page_Load(object sender, EventArgs e)
	{
		FilterWord filterword = new FilterWord();
		string username = filterword.GetFilterWord(Request["username"] ?? "");
		string hardware_code = filterword.GetFilterWord(Request["hardware_code"] ?? "");
		string temp_code = "jalnevik";

		// Appending "CS" and comparing to "CS" is true only for an empty string, so both fields
		// must be non-empty.
		if (username + "CS" != "CS" && hardware_code + "CS" != "CS" && username.Length <= 25)
		{
			DbConn dbconn = new DbConn();
			string username_sql = username.Replace("'", "''");
			string hardware_code_sql = hardware_code.Replace("'", "''");
			string SQLquery = "SELECT id FROM userinf WHERE username='" + username_sql + "' and hardware_code='" + hardware_code_sql + "'";

			DataSet userinf_DataSet = dbconn.GetDataSet(SQLquery, "user_infTable");
			DataTable userinf_DataTable = userinf_DataSet.Tables["user_infTable"];
			int user_info_num = userinf_DataTable.Rows.Count;

			if (userinf_DataTable != null && user_info_num > 0)
			{
				RandomNumberGenerator rng = RandomNumberGenerator.Create();
				byte[] rdbytes = new byte[4];
				rng.GetBytes(rdbytes);
				// The unsigned value modulo 9000 lies in 0..8999, so rdnum is always a four-digit
				// number from 1000 to 9999.
				int rdnum = 1000 + (int)(BitConverter.ToUInt32(rdbytes, 0) % 9000);
				// A 14-digit local timestamp followed by the four digits gives an 18-character
				// code.
				temp_code = System.DateTime.Now.ToString("yyyyMMddHHmmss") + rdnum.ToString();

				DbConn dbconn_ttt = new DbConn();
				// Deletes every log row whose input_time is more than one minute old.
				string strSql = "update userinf set temp_code='" + temp_code + "',online_time=getdate() where username='" + username_sql + "';insert into userinf_temp_code (username,temp_code) values ('" + username_sql + "','" + temp_code + "');delete from userinf_temp_code where datediff(minute,input_time,getdate())>1;";
				dbconn_ttt.ExecSQL(strSql);
			}
		}
		Response.Write(temp_code);
	}
}
