/*
 * Answers a mobile callback with crm_industry rows whose industry_all_code starts with a search
 * prefix, as a JSON-style array. Page_Load reads username, phone_sn, page_sn and search_value from
 * the request and writes "info_error" if any of the first three is empty. It then checks them
 * through CheckAppPagesn.check_pagesn and writes "check_error" unless that returns 1. On success,
 * get_industry_list queries the table through DbConn, joins one object per row, and trims the
 * trailing comma with the Left and Right helpers.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_get_crm_industry_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"]; //接收参数值
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string search_value = Request["search_value"]; //搜索关键词
        // "_||_" becomes "%" before URL decoding, so "a_||_20b" turns into "a%20b" and then
        // decodes to "a b"; a null keyword becomes "" through the + "".
        string search_value2 = (search_value + "").Replace("_||_", "%");
        string search_value3 = HttpUtility.UrlDecode(search_value2, System.Text.Encoding.UTF8);

        //---验证参数及page_sn验证开始
        if (username + "" == "" || phone_sn + "" == "" || page_sn + "" == "")
        {
            Response.Write("info_error");   //参数传入失败
        }
        else
        {
            //--验证页面序列号开始
            CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesnApi = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a result of exactly 1 lets the query run; every other value falls to
            // "check_error".
            int CheckAppPagesnApi_int = CheckAppPagesnApi.check_pagesn(username, phone_sn, page_sn);

            if (CheckAppPagesnApi_int == 1)
            {
                string industryList_str = get_industry_list(username, search_value3);

                // The brackets are always added, so an empty keyword or a query with no rows sends
                // "[]".
                Response.Write("[" + industryList_str + "]");
            }
            //--页面序列号验证结束
            else
            {
                Response.Write("check_error");  //页面验证失败
            }
        }
        //---验证参数及page_sn验证结束
    }


    private string get_industry_list(string user_username, string search_value)  //获取行业列表
    {
        string return_str = "";

        // An empty keyword skips the database entirely and returns "".
        if (search_value + "" != "")
        {
            DbConnNameSpace.DbConn DbConnApi = new DbConnNameSpace.DbConn();

            // Single quotes are doubled so the keyword stays inside the SQL literal, and the
            // trailing % makes it a prefix match ordered by code.
            string StrSql = "select id,industry,industry_all_code,industry_level,inner_id " +
                            "from crm_industry where industry_all_code like '" + search_value.Replace("'", "''") + "%' order by industry_all_code";
            string condition = "";


            //----组合查询条件开始
            if (condition + "" != "")
            {
                condition = " where " + Right(condition, condition.Length - 4);
            }

            StrSql = StrSql + condition;
             //------查询数据---------
            string return_str2 = "";

            // The result table is named "menuTable" here and read back by that same name on the
            // next line.
            DataSet Da = DbConnApi.GetDataSet(StrSql, "menuTable");

            DataTable Menu = Da.Tables["menuTable"];

            if (Menu != null && Menu.Rows.Count > 0)
            {
                for (int i = 0; i < Menu.Rows.Count; i++)
                {
                    string id = Menu.Rows[i]["id"].ToString();
                    string industry2 = Menu.Rows[i]["industry"].ToString();
                    string industry_innerid = Menu.Rows[i]["inner_id"].ToString();
                    string industry_level = Menu.Rows[i]["industry_level"].ToString();
                    string industry_all_code = Menu.Rows[i]["industry_all_code"].ToString();

                        return_str2 = return_str2 + "{\"id\":\"" + id + "\",";
                        // Only industry and industry_all_code are URL-encoded; id, inner_id and
                        // industry_level go out exactly as ToString() gives them.
                        return_str2 = return_str2 + "\"industry\":\"" + HttpUtility.UrlEncode(industry2) + "\",";
                        return_str2 = return_str2 + "\"industry_innerid\":\"" + industry_innerid + "\",";
                        return_str2 = return_str2 + "\"industry_level\":\"" + industry_level + "\",";
                        return_str2 = return_str2 + "\"industry_all_code\":\"" + HttpUtility.UrlEncode(industry_all_code) + "\"},";

                }
            }

            //----行业列表-----

            //------拼接输出结果开始

            if (return_str2 + "" != "" && Left(return_str2, 1) == ",")
            {
                return_str2 = Right(return_str2, return_str2.Length - 1);
            }

            // Every object ends with "},", so this removes the last comma, turning "{a},{b}," into
            // "{a},{b}".
            if (return_str2 + "" != "" && Right(return_str2, 1) == ",")
            {
                return_str2 = Left(return_str2, return_str2.Length - 1);
            }
            if (return_str2 + "" != "")
            {
                return_str = return_str2;
            }

        }
            return return_str;
    }


    /// <summary>
    /// Returns the first length characters; an empty param gives "" whatever the length, and a
    /// length above param.Length makes Substring throw.
    /// </summary>
    private string Left(string param, int length)  //截取左边字符值
    {
        string result;

        result = "";       //初始化

        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }

        return result;
    }


    /// <summary>
    /// Returns the last length characters, so Right("abc", 1) is "c"; an empty param gives "".
    /// </summary>
    private string Right(string param, int length)  //截取右边字符值
    {
        string result;

        result = "";      //初始化

        if (param.Length > 0)      //对字符串进行截取
        {
            result = param.Substring(param.Length - length, length);
        }

        return result;
    }

}
