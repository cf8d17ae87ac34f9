/*
 * Records a mobile attendance clock-in. Page_Load requires username, phone_sn and page_sn and
 * validates them with check_pagesn. It can map the incoming identifier to a username, then loads
 * the user's name, position codes and timecard number into page fields. With scvtzb=1 it rewrites
 * the coordinates of an existing attendance row; otherwise save_content inserts a new row and the
 * reply is a JSON array. get_user_info must run before save_content, because the insert reads
 * user_name and timecard_no.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using System.Web.Configuration;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_save_kaoqin : System.Web.UI.Page
{
    protected string username = "";
	protected string user_name="";
	protected string user_dept="";
	protected string user_assist_position_all_code = "jalnevik2015";
	protected string user_position_all_code="";
	
	/// <summary>
	/// Set by get_user_info. If it is still empty, save_content uses the username as the timecard
	/// number and stores it.
	/// </summary>
	protected string timecard_no = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Common.FilterWord(Request["username"] ?? "");//判断是否为注入数据		
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
		
		// Appending "" turns null into "", so a missing parameter and an empty one both get
		// info_error.
		if(username+""=="" ||phone_sn+""=="" || page_sn+""=="")
		{
			Response.Write("info_error"); return;
		}else
		{
			CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
			int judge = CheckAppPagesn.check_pagesn(username,phone_sn,page_sn);
			if (judge == 1)
			{ 
				// With wx_aliyun=1 the incoming value is matched against the mac column. If no row
				// matches, get_username returns "" and the later lookups run with an empty
				// username.
				if(Request["wx_aliyun"]+""=="1")
				{
					username = get_username(username);
				}
				
				get_user_info(username);
				// This branch marks the coordinates gcj02 on the row given by timeid whose inputor
				// is this user. It needs coordsType wgs84 and all three values; otherwise the
				// response stays empty.
				if(Request["scvtzb"]+""=="1")
				{
					string longitude=Common.getReqValue("longitude","number",30,0);
					string latitude=Common.getReqValue("latitude","number",30,0);
					string timeid=Common.getReqValue("timeid","int",15,0);
					if(Request["coordsType"]+""=="wgs84" && longitude+""!="" && latitude+""!="" && timeid+""!="")
					{
							DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
							int result =db_conn.ExecSQL("update hr_attendance_time_list set coordsType='gcj02',longitude='"+SqlText(longitude)+"', latitude='"+SqlText(latitude)+"' where id='"+SqlText(timeid)+"' and inputor='"+SqlText(username)+"';");
							Response.Write("[{\"state\":\"ok\"}]");
							return;
					}					
				}else
				{
					// save_content ends its object with a comma, so the reply looks like
					// [{"exe_result":"1"},].
					string content = save_content(username);
					Response.Write("[" + content + "]");
					return;
					} 
		   }else {  Response.Write("check_error"); }                
       }

    }
	
	string save_content(string username)
    {		
		string  final_result="";
		string get_address = Common.FilterWord(Request["get_address"] ?? "");
		// 如果字符串中包含#1问号记号#2则将#1用%替换
		if (get_address + "" != "")
		{
			// "_||_" stands for "%" in the request. It is restored before URL-decoding, so
			// "12_||_2E5" becomes "12%2E5" and then "12.5".
			get_address = get_address.Replace("_||_", "%");
			get_address = System.Web.HttpUtility.UrlDecode(get_address, System.Text.Encoding.UTF8);
		}
		
		string user_longitude = Common.FilterWord(Request["user_longitude"] ?? "");
		// 如果字符串中包含#1问号记号#2则将#1用%替换
		if (user_longitude + "" != "")
		{
			user_longitude = user_longitude.Replace("_||_", "%");
			user_longitude = System.Web.HttpUtility.UrlDecode(user_longitude, System.Text.Encoding.UTF8);
		}
		
		string user_latitude = Common.FilterWord(Request["user_latitude"] ?? "");
		// 如果字符串中包含#1问号记号#2则将#1用%替换
		if (user_latitude + "" != "")
		{
			user_latitude = user_latitude.Replace("_||_", "%");
			user_latitude = System.Web.HttpUtility.UrlDecode(user_latitude, System.Text.Encoding.UTF8);
		}
		
		string coordsType = Common.FilterWord(Request["coordsType"] ?? "");
		// 如果字符串中包含#1问号记号#2则将#1用%替换
		if (coordsType + "" != "")
		{
			coordsType = coordsType.Replace("_||_", "%");
			coordsType = System.Web.HttpUtility.UrlDecode(coordsType, System.Text.Encoding.UTF8);
		}
		
		string final_list = "";
		
		// The username becomes the timecard number for this insert and is written to userinf, so
		// later requests read it back.
		if(timecard_no+"" == "")
		{
			timecard_no = username;
			update_timecard_no(username);
		}
		
		DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
		UserPopedomNameSpace.UserPopedom UserPopedom   = new UserPopedomNameSpace.UserPopedom();
		//权限判断，是否具有该项权限
		int result = UserPopedom.AppGet_userpopedom(username,"00.101895");				
		// Permission code 00.101895 must give a positive result; otherwise the reply is error2 and
		// no row is inserted.
		if(result>0){	
			
			if(timecard_no+""!="")
			{
				// attendance_date and attendance_time come from the web server's clock, as
				// yyyy-MM-dd and HH:mm. AttendanceTime and input_time come from the database's
				// getdate(), and type is fixed at '1'.
				string sql = "insert into hr_attendance_time_list (attendance_code,attendance_date,attendance_time,AttendanceTime,input_time,input_name,inputor,longitude,latitude,address,type,coordsType) values ('"+SqlText(timecard_no) +"','"+System.DateTime.Now.ToString("yyyy-MM-dd")+"','"+System.DateTime.Now.ToString("HH:mm")+"',getdate(),getdate(),'"+SqlText(user_name)+"','"+SqlText(username)+"','"+SqlText(user_longitude)+"','"+SqlText(user_latitude)+"','"+SqlText(get_address)+"','1','"+SqlText(coordsType)+"');";
				int result2 = db_conn.ExecSQL(sql);
				// Reports ExecSQL's return value as a string.
				final_list += "{\"exe_result\":\"" + result2 + "\"}," ;
			}else
			{
				final_list += "{\"exe_result\":\"error1\"}," ;
			}
			

		}else
		{final_list += "{\"exe_result\":\"error2\"}," ;}
	 
		// Every branch above appends an object, so final_list is not empty here.
		if(final_list+""!="")
		{
		  final_result=final_list;
		} 
		return final_result;
	}
	
	/// <summary>
	/// Reads only the first row of each query. When a query returns no rows, the fields keep their
	/// earlier values.
	/// </summary>
	void get_user_info(string username)
    {			
		 string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='"+SqlText(username)+"'";

		 DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
         DataSet cstm_ds = db_conn.GetDataSet(sql, "menuTable");
		 DataTable cstm_dt = cstm_ds.Tables["menuTable"];
         if (cstm_dt != null && cstm_dt.Rows.Count > 0)
         {
			 user_name = cstm_dt.Rows[0]["name"].ToString();
			 user_dept = cstm_dt.Rows[0]["userdept"].ToString();
			 user_position_all_code=cstm_dt.Rows[0]["position_all_code"].ToString();
			 user_assist_position_all_code=cstm_dt.Rows[0]["assist_position_all_code"].ToString();
			 if(user_assist_position_all_code+""=="")
			 {
				user_assist_position_all_code="jalnevik2015";
			 }			 
		 }
		 
		 
		 //取得工号timecard_no
		 string sql_timecard = "select timecard_no from userinf where username='"+SqlText(username)+"'";  
         DataSet contact_nameds =db_conn.GetDataSet(sql_timecard, "contact_nameTable");
         DataTable contact_namedt= contact_nameds.Tables["contact_nameTable"];
         if (contact_namedt != null && contact_namedt.Rows.Count > 0)
         {	    
		    timecard_no=contact_namedt.Rows[0]["timecard_no"].ToString();
			
			
         }
	}
	
	
	/// <summary>
	/// Stores the username itself as the user's timecard number.
	/// </summary>
	void update_timecard_no(string username)
    {
		string sqla = "update userinf set timecard_no='"+SqlText(username)+"' where username='"+SqlText(username)+"';";
		DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        db_conn.ExecSQL(sqla);
	}
	
	/// <summary>
	/// Returns "" when no row matches. If the matched row has an empty username, the input is
	/// returned instead.
	/// </summary>
	string get_username(string ID_Card)
	{
		string final_username = "";
		
		DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
	string sqlString = "";
			sqlString = "SELECT username FROM user_login_mac_table WHERE mac = '" + SqlText(ID_Card) + "'";
			
			DataSet ds = db_conn.GetDataSet(sqlString, "menuTable");
			DataTable dt = ds.Tables["menuTable"];
			if (dt != null && dt.Rows.Count > 0)
			{
				final_username = dt.Rows[0]["username"].ToString();
				if (final_username + "" == "") { final_username = ID_Card; }
			}
			return final_username;
	}
	
	/// <summary>
	/// Doubles single quotes so a value can sit inside a '...' literal in the concatenated SQL;
	/// null becomes "".
	/// </summary>
	string SqlText(string value)
	{
		return (value ?? "").Replace("'", "''");
	}
}
