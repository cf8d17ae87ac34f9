/*
 * Lists CRM clients for share management, with search filters and paging. Page_Load checks login
 * and permission codes, builds the page chrome, loads the user's column settings and position
 * data, fills the dropdowns on the first request, and then always calls searchOrders. searchOrders
 * turns the posted form fields into a WHERE clause, narrows visibility unless the user holds the
 * wider permission, counts the full result and binds one page to Repeater1. During binding the
 * markup calls the width, style and label helpers, which read p_value. get_p_value and
 * get_user_info must run before searchOrders, because the query and the column styles depend on
 * the fields they set.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public class MIS_crm_client_share_management : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
 /// <summary>
 /// Read once from the cookie and used by every user-specific query on the page.
 /// </summary>
 protected string user_username = Common.GetCookie("oabusyusername");
 protected string user_name = "";
 protected string user_dept = "";
 /// <summary>
 /// get_user_info puts this same default back when the stored code is empty. The LIKE patterns in
 /// searchOrders therefore always get a non-empty code.
 /// </summary>
 protected string user_assist_position_all_code = "jalnevik2015";
 protected string user_position_all_code = "jalnevik2015";
 /// <summary>
 /// Only the assist inner id is reset to "0" when the database value is empty; the main one takes
 /// whatever is stored.
 /// </summary>
 protected string user_positon_inner_id="0";
 protected string user_assist_positon_inner_id="0";
 
 /// <summary>
 /// HTML fragments built by BackgroundUI in Page_Load for the markup to render.
 /// </summary>
 protected string index_top_content = "";
 protected string search_term_up_content = "";
 protected string search_term_down_content = "";
 protected string search_result_up_content = "";
 protected string search_result_down_content = "";


 protected System.Web.UI.HtmlControls.HtmlInputText c_flow_id;
 protected System.Web.UI.HtmlControls.HtmlInputText cCompany;
 protected System.Web.UI.HtmlControls.HtmlSelect cTrade;
 protected System.Web.UI.HtmlControls.HtmlSelect client_status;
 protected System.Web.UI.HtmlControls.HtmlSelect cType;
 protected System.Web.UI.HtmlControls.HtmlSelect client_property;
 protected System.Web.UI.HtmlControls.HtmlInputText cUser;
 protected System.Web.UI.HtmlControls.HtmlInputHidden cUsername;
 protected System.Web.UI.HtmlControls.HtmlSelect client_source;
 protected System.Web.UI.HtmlControls.HtmlInputHidden area_innerid;
 protected System.Web.UI.HtmlControls.HtmlInputHidden area_all_code;
 protected System.Web.UI.HtmlControls.HtmlInputText area_all_name;
 protected System.Web.UI.HtmlControls.HtmlInputText city_all_name;
 protected System.Web.UI.HtmlControls.HtmlInputText cAddress;
 protected System.Web.UI.HtmlControls.HtmlSelect is_share_state;
 protected System.Web.UI.HtmlControls.HtmlInputText history_time_start;
 protected System.Web.UI.HtmlControls.HtmlInputText history_time_end;
 protected System.Web.UI.HtmlControls.HtmlInputText show_row;
 protected global::System.Web.UI.WebControls.Repeater Repeater1;
 protected global::Wuqi.Webdiyer.AspNetPager AspNetPager1;
 protected global::System.Web.UI.HtmlControls.HtmlForm form1;

 /// <summary>
 /// Personal column settings: entries separated by '$', each "name,visible,width,align", where
 /// visible "1" shows the column and align 0/1/other means center/left/right.
 /// </summary>
 protected string p_value = "";

 /// <summary>
 /// Permission levels, where a value below 1 means not granted. 101728 gates the page itself;
 /// 101724 lifts the visibility restriction in searchOrders.
 /// </summary>
 protected int popedom101728 = 0;
 protected int popedom101724 = 0;


 new protected global::System.Web.Profile.DefaultProfile Profile
	{
		get
		{
			return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}

	new protected ASP.global_asax ApplicationInstance
	{
		get
		{
			return ((ASP.global_asax)(this.Context.ApplicationInstance));
		}
	}

  // Page_Load
 //------------------------------------------------------------
 protected void Page_Load(object sender, System.EventArgs e)
 {
  // 获得浏览本页面的权限【开始】 

  UserEfficacyNameSpace.UserEfficacy UserEfficacy = new  UserEfficacyNameSpace.UserEfficacy();
  UserEfficacy.GetUserEfficacy();//检验用户是否已经登录，如未登录则转向登录画面

  UserPopedomNameSpace.UserPopedom UserPopedom=new UserPopedomNameSpace.UserPopedom();
  this.popedom101728=UserPopedom.Get_userpopedom("19.101728");
  this.popedom101724=UserPopedom.Get_userpopedom("19.101724");
  
  HtmEndNameSpace.HtmEnd HtmEnd = new HtmEndNameSpace.HtmEnd();
  // Without the page permission, HtmEnd is given the refusal message along with the two permission
  // codes it names.
  if (this.popedom101728<1)
  {
   HtmEnd.GetHtmEnd("你未被授权访问本页面，如有需要请联系你的主管领导解决！19.101728客户信息共享19.101729所有客户共享设置");
  } 

  // 获得浏览本页面的权限【结束】



  BackgroundUINameSpace.BackgroundUI BackgroundUI=new BackgroundUINameSpace.BackgroundUI(); 
  
  this.index_top_content=BackgroundUI.Index_top("共享客户","当前位置：CRM->&nbsp;客户管理","8910","","");  
  this.search_term_up_content=BackgroundUI.Search_term_up("查询条件");
  this.search_term_down_content=BackgroundUI.Search_term_down();
  

   // Two toolbar buttons that call client-side recovery_order and edit_order; they are passed as
   // the title area of the result panel.
   string search_result_up_content_title="";
   search_result_up_content_title=search_result_up_content_title+"<div id=\"crm_give_back\" onclick=\"javascript:recovery_order();\" style=\"float:right;border:0;background:url(images/obtn_48.gif);width:48px;height:21px;line-height:21px;cursor:pointer;margin-right:1px;text-align:center;\" onmouseout = \"javascript:this.style.backgroundPosition = '0 0';\" onMouseOver=\"javascript:this.style.backgroundPosition = '0 -21px';\"><img src=\"images/crm_recovery.gif\" border=\"0\" align=\"absmiddle\" title=\"回收该客户\"></div>";
   search_result_up_content_title=search_result_up_content_title+"<div id=\"crm_share\" onclick=\"javascript:edit_order();\" style=\"float:right;border:0;background:url(images/obtn_48.gif);width:48px;height:21px;line-height:21px;cursor:pointer;margin-right:1px;text-align:center;\" onmouseout = \"javascript:this.style.backgroundPosition = '0 0';\" onMouseOver=\"javascript:this.style.backgroundPosition = '0 -21px';\"><img src=\"images/crm_share.gif\" border=\"0\" align=\"absmiddle\" title=\"共享客户明细\"></div>";
   
   
  this.search_result_up_content=BackgroundUI.Search_result_up("查询结果",search_result_up_content_title);
  this.search_result_down_content=BackgroundUI.Search_result_down();  // 页面设置【结束】

  // Must run before rendering, since GetTableWidth and table_show_no_style parse p_value while the
  // Repeater binds.
  p_value=get_p_value("crm_client_management");
  
  // Sets the position codes and inner ids that searchOrders puts into its visibility filter, so
  // this call has to come first.
  get_user_info(user_username);//获得当前用户信息

    // The default dates and dropdown items are set only on the first request. On that request the
    // form is empty, so searchOrders also falls back to its own default dates.
    if(!this.IsPostBack)
    {

			this.history_time_start.Value=System.DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");
			this.history_time_end.Value=System.DateTime.Now.ToString("yyyy-MM-dd");
			
			this.get_cType();
			this.get_cTrade();
			this.get_client_property();
			this.get_client_source();
			this.is_share();
    }
    
// Runs on every load, including postbacks. AspNetPager1_PageChanged calls it again.
this.searchOrders();
 }// Page_Load()------ 

// 查询客户信息

private void searchOrders()
  {

    string cArea_all_code_strings="";
    string  cArea_all_code_string="";

    DbConnNameSpace.DbConn DbConn=new DbConnNameSpace.DbConn();

    // Collects the area codes the user may see: resources under popedom 05.101949 where the
    // username or either position holds a popedom above 0.
    string strsql = "SELECT DISTINCT mis_resource.resource_name_code FROM mis_resource RIGHT OUTER JOIN" +
        " popedom_user ON mis_resource.resource_all_code = popedom_user.Y_InterID" +
        " WHERE (mis_resource.popedom_inner_id = N'05.101949') AND (popedom_user.popedom > 0)" +
        " and (popedom_user.username = '"+SqlQuote(user_username)+"' OR" +
        " popedom_user.position_inner_id = '" + user_assist_positon_inner_id + "' OR" +
        " popedom_user.position_inner_id = '" + user_positon_inner_id + "')";

    System.Data.DataSet ds = DbConn.GetDataSet(strsql, "shipTable");
    System.Data.DataTable dt = ds.Tables["shipTable"];
    if(dt!=null)
    {
      if(dt.Rows.Count>0)
      {
        for(int i=0;i<dt.Rows.Count;i++)
        {
          // Builds ",A1,B2"; the leading comma is stripped below.
          cArea_all_code_strings=cArea_all_code_strings+","+dt.Rows[i]["resource_name_code"].ToString();
        }
      }
    }
    // The x+"CS"!="CS" idiom is true only for a non-empty string. A null concatenates as empty, so
    // null and "" are treated alike throughout this page.
    if(cArea_all_code_strings+"CS"!="CS")
    {
      if(Common.Left(cArea_all_code_strings,1)==",")
      {
        cArea_all_code_strings=Common.Right(cArea_all_code_strings,cArea_all_code_strings.Length-1);
      }

      // Turns "A1,B2" into "A1' or CRM_client.cArea_all_code='B2". Wrapped in cArea_all_code='…'
      // further down, this yields cArea_all_code='A1' or cArea_all_code='B2'.
      cArea_all_code_string=cArea_all_code_strings.Replace(",","' or CRM_client.cArea_all_code='");
    }

    FilterWordNameSpace.FilterWord  FilterWord=new FilterWordNameSpace.FilterWord();

    // When "word" is "yes", the full unpaged result is passed to CreateExcel.
    string excel=Request.Form["word"];
    
    // 客户编号
     string c_flow_id=FilterWord.GetFilterWord(Request.Form["c_flow_id"]);
    // 公司名称
     string cCompany=FilterWord.GetFilterWord(Request.Form["cCompany"]);
    // 所属行业
     string cTrade=SqlQuote(Request.Form["cTrade"]);
    // 客户状态
     string client_status=SqlQuote(Request.Form["client_status"]);
    // 客户类型
     string cType=SqlQuote(Request.Form["cType"]);
    // 单位性质
     string client_property=SqlQuote(Request.Form["client_property"]);
    // 开始时间
     string history_time_start=SqlQuote(Request.Form["history_time_start"]);
     // An empty start date falls back to one year before today, and the text box is updated so the
     // form shows the date actually used.
     if(history_time_start+"CS"=="CS")
     {
      history_time_start=System.DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");
      this.history_time_start.Value=history_time_start;
     }
    // 所属用户
     string cUsername=SqlQuote(Request.Form["cUsername"]);
    // 客户来源
     string client_source=SqlQuote(Request.Form["client_source"]);

    // 所属地区--城市
     string city_all_name=SqlQuote(Request.Form["city_all_name"]);
    // 所属地区--地区代码
     string area_all_code=SqlQuote(Request.Form["area_all_code"]);
    // 地址
     string cAddress=SqlQuote(Request.Form["cAddress"]);
     // 共享状态

     string is_share_state=Request.Form["is_share_state"];

    // 结束时间
     string history_time_end=Request.Form["history_time_end"];
    
     // The end bound is exclusive: a submitted day D becomes "< D+1", so records on D itself are
     // included. Convert.ToDateTime throws on text it cannot parse.
     if(history_time_end+"CS"=="CS")
     {
      history_time_end=System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
      this.history_time_end.Value=history_time_end;
     }
     else
     {
      System.DateTime t1 =System.Convert.ToDateTime(history_time_end);
      history_time_end=t1.AddDays(1).ToString("yyyy-MM-dd");
     }

    // 每页显示的记录数
     int show_row=(Request.Form["show_row"]+"CS"=="CS")?0:System.Convert.ToInt32(Request.Form["show_row"]);
     if(show_row+"CS"=="CS" || show_row<1)
     {
      show_row=30;
     }

     // CRM_client is right-outer-joined, so every client row is kept even when its owner has no
     // userinf or mis_position match. The owner's position code is used by the subordinate check
     // below.
     string queryString="select CRM_client.cid,CRM_client.c_flow_id,CRM_client.c_own_id,CRM_client.client_status,CRM_client.cCompany,CRM_client.cUser,CRM_client.cUsername,CRM_client.check_name,CRM_client.check_username,CRM_client.check_position_name,CRM_client.check_position_code,CRM_client.edit_name,CRM_client.edit_username,CRM_client.edit_position_name,CRM_client.edit_position_code from mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername";
     // Each filter appends " and (…)". The first " and" is stripped before "where" is added.
     string temps="";
               if(c_flow_id+"CS"!="CS")
               {
                   // One input matches either the client number or the client's own id, as a
                   // substring.
                   temps=temps+" and (CRM_client.c_flow_id like '%"+c_flow_id+"%' or CRM_client.c_own_id like '%"+c_flow_id+"%')";
               }

     if(cCompany+"CS"!="CS")
               {
                   temps=temps+" and (CRM_client.cCompany like '%"+cCompany+"%')";
               }
     if(cTrade+"CS"!="CS")
               {
                   // Prefix match: the industry code must start with the selected value.
                   temps=temps+" and (CRM_client.industry_all_code like '"+cTrade+"%')";
               }

     if(client_status+"CS"!="CS")
               {
                   temps=temps+" and (CRM_client.client_status = '"+client_status+"')";
               }

     if(cType+"CS"!="CS")
               {
                   temps=temps+" and (CRM_client.cType = '"+cType+"')";
               }

     if(client_property+"CS"!="CS")
               {
                   temps=temps+" and (CRM_client.client_property = '"+client_property+"')";
               }

     if(cUsername+"CS"!="CS")
     {
                   temps=temps+" and (CRM_client.cUsername = '"+cUsername+"')";
     }

     if(client_source+"CS"!="CS")
               {
                   temps=temps+" and (CRM_client.client_source = '"+client_source+"')";
               }

     if(city_all_name+"CS"!="CS")
     {
      temps=temps+" and (CRM_client.city_all_name like '%"+city_all_name+"%')";
     }

     if(cAddress+"CS"!="CS")
     {
      temps=temps+" and (CRM_client.cAddress like '%"+cAddress+"%')";
     }

     if(area_all_code+"CS"!="CS")
     {

      // Prefix match on the area code, unlike the substring match used for city and address.
      temps=temps+" and (CRM_client.cArea_all_code like '"+area_all_code+"%')";
     }



     if(history_time_start+"CS"!="CS")
     {
      temps=temps+" and (CRM_client.history_time>='"+history_time_start+"')";
     }

     if(history_time_end+"CS"!="CS")
     {
      temps=temps+" and (CRM_client.history_time<'"+history_time_end+"')";
     }

     // Without permission 101724, a client shows only if any of these holds: it is unprotected; it
     // is protected but owned by the user; the user or either position appears in the
     // comma-wrapped edit or check lists; the owner sits under the user's position; or its area is
     // in the granted list.
     if(popedom101724<1)
     {
      temps=temps+" and ((CRM_client.client_protect_status='0')";
      temps=temps+" or (CRM_client.client_protect_status='1' and CRM_client.cUsername='"+SqlQuote(user_username)+"')";
      // The '%,code,%' patterns match only when a list stores each entry with commas on both
      // sides, e.g. ",u1,u2,".
      temps=temps+" or (CRM_client.edit_username like '%,"+SqlQuote(user_username)+",%' or CRM_client.edit_position_code like '%,"+user_position_all_code+",%' or CRM_client.edit_position_code like '%,"+user_assist_position_all_code+",%' or CRM_client.check_username like '%,"+SqlQuote(user_username)+",%' or CRM_client.check_position_code like '%,"+user_position_all_code+",%' or CRM_client.check_position_code like '%,"+user_assist_position_all_code+",%')";
      
      // "code_%" needs at least one more character, so with position "01" an owner at "0101"
      // matches but an owner at "01" does not.
      temps=temps+" or (mis_position.position_all_code like '"+user_position_all_code+"_%' or mis_position.position_all_code like '"+user_assist_position_all_code+"_%')";
      // Uses the OR chain built above, wrapped in the first and last quote.
      if(cArea_all_code_string!="")temps=temps+" or (CRM_client.cArea_all_code='"+cArea_all_code_string+"')";
      temps=temps+")";
     }

     // "1" keeps clients with any of the four share columns filled, and "0" keeps those with all
     // four empty. Any other value adds no condition.
     if(is_share_state+"CS"!="CS")
     {
      if(is_share_state+"CS"=="1CS")
      {
       temps=temps+" and ((CRM_client.check_username is not null and CRM_client.check_username<>'') or (CRM_client.check_position_code is not null and CRM_client.check_position_code<>'') or (CRM_client.edit_username is not null and CRM_client.edit_username<>'') or (CRM_client.edit_position_code is not null and CRM_client.edit_position_code<>''))";
      } 

      if(is_share_state+"CS"=="0CS")
      {
       temps=temps+" and ((CRM_client.check_username is null or CRM_client.check_username='') and (CRM_client.check_position_code is null or CRM_client.check_position_code='') and (CRM_client.edit_username is null or CRM_client.edit_username='') and (CRM_client.edit_position_code is null or CRM_client.edit_position_code=''))";
      } 
     }


     if(temps+"CS"!="CS")
     {
         // Right(temps, Length-4) drops the leading " and": " and (x)" (8 chars) becomes " (x)",
         // so the clause reads " where (x)".
         temps=" where "+Right(temps,temps.Length-4);
     }

     // Newest history_time first; the paged query below reuses this same ordering.
     temps=queryString+temps+" order by CRM_client.history_time desc";

     // Fetches the whole result set, which is used both for the record count and for the Excel
     // export.
     System.Data.DataSet excel_ds = DbConn.GetDataSet(temps, "menuTable");
     if(excel=="yes")
     {
      CreateExcel(excel_ds,"1", "excel_test.xls");
     }

     System.Data.DataTable dts = excel_ds.Tables["menuTable"];

     // Example: on page 3 with 30 rows per page, the offset passed is 30*(3-1)=60 and the size is
     // 30.
     this.AspNetPager1.RecordCount=dts.Rows.Count;       
     this.AspNetPager1.AlwaysShow=true;                 
     this.AspNetPager1.PageSize=show_row;
     System.Data.DataSet ds1 = DbConn.GetDataSetPage(temps, AspNetPager1.PageSize*(AspNetPager1.CurrentPageIndex-1), AspNetPager1.PageSize, "pageTable");
     
     Repeater1.DataSource =ds1.Tables["pageTable"];
     Repeater1.DataBind();
					
     // The placeholders are filled with current page, page count, record count and page size.
     this.AspNetPager1.CustomInfoHTML="当前第{0}/{1}页 共{2}条记录 每页{3}条";//动态捆绑汉字
     this.AspNetPager1.CustomInfoHTML=string.Format(AspNetPager1.CustomInfoHTML,AspNetPager1.CurrentPageIndex,AspNetPager1.PageCount,AspNetPager1.RecordCount,AspNetPager1.PageSize);
  }// searchOrders()--------



 /// <summary>
 /// Re-runs the full search so Repeater1 shows the page now selected.
 /// </summary>
 protected void AspNetPager1_PageChanged(Object sender, EventArgs e)
 {
		this.searchOrders();
 }// AspNetPager1_PageChanged()--------


// 获得用户的表格列宽设置
private string get_p_value(string table_sort)
{
   // Returns the first matching row's m_value, or "" when the user has no saved settings.
   string p_value="";

    string strsql="select m_value from scm_table_col_personal_value where table_page='"+SqlQuote(table_sort)+"' and username='"+SqlQuote(user_username)+"'";
    DbConnNameSpace.DbConn DbConn=new DbConnNameSpace.DbConn();
    System.Data.DataSet ds = DbConn.GetDataSet(strsql, "menuTable");
    System.Data.DataTable dt = ds.Tables["menuTable"];
    if(dt!=null)
    {
      if(dt.Rows.Count>0)
      {
				p_value=dt.Rows[0]["m_value"].ToString();
      }
    }

  return p_value; 
}// get_p_value()


// 计算表格的总宽度
protected string GetTableWidth()
{

	   // With no settings the width is 750. Otherwise it sums the widths of visible entries:
	   // "a,1,100,0$b,0,80,1$c,1,120,2" gives 100+120=220. Every entry needs at least three fields
	   // and a numeric width, or this throws.
	   string GetTableWidth="750";
   	  if(p_value+"CS"!="CS")
   	  {
    
   	   int p_value_width=0; 
   	   
   	   string[] p_value_strs=p_value.Split('$');
   	  
   	   foreach(string p_value_str in p_value_strs)
   	   { 
   	   
   	    string[] par_str=p_value_str.Split(',');
   	    
   	    if(par_str[1]+"CS"=="1CS")
   	    {
   	    	    p_value_width=p_value_width+Convert.ToInt32(par_str[2]);
   	    	}
   	    }
   	    
   	    GetTableWidth=p_value_width.ToString();
   	  }
   	 return GetTableWidth;
   }
   
   // 列定义函数
    protected string table_show_no_style(string td_name,string ds_value,string dw_value,string da_value)
    {
    	  
    	  // The passed display, width and alignment serve as defaults when no settings entry names
    	  // td_name.
    	  string td_style="";
    	  
    	  int is_have=0; 
    	  
   	  if(p_value+"CS"!="CS")
   	  {
    
   	   
   	   string[] p_value_strs=p_value.Split('$');
   	  
   	   foreach(string p_value_str in p_value_strs)
   	   { 
   	   
   	    string[] par_str=p_value_str.Split(',');
   	    
   	    // Only the matching entry's fields 1–3 are read, so short entries for other columns do no
   	    // harm here.
   	    if(par_str[0]+"CS"==td_name+"CS")
   	    {
   	    	    is_have=1;
   	    	    
   	    	    if(par_str[1]+"CS"=="1CS")
   	    	    {
   	    	    	// A visible column gets display:'' and any other value gives display:none.
   	    	    	ds_value="''";
   	    	    }
   	    	    else
   	    	    {
   	    	    	ds_value="none";
   	    	    }
   	    	    
   	    	    dw_value=par_str[2]+"px";
   	    	    
   	    	    if(par_str[3]+"CS"=="0CS")
   	    	    {
   	    	    	da_value="center";
   	    	    }
   	   	    else if(par_str[3]+"CS"=="1CS")
   	    	    {
   	    	    	da_value="left";
   	    	    }
   	    	    else
   	    	    {
   	    	    	da_value="right";
   	    	    }
   	    	    
   	    	    }
   	    	  // Rebuilt after every entry, so the result carries the values of the last entry that
   	    	  // matched.
   	    	  td_style="display:"+ds_value+";width:"+dw_value+";text-align:"+da_value+";";

   	    }
   	   }
   	  
      // Covers both empty settings and a name not found, building the style from the caller's
      // defaults.
      if(is_have==0)td_style="display:"+ds_value+";width:"+dw_value+";text-align:"+da_value+";";
    	   	   
    	return td_style;
   }
   
   // 边框宽度定义函数
   protected string border_CSS(int top_w,int bottom_w,int left_w,int right_w)
   {
     
     // Example: border_CSS(1,0,1,0) gives 1px top and left borders and 0px bottom and right, all
     // #AAAAAA.
     string border_CSS="";
     border_CSS="border-top:"+top_w+"px solid #AAAAAA;border-bottom:"+bottom_w+"px solid #AAAAAA;border-left:"+left_w+"px solid #AAAAAA;border-right:"+right_w+"px solid #AAAAAA;";
   	  
   	 return border_CSS;
   } 

  /// <summary>
  /// Substring throws when length exceeds the string's length.
  /// </summary>
  public static string Left(string param,int length){
       //left 函数的实现 
	string result; 
	//substring 字符串截取的开始点，总长度 
	result = param.Substring(0,length);
	return result; 
}    

  public static string Right(string param,int length)
  {
        //right 函数的实现 
	  string result; 
	  int startIndex;
	// Start index is Length-length, so Right("abcd",3) returns "bcd". A length above Length
	// throws.
	startIndex = param.Length-length;
	result = param.Substring(startIndex,length); 
	return result; 
  }    

  // SQL 字符串中的单引号转义
  private static string SqlQuote(string value)
  {
	// Null stays null, which concatenation later treats as empty; otherwise each single quote is
	// doubled.
	if(value==null)
	 return null;
	return value.Replace("'","''");
  }
  //==========================  
  // get_cType
  //========================== 
  private void get_cType()
  {
				// The placeholder has an empty value so searchOrders skips this filter. Each
				// option's value equals its display text, from sort_id 1002.
				this.cType.Items.Add(new ListItem("请选择","")); 
				string queryString="select sort_content_name from priverio_base_inf where sort_id='1002' and sort_level=2 order by sort_number asc";
				DbConnNameSpace.DbConn DbConn=new DbConnNameSpace.DbConn();
				System.Data.DataSet ds = DbConn.GetDataSet(queryString, "getTable");
				System.Data.DataTable dt = ds.Tables["getTable"];
				if(dt!=null)
				{
					if(dt.Rows.Count>0)
					{

									for(int i=0;i<dt.Rows.Count;i++)
									{                        

								this.cType.Items.Add(new ListItem(dt.Rows[i]["sort_content_name"].ToString(),dt.Rows[i]["sort_content_name"].ToString())); 
									
									}
					}
				}

  } //get_cType()
    //==========================  
  // get_cTrade
  //========================== 
  private void get_cTrade()
  {
			this.cTrade.Items.Add(new ListItem("请选择","")); 
				// Same pattern as get_cType, using sort_id 1003.
				string queryString="select sort_content_name from priverio_base_inf where sort_id='1003' and sort_level=2 order by sort_number asc";
				DbConnNameSpace.DbConn DbConn=new DbConnNameSpace.DbConn();
				System.Data.DataSet ds = DbConn.GetDataSet(queryString, "getTable");
				System.Data.DataTable dt = ds.Tables["getTable"];
				if(dt!=null)
				{
					if(dt.Rows.Count>0)
					{

									for(int i=0;i<dt.Rows.Count;i++)
									{                        
								this.cTrade.Items.Add(new ListItem(dt.Rows[i]["sort_content_name"].ToString(),dt.Rows[i]["sort_content_name"].ToString())); 
									}
					}
				}
  } //get_cTrade()

    //==========================  
  // get_client_property
  //========================== 
  private void get_client_property()
  {	
     // Codes 0–4 are the same ones Getclient_property turns back into labels.
     this.client_property.Items.Add(new ListItem("请选择",""));
					this.client_property.Items.Add(new ListItem("民营","0"));
					this.client_property.Items.Add(new ListItem("个体","1"));
					this.client_property.Items.Add(new ListItem("国企","2"));
					this.client_property.Items.Add(new ListItem("外资","3"));
					this.client_property.Items.Add(new ListItem("其它","4"));

  } //get_client_property()

    //==========================  
  // get_client_source
  //========================== 
  private void get_client_source()
  {
		this.client_source.Items.Add(new ListItem("请选择","")); 
				// Same pattern as get_cType, using sort_id 1001.
				string queryString="select sort_content_name from priverio_base_inf where sort_id='1001' and sort_level=2 order by sort_number asc";
				DbConnNameSpace.DbConn DbConn=new DbConnNameSpace.DbConn();
				System.Data.DataSet ds = DbConn.GetDataSet(queryString, "getTable");
				System.Data.DataTable dt = ds.Tables["getTable"];
				if(dt!=null)
				{
					if(dt.Rows.Count>0)
					{

									for(int i=0;i<dt.Rows.Count;i++)
									{                        
								this.client_source.Items.Add(new ListItem(dt.Rows[i]["sort_content_name"].ToString(),dt.Rows[i]["sort_content_name"].ToString())); 
									}
					}
				}
  } //get_client_source()

    //==========================  
  // is_share
  //========================== 
  private void is_share()
  {	
     // The values "0" and "1" are the two cases searchOrders tests for share state.
     this.is_share_state.Items.Add(new ListItem("请选择",""));
					this.is_share_state.Items.Add(new ListItem("未共享","0"));
					this.is_share_state.Items.Add(new ListItem("已共享","1"));

  } //is_share()





    //显示年月日
     protected string GetDateFormatDay(string info_time)
  	 {
	 	// Null or empty gives a dash; anything else goes through DateFormat.
	 	if(info_time+"CS"!="CS")
	 	{
	 	  DateFormatNameSpace.DateFormat DateFormat=new DateFormatNameSpace.DateFormat();
	 	  info_time=DateFormat.GetDateFormat(info_time);
	 	}
	 	else
	 	{
	 	 info_time="—";
	 	}
	 	return info_time;

	 }// GetDateFormatDay------

    // 显示单位性质
 protected string Getclient_property(string info_time)
 {
  // Codes 0–4 become labels, and any other value is returned unchanged. The ifs run in sequence
  // safely because no label equals a later code.
  if(info_time+"CS"=="0CS")
  {
   info_time="民营";
  }
  if(info_time+"CS"=="1CS")
  {
   info_time="<font color=\"blue\">个体</font>";
  }
  if(info_time+"CS"=="2CS")
  {
   info_time="<font color=\"green\">国企</font>";
  }
  if(info_time+"CS"=="3CS")
  {
   info_time="<font color=\"#800040\">外资</font>";
  }
  if(info_time+"CS"=="4CS")
  {
   info_time="<font color=\"#408080\">其它</font>";
  }
  return info_time; 
 }// Getclient_property-------
 
 // 显示客户状态
 protected string Getclient_status(string info)
 {
  // Codes 0–6 map to status labels, and any other value passes through unchanged.
  if(info+"CS"=="0CS")
  {
   info="<font color=\"gray\">作废</font>";
  }
  if(info+"CS"=="1CS")
  {
   info="<font color=\"#55AAFF\">跟进中:暂不明了</font>";
  }
  if(info+"CS"=="2CS")
  {
   info="<font color=\"#0000FF\">跟进中:有意向</font>";
  }
  if(info+"CS"=="3CS")
  {
   info="合作中客户";
  }
  if(info+"CS"=="4CS")
  {
   info="<font color=\"#80FF80\">无意向:未用竞品</font>";
  }
  if(info+"CS"=="5CS")
  {
   info="<font color=\"#008000\">无意向:已用竞品</font>";
  }
  if(info+"CS"=="6CS")
  {
   info="<font color=\"#FF8080\">曾合作客户</font>";
  }
  return info; 
 }// Getclient_status()



 // CreateExelNameSpace---Excel导出类--------
  public void CreateExcel(System.Data.DataSet ds,string typeid,string FileName)
    {}// CreateExcel()------

  // get_user_info 
 private void get_user_info(string username)
 {
     DbConnNameSpace.DbConn DbConn=new DbConnNameSpace.DbConn();
     // If no row comes back, every field keeps its initial default.
     string queryString="select name,userdept,position_all_code,assist_position_all_code,position_inner_id,assist_position_inner_id from userinf_view where username='"+SqlQuote(username)+"'";
     System.Data.DataSet ds = DbConn.GetDataSet(queryString, "menuTable");
     System.Data.DataTable dt = ds.Tables["menuTable"];
     if(dt!=null)
     {
      if(dt.Rows.Count>0)
      {
       user_name=dt.Rows[0]["name"].ToString();
       user_dept=dt.Rows[0]["userdept"].ToString();
       user_position_all_code=dt.Rows[0]["position_all_code"].ToString();
       user_assist_position_all_code=dt.Rows[0]["assist_position_all_code"].ToString();
       // An empty position code falls back to the shared default, so the LIKE filters never
       // receive an empty code.
       if(user_assist_position_all_code+"CS"=="CS")
       {
        user_assist_position_all_code="jalnevik2015";
        }
       if(user_position_all_code+"CS"=="CS")
       {
        user_position_all_code="jalnevik2015";
        }
       user_positon_inner_id=dt.Rows[0]["position_inner_id"].ToString();
       user_assist_positon_inner_id=dt.Rows[0]["assist_position_inner_id"].ToString();
       if(user_assist_positon_inner_id+"CS"=="CS")
       {
        user_assist_positon_inner_id="0";
        }
      }
     }
 }// get_user_info-----
 
}
