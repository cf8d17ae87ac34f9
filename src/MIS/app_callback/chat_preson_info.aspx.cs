/*
 * Answers an app's request for the contact card of a chat partner. Page_Load rejects requests
 * missing any of the four query values and checks the page serial with CheckAppPagesn. It then
 * fills the page fields with the caller's and partner's details and a favorites flag, in that
 * order. get_chat_preson_inf reads those fields into one JSON object per contact row, and the page
 * writes the objects inside square brackets.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class MIS_app_callback_chat_preson_info : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Fallback code, also restored by get_user_info when the database value is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    //聊天对象的信息
    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    /// <summary>
    /// Becomes "1" in get_favorites when the partner is in the caller's saved list; sent as is, not
    /// URL-encoded.
    /// </summary>
    protected string favorites = "0";
    protected void Page_Load(object sender, EventArgs e)
    {

        string username = Request["username"];

        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        chat_username = Request["chat_username"];

        int error_appid = 0;

        // Appending "CS" makes a null or empty value compare equal to "CS", so each test catches
        // both cases.
        if (username+"CS" == "CS" || phone_sn+"CS" == "CS" || page_sn+"CS" == "CS" || chat_username + "CS" == "CS")
        {
            this.Response.Write("info_error");
            error_appid = 1;
            // Response.End stops the request here; error_appid is also set so the later blocks are
            // skipped.
            this.Response.End();
        }


        if (error_appid == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();

            int check_int = CheckAppPagesn.check_pagesn(username, phone_sn, page_sn);
            // Any result other than 1, including zero or negative codes, is treated as a failed
            // check.
            if (check_int != 1)
            {
                this.Response.Write("check_error");
                error_appid = 1;
            }
        }



        // The three loaders must run first, because get_chat_preson_inf reads only the fields they
        // set and not the database rows for names or flags.
        if (error_appid == 0)
        {
           
            //获取当前用户的信息
            get_user_info(user_username);

            //获取聊天对象的dept和name
            get_chat_user_info(chat_username);

            //获取是否从我的收藏里打开聊天窗口
            get_favorites(chat_username);

            //获取聊天对象信息
            string json_chat_preson_inf = get_chat_preson_inf(chat_username);


            // With no contact row the inner string is empty and the reply is "[]".
            this.Response.Write("["+json_chat_preson_inf+"]");
        }
    }

    /// <summary>
    /// 获取聊天对象的联系信息
    /// </summary>
    /// <returns></returns>
    private string get_chat_preson_inf(string chat_username)
    {
        string json_chat_preson_inf = "";

        //加载联系信息
        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();

        string Sql_ = "";

        // SqlEscape doubles single quotes so the name stays inside the quoted literal.
        Sql_ = "select ID ,companytel,sub_companytel,fax,sex,handset,sub_handset,QQ,callset from stafaddressinf where username='" + SqlEscape(chat_username) + "'";

        string addr_json = "";



        ClearHtmlNamespace.ClearHtml ClearHtml = new ClearHtmlNamespace.ClearHtml();
        HtmlToNtextNameSpace.HtmlToNtext HtmlToNtext = new HtmlToNtextNameSpace.HtmlToNtext();


        DataSet ds1;
        ds1 = dc.GetDataSet(Sql_, "menuTable");
        DataTable table1 = ds1.Tables["menuTable"];
        if ((table1 != null) && (table1.Rows.Count > 0))
        {
            // Each row becomes one object ending in a comma; the trailing comma is trimmed after
            // the loop.
            for (int i = 0; i < table1.Rows.Count; i++)
            {

                string id = table1.Rows[i]["ID"].ToString();


                string companytel = table1.Rows[i]["companytel"].ToString();

                string sub_companytel = table1.Rows[i]["sub_companytel"].ToString();

                string fax = table1.Rows[i]["fax"].ToString();

                string sex = table1.Rows[i]["sex"].ToString();

                string handset = table1.Rows[i]["handset"].ToString();

                string sub_handset = table1.Rows[i]["sub_handset"].ToString();

                string QQ = table1.Rows[i]["QQ"].ToString();

                string callset = table1.Rows[i]["callset"].ToString();

                // Called once per row, but its result depends only on the two usernames, not on
                // the row.
                string pic_site = get_down_pic();

                addr_json += "{\"id\":\"" + id + "\",";
                // Text values are URL-encoded, so quotes and spaces become %22 and + and cannot
                // break the hand-built JSON; id, favorites and down_pic are written unencoded.
                addr_json += "\"user_name\":\"" + HttpUtility.UrlEncode(user_name) + "\",";


                addr_json += "\"companytel\":\"" + HttpUtility.UrlEncode(companytel) + "\","; //办公电话
                addr_json += "\"sub_companytel\":\"" + HttpUtility.UrlEncode(sub_companytel) + "\","; //办公电话分机
                addr_json += "\"fax\":\"" + HttpUtility.UrlEncode(fax) + "\","; //传真
                addr_json += "\"handset\":\"" + HttpUtility.UrlEncode(handset) + "\","; //手机
                addr_json += "\"sub_handset\":\"" + HttpUtility.UrlEncode(sub_handset) + "\","; //手机2

                addr_json += "\"QQ\":\"" + HttpUtility.UrlEncode(QQ) + "\","; //qq
                addr_json += "\"callset\":\"" + HttpUtility.UrlEncode(callset) + "\","; //彩铃

                addr_json += "\"name\":\"" + HttpUtility.UrlEncode(chat_user_name) + "\","; //姓名
                addr_json += "\"dept\":\"" + HttpUtility.UrlEncode(chat_user_dept) + "\","; //部门

                addr_json += "\"favorites\":\"" + favorites + "\","; //收藏

                addr_json += "\"position\":\"" + HttpUtility.UrlEncode(chat_user_position) + "\","; //职务
                addr_json += "\"down_pic\":\"" + pic_site + "\"},";

            }
        }

        if (addr_json + "CS" != "CS" && Left(addr_json, 1) == ",")
        {
            addr_json = Right(addr_json, addr_json.Length - 1);
        }
        // With two rows, "{...},{...}," becomes "{...},{...}".
        if (addr_json + "CS" != "CS" && Right(addr_json, 1) == ",")
        {
            addr_json = Left(addr_json, addr_json.Length - 1);
        }


        if (addr_json + "CS" != "CS")
        {
            json_chat_preson_inf = addr_json;
        }

        return json_chat_preson_inf;
    }


    //获取是否给聊天对像下载权限
    private string get_down_pic()
    {
        string down_pic = "0";

        // down_pic_user is matched as a comma-wrapped list: a stored ",amy,bob," matches the
        // pattern "%,bob,%" for user bob.
        string sql1 = "select id from userinf_app where username='" + SqlEscape(chat_username) + "' and pic_state='1' and down_pic_user like '%," + SqlEscape(user_username) + ",%';";

        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
        DataSet ds1 = dc.GetDataSet(sql1, "menuTable");
        DataTable table1 = ds1.Tables["menuTable"];
        if ((table1 == null) || (table1.Rows.Count <= 0))
        {

            // Returns "0" when such a row exists, and "1" when none matches or the table is null.
            down_pic = "1";

        }

        return down_pic;
    }

    /// <summary>
    /// 获取某个字符串的左边开始length的字符
    /// </summary>
    /// <param name="param"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    private string Left(string param, int length)
    {
        string _subString = "";
        // An empty string gives "". A length above param.Length makes Substring throw
        // ArgumentOutOfRangeException.
        if (param.Length > 0)
        { _subString = param.Substring(0, length); }
        return _subString;
    }

    /// <summary>
    /// 获取某个字符串的右边的length的字符
    /// </summary>
    /// <param name="param"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    private string Right(string param, int length)
    {
        string _subString = "";
        if (param.Length > 0)
        { _subString = param.Substring(param.Length - length, length); }
        return _subString;
    }

    //转义SQL字符串中的单引号
    private static string SqlEscape(string value)
    {
        // "O'Neil" becomes "O''Neil"; null becomes an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }


    //获取聊天对象信息
    private void get_chat_user_info(string chat_username)
    {
        string dd_Sql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlEscape(chat_username) + "'";

        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
        DataSet ds1 = dc.GetDataSet(dd_Sql, "menuTable");
        DataTable table1 = ds1.Tables["menuTable"];
        // Only the first matching row is read. With no row, the chat fields keep "" and the JSON
        // carries empty name, dept and position.
        if ((table1 != null) && (table1.Rows.Count > 0))
        {
            chat_user_name = table1.Rows[0]["name"].ToString();
            chat_user_dept = table1.Rows[0]["userdept"].ToString();
            // The position sent to the client comes from post_name, not from the position codes.
            chat_user_position = table1.Rows[0]["post_name"].ToString();
        }
    }

    private void get_user_info(string username)
    {
        string dd_Sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlEscape(username) + "'";

        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
        DataSet ds1 = dc.GetDataSet(dd_Sql, "menuTable");
        DataTable table1 = ds1.Tables["menuTable"];
        // Sets the caller's name, which get_chat_preson_inf writes into every object as user_name.
        if ((table1 != null) && (table1.Rows.Count > 0))
        {
            user_name = table1.Rows[0]["name"].ToString();
            user_dept = table1.Rows[0]["userdept"].ToString();
            user_position_all_code = table1.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = table1.Rows[0]["assist_position_all_code"].ToString();

            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    private void get_favorites(string chat_username)
    {
        string sqlstr_favorites = "select id from Onlineuser_Favorites where myname='" + SqlEscape(user_username) + "' and username='" + SqlEscape(chat_username) + "'";

        DbConnNameSpace.DbConn dc_favorites = new DbConnNameSpace.DbConn();
        DataSet ds_favorites = dc_favorites.GetDataSet(sqlstr_favorites, "menuTable");
        DataTable table_favorites = ds_favorites.Tables["menuTable"];
        // Any matching row, including duplicates, sets the flag; otherwise it stays "0".
        if ((table_favorites != null) && (table_favorites.Rows.Count > 0))
        {
            favorites = "1";
        }
    }
}

#pragma warning restore 1591
