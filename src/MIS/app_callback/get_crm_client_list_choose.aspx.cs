/*
 * Serves a mobile-app callback that returns a JSON array of CRM clients (c_flow_id, cid and
 * URL-encoded cCompany) for the client picker. Page_Load checks that username, phone_sn and
 * page_sn are present and that check_pagesn accepts them. It then loads the caller's position
 * codes into the page fields through get_user_info. Last, it runs either a company-name search or
 * the newest-records query. Both queries build a WHERE clause from " and (...)" fragments and add
 * the same visibility filter when the caller lacks the 19.101724 permission, so get_user_info must
 * run before either list method.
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

public partial class MIS_app_callback_get_crm_client_list_choose : System.Web.UI.Page
{
    protected string username = "";

    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// These two codes keep this fixed default until get_user_info overwrites them, and they fall
    /// back to it when the looked-up value is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";

    protected void Page_Load(object sender, EventArgs e)
    {
        username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string search_value = Request["search_value"];

        // Adding "CS" to a string turns null and "" into the same result, so this test is true
        // only for a non-empty value. The same idiom is used throughout.
        if (search_value + "CS"!="CS")
        {
            // The client sends "_||_" where a percent sign belongs, so restoring "%" first lets
            // UrlDecode read the escapes as UTF-8. For example, "_||_41" becomes "%41" and then
            // "A".
            search_value = search_value.Replace("_||_", "%");
            search_value = HttpUtility.UrlDecode(search_value, System.Text.Encoding.UTF8);
        }

        // If any required parameter is missing, the response is the plain text "info_error"
        // instead of a JSON array.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        //检查PageSN是否合法
        CheckAppPagesnNamespace.CheckAppPagesn appPageSN = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_pagesn_ret = appPageSN.check_pagesn(username, phone_sn, page_sn);
        // Only a return value of exactly 1 is accepted; any other value stops the request with
        // "check_error".
        if (check_pagesn_ret == 1)
        { }
        else
        {
            Response.Write("check_error");
            return;
        }


        // Fills the position-code fields that the visibility filter in both list methods reads.
        get_user_info(username);

        if (search_value + "CS" != "CS")
        {
            string return_data = get_client_list(username, search_value);
            // An empty result from either method is written as "[]".
            Response.Write("[" + return_data + "]");
            return;
        }
        else
        { 
            string return_data = get_client_top20_list(username);
            Response.Write("[" + return_data + "]");
            return; 
        }

        
    }


    //获取客户最新20条记录
    private string get_client_top20_list(string username)
    {
        string ret_list = "";

        UserPopedomNameSpace.UserPopedom userPopedom = new UserPopedomNameSpace.UserPopedom();
        // A result below 1 means the caller is held to the visibility filter further down.
        int check_popedom_ac = userPopedom.AppGet_userpopedom(username, "19.101724");
        DateTime dt_tomorrow = System.DateTime.Now; DateTime filter_day = dt_tomorrow.AddDays(1); filter_day.ToString("yyyy-MM-dd");
        DateTime dt_year = System.DateTime.Now; DateTime filter_year = dt_year.AddYears(-2); filter_year.ToString("yyyy-MM-dd");

        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        //联合查询
        String strSQL = "select top 20 CRM_client.cid,CRM_client.c_flow_id,CRM_client.cCompany from mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername";

        // When wxoa is "1", the row limit goes from 20 to 100.
        if(Common.FilterWord(Request["wxoa"]) +"CS"=="1CS")
        {
            strSQL = "select top 100 CRM_client.cid,CRM_client.c_flow_id,CRM_client.cCompany from mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername";
        }





        //搜索模式
        string str_type = "";

        string searchname = Common.FilterWord(HttpUtility.UrlDecode(Request["searchname"]));
        if (searchname + "CS" != "CS")
        {
            str_type = str_type + " and (CRM_client.cCompany like '%" + SqlText(searchname) + "%')";
        }
        string client_status = Common.FilterWord(HttpUtility.UrlDecode(Request["client_status"]));
        if (client_status + "CS" != "CS")
        {
            str_type = str_type + " and (CRM_client.client_status = '" + SqlText(client_status) + "')";
        }
        string follow_up_time_type = Common.FilterWord(HttpUtility.UrlDecode(Request["follow_up_time_type"]));
        int follow_up_days;
        if (follow_up_time_type + "CS" != "CS" && int.TryParse(follow_up_time_type, out follow_up_days))
        {
            // Keeps clients whose last follow-up is more than N days before today, or that have no
            // follow-up at all. For example, with follow_up_time_type "7", a client last followed
            // up 10 days ago is kept and one followed up 3 days ago is not.
            str_type = str_type + " and (datediff(d, CRM_client.client_last_follow_up_time,'" + DateTime.Now.ToString("yyyy-MM-dd") + "')>" + follow_up_days + " or CRM_client.client_last_follow_up_time is null or CRM_client.client_last_follow_up_time='')";
        }

        if (check_popedom_ac < 1)
        {
            string safe_username = SqlText(username);
            string position_code = SqlText(user_position_all_code);
            string assist_position_code = SqlText(user_assist_position_all_code);
            // Without the permission, a client is visible if it is unprotected, or protected and
            // owned by the caller. It is also visible if the caller's username or either position
            // code appears in the comma-wrapped edit or check lists. The last case is an owner
            // whose position code starts with the caller's code plus at least one more character,
            // because "_" in LIKE matches exactly one character.
            str_type = str_type + " and (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + safe_username + "') or CRM_client.edit_username like '%," + safe_username + ",%' or CRM_client.edit_position_code like '%," + position_code + ",%' or CRM_client.edit_position_code like '%," + assist_position_code + ",%' or CRM_client.check_username like '%," + safe_username + ",%' or CRM_client.check_position_code like '%," + position_code + ",%' or CRM_client.check_position_code like '%," + assist_position_code + ",%' or mis_position.position_all_code like '" + position_code + "_%' or mis_position.position_all_code like '" + assist_position_code + "_%')";
        }

        if (str_type + "CS" != "CS")
        {
            // Each fragment starts with " and", so dropping the first four characters leaves the
            // leading " (". For example, " and (X)" (length 8) becomes " where  (X)".
            str_type = " where " + Right(str_type, str_type.Length - 4);
        }
        strSQL = strSQL + str_type + " order by CRM_client.history_time desc";

        string ret_body = "";
        DataSet data = dbconn.GetDataSet(strSQL, "menuTable");
        DataTable dt = data.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                string cid = dt.Rows[i]["cid"].ToString();
                string c_flow_id = dt.Rows[i]["c_flow_id"].ToString();
                string cCompany = dt.Rows[i]["cCompany"].ToString();


                ret_body = ret_body + "{\"c_flow_id\":\"" + c_flow_id + "\",";
                ret_body = ret_body + "\"cid\":\"" + cid + "\",";
                // Only cCompany is URL-encoded, so quotes in a company name cannot break the JSON
                // string. cid and c_flow_id are inserted as they are.
                ret_body = ret_body + "\"cCompany\":\"" + HttpUtility.UrlEncode(cCompany) + "\"},";


            }//循环结束
        }

        if (ret_body + "CS" != "CS" && Left(ret_body, 1) == ",")
        {
            ret_body = Right(ret_body, ret_body.Length - 1);
        }
        if (ret_body + "CS" != "CS" && Right(ret_body, 1) == ",")
        {
            // Removes the comma left after the last object, so "{a},{b}," becomes "{a},{b}".
            ret_body = Left(ret_body, ret_body.Length - 1);
        }
        if (ret_body + "CS" != "CS")
        {
            ret_list = ret_body;
        }

        return ret_list;




    }






        //获取客户列表
    private string get_client_list(string username, string cCompany)
    {
        string ret_list = "";

        UserPopedomNameSpace.UserPopedom userPopedom = new UserPopedomNameSpace.UserPopedom();
        int check_popedom_ac = userPopedom.AppGet_userpopedom(username, "19.101724");
        DateTime dt_tomorrow = System.DateTime.Now; DateTime filter_day = dt_tomorrow.AddDays(1); filter_day.ToString("yyyy-MM-dd");
        DateTime dt_year = System.DateTime.Now; DateTime filter_year = dt_year.AddYears(-2); filter_year.ToString("yyyy-MM-dd");

        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        //联合查询
        String strSQL = "select CRM_client.cid,CRM_client.c_flow_id,CRM_client.cCompany from mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername";





        //搜索模式
        string str_type = "";

        
        if (cCompany + "CS" != "CS")
        {

            str_type = str_type + " and (CRM_client.cCompany like '%" + SqlText(cCompany) + "%')";
        }

        if (check_popedom_ac < 1)
        {
            string safe_username = SqlText(username);
            string position_code = SqlText(user_position_all_code);
            string assist_position_code = SqlText(user_assist_position_all_code);
            str_type = str_type + " and (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + safe_username + "') or CRM_client.edit_username like '%," + safe_username + ",%' or CRM_client.edit_position_code like '%," + position_code + ",%' or CRM_client.edit_position_code like '%," + assist_position_code + ",%' or CRM_client.check_username like '%," + safe_username + ",%' or CRM_client.check_position_code like '%," + position_code + ",%' or CRM_client.check_position_code like '%," + assist_position_code + ",%' or mis_position.position_all_code like '" + position_code + "_%' or mis_position.position_all_code like '" + assist_position_code + "_%')";
        }

        if (str_type + "CS" != "CS")
        {
            str_type = " where " + Right(str_type, str_type.Length - 4);
        }
        strSQL = strSQL + str_type + " order by CRM_client.history_time desc";

        string ret_body = "";
        DataSet data = dbconn.GetDataSet(strSQL, "menuTable");
        DataTable dt = data.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                string cid = dt.Rows[i]["cid"].ToString();
                string c_flow_id = dt.Rows[i]["c_flow_id"].ToString();
                string company_name = dt.Rows[i]["cCompany"].ToString();
             

                ret_body = ret_body + "{\"c_flow_id\":\"" + c_flow_id + "\",";
                ret_body = ret_body + "\"cid\":\"" + cid + "\",";
                ret_body = ret_body + "\"cCompany\":\"" + HttpUtility.UrlEncode(company_name) + "\"},";


            }//循环结束
        }

        if (ret_body + "CS" != "CS" && Left(ret_body, 1) == ",")
        {
            ret_body = Right(ret_body, ret_body.Length - 1);
        }
        if (ret_body + "CS" != "CS" && Right(ret_body, 1) == ",")
        {
            ret_body = Left(ret_body, ret_body.Length - 1);
        }
        if (ret_body + "CS" != "CS")
        {
            ret_list = ret_body;
        }

        return ret_list;

    }




    /// <summary>
    /// Returns "" for an empty string. Otherwise length must lie between 0 and param.Length, or
    /// Substring throws ArgumentOutOfRangeException.
    /// </summary>
    private string Left(string param, int length)
    {
        //left函数，用于获取字符串左侧的指定长度的字符

        string result = "";

        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Takes the last length characters, for example Right("abcdef", 2) gives "ef". The same range
    /// rule as Left applies.
    /// </summary>
    private string Right(string param, int length)
    {
        //right函数，用于获取字符串右侧的指定长度的字符

        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    /// <summary>
    /// Doubles every single quote so the value fits inside a '...' SQL literal, and treats null as
    /// "".
    /// </summary>
    private string SqlText(string value)
    {
        //转义单引号，用于拼接SQL字符串
        return (value ?? "").Replace("'", "''");
    }



    /// <summary>
    /// Reads the first matching userinf_view row into the page fields. If no row matches, the
    /// fields keep their initial values.
    /// </summary>
    private void get_user_info(string username)
    {
        String strSQL = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        DataSet data = dbconn.GetDataSet(strSQL, "menuTable");
        DataTable dt = data.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
                user_name =  dt.Rows[0]["name"].ToString();
                user_dept = dt.Rows[0]["userdept"].ToString();
                user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
                user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
                // An empty code would turn the pattern "like '_%'" into a match for every
                // non-empty position code, so the fixed default is put back instead.
                if (user_assist_position_all_code + "CS" == "CS")
                {
                    user_assist_position_all_code = "jalnevik2015";
                }
                if (user_position_all_code + "CS" == "CS")
                {
                    user_position_all_code = "jalnevik2015";
                }
        }



    }

}
