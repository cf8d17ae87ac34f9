/*
 * Serves one page of a meeting's chat history to the mobile app as a URL-encoded JSON array, or as
 * a plain error token. Page_Load checks the request parameters and the page signature, then loads
 * the meeting the caller may see and marks it read. get_history then builds the message list. The
 * requested user name and min_id are stored in fields, so Page_Load must set them before
 * get_history and update_readflag run.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CheckAppPagesnNamespace; 
using UserPopedomNameSpace;
using DbConnNameSpace;
using ClearHtmlNamespace;
using AllAroundinfoNameSpace;
using System.Data;
using HtmlToNtextNameSpace;
using ReplaceAppToWebFaceNamespace;

public partial class MIS_app_callback_chat_meeting_history_message : System.Web.UI.Page
{
  /// <summary>
  /// Set from the request in Page_Load; get_history and update_readflag read it to filter by the
  /// current user.
  /// </summary>
  protected string user_username = ""; 
  protected string user_name = ""; 
  protected string user_dept = ""; 
  protected string user_assist_position_all_code = "jalnevik2015"; 
  protected string user_position_all_code = ""; 
  protected string user_position = "";
  protected string chat_user_name = ""; 
  protected string chat_user_dept = ""; 
  protected string chat_user_position = "";
  /// <summary>
  /// Paging cursor from the request: only messages with a smaller Id are returned.
  /// </summary>
  protected string min_id = "";
     
  protected void Page_Load(object sender, EventArgs e)
  {
    string user_username=Request["username"];
		this.user_username=user_username;
    string phone_sn=Request["phone_sn"];
    string page_sn=Request["page_sn"];
    string meeting_id=Request["meeting_id"];
    
    min_id=Request["min_id"];
    
    //参数为空则返回错误信息
    int error_flag=0;
    // Appending "CS" makes a null or empty parameter compare equal to "CS", so both count as
    // missing.
    if(user_username+"CS"=="CS" || phone_sn+"CS"=="CS" || page_sn+"CS"=="CS" || meeting_id+"CS"=="CS" || min_id+"CS"=="CS") 
    {
        Response.Write("info_error");
        error_flag=1;
        // Response.End stops the request here; error_flag also keeps the later blocks from
        // running.
        Response.End();
    }
    
    //验证链接是否合法
    if(error_flag==0)
    {
		    CheckAppPagesn  getwbstruct=new CheckAppPagesn();
		    
        // Anything other than 1 from the signature check rejects the request.
        int piao= getwbstruct.check_pagesn(user_username,phone_sn,page_sn);
        if(piao!=1)
        {
          Response.Write("check_error");
          error_flag=1;
          Response.End();
        }
     }
    
       
    //获取用户权限  
    if(error_flag==0)
    {
      UserPopedom userpopedom=new  UserPopedom();
      int userpopedomint=userpopedom.AppGet_userpopedom(user_username,"00.100185");
      
      //获取会议
      string strSQL="";
      strSQL="SELECT * FROM multi_meeting where meeting_id='"+sql_safe(meeting_id)+"' and username='"+sql_safe(user_username)+"'";
      // A caller with this permission may open any meeting with user_flag=0; anyone else may only
      // open a meeting whose username is their own.
      if(userpopedomint>0)
      { 
        strSQL="SELECT * FROM multi_meeting where meeting_id='"+sql_safe(meeting_id)+"' and user_flag=0";
      }
      DbConn myDbConn=new DbConn();
	    DataSet ds=myDbConn.GetDataSet(strSQL,"meetingTable");
	    DataTable objTable=ds.Tables["meetingTable"];
	    
      if (objTable != null && objTable.Rows.Count > 0)
      {
        string meeting_name=objTable.Rows[0]["name"].ToString();
        string meeting_user=objTable.Rows[0]["username"].ToString();
        string meeting_userdept=objTable.Rows[0]["userdept"].ToString();
        string meeting_enter_flag=objTable.Rows[0]["enter_flag"].ToString(); 
        string meeting_subject_flag=objTable.Rows[0]["subject_flag"].ToString();
        string meeting_read_flag=objTable.Rows[0]["read_flag"].ToString();
        string meeting_add_user_flag=objTable.Rows[0]["add_user_flag"].ToString();
        string meeting_over_flag=objTable.Rows[0]["over_flag"].ToString();
        string meeting_brower_time_flag=objTable.Rows[0]["brower_time_flag"].ToString();
        string meeting_start_time=objTable.Rows[0]["start_time"].ToString();
        string meeting_online_time=objTable.Rows[0]["online_time"].ToString();
  
        //将读取状态改为已读取
        update_readflag(meeting_id);

        //取出聊天内容
        string chat_content=get_history(meeting_id,meeting_enter_flag,meeting_brower_time_flag);
        // get_history returns rows joined by commas, so the brackets make them a JSON array, or
        // "[]" when nothing matches.
        Response.Write("["+chat_content+"]");
      }
      else
      {
        Response.Write("no_meeting_popedom");
        error_flag=1;
        Response.End();
      }	   
    }
     
   }
   
   /// <summary>
   /// Returns up to 10 messages older than min_id, newest first, for example ids 149 downward when
   /// min_id is 150.
   /// </summary>
   string get_history(string meeting_id,string enter_flag,string brower_time_flag)
   {
     string chat_content="";
  
	   DbConn myconn=new DbConn();
	   
	   long min_id_value=0;
	   // A non-numeric min_id leaves 0, so the filter Id<0 matches nothing.
	   long.TryParse(min_id,out min_id_value);
	   
	   string strSQL="";
	   strSQL="SELECT top 10 msg.Send,msg.meeting_id,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,msg.Sender_Flag,userinf.username,userinf.userdept,userinf.name FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='"+sql_safe(meeting_id)+"' and msg.Sender_Flag=0 and msg.Id<"+min_id_value+" ORDER BY msg.id desc";
	   // enter_flag "1", or enter_flag "0" with brower_time_flag "1", keeps only messages whose
	   // receive list contains "@username@". Otherwise every message in the meeting with
	   // Sender_Flag=0 is returned.
	   if(enter_flag+"CS"=="1CS")
	   {
	     strSQL="SELECT top 10 msg.Send,msg.meeting_id,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,msg.Sender_Flag,userinf.username,userinf.userdept,userinf.name FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='"+sql_safe(meeting_id)+"' and (msg.receive like '%@"+sql_safe(user_username)+"@%') and msg.Sender_Flag=0 and msg.Id<"+min_id_value+" ORDER BY msg.id desc";
	   }
     if(enter_flag+"CS"=="0CS" && brower_time_flag+"CS"=="1CS")
	   {
	     strSQL="SELECT top 10 msg.Send,msg.meeting_id,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,msg.Sender_Flag,userinf.username,userinf.userdept,userinf.name FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='"+sql_safe(meeting_id)+"' and (msg.receive like '%@"+sql_safe(user_username)+"@%') and msg.Sender_Flag=0 and msg.Id<"+min_id_value+" ORDER BY msg.id desc";
	   }
	   
	   string menu_html="";
	   
	   ClearHtml getClearHtml=new ClearHtml();	
	   
	   ReplaceAppToWebFace   getreplace=new ReplaceAppToWebFace();
	   
	   HtmlToNtext getcon=new HtmlToNtext();
	   
	   AllAroundinfo getallinfo=new AllAroundinfo();
     // The host name that is put in front of relative image and audio src paths below.
     string resource_html=getallinfo.Get_allaroundinfo(100204,0);
     
	   DataSet ds=myconn.GetDataSet(strSQL,"menuTable");
	   
	   DataTable objTable=ds.Tables["menuTable"];
	   	   	
	   if (objTable != null && objTable.Rows.Count > 0)
		 {
		    for (int i = 0; i < objTable.Rows.Count; i++) 
		    { 
		       string id=objTable.Rows[i]["id"].ToString();
           string sender=objTable.Rows[i]["send"].ToString();
           string sender_name=objTable.Rows[i]["name"].ToString();
           string content=objTable.Rows[i]["content"].ToString();
           string send_time=objTable.Rows[i]["dateandtime"].ToString();
           string read_flag=objTable.Rows[i]["ReadFlag"].ToString();
           
           //替换掉HTML代码
	    	   content=getcon.GetHtml(content);
	    	   //替换表情
	    	   if(content.ToLower().IndexOf("_editor")>-1)
	    	   {
		       	content=getreplace.GetReplaceWebToAppFace(content);
	    	   }
		       content=content.Replace("src=\"","src=\"http://"+resource_html+"/");
	    	   // Plain-text messages get slashes and quotes swapped for full-width characters
	    	   // before tag stripping. Messages with an <img or <audio tag keep their markup.
	    	   if(content.ToLower().IndexOf("<img")<=-1 && content.ToLower().IndexOf("<audio")<=-1)
	    	   {
	      	   content=content.Replace("/","／");
	      	   content=content.Replace("'","’");
	      	   content=content.Replace("\"","＂");
	      	   content = getClearHtml.GetClearHtml(content);
	      	 }
		       content=content.Replace("%","％");
		       // UrlEncode keeps the quotes and commas in the text from breaking the JSON. It
		       // encodes spaces as '+' and a real plus as %2b, so every '+' left is a space and
		       // becomes %20.
		       content=HttpUtility.UrlEncode(content);
		       content=content.Replace("+","%20");

		       // Each row adds one object with a trailing comma, and the trailing comma is removed
		       // after the loop.
		       menu_html+="{\"id\":\""+id+"\",";
		       menu_html+="\"send\":\""+sender+"\",";
		       menu_html+="\"sender_name\":\""+HttpUtility.UrlEncode(sender_name)+"\",";
		       menu_html+="\"content\":\""+content+"\",";
		       menu_html+="\"dateandtime\":\""+send_time+"\",";
		       menu_html+="\"readflag\":\""+read_flag+"\"},";

		   }
		   //去掉左边的,
		   if(menu_html+"CS"!="CS" && Left(menu_html,1)==",")
		   {
		      	// Drops a leading comma if there is one.
		      	menu_html=Right(menu_html,menu_html.Length-1);
		   }
		   //去掉右边的,
		   if(menu_html+"CS"!="CS" && Right(menu_html,1)==",")
		   {
		      	// Drops the trailing comma left by the last row.
		      	menu_html=Left(menu_html,menu_html.Length-1);
		   }
		}	
		
		 if(menu_html+"CS"!="CS")
	    {
		     chat_content=menu_html;
	    }
	    return chat_content;
   }
   
   /// <summary>
   /// Returns "" for an empty string. A length larger than the string makes Substring throw.
   /// </summary>
   string Left(string param,int length)
    {
      String result="";
      if(param.Length>0)
      {
       result = param.Substring(0,length);
      }
      return result;
    }
    
   /// <summary>
   /// Takes the last length characters, for example Right("ab,",1) gives ",". Returns "" for an
   /// empty string.
   /// </summary>
   string Right(string param,int length)
    {
      String result="";
      if(param.Length>0)
      {  
       result = param.Substring(param.Length-length,length);
      }
      return result;
    }
   
   string sql_safe(string value)
    {
      // Doubles single quotes so a value stays inside its quoted SQL literal. A null value becomes
      // "".
      return (value+"").Replace("'","''");
    }
   
   void update_readflag(string meeting_id)
   {
     // Only rows owned by the requesting user are changed. A permitted user viewing someone else's
     // meeting updates no row.
     string update="update multi_meeting set read_flag=1 where username='"+sql_safe(user_username)+"' and meeting_id='"+sql_safe(meeting_id)+"'";
     DbConn myconn=new DbConn();
	   myconn.ExecSQL(update);
   }
   
   //取出聊天用户的个人信息
   void get_chat_user_info(string chat_username)
   {
     // Fills the chat_user_* fields from the first matching row and leaves them as they were when
     // no row matches.
     string strSQL="select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='"+sql_safe(chat_username)+"'";
	   DbConn myconn=new DbConn();
	   DataSet ds=myconn.GetDataSet(strSQL,"menuTable");
	   
	   DataTable objTable=ds.Tables["menuTable"];
	   	   	
	   if (objTable != null && objTable.Rows.Count > 0)
		 {
		     chat_user_name=objTable.Rows[0]["name"].ToString();
		     chat_user_dept=objTable.Rows[0]["userdept"].ToString();
		     chat_user_position=objTable.Rows[0]["post_name"].ToString();
		 }		   
   }
}
