/*
 * Answers an HTTP request with a bracketed list of user records filtered by a department code
 * prefix. Page_Load reads four request values and writes info_error when username, phone_sn or
 * page_sn is null or empty. Otherwise it asks CheckAppPagesn to validate those three values. A
 * check result of 1 leads to get_user_list, which queries userinf_view and builds one object per
 * row; any other result writes check_error.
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

public class MIS_app_callback_get_crm_user_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string search_value = Request["search_value"];

        // The search value is unescaped in two steps: the "_||_" marker becomes "%", then the text
        // is URL-decoded as UTF-8, so "_||_41" becomes "%41" and then "A".
        string search_value1 = search_value.Replace("_||_", "%");

        string search_value2 = HttpUtility.UrlDecode(search_value1, System.Text.Encoding.UTF8);

    


        // Appending "CS" and comparing with "CS" is true for both null and empty, since null
        // concatenates as empty text.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }



        //验证页面安全编号是否正确
        CheckAppPagesnNamespace.CheckAppPagesn aCheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_flag = aCheckAppPagesn.check_pagesn(username, phone_sn, page_sn);

        if (check_flag == 1)
        {

            //返回结果
            string result = get_user_list(username, search_value2);

            // An empty result from get_user_list still produces "[]".
            Response.Write("["+result+"]");
            return;

        }
        else
        {

            Response.Write("check_error");
            return;
        }
    }

    //返回用户信息
    private string get_user_list(string user_username, string search_value)
    {
        string result = "";

        // An empty or null search value skips the query, so the method returns "".
        if (search_value + "CS" != "CS")
        {
            DbConnNameSpace.DbConn aDbConn = new DbConnNameSpace.DbConn();

            string sqlstr = "";

            // The fixed keyword selects every row with label below 6. Any other value is a
            // department code prefix, with single quotes doubled and "%" appended for LIKE.
            if (search_value == "全部")
            {
                sqlstr = "select id,userlevel,handset,name,username,menber_id,userdept,joindate,position_all_code,assist_position_all_code FROM userinf_view WHERE (label < 6) ORDER BY dept_all_code,pri ASC";
            }
            else
            {
                sqlstr = "select id,userlevel,handset,name,username,menber_id,userdept,joindate,position_all_code,assist_position_all_code from userinf_view where (label < 6) and dept_all_code like '" + search_value.Replace("'", "''") + "%' order by dept_all_code asc,pri ASC";
            }



            string list_result = "";


            DataSet dsOrderInfo = aDbConn.GetDataSet(sqlstr, "menuTable");

            DataTable dtOrderInfo = dsOrderInfo.Tables["menuTable"];
            if (dtOrderInfo != null)
            {
                if (dtOrderInfo.Rows.Count > 0)
                {
                    for (int i = 0; i < dtOrderInfo.Rows.Count; i++)
                    {
                        string user_id = dtOrderInfo.Rows[i]["id"].ToString();
                        string username = dtOrderInfo.Rows[i]["username"].ToString();
                        string userfullname = dtOrderInfo.Rows[i]["name"].ToString();

                        // Only username and name are URL-encoded, while id is written as is. Each
                        // object ends with a comma, so two rows give {...},{...}, before trimming.
                        list_result = list_result + "{\"id\":\"" + user_id + "\",";
                        list_result = list_result + "\"username\":\"" + HttpUtility.UrlEncode(username) + "\",";
                        list_result = list_result + "\"name\":\"" + HttpUtility.UrlEncode(userfullname) + "\"},";
                    }
                }
            }


            if (list_result + "CS" != "CS" && Left(list_result, 1) == ",")
            {
                list_result = Right(list_result, list_result.Length - 1);
            }

            // Removes the single trailing comma left after the last row.
            if (list_result + "CS" != "CS" && Right(list_result, 1) == ",")
            {
                list_result = Left(list_result, list_result.Length - 1);
            }


            //列表
            if (list_result + "CS" != "CS")
            {
                result = list_result;
            }
        }


        return result;
    }




    /// <summary>
    /// Returns the first length characters, or "" when param is empty. Length must not exceed
    /// param.Length.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";

        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }

        return result;
    }

    /// <summary>
    /// Returns the last length characters, so Right("abc,", 3) gives "bc,".
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";

        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }

        return result;
    }


}
