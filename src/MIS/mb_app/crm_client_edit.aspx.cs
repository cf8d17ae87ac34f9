/*
 * Loads one client record into an edit form and prepares the page's extra script and HTML. Login
 * cookies are checked first: a WeChat or app check runs, and the response ends with an error
 * marker when neither cookie is present or the check fails. Three dropdowns are then filled from
 * priverio_base_inf, and only after that is the crm_client row chosen by the cid request value
 * copied into the form controls, so stored values can match list items. The page setup for
 * crm_client_management then drives string building: it hides default rows missing from the
 * layout, renders custom field rows, marks required fields and wires pop-up pickers. GetConnection
 * serves the dropdown queries, and the other reads go through DbConn.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DbConnNameSpace;
using UserEfficacyNameSpace;
using System.Data.SqlClient;

public class MIS_mb_app_crm_client_edit : System.Web.UI.Page
{
    protected HtmlInputHidden username;
    protected HtmlInputHidden post_url;
    protected HtmlInputHidden phone_sn;
    protected HtmlInputHidden login_type;
    protected HtmlInputHidden page_sn;
    protected HtmlInputText cCompany;
    protected HtmlInputText cTel;
    protected HtmlInputText cAddress;
    protected HtmlSelect client_property;
    protected HtmlInputText cUser;
    protected HtmlInputHidden cUsername;
    protected HtmlSelect client_status;
    protected HtmlSelect client_protect_status;
    protected HtmlInputText c_flow_id;
    protected HtmlInputHidden cId;
    protected HtmlInputText c_own_id;
    protected HtmlInputText industry_all_name;
    protected HtmlInputHidden industry_all_code;
    protected HtmlInputHidden industry_innerid;
    protected HtmlInputText cFax;
    protected HtmlInputText client_post;
    protected HtmlInputText cEmail;
    protected HtmlInputText area_all_name;
    protected HtmlInputHidden area_all_code;
    protected HtmlInputHidden area_innerid;
    protected HtmlInputText city_all_name;
    protected HtmlInputHidden city_all_code;
    protected HtmlInputHidden city_innerid;
    protected HtmlSelect client_size;
    protected HtmlSelect client_operation;
    protected HtmlSelect client_finances;
    protected HtmlInputText sendbtn;
    protected HtmlInputHidden all_file_id;
    protected HtmlForm Form1;

    /// <summary>
    /// Script text built in Page_Load that hides the "_tr" row of each default control absent from
    /// the page layout; stays empty when the setup has no page_content.
    /// </summary>
    protected string replace_default_control = "";
    /// <summary>
    /// Script text that flags required fields with a Need attribute and a highlight colour, one
    /// try/catch statement per field id.
    /// </summary>
    protected string add_need_input_info = "";
    /// <summary>
    /// Holds generated picker script, not the "id$sort" list; Page_Load uses a local of the same
    /// name for that list and writes script here through this.
    /// </summary>
    protected string repeat_data_soruce_filed = "";
    /// <summary>
    /// Comma-separated field list from scm_page_setup; entries with a "|" name a default control in
    /// their first part.
    /// </summary>
    protected string page_fileds = "";
    protected string page_content = "";
    protected string javascript_auto = "";
    protected string javascript_text = "";
    protected string javascript_submit = "";
    /// <summary>
    /// HTML table rows for the custom fields, each row with id "&lt;field&gt;_tr" so the hide
    /// script can target it too.
    /// </summary>
    protected string custom_filed_tr = "";
    /// <summary>
    /// Comma-joined list of rendered custom field ids, each entry added with a leading comma.
    /// </summary>
    protected string custom_filed_save = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // The cookie user name is stored in a hidden field, and phone_sn starts from its own
        // cookie but may be replaced below.
        string username = Common.GetCookie("oabusyusername");
        this.username.Value = username;
        string phone_sn = Common.GetCookie("oabusyphonesn");
        //-----------------------------------------
        if (Common.GetCookie("oabusywxopenid") + "CS"!="CS" )
        {
            // On the WeChat path the user name stands in as phone_sn for the hidden field set
            // after this check.
            phone_sn=username;
            //-------------------------------
            //微信版登录 验证是否有效
            UserEfficacy cx = new UserEfficacy();
            int ss_int_0 = cx.wx_GetUserEfficacy();
            // A positive result from the check rejects the login; Response.End stops the page
            // before anything else is loaded.
            if (ss_int_0 >0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }
        else if (Common.GetCookie("oabusyappverifycode") + "CS"!="CS")
        {
            UserEfficacy cx = new UserEfficacy();
            int ss_int = cx.AppXxt_GetUserEfficacy();
            if (ss_int > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {
            Response.Write("info_error");
            Response.End();
        }
        this.phone_sn.Value = phone_sn;
        string post_url = Common.GetCookie("oabusyposturl");
        this.post_url.Value = post_url;
        // The cid request value, defaulting to "" when absent, is passed through FilterWord and
        // kept in a hidden field; the record query below reads it from there.
        this.cId.Value = Common.FilterWord(Request["cid"] ?? "");
       
        
        DbConn DbC = new DbConn();
        // One unopened connection is reused for the three dropdown queries; each block opens it
        // and closes it in finally, so the next block can open it again.
        SqlConnection conn = GetConnection();
        string sql = "SELECT id,sort_name, sort_id, sort_content_name FROM dbo.priverio_base_inf WHERE sort_id = 1014 AND sort_level > 1";
        SqlCommand cmd = new SqlCommand(sql, conn);
        cmd.CommandType = CommandType.Text;
        try
        {
            conn.Open();
            SqlDataReader D = cmd.ExecuteReader();
            int ss_int = 0;
            // Only the size list gets a blank-valued placeholder at index 0; the rows follow at
            // indexes 1, 2 and so on.
            ListItem sAdd_item = new ListItem("请选择规模","");
            this.client_size.Items.Insert(ss_int, sAdd_item);
            
            while (D.Read())
            {
                ss_int = ss_int + 1;
                // Text and value are both sort_content_name, so the stored client_size text set at
                // 261 selects the matching item by value.
                sAdd_item = new ListItem(D["sort_content_name"].ToString(), D["sort_content_name"].ToString());
                this.client_size.Items.Insert(ss_int, sAdd_item);
                
            }
            D.Close();
        }
        catch (SqlException ex)
        {
            Response.Write(ex.ToString());
        }
        finally
        {
            conn.Close();
        }
        //---------------------------------------------
        sql = "SELECT id,sort_name, sort_id, sort_content_name FROM dbo.priverio_base_inf WHERE sort_id = 1015 AND sort_level > 1";//经营类型 
        cmd = new SqlCommand(sql, conn);
        cmd.CommandType = CommandType.Text;
        try
        {
            conn.Open();
            SqlDataReader D = cmd.ExecuteReader();
            // Counting starts at 0 and is raised before each insert, so the first row goes to
            // index 1 rather than 0.
            int ss_int = 0;

            while (D.Read())
            {
                ss_int = ss_int + 1;
                ListItem sAdd_item = new ListItem(D["sort_content_name"].ToString(), D["sort_content_name"].ToString());
                this.client_operation.Items.Insert(ss_int, sAdd_item);

            }
            D.Close();
        }
        catch (SqlException ex)
        {
            Response.Write(ex.ToString());
        }
        finally
        {
            conn.Close();
        }
        //---------------------------------------------
        sql = "SELECT id,sort_name, sort_id, sort_content_name FROM dbo.priverio_base_inf WHERE sort_id = 1016 AND sort_level > 1";
        cmd = new SqlCommand(sql, conn);
        cmd.CommandType = CommandType.Text;
        try
        {
            conn.Open();
            SqlDataReader D = cmd.ExecuteReader();
            // Same pattern as the operation list: rows land at index 1 onward with text and value
            // equal.
            int ss_int = 0;

            while (D.Read())
            {
                ss_int = ss_int + 1;
                ListItem sAdd_item = new ListItem(D["sort_content_name"].ToString(), D["sort_content_name"].ToString());
                this.client_finances.Items.Insert(ss_int, sAdd_item);

            }
            D.Close();
        }
        catch (SqlException ex)
        {
            Response.Write(ex.ToString());
        }
        finally
        {
            conn.Close();
        }
        string c_flow_id = "";
        string c_own_id = "";
        string cCompany = "";
        string client_property = "";
        string industry_all_code = "";
        string industry_all_name = "";
        string industry_innerid = "";
        string client_status = "";
        string cUsername = "";
        string cUser = "";
        string client_protect_status = "";
        string cTel = "";
        string cFax = "";
        string client_post = "";
        string cEmail = "";
        string city_all_name = "";
        string city_all_code = "";
        string city_innerid = "";
        string cAddress = "";
        string area_all_name = "";
        string area_all_code = "";
        string area_innerid = "";
        string client_size = "";
        string client_operation = "";
        string client_finances = "";
        // Single quotes in the id are doubled before it is embedded in the literal; when no row
        // matches, every control keeps its default.
        DataTable dtt = DbC.GetDataSet("select * from crm_client where cid='" + this.cId.Value.Replace("'", "''") + "'", "dt").Tables["dt"];
        if (dtt != null && dtt.Rows.Count > 0)
        {
            // Each column is copied into a local and into the control; the locals are not read
            // after this block except through the controls.
            c_flow_id = dtt.Rows[0]["c_flow_id"].ToString();
            this.c_flow_id.Value = c_flow_id;
            c_own_id = dtt.Rows[0]["c_own_id"].ToString();
            this.c_own_id.Value = c_own_id;
            cCompany = dtt.Rows[0]["cCompany"].ToString();
            this.cCompany.Value = cCompany;
            client_property = dtt.Rows[0]["client_property"].ToString();//客户属性
            this.client_property.Value = client_property;
            industry_all_code = dtt.Rows[0]["industry_all_code"].ToString();
            this.industry_all_code.Value = industry_all_code;
            // The industry name comes from column "industry", and the area fields below come from
            // the cArea columns, so control names and column names differ here.
            industry_all_name = dtt.Rows[0]["industry"].ToString();
            this.industry_all_name.Value = industry_all_name;
            industry_innerid = dtt.Rows[0]["industry_innerid"].ToString();
            this.industry_innerid.Value = industry_innerid;
            client_status = dtt.Rows[0]["client_status"].ToString();
            this.client_status.Value = client_status;
            cUsername = dtt.Rows[0]["cUsername"].ToString();
            this.cUsername.Value = cUsername;
            cUser = dtt.Rows[0]["cUser"].ToString();
            this.cUser.Value = cUser;
            client_protect_status = dtt.Rows[0]["client_protect_status"].ToString();
            this.client_protect_status.Value = client_protect_status;
            cTel = dtt.Rows[0]["cTel"].ToString();
            this.cTel.Value = cTel;
            cFax = dtt.Rows[0]["cFax"].ToString();
            this.cFax.Value = cFax;
            client_post = dtt.Rows[0]["client_post"].ToString();
            this.client_post.Value = client_post;
            cEmail = dtt.Rows[0]["cEmail"].ToString();
            this.cEmail.Value = cEmail;
            city_innerid = dtt.Rows[0]["city_innerid"].ToString();
            this.city_innerid.Value = city_innerid;
            city_all_name = dtt.Rows[0]["city_all_name"].ToString();
            this.city_all_name.Value = city_all_name;
            cAddress = dtt.Rows[0]["cAddress"].ToString();
            this.cAddress.Value = cAddress;
            string inputor = dtt.Rows[0]["inputor"].ToString();
            string inputor_name = dtt.Rows[0]["inputor_name"].ToString();
            string input_time = dtt.Rows[0]["input_time"].ToString();
            area_all_name = dtt.Rows[0]["cArea"].ToString();
            this.area_all_name.Value = area_all_name;
            area_all_code = dtt.Rows[0]["cArea_all_code"].ToString();
            this.area_all_code.Value = area_all_code;
            area_innerid=dtt.Rows[0]["cArea_innerid"].ToString();
            this.area_innerid.Value = area_innerid;
            client_size = dtt.Rows[0]["client_size"].ToString();
            // Setting Value on the select works only because the lists were filled above; the
            // stored text must equal an item's value to be selected.
            this.client_size.Value = client_size;
            client_operation = dtt.Rows[0]["client_operation"].ToString();
            this.client_operation.Value = client_operation;
            client_finances = dtt.Rows[0]["client_finances"].ToString();
            this.client_finances.Value = client_finances;
        }
        //---------------------------------------
        //读取存在的字段信息
        string sql_page = "";
        DataSet ds_show_page = null;
        DataTable dt_show_page = null;
        string page_code = "crm_client_management";
        // page_code is a fixed literal, and top 1 takes a single setup row; without one,
        // page_content stays empty and all the script fields stay "".
        sql_page = "SELECT top 1 id,T_max_num,N_max_num,D_max_num,M_max_num,page_name,page_fileds,page_content,javascript_auto,javascript_text,javascript_submit FROM scm_page_setup WHERE page_code='" + page_code + "'";
        ds_show_page = DbC.GetDataSet(sql_page, "menuTable");
        dt_show_page = ds_show_page.Tables["menuTable"];
        if (dt_show_page != null && dt_show_page.Rows.Count > 0)
        {
            string page_name = "";
            page_name=dt_show_page.Rows[0]["page_name"].ToString();
            page_fileds = dt_show_page.Rows[0]["page_fileds"].ToString();
            page_content = dt_show_page.Rows[0]["page_content"].ToString();
            javascript_auto = dt_show_page.Rows[0]["javascript_auto"].ToString();
            javascript_text = dt_show_page.Rows[0]["javascript_text"].ToString();
            javascript_submit = dt_show_page.Rows[0]["javascript_submit"].ToString();
        }
        // The layout-driven work below runs only when the setup has non-empty page_content.
        if (page_content + "CS" != "CS")
        {
            string[] fileds_split = page_fileds.Split(',');
            for (int ss_int = 0; ss_int < fileds_split.Length; ss_int++)
            {
                // Entries without "|" are skipped. For example, with page_fileds "cTel|x,cFax|y"
                // and page_content containing only "cTel", a statement hiding cFax_tr is added.
                if (fileds_split[ss_int].IndexOf("|")>-1)
                {
                    string[] defaule_fileds_split = fileds_split[ss_int].Split('|');
                    if (page_content.IndexOf(defaule_fileds_split[0]) <0)
                    {
                        // The try/catch in the generated script keeps one missing row element from
                        // stopping the remaining statements.
                        replace_default_control = replace_default_control + "try{document.getElementById('" + defaule_fileds_split[0] + "_tr').style.display='none';}catch(err){}" + Environment.NewLine;
                    }
                }
            }
            //------------------------------------------------
            //读取自定义的字段
            string repeat_data_soruce_filed="";
            string need_input_filed="";
            // Only the four custom field kinds are read, and rows whose defined name still starts
            // with the generic prefix are left out.
            string sql_filed_define = "SELECT show_filed_id,defined_filed_name,filed_sort,apply_need_filed,apply_sort_id FROM scm_page_setup_filed WHERE page_code='" + page_code + "' and (filed_sort='自定义文本' or filed_sort='自定义数字' or filed_sort='自定义时间' or filed_sort='自定义富文本') and (defined_filed_name not like '自定义字段%')";
            DataSet ds_filed_define = DbC.GetDataSet(sql_filed_define, "menuTable");
            DataTable dt_filed_define = ds_filed_define.Tables["menuTable"];
            if (dt_filed_define != null && dt_filed_define.Rows.Count > 0)
            {
                string filed = "";
                string defined_filed_name = "";
                string filed_sort = "";
                string apply_need_filed = "";
                string apply_sort_id = "";
                //需要替换来形成表单的内容------------
                for (int ss_int = 0; ss_int < dt_filed_define.Rows.Count; ss_int++)
                {
                    filed = dt_filed_define.Rows[ss_int]["show_filed_id"].ToString();
                    // A field is handled only if its id appears somewhere in page_content; this is
                    // a substring test, so an id contained in a longer id also matches.
                    if (page_content.IndexOf(filed)>=0)
                    {
                        defined_filed_name = dt_filed_define.Rows[ss_int]["defined_filed_name"].ToString();
                        filed_sort = dt_filed_define.Rows[ss_int]["filed_sort"].ToString();
                        apply_need_filed = dt_filed_define.Rows[ss_int]["apply_need_filed"].ToString();
                        apply_sort_id = dt_filed_define.Rows[ss_int]["apply_sort_id"].ToString();
                        if (Common.Right("CSCSCS"+filed, 4)== "_bak")
                        {
                            // An id ending in "_bak" loses its four-character suffix and gets no
                            // input row, but its base id is still used for the required and picker
                            // lists below.
                            filed = Common.Left(filed, filed.Length - 4);
                        }
                        else
                        {
                            custom_filed_save = custom_filed_save + "," + filed;
                            string filed_value = "";
                            // Needs the record row found at 212 and a crm_client column named
                            // exactly as show_filed_id.
                            filed_value = dtt.Rows[0][filed].ToString();
                            if (filed_sort == "自定义文本")
                            {
                                // Text, number and date inputs share one row shape and differ only
                                // in the type attribute; number also allows two decimal places
                                // through step 0.01.
                                this.custom_filed_tr =this.custom_filed_tr +Environment.NewLine+"<tr id=\""+ filed + "_tr\">"+Environment.NewLine+"<td></td>"+Environment.NewLine+"<td>"+defined_filed_name+"</td>"+Environment.NewLine+"<td><input placeholder=\"" + defined_filed_name+ "\" type=\"text\" id=\"" + filed + "\" name=\"" + filed + "\" value=\"" + HttpUtility.HtmlAttributeEncode(filed_value)+ "\" /></td>"+Environment.NewLine+"<td></td>"+Environment.NewLine+"</tr>";
                            }
                            if (filed_sort == "自定义数字")
                            {
                                this.custom_filed_tr = this.custom_filed_tr + Environment.NewLine + "<tr id=\"" + filed + "_tr\">" + Environment.NewLine + "<td></td>" + Environment.NewLine + "<td>" + defined_filed_name + "</td>" + Environment.NewLine + "<td><input placeholder=\"" + defined_filed_name + "\" type=\"number\" step=\"0.01\" id=\"" + filed + "\" name=\"" + filed + "\" value=\"" +HttpUtility.HtmlAttributeEncode(filed_value) + "\" /></td>" + Environment.NewLine + "<td></td>" + Environment.NewLine + "</tr>";
                            }
                            if (filed_sort == "自定义时间")
                            {
                                this.custom_filed_tr = this.custom_filed_tr + Environment.NewLine + "<tr id=\"" + filed + "_tr\">" + Environment.NewLine + "<td></td>" + Environment.NewLine + "<td>" + defined_filed_name + "</td>" + Environment.NewLine + "<td><input placeholder=\"" + defined_filed_name + "\" type=\"date\" id=\"" + filed + "\" name=\"" + filed + "\" value=\"" + HttpUtility.HtmlAttributeEncode(filed_value) + "\" /></td>" + Environment.NewLine + "<td></td>" + Environment.NewLine + "</tr>";
                            }
                            if (filed_sort == "自定义富文本")
                            {
                                // The editable div shows the stored value as HTML, while the
                                // hidden textarea carries an encoded copy under the field's own
                                // name for posting.
                                this.custom_filed_tr = this.custom_filed_tr + Environment.NewLine + "<tr id=\"" + filed + "_tr\">" + Environment.NewLine + "<td></td>" + Environment.NewLine + "<td>" + defined_filed_name + "</td>" + Environment.NewLine + "<td><div contenteditable=\"true\" id=\"" + filed + "_div\" name=\"" + filed + "_div\" placeholder=\"" + defined_filed_name + "\" class=\"richedit\">" + filed_value + "</div><textarea name=\"" + filed + "\" id=\"" + filed + "\" cols=\"85\" rows=\"4\" style=\"display:none;\">" + HttpUtility.HtmlEncode(filed_value) + "</textarea></td>" + Environment.NewLine + "<td></td>" + Environment.NewLine + "</tr>";
                                // The added submit script copies the div's innerHTML into the
                                // textarea, so edits in the div reach the posted textarea value.
                                this.javascript_submit = this.javascript_submit + "document.getElementById('" + filed + "').value = document.getElementById('" + filed + "_div').innerHTML;";
                            }
                        }
                        if (filed_sort + "CS" == "默认控件CS" && apply_need_filed + "CS" == "1CS" )
                        {
                            need_input_filed = need_input_filed + "," + filed;
                        }
                        // Any non-empty apply_sort_id pairs the field with its sort id. For
                        // example, field "f1" with sort id 5 adds ",f1$5".
                        if (apply_sort_id + "CS"!="CS")
                        {
                            repeat_data_soruce_filed = repeat_data_soruce_filed + "," + filed + "$" + apply_sort_id;
                        }
                        
                    }
                }
                //--------------------------------
            }
            // Both lists are built with a leading comma, and dropping it keeps the splits below
            // from producing an empty first entry; ",f1$5,f2$7" becomes "f1$5,f2$7".
            if (need_input_filed +"CS"!="CS" && Common.Left(need_input_filed, 1) == ",") {
                need_input_filed = Common.Right(need_input_filed, need_input_filed.Length - 1);
            }
            if (repeat_data_soruce_filed +"CS"!="CS" && Common.Left(repeat_data_soruce_filed, 1) == "," ) {
                repeat_data_soruce_filed = Common.Right(repeat_data_soruce_filed, repeat_data_soruce_filed.Length - 1);
            }
            //description 必要内容 替换位置---------
            if (need_input_filed +"CS"!="CS" )
            {
                string[] split_need_input_filed = need_input_filed.Split(',');
                for (int ss_int = 0; ss_int < split_need_input_filed.Length; ss_int++)
                {
                    // Each required id gets a Need="1" attribute and a yellow background, wrapped
                    // in try/catch so an absent element is passed over.
                    this.add_need_input_info = this.add_need_input_info + "try{document.getElementById('" + split_need_input_filed[ss_int] + "').setAttribute('Need','1');document.getElementById('" + split_need_input_filed[ss_int] + "').style.backgroundColor='#FFFFAA';}catch(err){};" + Environment.NewLine;
                }
            }
            //dataSort 相应的弹出选择替换-------------
            if (repeat_data_soruce_filed + "CS" != "CS")
            {
                string[] split_repeat_data_soruce_filed = repeat_data_soruce_filed.Split(',');
                for(int ss_int=0;ss_int<split_repeat_data_soruce_filed.Length; ss_int++)
                {
                    // Part 0 is the element id and part 1 is the sort id; for "f1$5" the URL
                    // becomes add_row_data.asp?sort_id=5&son_id=f1.
                    string[] split_content = split_repeat_data_soruce_filed[ss_int].Split('$');
                    this.repeat_data_soruce_filed = this.repeat_data_soruce_filed + "try{" + Environment.NewLine;
                    this.repeat_data_soruce_filed = this.repeat_data_soruce_filed + "var open_herf='/mis/mb_app/add_row_data.asp?sort_id=" + split_content[1] + "&son_id=" + split_content[0] + "';" + Environment.NewLine;
                    this.repeat_data_soruce_filed = this.repeat_data_soruce_filed + "var html_str=document.getElementById('" + split_content[0] + "').outerHTML;" + Environment.NewLine;
                    // The onclick is inserted by text replacement on outerHTML, so it takes effect
                    // only when the markup contains id="<field>" in double quotes, as the rows
                    // built above do.
                    this.repeat_data_soruce_filed = this.repeat_data_soruce_filed + "html_str=html_str.replace('id=\"" + split_content[0] + "\"','id=\"" + split_content[0] + "\" onclick=\"open_win(\\''+open_herf+'\\');\"');" + Environment.NewLine;
                    // Assigning outerHTML replaces the element, which is why the next line looks
                    // it up again before setting readOnly.
                    this.repeat_data_soruce_filed = this.repeat_data_soruce_filed + "document.getElementById('" + split_content[0] + "').outerHTML=html_str;" + Environment.NewLine;
                    // readOnly stops typing in the field, so a value can be set through the picker
                    // opened on click.
                    this.repeat_data_soruce_filed = this.repeat_data_soruce_filed + "document.getElementById('" + split_content[0] + "').readOnly=true;" + Environment.NewLine;
                    this.repeat_data_soruce_filed = this.repeat_data_soruce_filed + "}catch(err){};" + Environment.NewLine;
                }

            }
        }

    }
    
    public SqlConnection GetConnection()
    {
        // Reads connString from appSettings and returns a new, unopened connection; the caller
        // opens and closes it.
        string Conn = System.Configuration.ConfigurationManager.AppSettings["connString"];
        return new SqlConnection(Conn);
    }
    //Left截取函数
    private string Left(string param, int length)
    {
        //left('abcdef',3)  result>>>  abc
        string result = "";
        // An empty string returns "" at once; otherwise length must not exceed the string's length
        // or Substring throws.
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    //Right截取函数
    private string Right(string param, int length)
    {
        //right('abcdef',3)  result>>>>   def
        string result = "";
        if (param.Length > 0)
        {
            // Starts at param.Length - length. For "abcdef" with length 3 that is index 3, giving
            // "def"; an empty string returns "".
            result = param.Substring(param.Length - length, length);

        }
        return result;
    }
}
