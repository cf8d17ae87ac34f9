/*
 * Builds the mobile add-client CRM form: Page_Load checks login cookies, fills the hidden user
 * fields, then reads the crm_client_management page setup and its field table to generate HTML
 * rows and JavaScript snippets. These are kept in protected string fields so the derived .aspx
 * markup can output them. Setup text comes through DbConn.GetDataSet. Afterwards three dropdowns
 * are filled from priverio_base_inf lookup groups through SqlDataReader, using one SqlConnection
 * from GetConnection that is opened and closed around each query. Left and Right are local
 * substring helpers, while Page_Load itself calls Common.Left and Common.Right.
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

using System.Data.SqlClient;

public partial class MIS_mb_app_crm_client_add : System.Web.UI.Page
{

    /// <summary>
    /// Script lines that hide each configured field whose key does not appear in page_content; it
    /// stays empty when page_content is empty.
    /// </summary>
    protected string replace_default_control = "";
    /// <summary>
    /// Script that flags required default-control fields with Need=1 and a yellow background.
    /// </summary>
    protected string add_need_input_info = "";
    /// <summary>
    /// Script that turns sorted fields into read-only inputs that open a row-data page on click.
    /// </summary>
    protected string repeat_data_soruce_filed = "";
    /// <summary>
    /// page_fileds through javascript_submit hold the setup row's columns as read, and stay empty
    /// when no setup row exists.
    /// </summary>
    protected string page_fileds = "";
    protected string page_content = "";
    protected string javascript_auto = "";
    protected string javascript_text = "";
    /// <summary>
    /// javascript_submit is also appended to below: each rich-text field adds a statement copying
    /// its editable div's innerHTML into its hidden textarea.
    /// </summary>
    protected string javascript_submit = "";
    /// <summary>
    /// Generated table rows for custom text, number, date and rich-text fields.
    /// </summary>
    protected string custom_filed_tr = "";
    /// <summary>
    /// Comma-prefixed list of custom field ids, e.g. ",f1,f2"; unlike the sort lists, its leading
    /// comma is not stripped here.
    /// </summary>
    protected string custom_filed_save = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string _user = Common.GetCookie("oabusyusername");
        username.Value = _user;

        string _busyphonesn = Common.GetCookie("oabusyphonesn");
        // Appending CS treats null and empty alike: null + "CS" and "" + "CS" both give "CS", so a
        // missing phone cookie falls back to the user name.
        if (_busyphonesn + "CS" == "CS")
        { _busyphonesn = _user; }

        // The wx openid cookie is checked before the app verify code. With neither cookie, the
        // page writes info_error and stops, and Response.End ends the request, so none of the form
        // setup runs after an error token.
        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")
        {
            // In the wx path the phone value is replaced by the user name even when the phone
            // cookie was set.
            _busyphonesn = _user;
            // A result above zero rejects the session with an error token; zero or less lets the
            // page continue.
            int userefficacy = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
            if (userefficacy > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }
        else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
        {
            // Same rule as the wx path: a positive result writes a distinct error token and ends
            // the response.
            int userefficacy = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
            if (userefficacy > 0)
            {
                Response.Write("info_error_app_dorletor");
                Response.End();
            }
        }
        else
        {
            Response.Write("info_error");
            Response.End();
        }

        phone_sn.Value = _busyphonesn;

        DbConnNameSpace.DbConn odb_temp = new DbConnNameSpace.DbConn();

        //取出姓名及部门之类
        DataTable dt_simple;
        // Single quotes in the user name are doubled so the value stays one SQL string literal; a
        // null user becomes an empty string.
        dt_simple = odb_temp.GetDataSet("select name from userinf where username='" + (_user ?? "").Replace("'", "''") + "'", "dt").Tables["dt"];
        if (dt_simple != null)
        {
            if (dt_simple.Rows.Count > 0)
            {
                // cUser and cUsername are set only when a matching user row is found; otherwise
                // they keep their markup values.
                cUser.Value = dt_simple.Rows[0]["name"].ToString();
                cUsername.Value = _user;
            }
        }

        //取出所有设置信息
        string SQLstr = "";
        DataSet dSet = null;
        DataTable dt_temp = null;
        string page_code = "crm_client_management";
        // Only the first matching setup row is read; if none exists, page_content stays empty and
        // the whole field-configuration block below is skipped.
        SQLstr = "SELECT top 1 id,T_max_num,N_max_num,D_max_num,M_max_num,page_name,page_fileds,page_content,javascript_auto,javascript_text,javascript_submit FROM scm_page_setup WHERE page_code='" + page_code + "'";
        dSet = odb_temp.GetDataSet(SQLstr, "menuTable");
        dt_temp = dSet.Tables["menuTable"];
        if (dt_temp != null)
        {
            if (dt_temp.Rows.Count > 0)
            {
                string page_name = dt_temp.Rows[0]["page_name"].ToString();
                page_fileds = dt_temp.Rows[0]["page_fileds"].ToString();
                page_content = dt_temp.Rows[0]["page_content"].ToString();
                javascript_auto = dt_temp.Rows[0]["javascript_auto"].ToString();
                javascript_text = dt_temp.Rows[0]["javascript_text"].ToString();
                javascript_submit = dt_temp.Rows[0]["javascript_submit"].ToString();

            }
        }

        //如果是移动版 需要判断展示名称,字段列表,字段排序是否存在
        if (page_content + "CS" != "CS")
        {
            string[] filed_sort_temp;
            // page_fileds is a comma list whose entries look like key|text; entries without a pipe
            // are ignored. Example: with "tel|Phone,addr|Address" and page_content containing
            // "tel" but not "addr", only addr_tr is hidden. The match is a substring test, so a
            // key found inside a longer name counts as present.
            filed_sort_temp = page_fileds.Split(',');
            for (int f = 0; f < filed_sort_temp.Length; f++)
            {
                if (filed_sort_temp[f].IndexOf("|") > -1)
                {
                    string[] filed_sort_temp_2; filed_sort_temp_2 = filed_sort_temp[f].Split('|');
                    if (page_content.IndexOf(filed_sort_temp_2[0]) < 0)
                    { replace_default_control = replace_default_control + "try{document.getElementById('" + filed_sort_temp_2[0] + "_tr').style.display='none';}catch(err){}" + System.Environment.NewLine; }
                }
            }

            string temp_field_sort = "";
            string temp_field_sort2 = "";

            //有显示的列 找出绑定了默认控件且必填的 以及所有做了排序的
            string sql_filed = "SELECT show_filed_id,defined_filed_name,filed_sort,apply_need_filed,apply_sort_id FROM scm_page_setup_filed WHERE page_code='" + page_code + "' and (((filed_sort='自定义文本' or filed_sort='自定义数字' or filed_sort='自定义时间' or filed_sort='自定义富文本') and (defined_filed_name not like '自定义字段%')) or apply_need_filed=1)";
            dSet = odb_temp.GetDataSet(sql_filed, "menuTable");
            DataTable dt_simple2;
            dt_simple2 = dSet.Tables["menuTable"];
            if (dt_simple2 != null)
            {
                if (dt_simple2.Rows.Count > 0)
                {
                    string show_filed_id = "";
                    string defined_filed_name = "";
                    string filed_sort = "";
                    string apply_need_filed = "";
                    string apply_sort_id = "";
                    for (int _i = 0; _i < dt_simple2.Rows.Count; _i++)
                    {
                        show_filed_id = dt_simple2.Rows[_i]["show_filed_id"].ToString();
                        defined_filed_name = dt_simple2.Rows[_i]["defined_filed_name"].ToString();
                        filed_sort = dt_simple2.Rows[_i]["filed_sort"].ToString();
                        apply_need_filed = dt_simple2.Rows[_i]["apply_need_filed"].ToString();
                        apply_sort_id = dt_simple2.Rows[_i]["apply_sort_id"].ToString();
                        // Padding with CSCSCS gives the call at least six characters even for an
                        // empty id. Ids that pass the _bak test are neither rendered nor added to
                        // custom_filed_save; they still reach the required and sort checks, using
                        // the value Common.Left returns.
                        if (Common.Right("CSCSCS" + show_filed_id, 4) == "_bak")
                        { show_filed_id = Common.Left(show_filed_id, show_filed_id.Length - 4); }
                        else
                        {
                            // Each custom row uses show_filed_id as the input id and name and
                            // show_filed_id_tr as the row id, the same _tr pattern the hide script
                            // targets.
                            custom_filed_save = custom_filed_save + "," + show_filed_id;
                            if (filed_sort == "自定义文本")//默认控件 要配合display  block解读dispaly none参数 自定义则直接编写
                            { custom_filed_tr = custom_filed_tr + "<tr id=\"" + show_filed_id + "_tr\" class=\"not_must_info\">" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "<td>" + defined_filed_name + "</td>" + System.Environment.NewLine + "<td><input placeholder=\"" + defined_filed_name + "\" type=\"text\" value=\"\" id=\"" + show_filed_id + "\" name=\"" + show_filed_id + "\" runat=\"server\" /></td>" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "</tr>"; }//自定义输入框
                            // The number input starts at 0 and accepts steps of 0.01.
                            if (filed_sort == "自定义数字")//默认控件 要配合display  block解读dispaly none参数 自定义则直接编写
                            { custom_filed_tr = custom_filed_tr + System.Environment.NewLine + "<tr id=\"" + show_filed_id + "_tr\" class=\"not_must_info\">" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "<td>" + defined_filed_name + "</td>" + System.Environment.NewLine + "<td><input placeholder=\"" + defined_filed_name + "\" type=\"number\" step=\"0.01\" value=\"0\" id=\"" + show_filed_id + "\" name=\"" + show_filed_id + "\" runat=\"server\" /></td>" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "</tr>"; }//自定义输入框
                            if (filed_sort == "自定义时间")//默认控件 要配合display  block解读dispaly none参数 自定义则直接编写
                            { custom_filed_tr = custom_filed_tr + "<tr id=\"" + show_filed_id + "_tr\" class=\"not_must_info\">" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "<td>" + defined_filed_name + "</td>" + System.Environment.NewLine + "<td><input placeholder=\"" + defined_filed_name + "\" type=\"date\" value=\"\" id=\"" + show_filed_id + "\" name=\"" + show_filed_id + "\" runat=\"server\" /></td>" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "</tr>"; }//自定义输入框
                            if (filed_sort == "自定义富文本")//默认控件 要配合display  block解读dispaly none参数 自定义则直接编写
                            {
                                // Rich text is edited in a contenteditable div and posted through
                                // a hidden textarea carrying the field's id; the statement added
                                // to javascript_submit copies the div's innerHTML into that
                                // textarea at submit time.
                                custom_filed_tr = custom_filed_tr + "<tr id=\"" + show_filed_id + "_tr\" class=\"not_must_info\">" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "<td>" + defined_filed_name + "</td>" + System.Environment.NewLine + "<td><div contenteditable=\"true\" id=\"" + show_filed_id + "_div\" name=\"" + show_filed_id + "_div\" placeholder=\"" + defined_filed_name + "\" class=\"richedit\"></div><textarea name=\"" + show_filed_id + "\" id=\"" + show_filed_id + "\" cols=\"85\" rows=\"4\" style=\"display:none;\"></textarea></td>" + System.Environment.NewLine + "<td></td>" + System.Environment.NewLine + "</tr>";//显示行
                                javascript_submit = javascript_submit + "document.getElementById('" + show_filed_id + "').value = document.getElementById('" + show_filed_id + "_div').innerHTML;";//获取数据
                            }//自定义输入框
                        }
                        // Only default controls marked required go to temp_field_sort; required
                        // custom fields are rendered but not flagged by this list.
                        if (filed_sort + "CS" == "默认控件CS" && apply_need_filed + "CS" == "1CS")
                        { temp_field_sort = temp_field_sort + "," + show_filed_id; }
                        // Any field with a sort id is stored as id$sort, e.g. show_filed_id f1
                        // with apply_sort_id 7 appends ",f1$7".
                        if (apply_sort_id + "CS" != "CS")
                        {
                            //其中子ID是最小级 父级ID,子ID$排序值
                            temp_field_sort2 = temp_field_sort2 + "," + show_filed_id + "$" + apply_sort_id;
                        }
                    }
                }
            }

            // Every append starts with a comma, so a non-empty list always has exactly one leading
            // comma to strip: ",a,b" becomes "a,b".
            if (temp_field_sort + "CS" != "CS")
            { if (Common.Left(temp_field_sort, 1) == ",") { temp_field_sort = Common.Right(temp_field_sort, temp_field_sort.Length - 1); } }
            if (temp_field_sort2 + "CS" != "CS")
            { if (Common.Left(temp_field_sort2, 1) == ",") { temp_field_sort2 = Common.Right(temp_field_sort2, temp_field_sort2.Length - 1); } }

            if (temp_field_sort + "CS" != "CS")
            {
                string[] filed_temp; filed_temp = temp_field_sort.Split(',');
                for (int r = 0; r < filed_temp.Length; r++)
                {
                    // Each statement sits in its own try/catch so a field missing from the page
                    // does not stop the remaining statements.
                    add_need_input_info = add_need_input_info + "try{document.getElementById('" + filed_temp[r] + "').setAttribute('Need','1');document.getElementById('" + filed_temp[r] + "').style.backgroundColor='#FFFFAA';}catch(err){};" + System.Environment.NewLine;
                }
            }
            //根据数据集 覆盖父级输入框不可用

            if (temp_field_sort2 + "CS" != "CS")
            {
                foreach (string field_item in temp_field_sort2.Split(','))
                {
                    string[] tempstr;
                    tempstr = field_item.Split('$');
                    repeat_data_soruce_filed = repeat_data_soruce_filed + "try{" + System.Environment.NewLine;
                    // For f1$7 the link is add_row_data.asp?sort_id=7&son_id=f1. The element is
                    // rebuilt from its outerHTML with an onclick inserted after id="f1" and then
                    // set read-only, so its value is meant to come from the opened page; the
                    // replace only takes effect when the serialized markup contains id="f1"
                    // exactly.
                    repeat_data_soruce_filed = repeat_data_soruce_filed + "var open_herf='/mis/mb_app/add_row_data.asp?sort_id=" + tempstr[1] + "&son_id=" + tempstr[0] + "';" + System.Environment.NewLine;
                    repeat_data_soruce_filed = repeat_data_soruce_filed + "var html_str=document.getElementById('" + tempstr[0] + "').outerHTML;" + System.Environment.NewLine;
                    repeat_data_soruce_filed = repeat_data_soruce_filed + "html_str=html_str.replace('id=\"" + tempstr[0] + "\"','id=\"" + tempstr[0] + "\" onclick=\"open_win(\\''+open_herf+'\\');\"');" + System.Environment.NewLine;
                    repeat_data_soruce_filed = repeat_data_soruce_filed + "document.getElementById('" + tempstr[0] + "').outerHTML=html_str;" + System.Environment.NewLine;
                    repeat_data_soruce_filed = repeat_data_soruce_filed + "document.getElementById('" + tempstr[0] + "').readOnly=true;" + System.Environment.NewLine;
                    repeat_data_soruce_filed = repeat_data_soruce_filed + "}catch(err){};" + System.Environment.NewLine;
                }
            }

        }

        //绑定所有的基础数据

        //数据库连接字符串
        SqlConnection conn = GetConnection();
        //数据库命令对象
        SQLstr = "SELECT id,sort_name, sort_id, sort_content_name FROM dbo.priverio_base_inf WHERE sort_id = 1014 AND sort_level > 1";
        // One connection object serves all three lookups; it is opened and closed around each
        // query, and a closed SqlConnection can be opened again.
        SqlCommand usercmd = new SqlCommand(SQLstr, conn);
        //命令对象类型
        usercmd.CommandType = CommandType.Text;

        //try-finally	保证Con一定会关闭，而不用管有没有异常出现
        //try-catch	对一段特定的代码进行异常处理，保证异常不会带来更严重的问题

        try
        {
            //打开数据库连接
            conn.Open();
            SqlDataReader userdr = usercmd.ExecuteReader();
            int j = 0;
            // client_size alone gets a placeholder at index 0 with an empty value; each lookup row
            // is inserted after it, using sort_content_name as both text and value.
            ListItem lsi = new ListItem("请选择规模", "");
            client_size.Items.Insert(j, lsi);
            while (userdr.Read())
            {
                j++;
                lsi = new ListItem(userdr["sort_content_name"].ToString(), userdr["sort_content_name"].ToString());
                client_size.Items.Insert(j, lsi);

                // The control's current value is compared with the row id, and a match marks the
                // control's currently selected index as selected.
                if (client_size.Value == userdr["id"].ToString())
                {
                    client_size.Items[client_size.SelectedIndex].Selected = true;

                }
            }
            userdr.Close();
        }
        catch (SqlException err)
        {
            // Only SqlException is caught; its full text is written into the response and loading
            // continues with the next list, while finally closes the connection either way.
            Response.Write(err.ToString());
        }
        finally
        {
            //关闭连接
            conn.Close();
        }
        // Lookup group 1015 fills client_operation the same way, but without a placeholder; the
        // counter starts insertion at index 1.
        SQLstr = "SELECT id,sort_name, sort_id, sort_content_name FROM dbo.priverio_base_inf WHERE sort_id = 1015 AND sort_level > 1";
        SqlCommand usercmd2 = new SqlCommand(SQLstr, conn);
        //命令对象类型
        usercmd2.CommandType = CommandType.Text;

        //try-finally	保证Con一定会关闭，而不用管有没有异常出现
        //try-catch	对一段特定的代码进行异常处理，保证异常不会带来更严重的问题

        try
        {
            //打开数据库连接
            conn.Open();
            SqlDataReader userdr = usercmd2.ExecuteReader();
            int j = 0;
            while (userdr.Read())
            {
                j++;
                ListItem lsi = new ListItem(userdr["sort_content_name"].ToString(), userdr["sort_content_name"].ToString());
                client_operation.Items.Insert(j, lsi);

                if (client_operation.Value == userdr["id"].ToString())
                {
                    client_operation.Items[client_operation.SelectedIndex].Selected = true;
                }
            }
            userdr.Close();
        }
        catch (SqlException err)
        {
            Response.Write(err.ToString());
        }
        finally
        {
            //关闭连接
            conn.Close();
        }
        // Lookup group 1016 fills client_finances with the same pattern as client_operation.
        SQLstr = "SELECT id,sort_name, sort_id, sort_content_name FROM dbo.priverio_base_inf WHERE sort_id = 1016 AND sort_level > 1";
        SqlCommand usercmd3 = new SqlCommand(SQLstr, conn);
        //命令对象类型
        usercmd3.CommandType = CommandType.Text;

        //try-finally	保证Con一定会关闭，而不用管有没有异常出现
        //try-catch	对一段特定的代码进行异常处理，保证异常不会带来更严重的问题

        try
        {
            //打开数据库连接
            conn.Open();
            SqlDataReader userdr = usercmd3.ExecuteReader();
            int j = 0;
            while (userdr.Read())
            {
                j++;
                ListItem lsi = new ListItem(userdr["sort_content_name"].ToString(), userdr["sort_content_name"].ToString());
                client_finances.Items.Insert(j, lsi);

                if (client_finances.Value == userdr["id"].ToString())
                {
                    client_finances.Items[client_finances.SelectedIndex].Selected = true;
                }
            }
            userdr.Close();
        }
        catch (SqlException err)
        {
            Response.Write(err.ToString());
        }
        finally
        {
            //关闭连接
            conn.Close();
        }


    }

    /// <summary>
    /// 返回SQLConnection的连接对象
    /// </summary>
    /// <returns>数据库连接SqlConnection</returns>
    public SqlConnection GetConnection()
    {
        //在配置文件中查找connString关键字

        string connStr = ConfigurationManager.AppSettings["connString"];

        //分配内存空间,此处的SqlConnection()命名空间：using System.Data.SqlClient;
        return new SqlConnection(connStr);
    }



    /// <summary>
    /// 函数名: Left
    /// 返回值:String 左边你指定长度的字符串
    /// </summary>
    /// <param name="param">字符串类型 需要进行截取的字符串</param>
    /// <param name="length">整数类型 从左边第 1 位开始</param>
    /// <returns>字符串类型 左边你指定长度的字符串</returns>
    private String Left(String param, Int32 length)
    {
        // An empty string returns ""; otherwise Substring throws ArgumentOutOfRangeException when
        // length exceeds the string. Example: Left("abcd", 2) gives "ab".
        String result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length); //将字符串以 0 为起始位置，截取指定 length 长度
        }
        return result;
    }

    /// <summary>
    /// 函数名: Right
    /// 返回值:规定的字符串中右边的n个字符
    /// </summary>
    /// <param name="param">字符串类型 需要截取右边的字符串</param>
    /// <param name="length">整数类型 截取右边N的长度</param>
    /// <returns>字符串类型 规定的字符串中右边的n个字符</returns>
    private String Right(String param, Int32 length)
    {
        String result = "";
        if (param.Length > 0)
        {
            // Starts at Length - length: Right("abcd", 3) starts at index 1 and gives "bcd"; a
            // length larger than the string makes Substring throw.
            result = param.Substring(param.Length - length, length); //将字符串以：字符串长度减去你要截取字符串右边的长度得到的位置开始，截取指定 length 长度
        }
        return result;
    }


}
