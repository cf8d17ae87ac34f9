/*
 * Answers a mobile client's request for the caller's chat favorites as a JSON array string.
 * Page_Load checks that username, phone_sn and page_sn are present and that the page serial passes
 * CheckAppPagesn; each failure writes an error token and ends the response. On success it loads
 * the caller's profile into the page fields, then builds one JSON object per favorite row and
 * writes them wrapped in brackets.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.SqlClient;
using System.Globalization;//产生DateTimeInfo
using System.Web.SessionState;



public partial class MIS_app_callback_chat_favorites_list : System.Web.UI.Page
{
    //公共变量声明区
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";

    /// <summary>
    /// Default for the part-time position code; get_user_info puts it back whenever the database
    /// value is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    //聊天对象参数
    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";

    //传递消息
    protected string send_msg_content = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        //接收参数
        string username = Request["username"];
        user_username = username;

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        if ((send_msg_content + "") != "")
        {
            //还原特定字符后解码
            send_msg_content = send_msg_content.Replace("_||_", "%");
            send_msg_content = HttpUtility.UrlDecode(send_msg_content, System.Text.Encoding.UTF8);
        }
        int check_status = 0;
        // A missing or empty parameter writes "info_error". check_status also gates the later
        // steps, so they are skipped even apart from Response.End.
        if ((username + "") == "" || (phone_sn + "") == "" || (page_sn + "") == "")
        {
            Response.Write("info_error");
            check_status = 1;
            Response.End();
        }

        //验证页面序列号
        if (check_status == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn Check = new CheckAppPagesnNamespace.CheckAppPagesn();
            int check_pagesn = Check.check_pagesn(username, phone_sn, page_sn);

            // Any result other than 1 counts as a failed page-serial check and writes
            // "check_error".
            if (check_pagesn != 1)
            {
                Response.Write("check_error");
                check_status = 1;
                Response.End();
            }
        }


        //查询自己的信息
        if (check_status == 0)
        {
            // This must run before get_favorites_list, because every object that method builds
            // embeds the caller's user_name. With no favorites the list is empty and the response
            // is "[]".
            get_user_info(user_username);
            string list_str = get_favorites_list();
            Response.Write("[" + list_str + "]");

        }

    }

    //获取收藏
    private string get_favorites_list()
    {
        string str = "";
        string user_list_str = "";

        DbConnNameSpace.DbConn up = new DbConnNameSpace.DbConn();
        // Both right outer joins keep every favorite row even when the user or position has no
        // match; those missing columns then read as empty strings. Rows are filtered by the
        // caller's username, with single quotes doubled, and sorted by the favorite's username.
        string sql2 = "SELECT Onlineuser_Favorites.myname, Onlineuser_Favorites.id, Onlineuser_Favorites.username, Onlineuser_Favorites.add_time, userinf.name, userinf.userdept, userinf.online_time, userinf.user_status, mis_position.pri, userinf.hide_login, mis_position.userlevel FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN Onlineuser_Favorites ON userinf.username = Onlineuser_Favorites.username where myname='" + (user_username + "").Replace("'", "''") + "' order by Onlineuser_Favorites.username asc";


        DataSet ds2 = up.GetDataSet(sql2, "menuTable");
        DataTable menu2 = ds2.Tables["menuTable"];
        if (menu2 != null && menu2.Rows.Count > 0)
        {
            for (int i = 0; i < menu2.Rows.Count; i++)
            {
                string id_sn = menu2.Rows[i]["id"].ToString();//收藏编号
                string username = menu2.Rows[i]["username"].ToString();//聊天对象用户名
                string name = menu2.Rows[i]["name"].ToString();//聊天对象姓名
                string userdept = menu2.Rows[i]["userdept"].ToString();//所属部门
  
                {

                    // Name and department values are URL-encoded, while id and chat_username are
                    // inserted as read. Every object ends in "},", so two rows give
                    // "{...},{...},".
                    user_list_str = user_list_str + "{\"id\":\"" + id_sn + "\",";
                    user_list_str = user_list_str + "\"user_name\":\"" + HttpUtility.UrlEncode(user_name) + "\",";

                    user_list_str = user_list_str + "\"chat_username\":\"" + username + "\",";
                    user_list_str = user_list_str + "\"chat_name\":\"" + HttpUtility.UrlEncode(name) + "\",";
                    user_list_str = user_list_str + "\"chat_userdept\":\"" + HttpUtility.UrlEncode(userdept) + "\"},";
                }
            }
        }

        // The loop never starts the string with a comma, so in practice only the trailing trim
        // below takes effect: "{a},{b}," becomes "{a},{b}".
        if ((user_list_str + "") != "" && Left(user_list_str, 1) == ",")
        {
            user_list_str = Right(user_list_str, user_list_str.Length - 1);
        }

        if ((user_list_str + "") != "" && Right(user_list_str, 1) == ",")
        {
            user_list_str = Left(user_list_str, user_list_str.Length - 1);
        }



        if ((user_list_str + "") != "")
        {
            str = user_list_str;
        }


        return str;
    }



    /// <summary>
    /// Returns "" for an empty input; otherwise Substring throws when length exceeds the string
    /// length. The callers here only pass 1 or Length minus 1 on a non-empty string.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length == 0)
            return result;
        else
            result = param.Substring(0, length);
        return result;

    }

    /// <summary>
    /// Takes the last length characters. It has the same empty-string shortcut and the same length
    /// limit as Left.
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length == 0)
            return result;
        else
            result = param.Substring(param.Length - length, length);
        return result;
    }


    private void get_user_info(string username)
    {
        // Only the first matching row is read. If there is no match, the page fields keep their
        // initial values, so user_name stays "".
        string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username + "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn Up = new DbConnNameSpace.DbConn();
        DataSet ds = Up.GetDataSet(sql, "menuTable");
        DataTable menu = ds.Tables["menuTable"];
        if (menu != null && menu.Rows.Count > 0)
        {
            user_name = menu.Rows[0]["name"].ToString();//用户姓名
            user_dept = menu.Rows[0]["userdept"].ToString();//所属部门
            user_position_all_code = menu.Rows[0]["position_all_code"].ToString();//岗位编码
            user_assist_position_all_code = menu.Rows[0]["assist_position_all_code"].ToString();//兼职岗位编码
            // An empty assist code is replaced with the same default the field starts with, so it
            // is never left empty.
            if ((user_assist_position_all_code + "") == "")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }

    }


    private void get_chat_user_info(string chat_username)
    {
        string sql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + (chat_username + "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn Up = new DbConnNameSpace.DbConn();
        DataSet ds = Up.GetDataSet(sql, "menuTable");
        DataTable menu = ds.Tables["menuTable"];
        if (menu != null && menu.Rows.Count > 0)
        {
            chat_user_name = menu.Rows[0]["name"].ToString();//聊天对象姓名
            chat_user_dept = menu.Rows[0]["userdept"].ToString();//聊天对象部门
            chat_user_position = menu.Rows[0]["post_name"].ToString();//聊天对象岗位
        }


    }

}
