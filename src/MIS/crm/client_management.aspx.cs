/*
 * Builds and serves a CRM client search page, and can export the current result page as an Excel
 * file. Page_Load checks the user's rights and builds the header and button HTML. It then creates
 * missing database indexes and default column rows, and loads or seeds the saved search layout.
 * From that layout it builds client scripts that move or replace form controls, and it collects
 * custom and formula result columns. It then calls searchOrders. searchOrders reads the posted
 * filters and builds one SQL select padded to 202 columns, with an access-rights clause when the
 * user lacks the all-clients right. It binds one page of rows to the repeater, or streams them
 * through ExportByEPPlus when the word field is "yes". The class fields carry state from Page_Load
 * into searchOrders and the markup helpers, so get_user_info and the custom-field scan must run
 * before the search.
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
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System.Timers;

/// <summary>
/// Each request runs Page_Load, which ends by calling searchOrders. The protected string fields
/// filled on the way hold HTML or script text, and the page's controls and helpers can read them.
/// </summary>
public class MIS_crm_client_management : System.Web.UI.Page
{
    protected int no_m = 1;
    /// <summary>
    /// The cookie value has its single quotes doubled when the page object is built, before
    /// Page_Load runs. Later SQL strings insert user_username directly, without quoting it again.
    /// </summary>
    protected string user_username = SqlQuote(Common.GetCookie("oabusyusername"));
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Starts at a fixed value that get_user_info keeps when the stored assistant position code is
    /// empty. The rights filter then builds its LIKE patterns from this value, never from an empty
    /// string.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_positon_inner_id = "";
    protected string user_assist_positon_inner_id = "";
    /// <summary>
    /// Same starting-value rule as the assistant code above. get_user_info overwrites it only with
    /// a non-empty position code.
    /// </summary>
    protected string user_position_all_code = "jalnevik2015";
    /// <summary>
    /// Set to "1" by searchOrders when show_product_info is posted as "1". It then chooses the
    /// select list that joins the product tables, and enables the product filter.
    /// </summary>
    protected string show_product_check = "0";
    protected string index_top_content = ""; //编写顶部一级菜单
    protected string button_client_management_weixin_group = "";//绑定微信群组按钮
    protected string button_batch_change_cUsername = "";//批量处理业务员
    protected string search_term_up_content = ""; //编写搜索条件上半部
    protected string search_term_down_content = ""; //编写搜索条件下半部
    protected string search_result_up_content = ""; //编写搜索结果上半部
    protected string search_result_down_content = ""; //编写搜索结果下半部
    /// <summary>
    /// Personal column settings for this user, read by get_p_value in Page_Load. Entries are
    /// separated by "$" and each holds "name,visible,width,alignment". GetTableWidth and
    /// table_show_no_style parse it.
    /// </summary>
    protected string p_value = "";
    /// <summary>
    /// Script text built in Page_Load. Every statement is wrapped in try/catch, so an element
    /// missing from the page skips that one statement and the rest still run.
    /// </summary>
    protected string replace_default_control = "";
    /// <summary>
    /// Script that swaps custom text inputs for read-only picker inputs. It is built only for
    /// fields that have a data source id.
    /// </summary>
    protected string repeat_data_soruce_filed = "";
    protected string JS_load_col_js_function = "";//定义表格绑定的javasctipt函数
    /// <summary>
    /// Collects " or js_name='name'" clauses, one for each custom column that has a bind function.
    /// The leading " or js_name=" is cut off before use.
    /// </summary>
    protected string col_js_function_sql_str = "";
    /// <summary>
    /// Field layout string from scm_page_search_setup, or the built-in default. Its entries drive
    /// the control-moving script.
    /// </summary>
    protected string page_fileds = "";
    protected string page_content = "";
    /// <summary>
    /// Stays empty unless a custom layout exists. It is then "display:none;", which hides the
    /// built-in form table.
    /// </summary>
    protected string main_table_display = "";
    protected string javascript_auto = "";
    protected string javascript_text = "";
    protected string javascript_submit = "";
    /// <summary>
    /// Script filled by searchOrders that writes posted custom filter values back into their inputs
    /// after the page loads.
    /// </summary>
    protected string JS_load_custum_filed_value = "";
    /// <summary>
    /// Custom search fields as ",sort$id$name" entries with a leading comma. Only text and date
    /// fields that appear in the custom layout are added.
    /// </summary>
    protected string search_filed_list = "";
    /// <summary>
    /// Result columns as ",id$name$js" entries with a leading comma. Custom fields come first, then
    /// formula columns.
    /// </summary>
    protected string result_filed_list = "";
    /// <summary>
    /// Text appended to the select list, one ", CRM_client.id" or ", (formula) as id" part for each
    /// entry in result_filed_list.
    /// </summary>
    protected string result_filed_list_str = "";
    protected string temp_filed_id = "";
    protected string temp_filed_name = "";
    /// <summary>
    /// Right levels from UserPopedom. Page_Load and the rights filter treat any value above 0 as
    /// granted.
    /// </summary>
    protected int popedom100185;
    protected int popedom101723;
    protected int popedom101724;
    /// <summary>
    /// Number of base select columns, counted by splitting the base list on commas. Used with
    /// result_sql_array_num to size the null padding.
    /// </summary>
    protected int init_sql_array_num;
    /// <summary>
    /// Count of custom and formula result columns added to the select. It grows by one for each
    /// entry appended to result_filed_list_str.
    /// </summary>
    protected int result_sql_array_num;
    /// <summary>
    /// Number of "null as supply_sql_n" columns. It is 202 minus the base and result column counts.
    /// </summary>
    protected int supply_sql_array_num;    
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText c_flow_id;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText cCompany;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect cTrade;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_status;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect cType;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_property;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText cUser;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden cUsername;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect client_source;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden area_innerid;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden area_all_code;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText area_all_name;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText city_all_name;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText product_info;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText cHomepage;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText cAddress;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText history_time_start;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText history_time_end;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox show_product_info;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox show_cInfo;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText show_row;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden word;
    
    protected global::System.Web.UI.WebControls.Repeater Repeater1;
    
    protected global::Wuqi.Webdiyer.AspNetPager AspNetPager1;
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl span_close_loading;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before any right is read or any HTML is built.
        UserEfficacyNameSpace.UserEfficacy UserEfficacy = new UserEfficacyNameSpace.UserEfficacy();
        UserEfficacy.GetUserEfficacy();

        // Each right is read once per request. searchOrders and the button helpers use these
        // values or read their own.
        UserPopedomNameSpace.UserPopedom UserPopedom = new UserPopedomNameSpace.UserPopedom();
        popedom100185 = UserPopedom.Get_userpopedom("00.100185"); //通用查询设置权限
        popedom101723 = UserPopedom.Get_userpopedom("19.101723"); //客户信息维护
        popedom101724 = UserPopedom.Get_userpopedom("19.101724"); //客户信息调取

        HtmEndNameSpace.HtmEnd HtmEnd = new HtmEndNameSpace.HtmEnd();
        // The page needs at least one of the two client rights. When both are below 1, GetHtmEnd
        // is given the refusal message.
        if (popedom101723 < 1 && popedom101724 < 1)
        {
            HtmEnd.GetHtmEnd("你未被授权访问本页面，如有需要请联系你的主管领导解决！19.101723客户信息维护权限/19.101724查看所有客户信息");
        }

        BackgroundUINameSpace.BackgroundUI BackgroundUI = new BackgroundUINameSpace.BackgroundUI();
        index_top_content = BackgroundUI.Index_top("维护客户信息", "当前位置：CRM->&nbsp;客户管理", "8744", "", "");

        string for_search_setup_url = "";
        // The search-condition setup button needs the general query-setup right. The result setup
        // button after it is added for every user who reaches this point.
        if (popedom100185 > 0)
        {
            for_search_setup_url = "<input type=\"button\" value=\"查询条件设置\" class=\"button_80px button_ui_grey\" style=\"padding-left:5px;\" onmouseout=\"this.style.backgroundPosition = '0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\" onclick=\"window.open('/mis/system_setup/page_content_search_user_defined.asp?page_code=crm_client_management','','toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=1000,height=600');\"/>";
        }
        for_search_setup_url = for_search_setup_url + "&nbsp;<input type=\"button\" value=\"查询结果设置\" class=\"button_80px button_ui_grey\" style=\"padding-left:5px;\" onmouseout=\"this.style.backgroundPosition = '0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\" onclick=\"window.open('/mis/system_setup/table_show_management.asp?table_sort=crm_client_management','','toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=1000,height=600');\"/>";
        search_term_up_content = BackgroundUI.Search_result_up("查询条件", for_search_setup_url);
        search_term_down_content = BackgroundUI.Search_term_down();

        // The same variable is reused for the result bar. It now holds the edit and view buttons,
        // which call the page scripts edit_order and view_order.
        for_search_setup_url = "<div id=\"crm_edit\" onclick=\"edit_order();\" style=\"float:right;border:0;background:url(images/obtn_48.gif);width:48px;height:21px;line-height:21px;cursor:pointer;margin-right:1px;text-align:center;\" onmouseout = \"this.style.backgroundPosition = '0 0';\" onMouseOver=\"this.style.backgroundPosition = '0 -21px';\"><img src=\"images/mrp_edit.gif\" border=\"0\" align=\"absmiddle\" title=\"编辑客户明细\"></div>";
        for_search_setup_url = for_search_setup_url + "<div id=\"crm_view\" onclick=\"view_order();\" style=\"float:right;border:0;background:url(images/obtn_48.gif);width:48px;height:21px;line-height:21px;cursor:pointer;margin-right:1px;text-align:center;\" onmouseout = \"this.style.backgroundPosition = '0 0';\" onMouseOver=\"this.style.backgroundPosition = '0 -21px';\"><img src=\"images/mrp_see.gif\" border=\"0\" align=\"absmiddle\" title=\"查看客户明细\"></div>";
        
        search_result_up_content = BackgroundUI.Search_result_up("查询结果", for_search_setup_url);
        search_result_down_content = BackgroundUI.Search_result_down();

        // Loaded before any markup helper runs. GetTableWidth and table_show_no_style read p_value
        // and use their defaults when it is empty.
        p_value = get_p_value("crm_client_management");
        button_client_management_weixin_group = get_button_client_management_weixin_group();
        button_batch_change_cUsername = get_button_batch_change_cUsername();

        // Must run before searchOrders. The area query and the rights filter read the position
        // codes and inner ids that it sets.
        get_user_info(user_username); //获取用户信息

        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();

        string sql = "";
        // Both indexes are created only when absent, so this runs on every load without error.
        // They back the salesperson filter and the history_time sort.
        sql = sql + "if not exists(select name from sys.indexes where name = N'CRM_client_cUsername') CREATE NONCLUSTERED INDEX [CRM_client_cUsername] ON [dbo].[CRM_client] ([cUsername] ASC ) WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF) ON [PRIMARY];";
        sql = sql + "if not exists(select name from sys.indexes where name = N'crm_client_history_time') CREATE NONCLUSTERED INDEX [crm_client_history_time] ON [dbo].[CRM_client] ([history_time] DESC ) WITH (SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, IGNORE_DUP_KEY = OFF, ONLINE = OFF) ON [PRIMARY];";
        // Both index statements go to the database as one batch. Each statement checks sys.indexes
        // by name first.
        DbConn.ExecSQL(sql);

        // Default result columns are inserted only when a row with that name is missing. Settings
        // a user has already changed are never overwritten.
        sql = "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='序号') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','序号',40,1,0,0,0,'',0,'');";
        // Column values per row: page, empty col_id, display name, width, visible flag, alignment,
        // jalnevik_state, col_sort, empty nick name, type 0 and empty bind function. The custom
        // SQL slots start hidden with width 60.
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='自定义SQL字段1') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','自定义SQL字段1',60,0,0,0,1,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='自定义SQL字段2') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','自定义SQL字段2',60,0,0,0,2,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='自定义SQL字段3') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','自定义SQL字段3',60,0,0,0,3,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='自定义SQL字段4') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','自定义SQL字段4',60,0,0,0,4,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='自定义SQL字段5') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','自定义SQL字段5',60,0,0,0,5,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='客户编码') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','客户编码',100,1,0,1,5,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='自定义编码') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','自定义编码',100,0,0,0,10,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='客户名称') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','客户名称',200,1,0,1,15,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='客户地址') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','客户地址',100,0,0,0,16,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='微信群组') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','微信群组',100,0,0,0,17,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='联系人') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','联系人',100,0,0,0,18,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='客户状态') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','客户状态',80,1,0,1,20,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='企业规模') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','企业规模',80,0,0,0,30,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='老板邮箱') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','老板邮箱',60,0,0,0,31,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='经营状况') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','经营状况',80,0,0,0,35,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='财务状况') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','财务状况',80,0,0,0,40,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='所在省市') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','所在省市',100,0,0,0,45,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='所在区域') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','所在区域',100,0,0,0,47,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='所在行业') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','所在行业',150,1,0,0,50,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='企业性质') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','企业性质',80,0,0,0,55,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='客户等级') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','客户等级',80,0,0,0,60,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='客户群组') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','客户群组',80,0,0,0,65,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='主业务员') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','主业务员',80,1,0,1,70,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='首次接触日期') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','首次接触日期',80,0,0,0,80,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='单位电话') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','单位电话',80,0,0,0,90,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='单位传真') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','单位传真',80,0,0,0,100,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='单位网址') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','单位网址',200,0,0,0,110,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='单位Email') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','单位Email',150,0,0,0,120,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='最近操作时间') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','最近操作时间',80,1,0,0,130,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='最近拜访记录') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','最近拜访记录',200,0,1,0,140,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='注册时间') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','注册时间',80,0,0,0,145,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='录入时间') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','录入时间',80,0,0,0,150,'',0,'');";
        sql = sql + "IF NOT EXISTS (SELECT id FROM scm_table_col_list WHERE table_page='crm_client_management' and col_name='审核时间') insert into scm_table_col_list (table_page,col_id,col_name,col_width,col_visible,col_alignment,jalnevik_state,col_sort,col_nick_name,col_type,col_js_function) values ('crm_client_management','','审核时间',80,0,0,0,155,'',0,'');";
        // All of the column inserts run together as one batch. Any row that already exists is left
        // untouched.
        DbConn.ExecSQL(sql);
        sql = "";

        //------------查询条件特殊处理------------//
        sql = "SELECT top 1 id,page_name,page_fileds,page_content,javascript_auto,javascript_text,javascript_submit FROM scm_page_search_setup WHERE page_code='" + "crm_client_management" + "'";
        // Only the first setup row for this page is read, because the query uses top 1.
        DataSet ds_page_search_setup = DbConn.GetDataSet(sql, "menuTable");
        DataTable dt_page_search_setup = ds_page_search_setup.Tables["menuTable"];
        string search_user_defined_name = "";
        // With a saved setup, every script text and the layout come from that row.
        // search_user_defined_name is read but not used again in the code here.
        if (dt_page_search_setup != null && dt_page_search_setup.Rows.Count > 0)
        {
            search_user_defined_name = dt_page_search_setup.Rows[0]["page_name"].ToString();
            page_fileds = dt_page_search_setup.Rows[0]["page_fileds"].ToString();
            page_content = dt_page_search_setup.Rows[0]["page_content"].ToString();
            javascript_auto = dt_page_search_setup.Rows[0]["javascript_auto"].ToString();
            javascript_text = dt_page_search_setup.Rows[0]["javascript_text"].ToString();
            javascript_submit = dt_page_search_setup.Rows[0]["javascript_submit"].ToString();
            // A custom search layout replaces the built-in form table, which is then hidden.
            if (page_content != "") //已编写查询条件
            {
                // The custom layout is shown in place of the built-in table, so the built-in table
                // is hidden. Its controls are still moved into the layout by script.
                main_table_display = "display:none;";
            }
        }
        else
        {
            // Without a saved setup the page runs with empty scripts and the default layout
            // string. The next statement saves that layout.
            page_content = "";
            javascript_auto = "";
            javascript_text = "";
            javascript_submit = "";
            search_user_defined_name = "查询客户信息";
            // Layout format: "tr_s" and "tr_e" open and close a row. Each field is
            // "id|label|width".
            page_fileds = "tr_s,c_flow_id|客户编号|1,cCompany|客户名称|1,cTrade|所属行业|1,client_status|客户状态|1,tr_e,tr_s,cType|客户等级|1,client_property|客户性质|1,cUser|主业务员|1,client_source|客户来源|1,tr_e,tr_s,area_innerid|客户区域|1,city_all_name|所属省市|1,product_info|所需产品|1,cHomepage|客户网站|1,tr_e,tr_s,cAddress|客户地址|3,history_time|最近操作时间|3,tr_e";
            // Saving the default means the next load takes the first branch. page_content stays
            // empty there too, so the built-in form stays visible until someone writes a custom
            // layout.
            DbConn.ExecSQL("insert into scm_page_search_setup (page_code,page_name,page_fileds,edit_time,editor,edit_name) values ('crm_client_management','" + search_user_defined_name + "','" + page_fileds + "',getdate(),'admin','管理员');");
        }
        // The following rewrites apply only to stored custom layout HTML, before it is written
        // out.
        if (page_content != "") //已编写查询条件
        {
            // Every table tag in the custom layout gets the same fixed border and width
            // attributes. The non-greedy match also covers tags that span lines.
            Regex r = new Regex("<table((.|\\n)*?)>");
            // Every opening table tag is replaced whole. Any attributes the stored layout set on
            // it, such as id or class, are lost.
            if (r.IsMatch(page_content))
            {
                page_content = r.Replace(page_content, @"<table border=""1"" cellspacing=""0"" cellpadding=""0"" width=""100%"" bordercolorlight=""#AAAAAA"" bordercolordark=""#AAAAAA"" style=""border-collapse: collapse;"" bgcolor=""#ffffff"" align=""center"">");
            }
            // Widths of 95% become 99%. Only the exact text "95%" is changed.
            page_content = page_content.Replace("95%", "99%");
            // Every occurrence of the text "ondblclick" in the layout becomes "list". This covers
            // attributes and any other text that contains it.
            page_content = page_content.Replace("ondblclick", "list");
            // Existing heights are removed first, so adding height 24 to every row never repeats
            // the attribute.
            page_content = page_content.Replace(" height=\"24\"", "");
            // Example: "<tr height=\"24\" class=x>" first loses its height, then becomes "<tr
            // height=\"24\" class=x>" again. A bare "<tr>" also gets height 24.
            page_content = page_content.Replace("<tr", "<tr height=\"24\"");
        }
        //------------将默认的查询用的文本框改为控件------------//
        string[] part_sql_str = page_fileds.Split(',');
        // Row markers "tr_s" and "tr_e" contain no "|" and are skipped. Only field entries produce
        // script.
        for (int i = 0; i < part_sql_str.Length; i++)
        {
            if (part_sql_str[i].IndexOf("|") > -1)
            {
                // Part 0 is the control id. The label and width parts are not used here.
                string[] temp_value = part_sql_str[i].Split('|');
                // For each field in the layout, the built-in control moves from its "_td" cell
                // into the matching "_bak" slot in the custom layout. try/catch skips fields the
                // custom layout lacks.
                replace_default_control = replace_default_control + "try{document.getElementById('" + temp_value[0] + "_bak').outerHTML=document.getElementById('" + temp_value[0] + "_td').innerHTML;document.getElementById('" + temp_value[0] + "_td').innerHTML='';}catch(err){}" + System.Environment.NewLine;
            }
        }

        //------------将自定义文本控件改为搜索文本框--开始------------//
        string repeat_control = "";
        // Only named custom text, number or date fields are loaded. Names still starting with the
        // default 自定义字段 are skipped.
        sql = "SELECT scm_page_setup_filed.show_filed_id, scm_page_setup_filed.defined_filed_name, scm_page_setup_filed.apply_sort_id,  scm_page_setup_filed.filed_sort, scm_table_col_list.col_js_function FROM scm_page_setup_filed LEFT OUTER JOIN scm_table_col_list ON scm_page_setup_filed.page_code = scm_table_col_list.table_page AND  scm_page_setup_filed.show_filed_id = scm_table_col_list.col_id WHERE scm_page_setup_filed.page_code='" + "crm_client_management" + "' and (scm_page_setup_filed.filed_sort='自定义文本' or scm_page_setup_filed.filed_sort='自定义数字' or scm_page_setup_filed.filed_sort='自定义时间') and scm_page_setup_filed.defined_filed_name not like '自定义字段%'";
        // The left join brings in each field's bind function from the column list. A field with no
        // matching column row has an empty col_js_function.
        DataSet ds_setup_filed = DbConn.GetDataSet(sql, "menuTable");
        DataTable dt_setup_filed = ds_setup_filed.Tables["menuTable"];
        if (dt_setup_filed != null && dt_setup_filed.Rows.Count > 0)
        {
            string show_filed_id = "";
            string defined_filed_name = "";
            string apply_sort_id = "";
            string filed_sort = "";
            string col_js_function = "";
            // Every row adds a result column. Only text and date rows can also become search
            // filters.
            for (int i = 0; i < dt_setup_filed.Rows.Count; i++)
            {
                show_filed_id = dt_setup_filed.Rows[i]["show_filed_id"].ToString();
                defined_filed_name = dt_setup_filed.Rows[i]["defined_filed_name"].ToString();
                apply_sort_id = dt_setup_filed.Rows[i]["apply_sort_id"].ToString();
                filed_sort = dt_setup_filed.Rows[i]["filed_sort"].ToString();
                col_js_function = dt_setup_filed.Rows[i]["col_js_function"].ToString();
                // Entries use "$" inside and "," between them, with a leading comma. Readers split
                // and skip parts without "$".
                result_filed_list = result_filed_list + "," + show_filed_id + "$" + defined_filed_name + "$" + col_js_function;
                // The pattern x + "CS" != "CS" holds exactly when x is non-empty. A null string
                // concatenates as empty, so null and "" both fail the test. The same check is used
                // throughout the class.
                if (col_js_function + "CS" != "CS")
                {
                    // Duplicate function names add duplicate clauses. The later query then returns
                    // each matching row once, since the clauses are ORed.
                    col_js_function_sql_str = col_js_function_sql_str + " or js_name='" + col_js_function + "'";
                }
                // Custom result columns are read straight from CRM_client under their field id.
                // The repeater and the export see them by that name.
                result_filed_list_str = result_filed_list_str + ", CRM_client." + show_filed_id;
                result_sql_array_num = result_sql_array_num + 1;
                if (filed_sort == "自定义文本" || filed_sort == "自定义时间")
                {
                    // A custom field becomes a search filter only if its id appears in the custom
                    // layout.
                    if (page_content.IndexOf(show_filed_id) > -1)
                    {
                        // Numeric custom fields are never added here, so they are result columns
                        // only and never filters.
                        search_filed_list = search_filed_list + "," + filed_sort + "$" + show_filed_id + "$" + defined_filed_name;
                        // A custom text field with a data source is replaced below by a read-only
                        // picker window.
                        if (apply_sort_id + "CS" != "CS" && filed_sort == "自定义文本")
                        {
                            // Stored as "id$source" for the picker script built below.
                            repeat_control = repeat_control + "," + show_filed_id + "$" + apply_sort_id;
                        }
                    }
                }
            }
            if (repeat_control + "CS" != "CS")
            {
                // Drops the leading comma. Example: ",f1$7,f2$9" becomes "f1$7,f2$9", so the split
                // below gives no empty first entry.
                repeat_control = Common.Right(repeat_control, repeat_control.Length - 1);
            }
        }
        //表格绑定的javascript函数
        if (col_js_function_sql_str + "CS" != "CS")
        {
            // Right(..., Length - 12) drops the leading " or js_name=" (12 characters) and keeps
            // the opening quote. Example: " or js_name='f1' or js_name='f2'" becomes "'f1' or
            // js_name='f2'", which completes "js_name=".
            sql = "select * from scm_table_col_bind_function where js_name=" + Common.Right(col_js_function_sql_str, col_js_function_sql_str.Length - 12);
            // Loads the body of every bind function named by the custom columns.
            DataSet ds_js_function = DbConn.GetDataSet(sql, "menuTable");
            DataTable dt_js_function = ds_js_function.Tables["menuTable"];
            if (dt_js_function != null && dt_js_function.Rows.Count > 0)
            {
                for (int i = 0; i < dt_js_function.Rows.Count; i++)
                {
                    // Each row becomes a JavaScript function named after js_name, taking one
                    // parameter temp_value. The stored body passes through Common.TextToHtml
                    // before it is placed inside the braces.
                    JS_load_col_js_function = JS_load_col_js_function + System.Environment.NewLine + "function " + dt_js_function.Rows[i]["js_name"].ToString() + "(temp_value){" + System.Environment.NewLine + Common.TextToHtml(dt_js_function.Rows[i]["js_content"].ToString()) + System.Environment.NewLine + "}";
                }
            }
        }
        //字符、数字、时间
        if (search_filed_list != "")
        {
            // The first element is empty because of the leading comma. The "$" test below skips
            // it.
            string[] replace_temp1 = search_filed_list.Split(',');
            string temp_search_key1 = "";            
            for (int i = 0; i < replace_temp1.Length; i++)
            {
                if (replace_temp1[i].IndexOf("$") > -1)
                {
                    string[] replace_temp2 = replace_temp1[i].Split('$');
                    // Part 1 is the field id, which is also the element id in the custom layout.
                    temp_search_key1 = replace_temp2[1];
                    // Only date fields are replaced here. Text fields keep the input the layout
                    // already holds, and searchOrders reads it back by its id.
                    if (replace_temp2[0] == "自定义时间")
                    {
                        // A custom date field is split into "_start" and "_end" pickers. The
                        // filter reads those names back on post.
                        replace_default_control = replace_default_control + "try{document.getElementById('" + temp_search_key1 + "').outerHTML='<input type=\"text\" class=\"AUTO\" style=\"width:80px;cursor:pointer;\" name=\"" + temp_search_key1 + "_start\" id=\"" + temp_search_key1 + "_start\" maxlength=\"255\" onclick=\"SelectDate(this);\" readonly runat=\"server\" />至<input type=\"text\" class=\"AUTO\" style=\"width:80px;cursor:pointer;\" name=\"" + temp_search_key1 + "_end\" id=\"" + temp_search_key1 + "_end\" maxlength=\"255\" onclick=\"SelectDate(this);\" readonly runat=\"server\" />';}catch(err){}" + System.Environment.NewLine;
                    }
                }
            }
        }
        //重复录入文件域改为读取数据源
        if (repeat_control != "")
        {
            // repeat_control has lost its leading comma, so every element here holds an
            // "id$source" pair.
            string[] control_temp1 = repeat_control.Split(',');
            foreach (var item in control_temp1)
            {
                string[] control_temp2 = item.Split('$');
                // The picker opens add_row_data.asp with the data source as sort_id and the field
                // id as son_id. The doubled backslashes put escaped quotes inside the JavaScript
                // string that assigns outerHTML.
                repeat_data_soruce_filed = repeat_data_soruce_filed + "try{document.getElementById('" + control_temp2[0] + "').outerHTML='<input type=\"text\" class=\"AUTO\" style=\"width:99%;cursor:pointer;\" name=\"" + control_temp2[0] + "\" id=\"" + control_temp2[0] + "\" maxlength=\"255\" onclick=\"window.open(\\'/mis/workflow_management/add_row_data.asp?sort_id=" + control_temp2[1] + "&son_id=" + control_temp2[0] + "\\',\\'\\',\\'toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=600,height=480\\');\" readonly runat=\"server\" />';}catch(err){}" + System.Environment.NewLine;
            }
        }
        //------------将自定义文本控件改为搜索文本框--结束------------//

        //------------查询结果特殊处理--开始------------//
        sql = "";
        // Read again per request. Formula columns come from scm_table_col_list rows with col_type
        // 1.
        DataSet ds1 = null;
        DataTable dt1 = null;
        // Stays empty, so every formula entry in result_filed_list ends with an empty
        // bind-function part.
        string col_js_function_name = "";
        // Formula columns are selected as "(formula) as col_id". They also count toward the
        // 202-column width.
        sql = "SELECT col_id,col_nick_name,col_formula FROM scm_table_col_list WHERE col_type=1 and table_page='crm_client_management' and not (col_formula='' or col_formula is null)";
        // The SQL already excludes empty formulas. The check inside the loop repeats that rule for
        // each row.
        ds1 = DbConn.GetDataSet(sql, "menuTable");
        dt1 = ds1.Tables["menuTable"];
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            string col_formula_content = "";
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                col_formula_content = dt1.Rows[i]["col_formula"].ToString();
                if (col_formula_content != "")
                {
                    result_filed_list = result_filed_list + "," + dt1.Rows[i]["col_id"].ToString() + "$" + dt1.Rows[i]["col_nick_name"].ToString() + "$" + col_js_function_name;
                    // The formula text is inserted as given, wrapped in parentheses and aliased to
                    // col_id. Example: formula "a+b" with id x gives ", (a+b) as x".
                    result_filed_list_str = result_filed_list_str + ", (" + col_formula_content + ") as " + dt1.Rows[i]["col_id"].ToString() + "";
                    result_sql_array_num = result_sql_array_num + 1;
                }
            }
        }
        //------------查询结果特殊处理--结束------------//

        if (!IsPostBack)
        {
            // These defaults and the dropdown fills run only on first load. Post-backs keep the
            // posted values.
            history_time_start.Value = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");
            history_time_end.Value = DateTime.Now.ToString("yyyy-MM-dd");
            // The lists are filled only here. On a post-back, ViewState keeps the items, so
            // filling again would add every item twice.
            get_cType();
            get_cTrade();
            get_client_property();
            get_client_source();
        }

        //------------查询表----开始------------//
        searchOrders();
        //------------查询表----结束------------//
    }
    //查询记录
    void searchOrders()
    {
        // Comma-joined list of area codes this user may see. It stays empty when no area grant
        // exists.
        string area_or_sql = "";
        string temp_area_or_sql = "";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
        // Collects the area codes this user may see, granted either to the user directly or to the
        // user's main or assistant position.
        string sql = "SELECT DISTINCT mis_resource.resource_name_code FROM mis_resource RIGHT OUTER JOIN popedom_user ON mis_resource.resource_all_code = popedom_user.Y_InterID WHERE (mis_resource.popedom_inner_id = N'05.101949') AND (popedom_user.popedom > 0) and (popedom_user.username = '" + user_username + "' OR popedom_user.position_inner_id = '" + user_assist_positon_inner_id + "' OR popedom_user.position_inner_id = '" + user_positon_inner_id + "')";
        // Codes come back distinct, so a code granted through both the user and a position appears
        // once.
        DataSet ds_a = DbConn.GetDataSet(sql, "shipTable");
        DataTable dt_a = ds_a.Tables["shipTable"];
        if (dt_a != null && dt_a.Rows.Count > 0)
        {
            for (int i = 0; i < dt_a.Rows.Count; i++)
            {
                // Every code is added with a leading comma. The first character is removed below.
                area_or_sql = area_or_sql + "," + dt_a.Rows[i]["resource_name_code"].ToString();
            }
        }
        if (area_or_sql != "")
        {
            // Each code was appended with a leading comma, so the first character is always a
            // comma here.
            if (Left(area_or_sql, 1) == ",")
            {
                area_or_sql = Right(area_or_sql, area_or_sql.Length - 1);
            }
            // Turns the comma list into an OR chain that fits inside the wrapper at the
            // access-rights filter below. Example: "a,b" becomes "a' or
            // CRM_client.cArea_all_code='b", which gives cArea_all_code='a' or
            // CRM_client.cArea_all_code='b'.
            temp_area_or_sql = area_or_sql.Replace(",", "' or CRM_client.cArea_all_code='");
        }

        // Only c_flow_id and cCompany go through FilterWord. The other posted filters only have
        // their quotes doubled.
        FilterWordNameSpace.FilterWord FilterWord = new FilterWordNameSpace.FilterWord();        
        // "yes" in the hidden word field turns this request into an Excel export of the current
        // page.
        string word = Request.Form["word"] == null ? "" : Request.Form["word"];
        string show_cInfo = Request.Form["show_cInfo"] == null ? "" : Request.Form["show_cInfo"];
        
        //联系部门信息
        string c_flow_id = SqlQuote(FilterWord.GetFilterWord(Request.Form["c_flow_id"] == null ? "" : Request.Form["c_flow_id"]));
        // Quoted once here, then placed inside the LIKE pattern.
        string cCompany = SqlQuote(FilterWord.GetFilterWord(Request.Form["cCompany"] == null ? "" : Request.Form["cCompany"]));
        string cTrade = SqlQuote(Request.Form["cTrade"] == null ? "" : Request.Form["cTrade"]);
        string client_status = SqlQuote(Request.Form["client_status"] == null ? "" : Request.Form["client_status"]);
        string cType = SqlQuote(Request.Form["cType"] == null ? "" : Request.Form["cType"]);
        string client_property = SqlQuote(Request.Form["client_property"] == null ? "" : Request.Form["client_property"]);
        string history_time_start = SqlQuote(Request.Form["history_time_start"] == null ? "" : Request.Form["history_time_start"]);
        string cUsername = SqlQuote(Request.Form["cUsername"] == null ? "" : Request.Form["cUsername"]);
        string client_source = SqlQuote(Request.Form["client_source"] == null ? "" : Request.Form["client_source"]);
        string city_all_name = SqlQuote(Request.Form["city_all_name"] == null ? "" : Request.Form["city_all_name"]);
        string cHomepage = SqlQuote(Request.Form["cHomepage"] == null ? "" : Request.Form["cHomepage"]);
        string area_all_code = SqlQuote(Request.Form["area_all_code"] == null ? "" : Request.Form["area_all_code"]);
        string cAddress = SqlQuote(Request.Form["cAddress"] == null ? "" : Request.Form["cAddress"]);
        string product_info = SqlQuote(Request.Form["product_info"] == null ? "" : Request.Form["product_info"]);
        // Not quoted, because it is only compared with "1".
        string show_product_info = Request.Form["show_product_info"] == null ? "" : Request.Form["show_product_info"];
        //--------读取-单据来历--参数 结束--------//
        if (show_product_info == "1")
        {
            // Switches the select to the product join and enables the product filter below.
            show_product_check = "1";
        }
        //--------检查-单据来历--参数 开始--------//
        if (history_time_start == "")
        {
            // With no start date the search window starts one year back, matching the default put
            // into the form on first load.
            history_time_start = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");
            // Written back so the form shows the start date that was actually used.
            this.history_time_start.Value = history_time_start;
        }
        // Read without quoting, but both branches below replace it with a formatted yyyy-MM-dd
        // date before it reaches the SQL.
        string history_time_end = Request.Form["history_time_end"];
        // Null or empty posts take this branch.
        if (history_time_end + "CS" == "CS")
        {
            // The end bound is compared with "<", so it is moved one day past the chosen date to
            // include that whole day. An end date of day D becomes D+1, and records stamped any
            // time on D still match.
            history_time_end = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            // The form then shows tomorrow's date, which is the bound actually used.
            this.history_time_end.Value = history_time_end;
        }
        else
        {
            // A posted end date that Convert.ToDateTime cannot parse throws here. Only an empty or
            // missing value falls back to tomorrow.
            DateTime as_of_date = Convert.ToDateTime(history_time_end);
            // Converts the chosen day into the exclusive upper bound used with "<" below.
            DateTime final = as_of_date.AddDays(1);
            history_time_end = final.ToString("yyyy-MM-dd");
        }
        int show_row;
        // A failed parse leaves show_row at 0.
        int.TryParse(Request.Form["show_row"], out show_row);
        // A missing or empty show_row converts to 0, so it falls back to 30 rows per page.
        if (show_row + "CS" == "CS" || show_row < 1)
        {
            // Pages default to 30 rows for any value below 1.
            show_row = 30;
        }
        //--------检查-单据来历--参数 结束--------//

        //------------搜索----开始------------//
        string AspNetPager1_sql_1 = "";
        // Base column list. Its comma count sets init_sql_array_num.
        string result_show_data_all = "";
        string supply_filed = "";
        
        // The product variant left-joins client products. A client with several product rows
        // therefore appears once per product row, and RecordCount counts those rows.
        if (show_product_check == "1")
        {
            result_show_data_all = "CRM_client.cId, CRM_client.c_flow_id, CRM_client.c_own_id, CRM_client.client_status, CRM_client.client_property, CRM_client.cCompany, CRM_client.cTrade, CRM_client.client_group, CRM_client.cUser, CRM_client.cUsername, CRM_client.client_source, CRM_client.weixin_group, CRM_client.cType, CRM_client.city_innerid, CRM_client.city_all_name, CRM_client.first_contact_time, CRM_client.cTel, CRM_client.cFax, CRM_client.client_post, CRM_client.cHomepage, CRM_client.cEmail, CRM_client.cAddress, CRM_client.history_time, CRM_client.cArea, CRM_client.client_size, CRM_client.client_operation, CRM_client.client_finances, CRM_client.industry, CRM_client.input_time, CRM_client.registration_time, CRM_client.cLinkman, crm_client_product_inf.product_code, crm_client_product_inf.demanded_quantity, scm_product_list.product_name";
            // cInfo is selected only for an export that also asked for it. The export loop later
            // reads it by name.
            if (word + "CS" == "yesCS" && show_cInfo + "CS" == "1CS")
            {
                result_show_data_all = result_show_data_all + ",CRM_client.cInfo";
            }
            // Counting comma parts gives 34 for this list: 31 client columns plus three product
            // columns. With cInfo the count is 35.
            init_sql_array_num = result_show_data_all.Split(',').Length;

            // The product join has 31 base columns, one fewer than the plain list below, which
            // lists city_all_name twice.
            supply_sql_array_num = 202 - init_sql_array_num - result_sql_array_num;
            // A negative count means the custom result columns alone exceed the 202-column width,
            // so the page is ended instead of building the query.
            if (supply_sql_array_num < 0)
            {
                // HtmEnd gets the message when the custom columns overflow. If the code goes on, a
                // negative count adds no padding, since the loop below does not run.
                Common.HtmEnd("自定义字段数量太多，无法查询，请减少自定义字段数量！");
            }
            // Example: 34 base columns and 3 custom columns give 202 - 34 - 3 = 165 padding
            // columns, supply_sql_0 to supply_sql_164.
            for (int i = 0; i < supply_sql_array_num; i++)
            {
                supply_filed = supply_filed + ", null as supply_sql_" + i;
            }
            // The select list is padded with null columns to exactly 202 columns, so its width
            // does not depend on how many custom fields are configured. Example: the 32 base
            // columns plus 3 custom result columns leave 202 - 32 - 3 = 167 "null as supply_sql_n"
            // columns.
            AspNetPager1_sql_1 = "SELECT " + result_show_data_all + result_filed_list_str + supply_filed + " FROM CRM_client LEFT OUTER JOIN crm_client_product_inf LEFT OUTER JOIN scm_product_list ON crm_client_product_inf.product_code = scm_product_list.product_code ON  CRM_client.c_flow_id = crm_client_product_inf.belong_client_flow_id LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_client.cUsername = dbo.userinf.username";
        }
        else
        {
            // Plain list of 32 parts. city_all_name appears twice, and client_finances has no
            // table prefix.
            result_show_data_all = "CRM_client.cid,CRM_client.c_flow_id,CRM_client.c_own_id,CRM_client.client_status,CRM_client.client_property,CRM_client.cCompany,CRM_client.cTrade,CRM_client.client_group,CRM_client.cUser,CRM_client.cUsername,CRM_client.client_source,CRM_client.weixin_group,CRM_client.cType,CRM_client.city_innerid,CRM_client.city_all_name,CRM_client.first_contact_time,CRM_client.cTel,CRM_client.cFax,CRM_client.client_post,CRM_client.cHomepage,CRM_client.cEmail,CRM_client.cAddress,CRM_client.history_time,CRM_client.city_all_name,CRM_client.cArea,CRM_client.client_size,CRM_client.client_operation,client_finances,CRM_client.industry,CRM_client.input_time,CRM_client.registration_time,CRM_client.cLinkman";
            if (word + "CS" == "yesCS" && show_cInfo + "CS" == "1CS")
            {
                result_show_data_all = result_show_data_all + ",CRM_client.cInfo";
            }
            // Gives 32 for the plain list, or 33 with cInfo.
            init_sql_array_num = result_show_data_all.Split(',').Length;

            // Example: 32 base columns and no custom columns leave 202 - 32 - 0 = 170 null
            // columns.
            supply_sql_array_num = 202 - init_sql_array_num - result_sql_array_num;
            if (supply_sql_array_num < 0)
            {
                Common.HtmEnd("自定义字段数量太多，无法查询，请减少自定义字段数量！");
            }
            for (int i = 0; i < supply_sql_array_num; i++)
            {
                supply_filed = supply_filed + ", null as supply_sql_" + i;
            }
            // The nested join links each client's salesperson to userinf and then to mis_position.
            // This makes mis_position.position_all_code available for the subordinate rule in the
            // rights filter.
            AspNetPager1_sql_1 = "select " + result_show_data_all + result_filed_list_str + supply_filed + " FROM CRM_client LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_client.cUsername = dbo.userinf.username";
        }

        //查询条件
        string sqlWhere = "";
        // One value matches either the system code or the client's own code, as a substring.
        if (c_flow_id + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.c_flow_id like '%" + c_flow_id + "%' or c_own_id like '%" + c_flow_id + "%')";
        }
        if (cCompany + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.cCompany like '%" + cCompany + "%')";
        }
        // The dropdown posts industry_all_code values, so this LIKE is a prefix match.
        if (cTrade + "CS" != "CS")
        {
            // Industry and area codes are hierarchical prefixes, so a prefix match also returns
            // all child codes.
            sqlWhere = sqlWhere + " and (CRM_client.industry_all_code like '" + cTrade + "%')";
        }
        // An empty choice, the "请选择" item, adds no status filter.
        if (client_status + "CS" != "CS")
        {
            // Status 10 is not a stored status. It selects every record whose status is not 4.
            if (client_status + "CS" == "10CS")
            {
                // Keeps every status except 4 in one filter.
                sqlWhere = sqlWhere + " and (CRM_client.client_status <> '4')";
            }
            else
            {
                sqlWhere = sqlWhere + " and (CRM_client.client_status = '" + client_status + "')";
            }
        }
        if (cType + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.cType = '" + cType + "')";
        }
        if (client_property + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.client_property = '" + client_property + "')";
        }
        // Exact match on the hidden account field, not on the visible name text in cUser.
        if (cUsername + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.cUsername = '" + cUsername + "')";
        }
        if (client_source + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.client_source = '" + client_source + "')";
        }
        if (city_all_name + "CS" != "CS")
        {
            // City, website and address all match as substrings anywhere in the stored value.
            sqlWhere = sqlWhere + " and (CRM_client.city_all_name like '%" + city_all_name + "%')";
        }
        if (cHomepage + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.cHomepage like '%" + cHomepage + "%')";
        }
        if (cAddress + "CS" != "CS")
        {
            sqlWhere = sqlWhere + " and (CRM_client.cAddress like '%" + cAddress + "%')";
        }
        if (area_all_code + "CS" != "CS")
        {
            // Hierarchical area prefix, like the industry code above.
            sqlWhere = sqlWhere + " and (CRM_client.cArea_all_code like '" + area_all_code + "%')";
        }
        if (history_time_start + "CS" != "CS")
        {
            // Inclusive lower bound on the start date.
            sqlWhere = sqlWhere + " and (CRM_client.history_time>='" + history_time_start + "')";
        }
        if (history_time_end + "CS" != "CS")
        {
            // Exclusive upper bound on the end date, which was already moved one day forward.
            sqlWhere = sqlWhere + " and (CRM_client.history_time<'" + history_time_end + "')";
        }
        //权限条件
        if (popedom101724 < 1) //客户资料调取权限
        {
            // Opens one parenthesised OR group that is ANDed with every other filter. A client
            // passes if any rule inside the group holds.
            sqlWhere = sqlWhere + " and ((CRM_client.client_protect_status='0')";
            // A protected client (status 1) stays visible to its own salesperson.
            sqlWhere = sqlWhere + " or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + user_username + "')";
            // Editor and checker lists are matched as ",value," so that one code cannot match
            // inside a longer one.
            sqlWhere = sqlWhere + " or (CRM_client.edit_username like '%," + user_username + ",%' or CRM_client.edit_position_code like '%," + user_position_all_code + ",%' or CRM_client.edit_position_code like '%," + user_assist_position_all_code + ",%' or CRM_client.check_username like '%," + user_username + ",%' or CRM_client.check_position_code like '%," + user_position_all_code + ",%' or CRM_client.check_position_code like '%," + user_assist_position_all_code + ",%')";
            // The pattern "_%" needs at least one more character after the code, so it matches
            // positions below the user's position but not the position itself.
            sqlWhere = sqlWhere + " or (mis_position.position_all_code like '" + user_position_all_code + "_%' or mis_position.position_all_code like '" + user_assist_position_all_code + "_%')";
            // Added only when the user has at least one area grant.
            if (temp_area_or_sql + "CS" != "CS")
            {
                // The wrapper adds the first quote and the last quote around the OR chain built
                // earlier. Example: codes a and b give (CRM_client.cArea_all_code='a' or
                // CRM_client.cArea_all_code='b').
                sqlWhere = sqlWhere + " or (CRM_client.cArea_all_code='" + temp_area_or_sql + "')";
            }
            // Closes the group opened with the unprotected-client rule.
            sqlWhere = sqlWhere + ")";
        }
        // The product filter only applies when the product join is in the query. Without
        // show_product_info the product columns do not exist.
        if (show_product_check == "1" && product_info + "CS" != "CS")
        {
            // Matches the product code or the product name as a substring, and only rows whose
            // bind_status is 0.
            sqlWhere = sqlWhere + " and ((crm_client_product_inf.product_code like '%" + product_info + "%' or scm_product_list.product_name like '%" + product_info + "%') and (crm_client_product_inf.bind_status=0))";
        }

        string temp_key = "";
        string temp_key_value1 = "";
        string temp_key_value2 = "";
        //字符、数字、时间
        if (search_filed_list != "")
        {
            // Uses the list built in Page_Load, so only fields present in the custom layout can
            // filter.
            string[] replace_temp1 = search_filed_list.Split(',');

            for (int i = 0; i < replace_temp1.Length; i++)
            {
                if (replace_temp1[i].IndexOf("$") > -1)
                {
                    string[] replace_temp2 = replace_temp1[i].Split('$');
                    // Part 1 is the field id. It is used both as the form field name and as the
                    // CRM_client column name.
                    temp_key = replace_temp2[1];
                    if (replace_temp2[0] == "自定义文本")
                    {
                        // Text values pass through Common.FilterWord and then through SqlQuote
                        // when added to the condition.
                        temp_key_value1 = Common.FilterWord(Request.Form["" + temp_key + ""]);
                        if (temp_key_value1 + "CS" != "CS")
                        {
                            sqlWhere = sqlWhere + " and (CRM_client." + temp_key + " like '%" + SqlQuote(temp_key_value1) + "%')";
                            // Posted custom values are written back into the form by script,
                            // encoded for a JavaScript string.
                            JS_load_custum_filed_value = JS_load_custum_filed_value + "document.getElementById('" + temp_key + "').value='" + HttpUtility.JavaScriptStringEncode(temp_key_value1) + "';" + System.Environment.NewLine;
                        }
                    }
                    if (replace_temp2[0] == "自定义时间")
                    {
                        // These names come from the "_start" and "_end" pickers that Page_Load's
                        // script creates.
                        temp_key_value1 = Request.Form["" + temp_key + "_start"];
                        temp_key_value2 = Request.Form["" + temp_key + "_end"];
                        // Each bound is optional on its own. A start without an end filters only
                        // from the start.
                        if (temp_key_value1 + "CS" != "CS")
                        {
                            // Inclusive start, compared as a string literal against the column.
                            sqlWhere = sqlWhere + " and (CRM_client." + temp_key + ">='" + SqlQuote(temp_key_value1) + "')";
                            JS_load_custum_filed_value = JS_load_custum_filed_value + "document.getElementById('" + temp_key + "_start').value='" + HttpUtility.JavaScriptStringEncode(temp_key_value1) + "';" + System.Environment.NewLine;
                        }
                        if (temp_key_value2 + "CS" != "CS")
                        {
                            // Custom date fields keep the end date and compare with "<=" against
                            // 23:59:59 of that day. The built-in history_time filter adds a day
                            // instead.
                            sqlWhere = sqlWhere + " and (CRM_client." + temp_key + "<='" + SqlQuote(temp_key_value2) + " 23:59:59')";
                            JS_load_custum_filed_value = JS_load_custum_filed_value + "document.getElementById('" + temp_key + "_end').value='" + HttpUtility.JavaScriptStringEncode(temp_key_value2) + "';" + System.Environment.NewLine;
                        }
                    }
                }
            }
        }

        // Without any condition, no where clause is added and every client row is selected.
        if (sqlWhere + "CS" != "CS")
        {
            // Every condition is appended as " and (...)", so dropping the first 4 characters
            // removes the leading " and". Example: " and (a) and (b)" becomes " where  (a) and
            // (b)".
            sqlWhere = " where " + Right(sqlWhere, sqlWhere.Length - 4);
        }
        // Newest activity comes first. This sort is backed by the descending history_time index
        // created in Page_Load.
        string AspNetPager1_sql = AspNetPager1_sql_1 + sqlWhere + " order by CRM_client.history_time desc";
        // The whole filtered result is loaded here only to count its rows for the pager.
        DataSet ds = DbConn.GetDataSet(AspNetPager1_sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        // RecordCount is the row count of the full unpaged query. Only the page slice below is
        // bound to the repeater.
        AspNetPager1.RecordCount = dt.Rows.Count;
        // The pager shows even for a single page.
        AspNetPager1.AlwaysShow = true;
        // The page size comes from show_row, so the row count from the form drives both paging and
        // the offset below.
        AspNetPager1.PageSize = show_row;
        // The offset is zero-based. Example: page 3 with 30 rows per page skips 30 * (3 - 1) = 60
        // rows.
        DataSet dsResult = DbConn.GetDataSetPage(AspNetPager1_sql, AspNetPager1.PageSize * (AspNetPager1.CurrentPageIndex - 1), AspNetPager1.PageSize, "pageTable");
        // Only this slice is bound, exported and post-processed further on.
        DataTable dtResult = dsResult.Tables["pageTable"];

        Repeater1.DataSource = dtResult;
        Repeater1.DataBind();

        // Shows the current page, the page count, the record count and the page size in that
        // order.
        AspNetPager1.CustomInfoHTML = string.Format("当前第{0}/{1}页 共{2}条记录 每页{3}条", AspNetPager1.CurrentPageIndex, AspNetPager1.PageCount, AspNetPager1.RecordCount, AspNetPager1.PageSize);
        // The export uses dtResult, so it holds the rows of the current page only. Response.End in
        // ExportByEPPlus stops the request, so the loading-close script below is not written on an
        // export.
        if (word + "CS" == "yesCS")
        {
            //--------------导出--------------//
            if (word + "CS" == "yesCS" && show_cInfo + "CS" == "1CS")
            {
                // Runs only when cInfo was selected, so reading that column cannot miss.
                for (int i = 0; i < dtResult.Rows.Count; i++)
                {
                    string htmlcode = dtResult.Rows[i]["cInfo"].ToString();
                    if (htmlcode + "CS" != "CS")
                    {
                        // Text is first turned into HTML and then stripped of tags. The
                        // spreadsheet cell gets plain text.
                        htmlcode = Common.TextToHtml(htmlcode);
                        htmlcode = Common.ClearHtml(htmlcode);
                        dtResult.Rows[i]["cInfo"] = htmlcode;
                    }
                }
            }            
            
            // These text columns are added before the renames so they can take the readable
            // headers 客户性质 and 客户状态. The raw code columns keep their field names.
            dtResult.Columns.Add("client_property_txt", typeof(string));
            // Added to the table in memory only. The database is not changed.
            dtResult.Columns.Add("client_status_txt", typeof(string));            
            // Fills the two text columns from the raw codes on every row of the current page.
            foreach (System.Data.DataRow row in dtResult.Rows)
            {
                // Getclient_property wraps most labels in font tags, so ClearHtml strips them for
                // the spreadsheet.
                row["client_property_txt"] = Common.ClearHtml(Getclient_property(row["client_property"].ToString()));
                // The plain-text status helper is used, so no tag stripping is needed.
                row["client_status_txt"] = Getclient_statustxt(row["client_status"].ToString());
                
            }
            

            if (dtResult.Columns.Contains("c_flow_id"))
            {
                // Renames only change the spreadsheet headers. Each one is guarded, since a column
                // may be absent from this select list.
                dtResult.Columns["c_flow_id"].ColumnName = "客户编码";
            }
            // The rename only changes the header. The column keeps its place in the select order.
            if (dtResult.Columns.Contains("c_own_id"))
            {
                dtResult.Columns["c_own_id"].ColumnName = "自定义编码";
            }
            if (dtResult.Columns.Contains("client_status_txt"))
            {
                dtResult.Columns["client_status_txt"].ColumnName = "客户状态";
            }
            if (dtResult.Columns.Contains("client_property_txt"))
            {
                dtResult.Columns["client_property_txt"].ColumnName = "客户性质";
            }            
            if (dtResult.Columns.Contains("cCompany"))
            {
                dtResult.Columns["cCompany"].ColumnName = "客户全称";
            }
            if (dtResult.Columns.Contains("cTrade"))
            {
                dtResult.Columns["cTrade"].ColumnName = "所属行业";
            }            
            if (dtResult.Columns.Contains("industry"))
            {
                dtResult.Columns["industry"].ColumnName = "所在行业";
            }
            if (dtResult.Columns.Contains("client_group"))
            {
                dtResult.Columns["client_group"].ColumnName = "客户群组";
            }
            if (dtResult.Columns.Contains("cUser"))
            {
                dtResult.Columns["cUser"].ColumnName = "主业务员";
            }
            if (dtResult.Columns.Contains("cUsername"))
            {
                dtResult.Columns["cUsername"].ColumnName = "主业务员账号";
            }

            if (dtResult.Columns.Contains("client_source"))
            {
                dtResult.Columns["client_source"].ColumnName = "客户来源";
            }
            if (dtResult.Columns.Contains("weixin_group"))
            {
                dtResult.Columns["weixin_group"].ColumnName = "微信群组";
            }
            if (dtResult.Columns.Contains("cType"))
            {
                dtResult.Columns["cType"].ColumnName = "客户等级";
            }                        
            if (dtResult.Columns.Contains("city_all_name"))
            {
                dtResult.Columns["city_all_name"].ColumnName = "所在省市";
            }
            if (dtResult.Columns.Contains("first_contact_time"))
            {
                dtResult.Columns["first_contact_time"].ColumnName = "首次接触日期";
            }

            if (dtResult.Columns.Contains("cTel"))
            {
                dtResult.Columns["cTel"].ColumnName = "单位电话";
            }
            if (dtResult.Columns.Contains("cFax"))
            {
                dtResult.Columns["cFax"].ColumnName = "单位传真";
            }
            if (dtResult.Columns.Contains("cEmail"))
            {
                dtResult.Columns["cEmail"].ColumnName = "单位邮箱";
            }
            if (dtResult.Columns.Contains("cHomepage"))
            {
                dtResult.Columns["cHomepage"].ColumnName = "单位网址";
            }
            if (dtResult.Columns.Contains("cAddress"))
            {
                dtResult.Columns["cAddress"].ColumnName = "单位地址";
            }
            if (dtResult.Columns.Contains("history_time"))
            {
                dtResult.Columns["history_time"].ColumnName = "最近操作时间";
            }
            if (dtResult.Columns.Contains("cArea"))
            {
                dtResult.Columns["cArea"].ColumnName = "所在区域";
            }
            if (dtResult.Columns.Contains("client_size"))
            {
                dtResult.Columns["client_size"].ColumnName = "公司规模";
            }
            if (dtResult.Columns.Contains("client_operation"))
            {
                dtResult.Columns["client_operation"].ColumnName = "经营状况";
            }
            if (dtResult.Columns.Contains("client_finances"))
            {
                dtResult.Columns["client_finances"].ColumnName = "财务状况";
            }
            if (dtResult.Columns.Contains("input_time"))
            {
                dtResult.Columns["input_time"].ColumnName = "录入时间";
            }

            if (dtResult.Columns.Contains("registration_time"))
            {
                dtResult.Columns["registration_time"].ColumnName = "注册时间";
            }
            if (dtResult.Columns.Contains("cLinkman"))
            {
                dtResult.Columns["cLinkman"].ColumnName = "联系人";
            }            
            // The export name becomes the download file name, "客户信息表.xlsx".
            ExportByEPPlus(dtResult, "客户信息表");
        }
        // Closes the loading overlay in the top window. It is written only when the request
        // reaches this point without an export.
        span_close_loading.InnerHtml = "<script type=\"text/javascript\">window.top.close_loading();</script>";
    }

    /// <summary>
    /// When raised, it runs searchOrders again with the pager's new CurrentPageIndex. Page_Load has
    /// already run it once earlier in the same request.
    /// </summary>
    protected void AspNetPager1_PageChanged(object sender, System.EventArgs e)
    {
        searchOrders();
    }

    /// <summary>
    /// Returns the first saved m_value for this page and user, or an empty string when none exists.
    /// </summary>
    private string get_p_value(string table_sort)
    {
        string p_value = "";
        
        string sql = "";
        // user_username was quoted when the field was set. table_sort comes from the caller.
        sql = "select m_value from scm_table_col_personal_value where table_page='" + table_sort + "' and username='" + user_username + "'";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
        DataSet ds = DbConn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            p_value = dt.Rows[0]["m_value"].ToString();
        }
        return p_value;
    }

    //认定表格总宽度
    protected string GetTableWidth()
    {
        // Each p_value entry is separated by "$" and holds "name,visible,width,alignment". Only
        // visible entries count toward the width. Example: "a,1,100,0$b,0,80,1$c,1,50,2" gives
        // 150. Without personal settings the width stays 750.
        string table_width = "750";
        // Empty personal settings keep the default width of 750.
        if (p_value + "CS" != "CS")
        {
            int table_width1 = 0;
            string[] temp_value1 = p_value.Split('$');
            foreach (string aa in temp_value1)
            {
                // Each entry must have at least three comma parts, because part 1 is tested and
                // part 2 is read.
                string[] temp_value2 = aa.Split(',');
                //li_二级作为横向显示
                if (temp_value2[1] + "CS" == "1CS")
                {
                    // Only visible columns (flag "1") add their width. Hidden ones add nothing.
                    table_width1 = table_width1 + Convert.ToInt32(temp_value2[2]);
                }
            }
            // The sum replaces the default even when it is 0, as when every column is hidden.
            table_width = table_width1.ToString();
        }
        return table_width;
    }

    //读取表格样式-正常
    protected string table_show_no_style(string td_name, string ds_value, string dw_value, string da_value)
    {
        // Builds an inline style from the caller's defaults, overridden by the personal setting
        // that matches td_name.
        string ds_dw_da = "";
        int changed_n = 0;
        if (p_value + "CS" != "CS")
        {
            string[] temp_value1 = p_value.Split('$');
            foreach (string aa in temp_value1)
            {
                // Each entry needs four comma parts for a matching name, since part 3 sets the
                // alignment.
                string[] temp_value2 = aa.Split(',');
                //li_二级作为横向显示
                if (temp_value2[0] + "CS" == td_name + "CS")
                {
                    // Records that at least one entry matched. If several entries match, the last
                    // one wins.
                    changed_n = 1;
                    if (temp_value2[1] + "CS" == "1CS")
                    {
                        // A visible column gets display:'' and a hidden one gets display:none.
                        ds_value = "''";
                    }
                    else
                    {
                        ds_value = "none";
                    }
                    // Example: entry "客户名称,1,200,0" gives
                    // "display:'';width:200px;text-align:center;".
                    dw_value = temp_value2[2] + "px";
                    if (temp_value2[3] + "CS" == "0CS")
                    {
                        // Alignment 0 is center and 1 is left. Every other code, including 2, is
                        // right.
                        da_value = "center";
                    }
                    else if (temp_value2[3] + "CS" == "1CS")
                    {
                        da_value = "left";
                    }
                    else
                    {
                        da_value = "right";
                    }
                }
                // This line runs for every entry in p_value, but only a matching entry has changed
                // the three values.
                ds_dw_da = "display:" + ds_value + ";width:" + dw_value + ";text-align:" + da_value + ";";
            }
        }
        if (changed_n == 0)
        {
            // With no matching entry, or with empty p_value, the caller's defaults come back
            // unchanged.
            ds_dw_da = "display:" + ds_value + ";width:" + dw_value + ";text-align:" + da_value + ";";
        }
        return ds_dw_da;
    }

    //生成td边框
    protected string border_CSS(int top_w, int bottom_w, int left_w, int right_w)
    {
        string border_code = "";
        // Example: border_CSS(1, 0, 1, 1) gives a 1px top, a 0px bottom and 1px left and right
        // borders, all solid #AAAAAA.
        border_code = "border-top:" + top_w + "px solid #AAAAAA;border-bottom:" + bottom_w + "px solid #AAAAAA;border-left:" + left_w + "px solid #AAAAAA;border-right:" + right_w + "px solid #AAAAAA;";
        return border_code;
    }

    //从左到右截取length位
    public static string Left(string param, int length)
    {
        //left为str中左起第一个字符
        return param.Substring(0, length);
    }
    //从右到左截取length位
    public static string Right(string param, int length)
    {
        //right为str中右起第一个字符
        return param.Substring(param.Length - length, length);
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal. Null becomes an empty
    /// string.
    /// </summary>
    private static string SqlQuote(string value)
    {
        // Example: "it's" becomes "it''s", which SQL Server reads back as one quote inside a
        // literal.
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Fills the client level dropdown. The first item has an empty value, so choosing it adds no
    /// filter in searchOrders.
    /// </summary>
    private void get_cType()
    {
        cType.Items.Add(new ListItem("请选择", ""));
        // Levels are the sort_id 1002 entries at level 2, in their sort_number order. The text and
        // the value are the same name.
        string sql = "select sort_content_name from priverio_base_inf where sort_id='1002' and sort_level=2 order by sort_number asc";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
        DataSet ds1 = DbConn.GetDataSet(sql, "getTable");
        DataTable dt1 = ds1.Tables["getTable"];
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            for (int j = 0; j < dt1.Rows.Count; j++)
            {
                cType.Items.Add(new ListItem(dt1.Rows[j]["sort_content_name"].ToString(), dt1.Rows[j]["sort_content_name"].ToString()));
            }
        }
    }

    /// <summary>
    /// Item values are industry_all_code, so searchOrders can filter by prefix. Ordering by code
    /// places each child after its parent.
    /// </summary>
    private void get_cTrade()
    {
        cTrade.Items.Add(new ListItem("请选择", ""));
        string sql = "select industry_all_code,industry_short_name,industry_level from crm_industry order by industry_all_code asc";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
        DataSet ds2 = DbConn.GetDataSet(sql, "getTable");
        DataTable dt2 = ds2.Tables["getTable"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            for (int j = 0; j < dt2.Rows.Count; j++)
            {
                string all_gap = "";
                // Levels above 1 are indented with one "——" per extra level. Example: level 3 gets
                // "————".
                for (int k = 2; k <= (Convert.ToInt32(dt2.Rows[j]["industry_level"].ToString())); k++)
                {
                    // Levels 0 and 1 get no indent, because the loop starts at 2.
                    all_gap = all_gap + "——";
                }
                cTrade.Items.Add(new ListItem(all_gap + dt2.Rows[j]["industry_short_name"].ToString(), dt2.Rows[j]["industry_all_code"].ToString()));
            }
        }
    }

    /// <summary>
    /// Fixed options with values 0 and 1. They are compared with client_property in the filter.
    /// </summary>
    private void get_client_property()
    {
        client_property.Items.Add(new ListItem("请选择", ""));
        client_property.Items.Add(new ListItem("企业", "0"));
        client_property.Items.Add(new ListItem("个人", "1"));
    }

    private void get_client_source()
    {
        client_source.Items.Add(new ListItem("请选择", ""));
        // Sources are the sort_id 1001 entries at level 2, ordered by sort_number. The text and
        // the value are the same name.
        string sql = "select sort_content_name from priverio_base_inf where sort_id='1001' and sort_level=2 order by sort_number asc";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
        DataSet ds1 = DbConn.GetDataSet(sql, "getTable");
        DataTable dt1 = ds1.Tables["getTable"];
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            for (int j = 0; j < dt1.Rows.Count; j++)
            {
                client_source.Items.Add(new ListItem(dt1.Rows[j]["sort_content_name"].ToString(), dt1.Rows[j]["sort_content_name"].ToString()));
            }
        }
    }
    
    /// <summary>
    /// Formats a non-empty time through DateFormat and shows "—" for an empty one.
    /// </summary>
    protected string GetDateFormatDay(string info_time)
    {
        if (info_time + "CS" != "CS")
        {
            DateFormatNameSpace.DateFormat DateFormat = new DateFormatNameSpace.DateFormat();
            info_time = DateFormat.GetDateFormat(info_time);
        }
        else
        {
            info_time = "—";
        }
        return info_time;
    }

    /// <summary>
    /// Formats a non-empty value through ZeroFormat and shows "0" for an empty one.
    /// </summary>
    protected string GetZeroFormatDay(string info_time)
    {
        if (info_time + "CS" != "CS")
        {
            ZeroFormatNamespace.ZeroFormat ZeroFormat = new ZeroFormatNamespace.ZeroFormat();
            info_time = ZeroFormat.GetZeroFormat(info_time);
        }
        else
        {
            info_time = "0";
        }
        return info_time;
    }

    /// <summary>
    /// Maps property codes 0 to 4 to labels. Codes 1 to 4 get colored font tags. Any other value is
    /// returned unchanged.
    /// </summary>
    protected string Getclient_property(string info_time)
    {
        // The checks are separate ifs, but no label equals another code, so at most one
        // replacement applies.
        if (info_time + "CS" == "0CS")
        {
            info_time = "民营";
        }
        if (info_time + "CS" == "1CS")
        {
            info_time = "<font color=\"blue\">个体</font>";
        }
        if (info_time + "CS" == "2CS")
        {
            info_time = "<font color=\"green\">国企</font>";
        }
        if (info_time + "CS" == "3CS")
        {
            info_time = "<font color=\"#800040\">外资</font>";
        }
        if (info_time + "CS" == "4CS")
        {
            info_time = "<font color=\"#408080\">其它</font>";
        }
        return info_time;
    }

    /// <summary>
    /// Maps status codes 0 to 6 to labels, mostly colored font tags. Code 3 stays plain text, and
    /// unknown codes are returned as given.
    /// </summary>
    protected string Getclient_status(string info)
    {
        if (info + "CS" == "0CS")
        {
            info = "<font color=\"gray\">作废</font>";
        }
        if (info + "CS" == "1CS")
        {
            info = "<font color=\"#55AAFF\">跟进中:暂不明了</font>";
        }
        if (info + "CS" == "2CS")
        {
            info = "<font color=\"#0000FF\">跟进中:有意向</font>";
        }
        if (info + "CS" == "3CS")
        {
            info = "合作中客户";
        }
        if (info + "CS" == "4CS")
        {
            info = "<font color=\"#80FF80\">无意向:未用竞品</font>";
        }
        if (info + "CS" == "5CS")
        {
            info = "<font color=\"#008000\">无意向:已用竞品</font>";
        }
        if (info + "CS" == "6CS")
        {
            info = "<font color=\"#FF8080\">曾合作客户</font>";
        }        
        return info;
    }

    /// <summary>
    /// Plain-text version of Getclient_status for the export. Unknown codes pass through unchanged.
    /// </summary>
    protected string Getclient_statustxt(string info)
    {
        // Uses the same code-to-label table as Getclient_status, without any font tags.
        if (info + "CS" == "0CS")
        {
            info = "作废";
        }
        if (info + "CS" == "1CS")
        {
            info = "跟进中:暂不明了";
        }
        if (info + "CS" == "2CS")
        {
            info = "跟进中:有意向";
        }
        if (info + "CS" == "3CS")
        {
            info = "合作中客户";
        }
        if (info + "CS" == "4CS")
        {
            info = "无意向:未用竞品";
        }
        if (info + "CS" == "5CS")
        {
            info = "无意向:已用竞品";
        }
        if (info + "CS" == "6CS")
        {
            info = "曾合作客户";
        }
        return info;
    }

    public void CreateExcel(DataSet ds, string typeid, string FileName)
    {

    }

    /// <summary>
    /// Returns the batch-change button HTML, or an empty string when the user has neither right.
    /// </summary>
    private string get_button_batch_change_cUsername()
    {
        string button_batch_change_cUsername = "";
        int popedom_101727 = 0;
        int popedom_100185 = 0;
        UserPopedomNameSpace.UserPopedom UserPopedom = new UserPopedomNameSpace.UserPopedom();
        // Reads both rights again here, not from the page fields.
        popedom_101727 = UserPopedom.Get_userpopedom("19.101727");
        popedom_100185 = UserPopedom.Get_userpopedom("00.100185");
        // The batch salesperson button shows with either the batch-change right or the general
        // query-setup right.
        if (popedom_101727 > 0 || popedom_100185 > 0)
        {
            button_batch_change_cUsername = button_batch_change_cUsername + "<input type=\"button\" value=\"批量处理业务员\" class=\"button_100px button_ui_deepbrown\" onmouseout=\"this.style.backgroundPosition = '0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\" onclick=\"window.top.top_dilog_show('批量更改业务员', '/mis/mrp/change_main_saler_name.asp', 420, 230,0);\"/>";
        }
        return button_batch_change_cUsername;
    }

    /// <summary>
    /// Returns the bind-group button HTML, or an empty string.
    /// </summary>
    private string get_button_client_management_weixin_group()
    {
        string button_client_management_weixin_group = "";
        int popedom_100186_cell_1 = 0;
        CellPopedomNameSpace.CellPopedom CellPopedom = new CellPopedomNameSpace.CellPopedom();
        // Cell right "1" of "100186" is read through CellPopedom.
        popedom_100186_cell_1 = CellPopedom.GetCell("100186", "1");
        // The bind-group button shows only when this cell right returns 0.
        if (popedom_100186_cell_1 == 0)
        {
            button_client_management_weixin_group = button_client_management_weixin_group + "<input type=\"button\" value=\"绑定群组\" class=\"button_60px button_ui_deepbrown\" onmouseout=\"this.style.backgroundPosition = '0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\" onclick=\"javascript:window.open('client_management_weixin_group.aspx','','toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=800,height=510');\"/>";
        }
        return button_client_management_weixin_group;
    }

    /// <summary>
    /// Fills the user fields from userinf_view. When no row is found, every field keeps its
    /// starting value.
    /// </summary>
    private void get_user_info(string username)
    {
        // The username was quoted by the caller's source field.
        string sql = "select name,userdept,position_all_code,assist_position_all_code,position_inner_id,assist_position_inner_id from userinf_view where username='" + username + "'";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
        DataSet ds = DbConn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assistant code falls back to the field's starting value, so the LIKE
            // patterns never contain an empty code.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                // Keeps the rights filter from matching every position through an empty code,
                // since "%,," and "_%" patterns would then match widely.
                user_assist_position_all_code = "jalnevik2015";
            }
            if (user_position_all_code + "CS" == "CS")
            {
                user_position_all_code = "jalnevik2015";
            }
            user_positon_inner_id = dt.Rows[0]["position_inner_id"].ToString();
            // The assistant inner id is compared with popedom_user.position_inner_id in
            // searchOrders.
            user_assist_positon_inner_id = dt.Rows[0]["assist_position_inner_id"].ToString();
            // An empty assistant inner id becomes "0" before it is compared with
            // popedom_user.position_inner_id.
            if (user_assist_positon_inner_id + "CS" == "CS")
            {
                user_assist_positon_inner_id = "0";
            }
        }
    }

    /// <summary>
    /// Writes the table as a single .xlsx worksheet straight into the current response as a
    /// download. The file name is URL-encoded as UTF-8 so the Chinese name survives in the header.
    /// </summary>
    public static void ExportByEPPlus(DataTable sourceTable, string strFileName)
    {
        // The package is disposed when the block ends, after its bytes have been written to the
        // response.
        using (ExcelPackage package = new ExcelPackage())
        {
            // worksheet的名字默认Sheet1,Sheet2,…… 
            string workSheetName = string.IsNullOrEmpty(sourceTable.TableName) ? "Sheet1" : sourceTable.TableName;
            // dtResult comes from the "pageTable" table, so the sheet is named after that table.
            ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(workSheetName);
            // Column numbers follow the select order of the plain list: 16 is first_contact_time,
            // 23 is history_time and 30 is input_time. With the product join the missing duplicate
            // shifts input_time to 29.
            worksheet.Column(16).Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
            // These formats apply to whole columns by position. Renamed or added columns do not
            // move them.
            worksheet.Column(23).Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
            worksheet.Column(30).Style.Numberformat.Format = "yyyy-MM-dd HH:mm:ss";
            //拼装标题头以及绑定数据源
            worksheet.Cells["A1"].LoadFromDataTable(sourceTable, true);
            //sheet样式
            var borderStyle = ExcelBorderStyle.Thin;
            // Thin grey borders are used for every cell in the filled range.
            System.Drawing.Color borderColor = System.Drawing.Color.FromArgb(155, 155, 155);

            //1.设置整体样式 
            using (ExcelRange excelrange = worksheet.Cells[1, 1, sourceTable.Rows.Count + 1, sourceTable.Columns.Count])
            {
                // The range covers the header row plus one row per data row. Example: 30 rows and
                // 40 columns fill rows 1 to 31 across 40 columns.
                excelrange.Style.Font.Name = "宋体";
                excelrange.Style.Font.Size = 10;
                excelrange.Style.Fill.PatternType = ExcelFillStyle.Solid;//填充样式 
                excelrange.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(255, 255, 255));//填充背景色 
                excelrange.Style.Border.Top.Style = borderStyle;
                excelrange.Style.Border.Top.Color.SetColor(borderColor);
                excelrange.Style.Border.Bottom.Style = borderStyle;
                excelrange.Style.Border.Bottom.Color.SetColor(borderColor);
                excelrange.Style.Border.Right.Style = borderStyle;
                excelrange.Style.Border.Right.Color.SetColor(borderColor);
            }

            //2.设置标题行样式 
            using (ExcelRange excelrange = worksheet.Cells[1, 1, 1, sourceTable.Columns.Count])
            {
                // Only row 1, which LoadFromDataTable filled with the column names, is styled as
                // the header.
                excelrange.Style.Font.Bold = true;
                excelrange.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                excelrange.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(234, 241, 246));
                excelrange.Style.Font.Color.SetColor(Color.FromArgb(51, 51, 51));
            }

            // 输出到浏览器 
            HttpContext.Current.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            // The file name is URL-encoded as UTF-8 and given the .xlsx extension.
            HttpContext.Current.Response.AddHeader("content-disposition", String.Format("attachment;  filename={0}.xlsx", HttpUtility.UrlEncode(strFileName, Encoding.UTF8)));
            HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;
            // The whole workbook is built in memory and written as one byte array.
            HttpContext.Current.Response.BinaryWrite(package.GetAsByteArray());
            // Response.End ends the request here, so nothing after the export runs for this
            // request.
            HttpContext.Current.Response.End();
        }
    }
}
