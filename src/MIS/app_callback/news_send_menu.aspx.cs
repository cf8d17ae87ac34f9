/*
 * Serves an app callback that replaces a user's stored menu entries and echoes them back as JSON
 * array text. Page_Load requires five request values and checks the user, phone and page serials
 * through check_pagesn before doing any work. save_msg then deletes the user's app_menu_flag rows,
 * inserts one row per comma-separated sort value paired with its last-update time, and reads the
 * rows back ordered by time. The response body is "info_error", "check_error", "paixu_err" or the
 * JSON text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

public partial class MIS_app_callback_news_send_menu : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string all_file_sub_sort = "";
    protected string all_file_sub_sort_last_time = "";
    protected int save_meeting = 1;

    /// <summary>
    /// 页面加载事件
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Appending "CS" and comparing with "CS" is true for both null and empty, so each missing
        // parameter yields "info_error".
        user_username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        all_file_sub_sort = Request["all_file_sub_sort"];
        all_file_sub_sort_last_time = Request["all_file_sub_sort_last_time"];
        int exist = 0;
        if (user_username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS"
            || all_file_sub_sort + "CS" == "CS" || all_file_sub_sort_last_time + "CS" == "CS")
        {
            Response.Write("info_error");
            // exist is set before Response.End, so the later blocks are skipped by the flag alone,
            // whether or not End stops the request.
            exist = 1;
            Response.End();
        }

        if (exist == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn publicDB = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return of exactly 1 lets the save run; any other value answers "check_error".
            int err = publicDB.check_pagesn(user_username, phone_sn, page_sn);
            if (err != 1)
            {
                Response.Write("check_error");
                exist = 1;
            }
        }

        if (exist == 0)
        {
            string res = save_msg();
            Response.Write(res);
        }

    }

    /// <summary>
    /// 保存消息
    /// </summary>
    private string save_msg()
    {
        string result = "";
        string menustr = "";
        if (all_file_sub_sort + "CS" == "CS" || all_file_sub_sort_last_time + "CS" == "CS")
        {
            menustr = "paixu_err";
        }
        if (all_file_sub_sort + "CS" != "CS" && all_file_sub_sort_last_time + "CS" != "CS")
        {
            DbConnNameSpace.DbConn publicDB = new DbConnNameSpace.DbConn();
            int allsavenum = 0;
            // The two lists are matched by position, so "a,b" with "t1,t2" pairs a with t1 and b
            // with t2.
            string[] all_file_sub_sort_array = all_file_sub_sort.Split(',');
            string[] all_file_sub_sort_last_time_array = all_file_sub_sort_last_time.Split(',');
            // This check keeps the time index in range inside the loop; extra times beyond the
            // sort count are ignored.
            if (all_file_sub_sort_last_time_array.Length < all_file_sub_sort_array.Length)
            {
                return "paixu_err";
            }
            string strSqlDelete = "delete from app_menu_flag where username='" + SqlText(user_username) + "';";
            int savenumDelete = publicDB.ExecSQL(strSqlDelete);
            string addSql = "";
            for (int i = 0; i < all_file_sub_sort_array.Length; i++)
            {
                // All inserts are joined into one batch and sent in a single ExecSQL call after
                // the delete.
                string sqladd = "insert into app_menu_flag (menu_sub_sort,username,last_update_time) values ('" + SqlText(all_file_sub_sort_array[i]) + "','" + SqlText(user_username) + "','" + SqlText(all_file_sub_sort_last_time_array[i]) + "');";
                addSql += sqladd;
            }
            int savenum = publicDB.ExecSQL(addSql);
            allsavenum = savenum + savenumDelete;
            // The rows are read back only when the delete and insert results add up to zero; any
            // other total answers "paixu_err".
            if (allsavenum == 0)
            {
                string sql = "SELECT menu_sub_sort,last_update_time FROM app_menu_flag where username='" + SqlText(user_username) + "' order by last_update_time asc";
                DataSet ds = publicDB.GetDataSet(sql, "menuTable");
                DataTable menuTable = ds.Tables["menuTable"];
                if (menuTable != null && menuTable.Rows.Count > 0)
                {
                    for (int i = 0; i < menuTable.Rows.Count; i++)
                    {
                        string menu_sub_sort = menuTable.Rows[i]["menu_sub_sort"].ToString();
                        string last_update_time = menuTable.Rows[i]["last_update_time"].ToString();
                        
                        // Each row adds an object followed by a comma, giving text such as
                        // {"menu_sub_sort":"a","last_update_time":"t1"}, with one trailing comma.
                        menustr = menustr + "{\"menu_sub_sort\":\"" + menu_sub_sort + "\",";
                        menustr = menustr + "\"last_update_time\":\"" + last_update_time + "\"},";
                    }
                }
            }
            else
            {
                menustr = "paixu_err";
            }
        }
        // Removes one leading and one trailing comma, so "{..},{..}," becomes "{..},{..}" before
        // it is wrapped.
        if (menustr + "CS" != "CS" && Left(menustr, 1) == ",")
        {
            menustr = Right(menustr, menustr.Length - 1);
        }
        if (menustr + "CS" != "CS" && Right(menustr, 1) == ",")
        {
            menustr = Left(menustr, menustr.Length - 1);
        }
        if (menustr != "paixu_err")
        {
            // With no rows read back, menustr is still empty here and the result is "[]".
            menustr = "[" + menustr + "]";
        }
        
        if (menustr + "CS" != "CS")
        {
            result = menustr;
        }
        return result;
    }

    /// <summary>
    /// SQL 字符串转义
    /// </summary>
    private static string SqlText(string value)
    {
        // Doubles single quotes so that values stay inside the quoted SQL literals; null becomes
        // an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// 截取指定长度字符串
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";//最终截取的结果字符串
        if (param.Length > 0)
        {
            // Throws if length is greater than the string; callers pass 1 or the length minus 1 on
            // a non-empty string.
            result = param.Substring(0, length);
        }
        return result;

    }
    /// <summary>
    /// 右截取指定长度字符串
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";//最终截取的结果字符串
        if (param.Length > 0)
        {
            // Takes the last length characters, for example Right("ab,", 1) gives ",".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
