/*
 * Answers a mobile chat client's user search with a JSON array of matching users. Page_Load reads
 * username, phone_sn, page_sn and search_value from the request. It rejects the call with
 * "info_error" if any of them is empty, or with "check_error" if check_pagesn does not return 1.
 * Otherwise it loads the caller's profile into the user_* fields and builds the list.
 * get_search_user_list reads the user_name that get_user_info sets, so get_user_info must run
 * first, and the Left and Right helpers trim the list's commas.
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
using System.Data.SqlClient;
using System.Text;
using System.Security.Cryptography;
using DbConnNameSpace;

public partial class MIS_app_callback_chat_search_user_list : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// get_user_info restores this initial value when the row's assist_position_all_code is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";

    protected string search_value = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        
        search_value = Request["search_value"];
        // Appending "CS" tests for null or empty in one step: null + "CS" and "" + "CS" both equal
        // "CS", so this branch runs only when a value was sent.
        if (search_value + "CS" != "CS")
        {
            // The client sends "_||_" in place of "%", so "_||_E4_||_B8" becomes "%E4%B8" before
            // UTF-8 URL decoding turns it back into text.
            search_value = search_value.Replace("_||_", "%");
            search_value = HttpUtility.UrlDecode(search_value, System.Text.Encoding.UTF8);
        }
        int flag_info = 0;
        // Any missing parameter ends the response here, and flag_info also keeps the later steps
        // from running.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || search_value + "CS" == "CS")
        {
            Response.Write("info_error"); flag_info = 1; Response.End();
        }
        
        if (flag_info == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return of exactly 1 counts as a valid page serial for this username and
            // phone.
            int check_flag = CheckAppPagesn.check_pagesn(username, phone_sn, page_sn);
            if (check_flag != 1)
            {
                Response.Write("check_error"); flag_info = 1; Response.End();
            }
        }
        if (flag_info == 0)
        {
            // This call must come before get_search_user_list, which copies user_name into every
            // item.
            get_user_info(user_username);
            string get_search_user_json = get_search_user_list();
            // With no matches the inner string is empty and the client receives "[]".
            Response.Write("[" + get_search_user_json + "]");        
        }
    }

  


    private string get_search_user_list()
    {
        string text_str = "";
        string list_tag = "";
        DbConn Dbconn = new DbConn();
        // Single quotes in the search text are doubled for the SQL literal, and only rows with
        // label below 6 whose name contains the text are returned, sorted by username.
        string sqltext = "SELECT id,username,name,userdept from userinf_view where (label < 6) and name like '%" + (search_value ?? "").Replace("'", "''") + "%' order by username asc";
        DataSet ds = Dbconn.GetDataSet(sqltext, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string id = dt.Rows[i]["id"].ToString();
                string chat_username = dt.Rows[i]["username"].ToString();
                string chat_name = dt.Rows[i]["name"].ToString();
                string chat_userdept = dt.Rows[i]["userdept"].ToString();

                // Each row becomes one object followed by a comma; the caller's name, names and
                // departments are URL-encoded, while id and chat_username are written as they are.
                list_tag = list_tag + "{\"id\":\"" + id + "\",";

                list_tag = list_tag + "\"user_name\":\"" + HttpUtility.UrlEncode(user_name) + "\",";
                list_tag = list_tag + "\"chat_username\":\"" + chat_username + "\",";
                list_tag = list_tag + "\"chat_name\":\"" + HttpUtility.UrlEncode(chat_name) + "\",";                
                list_tag = list_tag + "\"chat_userdept\":\"" + HttpUtility.UrlEncode(chat_userdept) + "\"},";
            }
        }
        // Right with Length - 1 drops the first character, so ",{a}" becomes "{a}".
        if (list_tag + "CS" != "CS" && Left(list_tag, 1) == ",")
        {
            list_tag = Right(list_tag, list_tag.Length - 1);
        }
        // This strips the comma after the last object, so "{a},{b}," becomes "{a},{b}".
        if (list_tag + "CS" != "CS" && Right(list_tag, 1) == ",")
        {
            list_tag = Left(list_tag, list_tag.Length - 1);
        }
        if (list_tag + "CS" != "CS")
        {
            text_str = list_tag;
        }
        return text_str;
    }

    private string Left(string param, int length)
    {
        //标准C#中没有VB的Left函数，本函数实现Left函数的功能，注意：有汉字时，Length将把一个汉字视为1
        string result;

        if (param.Length > 0)
        {
            // length must not exceed param.Length or Substring throws, while an empty param
            // returns "" for any length.
            result = param.Substring(0, length);
        }
        else
        {
            result = "";
        }
        return result;
    }
    private string Right(string param, int length)
    {
        //标准C#中没有VB的Right函数，本函数实现Right函数的功能，注意：有汉字时，Length将把一个汉字视为1
        string result;
        if (param.Length > 0)
        {
            //起始位置
            int i = param.Length - length;
            //从起始位置开始截取指定长度的字符串
            result = param.Substring(i, length);
        }
        else
        {
            result = "";
        }
        return result;
    }

    private void get_user_info(string username)
    {
        string str_sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConn Dbconn = new DbConn();
        DataSet ds = Dbconn.GetDataSet(str_sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();            
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();            
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty stored value falls back to the field's initial value, and if no row
            // matches, all user_* fields keep their initial values.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }
    private void get_chat_user_info(string chat_username)
    {
        // Fills chat_user_name, chat_user_dept and chat_user_position from the matching row,
        // taking the position from post_name; with no match the fields stay unchanged.
        string str_sql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + (chat_username ?? "").Replace("'", "''") + "'";
        DbConn Dbconn = new DbConn();
        DataSet ds = Dbconn.GetDataSet(str_sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            chat_user_name = dt.Rows[0]["name"].ToString();            
            chat_user_dept = dt.Rows[0]["userdept"].ToString();
            chat_user_position= dt.Rows[0]["post_name"].ToString();
        }
    }
}
