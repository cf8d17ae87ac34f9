/*
 * Handles a WeChat sign-in callback: it reads code and state from the query string, loads the app
 * ID and secret from a settings row, passes the code to GetWebOpenid, and redirects to the login
 * page with the openid and state. get_openid fills now_openid, which Page_Load reads afterwards.
 * Any nonzero result writes an error message instead.
 */
using System;
using System.Data;

public partial class MIS_weixin_oa_weixin_mydesk_redirect : System.Web.UI.Page
{
protected string slide_li ="";
protected string slide_pic ="";
protected string product_sort_pic ="";

protected string AppID ="";
protected string AppSecret ="";
protected string Muban ="";
protected string now_openid ="";

protected void Page_Load(object sender, EventArgs e)
{
    
     int result=0;
     string Code = Request.QueryString["code"] ?? "";
     string State = Request.QueryString["state"] ?? "";
    
    //拿到code才行
    if(Code+"CS"!="CS" && State+"CS"!="CS")
    {
	   result=get_openid(Code , State);

    }else
    {
        result=1;
    }
	// 1 means a missing parameter. Values 2 to 5 come from get_openid.
	if (result==0)
	{

	   Response.Redirect("login_client.aspx?curpg=index_mydesk&now_openid="+Server.UrlEncode(now_openid)+"&state="+Server.UrlEncode(State) );
	   
	     
     }else
     {

        Response.Write("openid参数无法获取。");
        Response.End();
     }
  
  

}

/// <summary>
/// Returns 2 when there is no settings row, 3 when the setting is empty, 4 when the ID or secret is
/// missing, 5 when the openid is empty, and 0 on success.
/// </summary>
private int get_openid(string code , string state)
{
	int result=0;
	WeixinfuwuNameSpace.Weixinfuwu myclass = new WeixinfuwuNameSpace.Weixinfuwu();
    DbConnNameSpace.DbConn myDbconn = new DbConnNameSpace.DbConn();
    string SQLStr="SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
	DataSet ds = myDbconn.GetDataSet(SQLStr, "msgTable");
     DataTable dt = ds.Tables["msgTable"];
	if(dt!=null && dt.Rows.Count>0)
	{
	   string tt=dt.Rows[0]["info_content_0"].ToString();
	   if(tt+"CS"!="CS")
	   {
			// The setting holds the app ID, the secret and the template joined by @@, in that
			// order.
			string[] test=System.Text.RegularExpressions.Regex.Split(tt,"@@",System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			AppID=test[0];
			AppSecret=test[1];
			Muban=test[2];
			
			if(AppID+"CS"!="CS" && AppSecret+"CS"!="CS")
			{
				now_openid=myclass.GetWebOpenid(AppID, AppSecret, code);
				if(now_openid+"CS"=="CS")
				{
					
					result=5;
				}
			}
			else
			{
				
				result=4;
			}
	   }
	   else
	   {
			
		   result=3;
	   }

	}else
	{
		
		 result=2;
	}
	
	return result;
}


//根据openid得到用户名
private string get_client_code(string open_id)
{
   // Gives an empty string when no user has this open_id. Single quotes are doubled before the
   // value goes into the SQL.
   string result="";

       DbConnNameSpace.DbConn myDbconn = new DbConnNameSpace.DbConn();
       string SQLStr="SELECT username FROM obrivio_userinf where open_id='"+(open_id ?? "").Replace("'", "''")+"'";
        
	   DataSet ds = myDbconn.GetDataSet(SQLStr, "menuTable");
	   DataTable dt = ds.Tables["menuTable"];
       if(dt!=null && dt.Rows.Count>0)
	   {
		  result=dt.Rows[0]["username"].ToString();	   
	   }
    return result;


}
}
