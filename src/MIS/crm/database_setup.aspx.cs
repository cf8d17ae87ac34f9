/*
 * Builds an ASP.NET page that lists the distinct table codes stored in mis_table_field_list, each
 * as a link that shows that table's field list. Page_Load first calls the user check, then fills
 * protected strings with header and search-area HTML from BackgroundUI and the table list, which
 * the page markup can output.
 */
using System; 
using System.Data;
using System.Web; 
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls; 
using System.Data.SqlClient; 
using BackgroundUINameSpace;

public partial class MIS_crm_database_setup : System.Web.UI.Page
{   
	protected string index_top_content = "";
	protected string search_term_up_content = "";
	protected string search_term_down_content = "";
	protected string search_result_up_content = "";
	protected string search_result_down_content = "";    
	protected string database_table_list = ""; 
	
    protected void Page_Load(object sender, EventArgs e)
    {
		UserEfficacyNameSpace.UserEfficacy user_efficacy = new UserEfficacyNameSpace.UserEfficacy();
		user_efficacy.GetUserEfficacy(); 
		
		BackgroundUINameSpace.BackgroundUI background_ui = new BackgroundUINameSpace.BackgroundUI();
		index_top_content = background_ui.Index_top("数据库字段维护","当前位置：CRM->&nbsp;系统设置","","",""); 
		search_term_up_content = background_ui.Search_result_up("查询条件","");
		search_term_down_content = background_ui.Search_term_down();
		database_table_list = get_database_table_list();	
    }
	
	/// <summary>
	/// Returns one icon-and-link line per row, sorted by table code, or an empty string when the
	/// query yields no rows or no table named menuTable.
	/// </summary>
	private string get_database_table_list()
	{
		string return_content = "";
		DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
		
		string sqlStr = "";
		sqlStr = "SELECT distinct table_code FROM mis_table_field_list ORDER BY table_code ASC";
		DataSet ds = dbconn.GetDataSet(sqlStr, "menuTable");
        DataTable dataTable = ds.Tables["menuTable"];
		if(dataTable != null && dataTable.Rows.Count > 0)
		{
			for(int i=0;i<dataTable.Rows.Count;i++)
			{
				string table_code = dataTable.Rows[i]["table_code"].ToString();
						 
				// The click handler loads the field page into the field_info element's src and
				// returns false, so the anchor's own href is not followed.
				return_content = return_content + "<img border=0 src=\"../images/openfile.gif\" align=\"absmiddle\">" 
					+ "<a href=\"void(0)\" onclick=\"javascript:document.getElementById('field_info').src='database_setup_field_list.asp?table_code=" + table_code + "';return false;\">"
					+ table_code + "</a><br/>";	
			}	
		}
		return return_content;

	}
	
}
