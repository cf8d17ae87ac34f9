/*
 * Returns, as a bracketed JSON-style list, the address rows whose parent id equals the decoded
 * search value, for an app client. Page_Load rejects the request when username, phone_sn or
 * page_sn is missing. It then validates the three values through CheckAppPagesn, and only a result
 * of 1 goes on to get_city_list. Each row becomes one object, and Left and Right trim commas from
 * the ends of the joined text.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

public partial class MIS_app_callback_get_crm_city_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string user_username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string search_value = Request["search_value"];

        //转换编码，替换%前缀
        string trans_str = (search_value + "").Replace("_||_", "%");
        //解码URLENCODE
        string search_value_unEncode = HttpUtility.UrlDecode(trans_str, System.Text.Encoding.UTF8);

        // Appending "CS" makes a null or empty value compare equal to "CS", so this one test
        // catches both cases.
        if (user_username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        //安全性验证
        CheckAppPagesnNamespace.CheckAppPagesn check_pagesn_obj = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_pagesn_result = check_pagesn_obj.check_pagesn(user_username, phone_sn, page_sn);
        // Any result other than 1 gets "check_error" and no data.
        if (check_pagesn_result == 1)
        {
            //调用获取城市列表方法
            string dealer_str = get_city_list(user_username, search_value_unEncode);

            // An empty result still produces "[]".
            Response.Write("[" + dealer_str + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_city_list(string user_username, string search_value)
    {
        string dealer_list = "";

        // With a null or empty search value no query runs and "" is returned.
        if (search_value + "CS" != "CS")
        {
            //实例化DAL层数据库操作类
            DbConnNameSpace.DbConn dbconn_obj = new DbConnNameSpace.DbConn();

            //根据省ID获取此省市级列表
            string city_sql = "select id,all_name,all_code,sid from address where pid='" + search_value.Replace("'", "''") + "' and deleted<1 order by sid";

            string get_sql = city_sql;

            //根据查询SQL来查询数据库
            string city_str = "";
            DataSet ds = dbconn_obj.GetDataSet(get_sql, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string city_id = dt.Rows[i]["id"].ToString();
                    string city_name = dt.Rows[i]["all_name"].ToString();
                    // Every row is reported as level 2 whatever the table holds.
                    string city_level = "2";
                    string city_innerid = dt.Rows[i]["sid"].ToString();

                    city_str = city_str + "{\"id\":\"" + city_id + "\",";
                    // Names are URL-encoded, so the client must decode them.
                    city_str = city_str + "\"city\":\"" + HttpUtility.UrlEncode(city_name) + "\",";
                    city_str = city_str + "\"city_level\":\"" + city_level + "\",";
                    city_str = city_str + "\"city_innerid\":\"" + HttpUtility.UrlEncode(city_innerid) + "\"},";
                }
            }

            if (city_str + "CS" != "CS" && Left(city_str, 1) == ",")
            {
                city_str = Right(city_str, city_str.Length - 1);
            }

            // Each object ends with a comma, so two rows give "{..},{..}," and dropping the last
            // character leaves "{..},{..}".
            if (city_str + "CS" != "CS" && Right(city_str, 1) == ",")
            {
                city_str = Left(city_str, city_str.Length - 1);
            }

            if (city_str + "CS" != "CS")
            {
                dealer_list = city_str;
            }
        }

        return dealer_list;
    }

    /// <summary>
    /// 取字符串左侧指定长度的子串
    /// </summary>
    private string Left(string param, int length)
    {
        //left函数实现
        string result = "";
        // Empty input returns "" without calling Substring, which would fail on a length greater
        // than the string.
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// 取字符串右侧指定长度的子串
    /// </summary>
    private string Right(string param, int length)
    {
        //right函数的实现
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters; Right("ab,", 2) gives "b,".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
