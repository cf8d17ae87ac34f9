using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
public partial class MIS_app_msg_workflow_add : System.Web.UI.Page
{
    protected int getcell_popedom_100197;

    protected void Page_Load(object sender, EventArgs e)
    {
        username = "demo_user";
        get_result();

    }

    private void get_result()
    {
        getcell_popedom_100197 = new CellPopedomNameSpace.CellPopedom().GetCell("100197", "1");
        flow_order_id_show = max_flow_id("mis_workflow_forms_list");
        flow_code = Request["flow_code"];
        if (flow_code + "CS" == "CS" || (flow_code + "CS").Length > 30)
        {
            Common.AlertUrl("流程编号传入错误", "error_redirect.aspx");
        }
        if (flow_code != null)
        {
            flow_code = flow_code.Replace("'", "''");
        }
        get_flow_templet_innerid();
        if (flow_no_flag + "CS" == "1CS")
        {
            flowid = max_flow_id("workflow_flow_" + flow_code);
        }
        else
        {
            flowid = flow_order_id_show;
        }
        if (flow_templet_code.Contains("CS-000000"))
        {
            workflow_type = "kaoqin";
        }
        get_tb_head();
        get_leader();
        all_apply_popedom = GetApplyPopedomSql(username);
        get_flow_design();
        get_templet_code();
        set_CSid_onchange();
        get_hide_filed();
        set_apply_readonly_filed();
        set_apply_sort_id();
        get_input_rows();
    }

    private void get_input_rows()
    {
        if (templet_forms_code.Contains("$input_rows$"))
        {
            input_rows_str = "<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" width=\"$table_width$\" align=\"center\"><tr>";
            input_rows_str += "<td style=\"border-width:0px;padding-left:0px;padding-right:0px;padding-top:0px;padding-bottom:0px;margin-left:0px;margin-right:0px;margin-top:0px;margin-bottom:0px;\">";
            input_rows_str += "<table border=\"1\" cellspacing=\"0\" cellpadding=\"0\" width=\"$table_width$\" bordercolorlight=\"#AAAAAA\" bordercolordark=\"#AAAAAA\" style=\"border-collapse: collapse;padding-left:0px;padding-right:0px;padding-top:0px;padding-bottom:0px;margin-left:0px;margin-right:0px;margin-top:0px;margin-bottom:0px;\" bgcolor=\"#FFFFFF\" align=\"center\" id=\"son_indexTable\">";
            string table_width_add = "70";
            SON_id_dim = new string[25];
            SON_name_dim = new string[25];
            SON_type_dim = new string[25];
            default_value_dim = new string[25];
            sort_id_dim = new string[25];
            font_size_dim = new string[25];
            col_width_dim = new string[25];
            cal_function_dim = new string[25];
            blank_flag_dim = new string[25];
            readonly_flag_dim = new string[25];
            sum_flag_dim = new string[25];

            string strsql = "select * from mis_workflow_templet_input_rows where templet_innerid='" + sql_quote(templet_innerid) + "' and templet_code='" + sql_quote(flow_templet_code) + "' order by SON_id asc";
            DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {
                input_rows_str += "<tr height=\"24\" align=\"center\" style=\"font-weight:bold;background-color:#ACD6FF;\" bgcolor=\"#ACD6FF\">";
                input_rows_str += "<td width=\"40px\" style=\"border:1px #555;border-style:solid;padding-left:0px;padding-right:0px;padding-top:0px;padding-bottom:0px;margin-left:0px;margin-right:0px;margin-top:0px;margin-bottom:0px;background-color:#ACD6FF;\">";
                input_rows_str += "<input type=\"button\" name=\"add_rows\" id=\"add_rows\" value=\"增加\" style=\"padding-left:5px;\" class=\"button_40px\" onmouseout=\"this.style.backgroundPosition='0 0';\" onMouseOver=\"this.style.backgroundPosition='0 -21px';\" onclick=\"javascript:add_son_row();\">";
                input_rows_str += "</td>";
                input_rows_str += "<td width=\"30px\" nowrap style=\"border:1px #555;border-style:solid;padding-left:0px;padding-right:0px;padding-top:0px;padding-bottom:0px;margin-left:0px;margin-right:0px;margin-top:0px;margin-bottom:0px;background-color:#ACD6FF;\"><div style=\"font-size:$font_size$;white-space:nowrap;\">序号</div></td>";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string blank_flag_str = dt.Rows[i]["blank_flag"].ToString();
                    string font_size = dt.Rows[0]["font_size"].ToString();
                    string col_width = dt.Rows[0]["col_width"].ToString();
                    table_width_add = (Convert.ToDouble(table_width_add) + Convert.ToDouble(col_width)).ToString(".#");
                }
            }
        }
    }

    private void set_CSid_onchange()
    {
        if ((get_function + "jalnevik").Contains("CS"))
        {
            array_get_function = get_function.Split(';');
            string get_function_only = "";
            string get_function_cs_nos = "";
            for (int i = 0; i < array_get_function.Length; i++)
            {
                get_function_only = Common.Right(array_get_function[i], array_get_function[i].Length - 4);
                if (get_function_only.Contains("CS"))
                {
                    get_function_cs = get_function_cs + get_function_only + ";";
                    cs_function_js = cs_function_js + array_get_function[i] + ";\r\n";
                }
            }
            if (cs_function_js != "")
            {
                for (int i = 1; i <= 99; i++)
                {
                    get_function_cs_nos = (100 - i).ToString();
                    cs_function_js = cs_function_js.Replace("CS" + get_function_cs_nos, "document.getElementById('click_sun" + get_function_cs_nos + "').value");
                }
                cs_function_js = cs_function_js.Replace("click_sun", "CS");
                for (int i = 1; i <= 20; i++)
                {
                    get_function_cs_nos = i.ToString().PadLeft(2, '0');
                    cs_function_js = cs_function_js.Replace("SUM_SON" + get_function_cs_nos, "document.getElementById('SUM_SON" + get_function_cs_nos + "').value");
                }
                set_csid = "1";
            }
            if (get_function_cs != "")
            {
                for (int i = 1; i <= 99; i++)
                {
                    get_function_cs_nos = (100 - i).ToString();
                    if (get_function_cs.Contains("CS" + get_function_cs_nos))
                    {
                        get_function_cs = get_function_cs.Replace("CS" + get_function_cs_nos, "");
                        templet_forms_code = templet_forms_code.Replace("name=CS" + get_function_cs_nos + " ", "name=CS" + get_function_cs_nos + " onchange=\"javascript:sum_main_table();\" ");
                        templet_forms_code = templet_forms_code.Replace("name=\"CS" + get_function_cs_nos + "\"", "name=\"CS" + get_function_cs_nos + "\" onchange=\"javascript:sum_main_table();\"");
                        templet_forms_code = templet_forms_code.Replace("name=CS" + get_function_cs_nos + ">", "name=CS" + get_function_cs_nos + " onchange=\"javascript:sum_main_table();\">");
                    }
                }
            }
        }
    }

    private void get_hide_filed()
    {
        string strsql;
        strsql = "select top 1 hide_filed from mis_workflow_control_filed where flow_innerid='" + sql_quote(flow_innerid) + "' and flow_code='" + flow_code + "' and (current_node='node_1' or current_position_innerid='" + sql_quote(user_position_innerid) + "' or current_username='" + sql_quote(username) + "') order by current_username desc,current_position_innerid desc";
        DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            hide_filed = dt.Rows[0]["hide_filed"].ToString();
        }
    }

    private void set_apply_readonly_filed()
    {
        if (apply_readonly_filed + "CS" != "CS")
        {
            string[] array_apply_readonly_filed = apply_readonly_filed.Split(',');
            for (int i = 0; i < array_apply_readonly_filed.Length; i++)
            {
                templet_forms_code = templet_forms_code.Replace("name=" + array_apply_readonly_filed[i] + " ", "name=" + array_apply_readonly_filed[i] + " disabled ");
                templet_forms_code = templet_forms_code.Replace("name=\"" + array_apply_readonly_filed[i] + "\"", "name=\"" + array_apply_readonly_filed[i] + "\" disabled");
                templet_forms_code = templet_forms_code.Replace("name=" + array_apply_readonly_filed[i] + ">", "name=" + array_apply_readonly_filed[i] + " disabled>");
            }
        }
    }

    private void set_apply_sort_id()
    {
        if (apply_sort_id + "CS" != "CS")
        {
            string[] array_apply_sort_id = apply_sort_id.Split(',');
            for (int i = 0; i < array_apply_sort_id.Length; i++)
            {
                templet_forms_code = templet_forms_code.Replace("name=" + array_apply_sort_id[i].Split(':')[0] + " ", "name=" + array_apply_sort_id[i].Split(':')[0] + " onclick=\"javascript:open_win('add_row_data.asp?sort_id=" + array_apply_sort_id[i].Split(':')[1] + "&son_id=" + array_apply_sort_id[i].Split(':')[0] + "',600,400);\" ");
                templet_forms_code = templet_forms_code.Replace("name=\"" + array_apply_sort_id[i].Split(':')[0] + "\"", "name=\"" + array_apply_sort_id[i].Split(':')[0] + "\" onclick=\"javascript:open_win('add_row_data.asp?sort_id=" + array_apply_sort_id[i].Split(':')[1] + "&son_id=" + array_apply_sort_id[i].Split(':')[0] + "',600,400);\"");
                templet_forms_code = templet_forms_code.Replace("name=" + array_apply_sort_id[i].Split(':')[0] + ">", "name=" + array_apply_sort_id[i].Split(':')[0] + " onclick=\"javascript:open_win('add_row_data.asp?sort_id=" + array_apply_sort_id[i].Split(':')[1] + "&son_id=" + array_apply_sort_id[i].Split(':')[0] + "',600,400);\">");
            }
        }
    }

    private void get_templet_code()
    {
        string strsql = "select * from mis_workflow_templet where templet_code='" + sql_quote(flow_templet_code) + "' and templet_newest=0";
        DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            templet_innerid = dt.Rows[0]["templet_innerid"].ToString();
            templet_code = dt.Rows[0]["templet_code"].ToString();
            templet_forms_code = dt.Rows[0]["templet_forms_code"].ToString();
            font_css = dt.Rows[0]["font_css"].ToString();
            templet_width = dt.Rows[0]["templet_width"].ToString();
            if (templet_width + "CS" == "CS")
            {
                templet_width = "750";
            }
            logo_flag = dt.Rows[0]["logo_flag"].ToString();
            javascript_text = dt.Rows[0]["javascript_text"].ToString();
            javascript_submit = dt.Rows[0]["javascript_submit"].ToString();
            redirect_page = dt.Rows[0]["redirect_page"].ToString();
            auto_execute_js = dt.Rows[0]["auto_execute_js"].ToString();
            apply_readonly_filed = dt.Rows[0]["apply_readonly_filed"].ToString();
            apply_sort_id = dt.Rows[0]["apply_sort_id"].ToString();
            if (apply_sort_id + "CS" != "CS")
            {
                apply_sort_id = apply_sort_id.Replace(",,,", ",");
                apply_sort_id = apply_sort_id.Replace(",,", ",");
                apply_sort_id = apply_sort_id.Replace(",,", ",");
                apply_sort_id = apply_sort_id.Replace(",,", ",");
                if (Common.Left(apply_sort_id + "CS", 1) == ",")
                {
                    apply_sort_id = Common.Right(apply_sort_id, apply_sort_id.Length - 1);
                }
                if (Common.Right("CS" + apply_sort_id, 1) == ",")
                {
                    apply_sort_id = Common.Left(apply_sort_id, apply_sort_id.Length - 1);
                }
            }
            get_function = dt.Rows[0]["get_function"].ToString();
            if (get_function + "CS" != "CS")
            {
                get_function = get_function.Replace(";;;", ";");
                get_function = get_function.Replace(";;", ";");
                get_function = get_function.Replace(";;", ";");
                get_function = get_function.Replace(";;", ";");
                if (Common.Left(get_function + "CS", 1) == ";")
                {
                    get_function = Common.Right(get_function, get_function.Length - 1);
                }
                if (Common.Right("CS" + get_function, 1) == ";")
                {
                    get_function = Common.Left(get_function, get_function.Length - 1);
                }
            }
        }
        else
        {
            Common.AlertUrl("本流程对应的模板遗失，请联系管理员解决！", "error_redirect.aspx");
        }
    }

    private void get_flow_design()
    {
        string str1 = "SELECT id,flow_design_code,workflow_pic from mis_workflow_flow where flow_status<>4 and (" + all_apply_popedom + "  or apply_popedom='0') and flow_innerid='" + sql_quote(flow_innerid) + "'";
        DataTable dt = connf.GetDataSet(str1, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            flow_design_code = dt.Rows[0]["flow_design_code"].ToString();
            workflow_pic = dt.Rows[0]["workflow_pic"].ToString();
        }
        else
        {
            Common.AlertUrl("您无本流程申请权限，请联系系统管理员！", "error_redirect.aspx");
        }
    }

    private void get_tb_head()
    {
        if (flow_type + "CS" == "0CS")
        {
            flow_list_innerid = flow_innerid;
            string strsql = "select * from mis_workflow_monitor where flow_list_innerid='" + sql_quote(flow_list_innerid) + "'";
            DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {

            }
            else
            {
                flow_monitor_code = "<table align=\"center\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" id=\"flow_monitor_code\"><tr>";
                reclass("1CS", 0);
                int nor_num = 0;
                for (int i = 1; i < array.Length; i++)
                {
                    if (array[i] != null && array[i].Contains("归档"))
                    {
                        nor_num = nor_num + 1;
                    }
                    if (nor_num <= 1)
                    {
                        flow_monitor_code = flow_monitor_code + array[i];
                    }
                }
                flow_monitor_code = flow_monitor_code + "</tr></table>";
                if (Common.Right(flow_monitor_code, 19) == "→</td></tr></table>")
                {
                    flow_monitor_code = flow_monitor_code.Replace("→</td></tr></table>", "</td></tr></table>");
                }
                string strupdate = "insert into mis_workflow_monitor(flow_list_innerid,flow_monitor_code)values('" + sql_quote(flow_list_innerid) + "','" + sql_quote(flow_monitor_code) + "')";
                connf.ExecSQL(strupdate);
            }
        }
    }

    private void get_leader()
    {
        if (flow_type + "CS" == "0CS" && user_position_all_code.Length < 10 && workflow_type + "CS" == "CS")
        {
            string strsql = "select * from mis_workflow_flow_list where flow_list_innerid='" + sql_quote(flow_list_innerid) + "' and pre_node='node_1' and flow_status=0 and node_group like '%上级主管%'";
            DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {
                Common.AlertUrl("本流程启用了直属上级主管审核，您已是最高领导，没有上级主管，无法执行本流程，请联系网管为您单独定制流程！", "error_redirect.aspx");
            }
        }
    }
    protected string[] array = new string[50];
    private string reclass(string id, int no_i)
    {
        string str = "";
        string strsql = "select * from mis_workflow_flow_list where flow_list_innerid='" + sql_quote(flow_list_innerid) + "' and pre_node='" + sql_quote(id) + "'";
        int no_node_num_i = 0;
        int rsbase_int_i = 1;
        string next_node = "";
        string node_name = "";
        string node_group = "";
        DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                no_node_num_i = no_i + 1;
                next_node = dt.Rows[i]["next_node"].ToString();
                node_name = dt.Rows[i]["node_name"].ToString();
                string pre_node = dt.Rows[i]["pre_node"].ToString();
                if (rsbase_int_i <= 3)
                {
                    node_group = node_group + node_name + "<br>";
                }
                if (rsbase_int_i == 4)
                {
                    node_group = node_group + "......";
                }

                array[no_i] = "<td align=\"center\" nowrap>" + node_group + "</td><td align=\"center\">→</td>";
                reclass(next_node, no_node_num_i);
                rsbase_int_i = rsbase_int_i + 1;
            }
        }
        return str;
    }

    private void get_flow_templet_innerid()
    {
        string strsql = "select id,flow_name,flow_innerid,flow_type,flow_templet_code,remark_status,flow_no_flag from mis_workflow_flow where flow_status=0 and flow_code='" + flow_code + "'";
        DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            flow_name = dt.Rows[0]["flow_name"].ToString();
            flow_innerid = dt.Rows[0]["flow_innerid"].ToString();
            flow_type = dt.Rows[0]["flow_type"].ToString();
            flow_templet_code = dt.Rows[0]["flow_templet_code"].ToString();
            flow_no_flag = dt.Rows[0]["flow_no_flag"].ToString();
            remark_status = dt.Rows[0]["remark_status"].ToString();
            if (remark_status + "CS" == "CS")
            {
                remark_status = "0";
            }
        }
        else
        {
            Common.AlertUrl("该流程使用的模板错误，请联系系统管理员！", "error_redirect.aspx");
        }
    }

    protected string fm(string str)
    {
        string result = str;
        float temp;
        if (float.TryParse(str, out temp))  //判断是数字
        {
            result = temp.ToString("0.##");
        }
        return result;
    }

    private static string sql_quote(string str)
    {
        return str == null ? "" : str.Replace("'", "''");
    }

    protected string zeronull(string str)
    {
        string result = str;
        if (str + "CS" == "0CS")
        {
            result = "";
        }
        return result;
    }

    protected string user_id = "";
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string user_position_level = "";
    protected string user_position_innerid = "";
    protected string all_apply_popedom = "";

    protected string GetApplyPopedomSql(string str1)
    {
        string rsbase_apply_popedomsql = "";
        string dept_inner_id = "";
        string dept_all_code = "";
        string dept_level = "";
        string pri = "";
        string position_inner_id = "";
        string position_level = "";
        string username = str1;
        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        string sql1 = "SELECT dept.dept_all_code,userinf.dept_inner_id,dept.dept_level,mis_position_main.pri,userinf.position_inner_id,mis_position_main.position_all_code,mis_position_main.position_level FROM userinf LEFT OUTER JOIN mis_position AS mis_position_assist ON userinf.assist_position_inner_id = mis_position_assist.inner_id LEFT OUTER JOIN mis_position AS mis_position_main ON userinf.position_inner_id = mis_position_main.inner_id LEFT OUTER JOIN stafaddressinf ON userinf.username = stafaddressinf.username LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id where userinf.username='" + sql_quote(username) + "'";
        DataSet ds = db_conn.GetDataSet(sql1, "user_infTable");
        DataTable dt = ds.Tables["user_infTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            dept_inner_id = dt.Rows[0]["dept_inner_id"].ToString();
            dept_all_code = dt.Rows[0]["dept_all_code"].ToString();
            dept_level = dt.Rows[0]["dept_level"].ToString();
            pri = dt.Rows[0]["pri"].ToString();
            position_inner_id = dt.Rows[0]["position_inner_id"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            position_level = dt.Rows[0]["position_level"].ToString();
        }
        if (dept_level == "" || position_level == "")
        {
            rsbase_apply_popedomsql = "1=2";
            return rsbase_apply_popedomsql;
        }

        string dept_allstr = "";
        string rsbase_apply_dept_only = "";
        string rsbase_apply_dept_only_str = "";
        string rsbase_apply_dept_like = "";
        string rsbase_apply_dept_like_str = "";
        string rsbase_apply_dept = "";
        string dept_allsql = "select inner_id from dept where dept_all_code like '%" + sql_quote(dept_inner_id) + "%'";
        DataSet ds_dept_all = db_conn.GetDataSet(dept_allsql, "dept_allTable");
        DataTable dt_dept_all = ds_dept_all.Tables["dept_allTable"];
        if (dt_dept_all != null && dt_dept_all.Rows.Count > 0)
        {
            for (int i = 0; i < dt_dept_all.Rows.Count; i++)
            {
                dept_allstr = dt_dept_all.Rows[i]["inner_id"].ToString();
                rsbase_apply_dept_only = "apply_dept_only like '%" + sql_quote(dept_allstr) + "%'";
                rsbase_apply_dept_only_str = rsbase_apply_dept_only_str + " or " + rsbase_apply_dept_only;
                rsbase_apply_dept_like = "apply_dept_like like '%" + sql_quote(dept_allstr) + "%'";
                rsbase_apply_dept_like_str = rsbase_apply_dept_like_str + " or " + rsbase_apply_dept_like;
                rsbase_apply_dept = rsbase_apply_dept_only_str + rsbase_apply_dept_like_str;
            }
        }

        string rsbase_apply_dept_only2 = " or apply_dept_only like '%" + sql_quote(dept_inner_id) + "%'";
        string dept_like_code = "";
        string dept_like = "";
        string rsbase_apply_dept_level = "";
        string rsbase_apply_dept_levelstr = "";
        for (int i = 1; i <= Convert.ToInt32(dept_level); i++)
        {
            if (dept_all_code.Length - (i - 1) * 10 < 9)
            {
                break;
            }
            dept_like_code = Common.Left(dept_all_code, dept_all_code.Length - (i - 1) * 10);
            string dept_likesql = "select inner_id from dept where dept_all_code='" + sql_quote(dept_like_code) + "'";
            DataSet ds_dept_like = db_conn.GetDataSet(dept_likesql, "dept_likeTable");
            DataTable dt_dept_like = ds_dept_like.Tables["dept_likeTable"];
            if (dt_dept_like != null && dt_dept_like.Rows.Count > 0)
            {
                for (int j = 0; j < dt_dept_like.Rows.Count; j++)
                {
                    dept_like = dt_dept_like.Rows[j]["inner_id"].ToString();
                    rsbase_apply_dept_level = "apply_dept_like like '%" + sql_quote(dept_like) + "%'";
                    rsbase_apply_dept_levelstr = rsbase_apply_dept_levelstr + " or " + rsbase_apply_dept_level;
                }
            }
        }

        string rsbase_apply_level_only = " or apply_level_only like '%" + sql_quote(pri) + "%'";
        string rsbase_apply_level_like = " or apply_level_like>='" + sql_quote(pri) + "'";
        string rsbase_apply_position_only = " or apply_position_only like '%" + sql_quote(position_inner_id) + "%'";
        string rsbase_apply_position_like_str = "";
        string position_like_code = "";
        string like_position_innerid = "";
        string rsbase_apply_position_like = "";
        for (int i = 1; i <= Convert.ToInt32(position_level); i++)
        {
            if (user_position_all_code.Length - (i - 1) * 10 < 9)
            {
                break;
            }
            position_like_code = Common.Left(user_position_all_code, user_position_all_code.Length - (i - 1) * 10);
            string position_likesql = "select inner_id from mis_position where position_all_code='" + sql_quote(position_like_code) + "'";
            DataSet ds_position_like = db_conn.GetDataSet(position_likesql, "position_likeTable");
            DataTable dt_position_like = ds_position_like.Tables["position_likeTable"];
            if (dt_position_like != null && dt_position_like.Rows.Count > 0)
            {
                for (int j = 0; j < dt_position_like.Rows.Count; j++)
                {
                    like_position_innerid = dt_position_like.Rows[j]["inner_id"].ToString();
                    rsbase_apply_position_like = "apply_position_like like '%" + sql_quote(like_position_innerid) + "%'";
                    rsbase_apply_position_like_str = rsbase_apply_position_like_str + " or " + rsbase_apply_position_like;
                }
            }
        }

        string rsbase_apply_username = " or apply_user like '%" + sql_quote(username) + "%'";
        string rsbase_apply_awardsql;
        string[] strs = new string[8];
        strs[0] = rsbase_apply_dept;
        strs[1] = rsbase_apply_dept_only2;
        strs[2] = rsbase_apply_dept_levelstr;
        strs[3] = rsbase_apply_level_only;
        strs[4] = rsbase_apply_level_like;
        strs[5] = rsbase_apply_position_only;
        strs[6] = rsbase_apply_position_like_str;
        strs[7] = rsbase_apply_username;
        rsbase_apply_awardsql = string.Concat(strs);
        rsbase_apply_popedomsql = Common.Right(rsbase_apply_awardsql, rsbase_apply_awardsql.Length - 3);
        return rsbase_apply_popedomsql;
    }

    private void get_user_info(string str1)
    {
        string sql3 = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + sql_quote(str1) + "'";
        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        DataSet ds = db_conn.GetDataSet(sql3, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
            user_position_level = dt.Rows[0]["position_level"].ToString();
            user_position_innerid = dt.Rows[0]["position_inner_id"].ToString();
        }
    }

    protected string flow_order_id_show = "";

    protected string max_flow_id(string order_sort)
    {
        string max_id_str = "";
        DateTime now = System.DateTime.Now;
        string year_month_day_str = "0";
        string xxxlock_update = "update mis_order_flow_id set order_serial=0,order_year='" + now.Year + "',order_month='" + now.Month + "',order_day='" + now.Day + "' where order_sort='" + order_sort + "'";
        string orderstrsql = "";
        string strsql = "select * from mis_order_flow_id where order_sort='" + order_sort + "'";
        string order_serial_i = "";
        string order_prefix_sr = "";
        string order_serial_mode_i = "";
        string order_serial_len_sr = "";
        string order_year_i = "";
        string order_month_i = "";
        string order_day_i = "";
        string year_month_day_add = "";
        string order_prefix_add3 = "";
        string order_prefix_add = "";
        DataTable dt = connf.GetDataSet(strsql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            order_serial_i = dt.Rows[0]["order_serial"].ToString();
            order_prefix_sr = dt.Rows[0]["order_prefix"].ToString();
            order_serial_mode_i = dt.Rows[0]["order_serial_mode"].ToString();
            order_serial_len_sr = dt.Rows[0]["order_serial_len"].ToString();
            order_year_i = dt.Rows[0]["order_year"].ToString();
            order_month_i = dt.Rows[0]["order_month"].ToString();
            order_day_i = dt.Rows[0]["order_day"].ToString();
            if (order_serial_mode_i + "CS" == "0CS")
            {
                if (now.Year.ToString() != order_year_i) { year_month_day_str = "1"; }
                year_month_day_add = now.Year.ToString().PadLeft(2, '0');
            }
            if (order_serial_mode_i + "CS" == "1CS")
            {
                if (now.Year.ToString() != order_year_i || now.Month.ToString() != order_month_i) { year_month_day_str = "1"; }
                year_month_day_add = now.Year.ToString().PadLeft(2, '0') + now.Month.ToString().PadLeft(2, '0');
            }
            if (order_serial_mode_i + "CS" == "2CS")
            {
                if (now.Year.ToString() != order_year_i || now.Month.ToString() != order_month_i || now.Day.ToString() != order_day_i) { year_month_day_str = "1"; }
                year_month_day_add = now.Year.ToString().PadLeft(2, '0') + now.Month.ToString().PadLeft(2, '0') + now.Day.ToString().PadLeft(2, '0');
            }
            if (year_month_day_str + "CS" == "1CS")
            {
                connf.ExecSQL(xxxlock_update);
                order_serial_i = "0";
            }
            int id_i = int.Parse(order_serial_i) + 1;
            order_serial_i = id_i.ToString();
            if (((order_serial_i + "CS").Length) < (int.Parse(order_serial_len_sr) + 2))
            {
                order_serial_i = Common.Right("0000000000" + order_serial_i, int.Parse(order_serial_len_sr));
                max_id_str = order_prefix_sr + year_month_day_add + order_serial_i;
            }
        }
        else
        {
            orderstrsql = "select top 1 * from mis_order_flow_id where left(order_prefix,2) = 'CS' and isnumeric(right(order_prefix,len(order_prefix)-2))=1 order by order_prefix desc";
            DataTable dt_order = connf.GetDataSet(orderstrsql, "dt1").Tables["dt1"];
            if (dt_order != null && dt_order.Rows.Count > 0)
            {
                order_prefix_add3 = dt_order.Rows[0]["order_prefix"].ToString();
                order_prefix_add = "CS" + (int.Parse(Common.Right(order_prefix_add3, 2)) + 1).ToString().PadLeft(2, '0');
            }
            else
            {
                order_prefix_add = "CS01";
            }
            connf.ExecSQL("insert mis_order_flow_id (soruce_sort,description,order_sort,order_serial,order_year,order_month,order_day,order_prefix,order_serial_mode,order_serial_len,inputor,input_time) Values('ERP模块','星云自动流水号','" + order_sort + "','0','" + now.Year + "','" + now.Month + "','" + now.Day + "','" + order_prefix_add + "','0','5','" + sql_quote(user_name) + "','" + now.ToString() + "')");
            Response.Redirect(Request.Url.ToString());
        }
        return max_id_str;
    }


    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
    protected DateTime now_time = System.DateTime.Now;
    protected string flow_code = "";
    protected string flow_name = "";
    protected string flow_innerid = "";
    protected string flow_type = "";
    protected string flow_templet_code = "";
    protected string flow_no_flag = "";
    protected string remark_status = "";
    protected string flowid = "";
    protected string workflow_type = "";
    protected string flow_list_innerid = "";

    protected string flow_monitor_code = "";
    protected string flow_design_code = "";
    protected string workflow_pic = "";
    protected string templet_innerid = "";
    protected string templet_code = "";
    protected string templet_forms_code = "";
    protected string font_css = "";
    protected string templet_width = "";
    protected string logo_flag = "";
    protected string javascript_text = "";
    protected string javascript_submit = "";
    protected string redirect_page = "";
    protected string auto_execute_js = "";
    protected string apply_readonly_filed = "";
    protected string apply_sort_id = "";
    protected string get_function = "";

    protected string[] array_get_function;
    protected string cs_function_js = "";
    protected string get_function_cs = "";
    protected string set_csid = "";
    protected string hide_filed = "";

    protected string input_rows_str = "";
    protected string[] SON_id_dim;
    protected string[] SON_name_dim;
    protected string[] SON_type_dim;
    protected string[] default_value_dim;
    protected string[] sort_id_dim;
    protected string[] font_size_dim;
    protected string[] col_width_dim;
    protected string[] cal_function_dim;
    protected string[] blank_flag_dim;
    protected string[] readonly_flag_dim;
    protected string[] sum_flag_dim;
}
