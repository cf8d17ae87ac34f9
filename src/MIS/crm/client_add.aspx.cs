/*
 * Builds the add-customer page after a permission check: Page_Load fills the protected header,
 * toolbar and footer strings through the background UI helper, then calls get_td_inf for the tab
 * row. get_td_inf first moves one named tab row out of state 0. It then reads the remaining
 * level-2 customer-info tab rows in sort_number order. It writes their count to the hidden td_num
 * field and returns one clickable cell per row.
 */
using System;
using System.Data;
using System.Web;

public partial class MIS_crm_client_add : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlInputHidden td_num;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected string user_username = Common.GetCookie("oabusyusername");
	protected string index_top_content = "";
    protected string search_result_up_content = "";
	protected string search_result_down_content = "";
    protected string td_inf = "";
	
	protected void Page_Load(Object Src, EventArgs E ) 
	{  
		//执行效率测试
        UserEfficacyNameSpace.UserEfficacy UserEfficacyDLL = new UserEfficacyNameSpace.UserEfficacy();
		UserEfficacyDLL.GetUserEfficacy();
		
		//检查权限
        UserPopedomNameSpace.UserPopedom PopedomDLL = new UserPopedomNameSpace.UserPopedom();
		int flag_lead=PopedomDLL.Get_userpopedom("00.100185");
		int flag=PopedomDLL.Get_userpopedom("19.101722");
		// Denial is reached only when both codes are below 1, so holding either permission is
		// enough to pass.
		if(flag<1&&flag_lead<1)
		{
			HtmEndNameSpace.HtmEnd EndDLL = new HtmEndNameSpace.HtmEnd();
			EndDLL.GetHtmEnd("你未被授权访问本页面，如有需要请联系你的主管领导解决！19.101722");
		}
		
	    BackgroundUINameSpace.BackgroundUI UIDLL = new BackgroundUINameSpace.BackgroundUI();
	    index_top_content = UIDLL.Index_top("添加客户信息","当前位置：CRM->&nbsp;添加客户","8744","","");
			
	   string tool_button = "";
	   // The custom-form button appears only for holders of the 00.100185 permission; the
	   // batch-import button is always added.
	   if(flag_lead>0){
	      tool_button+="<input type=\"button\" value=\"自定义表单\" class=\"button_100px\" onmouseout=\"this.style.backgroundPosition = '0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px'; \" onclick=\"defined_page_content();\">&nbsp;";
	   }
	   tool_button+="<input type=\"button\" value=\"批量导入新客户\" class=\"button_100px\" onmouseout=\"this.style.backgroundPosition = '0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px'; \" onclick=\"window.location.href='add_client_excel_in.asp';\">";
	   search_result_up_content = UIDLL.Search_result_up("添加客户信息", tool_button);
	   search_result_down_content = UIDLL.Search_result_down();
		
		td_inf=get_td_inf();
	}
	
	private string get_td_inf()
    {
        DbConnNameSpace.DbConn DbDLL = new DbConnNameSpace.DbConn();
		// This update must run before the select, because the select keeps only state=0 rows and
		// so drops the tab this update sets to state 4.
		DbDLL.ExecSQL("update priverio_base_inf set state=4 where sort_name='客户信息选项卡' and state=0 and sort_level=2 and sort_content_name='法定代表人'");
        string return_value="";

        string strWhere=" where sort_name='客户信息选项卡' and state=0 and sort_level=2 order by sort_number asc";
	    string query = "select sort_content_name,template_content from priverio_base_inf"+strWhere;
	    DataSet ds = DbDLL.GetDataSet(query, "menuTable");
	    DataTable dt = ds.Tables["menuTable"];
		if (dt.Rows.Count<1)
		{
			HtmEndNameSpace.HtmEnd EndDLL = new HtmEndNameSpace.HtmEnd();
			EndDLL.GetHtmEnd("未维护客户信息选项卡，请先去系统基础设置维护选项卡！");
		}
		
		
		// The count lets client script know how many tabs exist; three rows give "3", matching ids
		// td_1 to td_3.
		td_num.Value=dt.Rows.Count+"";
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int k = 0; k < dt.Rows.Count; k++ )
            {
                // Ids are 1-based, so k=0 produces td_1.
                int k_num=k+1;
				string sort_content_name=dt.Rows[k]["sort_content_name"].ToString();
				string template_content=dt.Rows[k]["template_content"].ToString();
				// The name and template sit inside single-quoted JavaScript literals within a
				// double-quoted onclick attribute, so they pass through JsAttributeString; the
				// visible text needs only HTML encoding.
				return_value+="<td style=\"color:black;border-top:1px solid #AAAAAA;border-bottom:1px solid #AAAAAA;border-left:0px solid #AAAAAA;border-right:1px solid #AAAAAA;\" id=\"td_"+k_num+"\" style=\"cursor:pointer;\" nowrap width=\"100\" onclick=\"changebgcolor('"+k_num+"','"+JsAttributeString(sort_content_name)+"','"+JsAttributeString(template_content)+"');\">"+HttpUtility.HtmlEncode(sort_content_name)+"</td>";
            }
        }
		// A borderless filler cell is always appended, even when no tab rows were returned.
		return_value+="<td style=\"color:black;border-top:0px solid #AAAAAA;border-bottom:0px solid #AAAAAA;border-left:0px solid #AAAAAA;border-right:0px solid #AAAAAA;\" nowrap>&nbsp</td>";
        return return_value;
    }

    private static string JsAttributeString(string value)
    {
        // The order matters: the browser decodes the attribute first, and the JavaScript parser
        // then reads the still-escaped string.
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value));
    }
}
