/*
 * Handles an app callback that adds a chat user to the requesting user's favorites list and writes
 * the outcome as plain text. Page_Load reads the request parameters and answers "info_error" when
 * any required one is null or empty. It then passes username, phone_sn and page_sn to check_pagesn
 * and answers "check_error" unless that returns 1. Only after both checks does add_favorites run:
 * get_add_favorites_stat reads the user's existing Onlineuser_Favorites rows to decide whether to
 * insert, and the result goes back as a small JSON string with a send_sucess code. The remaining
 * helpers load profile fields from userinf_view into the page's protected fields, using
 * SqlQuote-escaped queries.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_chat_add_favorites : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Default used when no assist position code is found; get_user_info restores it when the
    /// column is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected string send_msg_content = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        chat_username = Request["chat_username"];

        //特殊字符，例如“+”等字符，这里是url encode之后的。解码使用下列范例代码：
        if (send_msg_content + "CS" != "CS")
        {
            send_msg_content = send_msg_content.Replace("_||_", "%");
            send_msg_content = System.Web.HttpUtility.UrlDecode(send_msg_content, System.Text.Encoding.UTF8);
        }


        int is_error = 0;
        // Appending "CS" makes null and empty compare alike: null + "CS" and "" + "CS" both give
        // "CS", so any missing parameter trips this check.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || chat_username + "CS" == "CS")
        {
            Response.Write("info_error");
            // The later if blocks test is_error, not Response.End, to decide whether they run.
            is_error = 1;
            Response.End();
        }
        if (is_error == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn capn = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return of exactly 1 counts as a passed check; any other value ends with
            // "check_error".
            int pagesn_checked = capn.check_pagesn(username, phone_sn, page_sn);

            if (pagesn_checked != 1)
            {
                Response.Write("check_error");
                is_error = 1;
                Response.End();
            }
        }

        if (is_error == 0)
        {
            string add_favorites_c = add_favorites();
            Response.Write(add_favorites_c);
        }
    }

    private string add_favorites()
    {
        string del_favorites_c = "";

        string add_del_favorites_json = "{\"send_sucess\":\"1\"}";

        if (chat_username + "CS" == "CS")
        {
            add_del_favorites_json = "{\"send_sucess\":\"1\"}";
        }
        if (chat_username + "CS" != "CS")
        {
            DbConnNameSpace.DbConn objdb = new DbConnNameSpace.DbConn();

            int q_stat = 0;
            // A result of 0 leads to the insert. A result of 2 (more than 50 favorites) or 3
            // (already a favorite) is sent back unchanged as the send_sucess value, for example
            // {"send_sucess":"3"}.
            q_stat = get_add_favorites_stat();
            if (q_stat == 0)
            { 
                // Both names pass through SqlQuote, so a value such as o'neil is written into the
                // statement as o''neil inside the quoted literal.
                string strSql = "Insert Into Onlineuser_Favorites (myname,username) Values( '" + SqlQuote(user_username) + "','" + SqlQuote(chat_username) + "');";
                int intResult = objdb.ExecSQL(strSql);
                // A non-zero result means the insert failed.
                if (intResult != 0)
                {
                    //添加失败
                    add_del_favorites_json = "{\"send_sucess\":\"0\"}";
                }
                else
                {
                    add_del_favorites_json = "{\"send_sucess\":\"1\"}";
                }
            }
            else
            {
                add_del_favorites_json = "{\"send_sucess\":\"" + q_stat + "\"}";
            }

        }

        if (add_del_favorites_json + "CS" != "CS")
        {
            del_favorites_c = add_del_favorites_json;
        }
        return del_favorites_c;
    }

    //查询是否已经添加了收藏
    private int get_add_favorites_stat()
    {
        int q_stat=0;

        int rowscount = 0;
        // Reads every favorite of the requesting user, so the same result set serves both the size
        // limit and the duplicate check.
        string strSql = "select username from Onlineuser_Favorites where myname='" + SqlQuote(user_username) + "'";
        DbConnNameSpace.DbConn objdb = new DbConnNameSpace.DbConn();
        DataSet booksds = objdb.GetDataSet(strSql, "menuTable");
        DataTable booksdt = booksds.Tables["menuTable"];
        if (booksdt != null && booksdt.Rows.Count > 0)
        {
            rowscount = booksdt.Rows.Count;
            // The count is checked before the duplicate scan. With 51 rows the result is 2 even if
            // chat_username is already listed; with exactly 50 rows the scan still runs.
            if (rowscount > 50)
            {
                q_stat = 2;  //大于 50 人，不让添加，避免数据过多
            }
            else
            {
                for (int i = 0; i < booksdt.Rows.Count; i++)
                {
                    string q_username = booksdt.Rows[i]["username"].ToString();

                    // The loop does not stop at a match: any equal row leaves 3, and no match
                    // leaves 0. String == compares ordinally, so case differences count as
                    // different users.
                    if (q_username + "CS" == chat_username + "CS")
                    {
                        q_stat = 3;
                    }
                    
                }

            }

        }
       
        return q_stat;
    }

    private static string SqlQuote(string value)
    {
        // Null becomes "", and each single quote is doubled as SQL string literals require.
        return value == null ? "" : value.Replace("'", "''");
    }

    //截取字符串左边 length 个长度。
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // An empty param returns "" without calling Substring. A length greater than
            // param.Length makes Substring throw ArgumentOutOfRangeException.
            result = param.Substring(0, length);
        }
        return result;
    }
    //截取字符串右边 length 个长度。
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters: Right("abcdef", 2) gives "ef".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    //获取用户信息
    private void get_user_info(string username)
    {
        string strSql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlQuote(username) + "'";
        DbConnNameSpace.DbConn objdb = new DbConnNameSpace.DbConn();
        DataSet booksds = objdb.GetDataSet(strSql, "menuTable");
        DataTable booksdt = booksds.Tables["menuTable"];
        if (booksdt != null && booksdt.Rows.Count > 0)
        {
            // Only the first row is read if several rows match the username.
            user_name = booksdt.Rows[0]["name"].ToString();
            user_dept = booksdt.Rows[0]["userdept"].ToString();
            user_position_all_code = booksdt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = booksdt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code is replaced by the same default the field starts with.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }


        }

    }
    //获取用户信息
    private void get_chat_user_info(string chat_username)
    {
        string strSql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='"+SqlQuote(chat_username)+"'";
        DbConnNameSpace.DbConn objdb = new DbConnNameSpace.DbConn();
        DataSet booksds = objdb.GetDataSet(strSql, "menuTable");
        DataTable booksdt = booksds.Tables["menuTable"];
        if (booksdt != null && booksdt.Rows.Count > 0)
        {
            // This reads post_name into chat_user_position and leaves the position code columns it
            // also selects unused.
            chat_user_name = booksdt.Rows[0]["name"].ToString();
            chat_user_dept = booksdt.Rows[0]["userdept"].ToString();
            chat_user_position = booksdt.Rows[0]["post_name"].ToString();

        }

    }
}
