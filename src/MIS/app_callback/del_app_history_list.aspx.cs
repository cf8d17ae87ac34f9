/*
 * Serves an app callback that returns a user's rows from the file_edit_log table as a JSON array
 * and then deletes exactly those rows. Page_Load turns away requests that lack username, phone_sn
 * or page_sn, then asks CheckAppPagesn to check them, and only a result of 1 reaches
 * get_edit_list. get_edit_list reads the rows, optionally narrowed by sub_sort, and builds the
 * JSON object text together with a comma-separated list of row ids. It then hands that id list to
 * del_old_info, so a second call with the same filter does not return the same rows. Left and
 * Right are substring helpers used to trim the commas.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_del_app_history_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // FilterWord is applied to the three identity fields only, while sub_sort is left as sent
        // and only has its quotes doubled when the query is built.
        String username = Common.FilterWord(Request["username"] ?? "");
        String phone_sn = Common.FilterWord(Request["phone_sn"] ?? "");
        String page_sn = Common.FilterWord(Request["page_sn"] ?? "");
        String sub_sort = Request["sub_sort"] ?? "";

        // Appending "CS" and comparing with "CS" is true only for an empty string, and the ?? ""
        // above turns a missing parameter into an empty one, so any absent or empty field gives
        // info_error.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_result = CheckAppPagesn.check_pagesn(username, phone_sn, page_sn);
        // Any result other than 1 gives check_error, and then nothing is read or deleted.
        if (check_result == 1)
        {
            String edit_list = get_edit_list(username, sub_sort);

            // get_edit_list returns comma-joined objects without brackets, so wrapping them here
            // forms the array, and with no rows the response is "[]".
            Response.Write("[" + edit_list + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
            return;
        }
    }

    private String get_edit_list(String username, String sub_sort)
    {
        String json_return = "";
        DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();

        String sqlstr = "";

        // An empty sub_sort selects all of the user's rows, and otherwise only rows whose
        // file_sub_sort matches.
        if (sub_sort + "CS" == "CS")
        {
            sqlstr = "select id,file_sort,file_sub_sort,file_id,action_type,action_sub_type,action_sub_type_2,file_info_0,file_info_1,file_info_2,file_info_3,file_info_4,file_info_5,file_info_6,file_info_7,file_info_8,file_info_9 from file_edit_log where username='" + username + "'";
        }
        else
        {
            // Doubling single quotes keeps a quote in sub_sort inside the SQL string literal.
            sqlstr = "select id,file_sort,file_sub_sort,file_id,action_type,action_sub_type,action_sub_type_2,file_info_0,file_info_1,file_info_2,file_info_3,file_info_4,file_info_5,file_info_6,file_info_7,file_info_8,file_info_9 from file_edit_log where username='" + username + "' and file_sub_sort='" + sub_sort.Replace("'", "''") + "'";
        }

        DataSet DataSet = DbConn.GetDataSet(sqlstr, "edit_listTable");
        DataTable table = DataSet.Tables["edit_listTable"];

        String all_info = "";
        String del_idstr = "";

        // A null table or zero rows leaves all_info and del_idstr empty, so "" is returned and no
        // delete runs.
        if (table != null && table.Rows.Count > 0)
        {
            //遍历
            String file_id = "";
            String file_sub_sort = "";
            String action_sub_type = "";
            String action_sub_type_2 = "";
            String file_info_0 = "";
            String file_info_1 = "";
            String file_info_2 = "";
            String file_info_3 = "";
            String file_info_4 = "";
            String file_info_5 = "";
            String file_info_6 = "";
            String file_info_7 = "";
            String file_info_8 = "";
            String file_info_9 = "";
            String action_type = "";
            for (int i = 0; i < table.Rows.Count; i++)
            {
                string tmp_id = table.Rows[i]["id"].ToString();
                file_id = table.Rows[i]["file_id"].ToString();
                all_info = all_info + "{\"file_id\":\"" + file_id + "\",";

                file_sub_sort = table.Rows[i]["file_sub_sort"].ToString();
                all_info = all_info + "\"file_sub_sort\":\"" + file_sub_sort + "\",";

                action_sub_type = table.Rows[i]["action_sub_type"].ToString();
                all_info = all_info + "\"action_sub_type\":\"" + action_sub_type + "\",";

                action_sub_type_2 = table.Rows[i]["action_sub_type_2"].ToString();
                all_info = all_info + "\"action_sub_type_2\":\"" + action_sub_type_2 + "\",";

                // The file_info values are URL-encoded, so quotes, spaces and similar characters
                // cannot end the JSON string early, and the client has to URL-decode them; the
                // other fields are inserted as stored.
                file_info_0 = HttpUtility.UrlEncode(table.Rows[i]["file_info_0"].ToString());
                all_info = all_info + "\"file_info_0\":\"" + file_info_0 + "\",";

                file_info_1 = HttpUtility.UrlEncode(table.Rows[i]["file_info_1"].ToString());
                all_info = all_info + "\"file_info_1\":\"" + file_info_1 + "\",";

                file_info_2 = HttpUtility.UrlEncode(table.Rows[i]["file_info_2"].ToString());
                all_info = all_info + "\"file_info_2\":\"" + file_info_2 + "\",";

                file_info_3 = HttpUtility.UrlEncode(table.Rows[i]["file_info_3"].ToString());
                all_info = all_info + "\"file_info_3\":\"" + file_info_3 + "\",";

                file_info_4 = HttpUtility.UrlEncode(table.Rows[i]["file_info_4"].ToString());
                all_info = all_info + "\"file_info_4\":\"" + file_info_4 + "\",";

                file_info_5 = HttpUtility.UrlEncode(table.Rows[i]["file_info_5"].ToString());
                all_info = all_info + "\"file_info_5\":\"" + file_info_5 + "\",";

                file_info_6 = HttpUtility.UrlEncode(table.Rows[i]["file_info_6"].ToString());
                all_info = all_info + "\"file_info_6\":\"" + file_info_6 + "\",";

                file_info_7 = HttpUtility.UrlEncode(table.Rows[i]["file_info_7"].ToString());
                all_info = all_info + "\"file_info_7\":\"" + file_info_7 + "\",";

                file_info_8 = HttpUtility.UrlEncode(table.Rows[i]["file_info_8"].ToString());
                all_info = all_info + "\"file_info_8\":\"" + file_info_8 + "\",";

                file_info_9 = HttpUtility.UrlEncode(table.Rows[i]["file_info_9"].ToString());
                all_info = all_info + "\"file_info_9\":\"" + file_info_9 + "\",";

                action_type = table.Rows[i]["action_type"].ToString();
                all_info = all_info + "\"action_type\":\"" + action_type + "\"},";

                // Each id is prefixed with a comma, so rows with ids 5 and 9 give ",5,9".
                del_idstr = del_idstr + "," + tmp_id;
            }
        }

        if (all_info + "CS" != "CS" && Left(all_info, 1) == ",")
        {
            all_info = Right(all_info, all_info.Length - 1);
        }

        // Two rows build "{...},{...}," and dropping the last character leaves "{...},{...}".
        if (all_info + "CS" != "CS" && Right(all_info, 1) == ",")
        {
            all_info = Left(all_info, all_info.Length - 1);
        }

        if (all_info + "CS" != "CS")
        {
            json_return = all_info;
        }

        // The leading comma is removed here, so ",5,9" becomes "5,9".
        if (del_idstr + "CS" != "CS" && Left(del_idstr, 1) == ",")
        {
            del_idstr = Right(del_idstr, del_idstr.Length - 1);
        }

        if (del_idstr + "CS" != "CS" && Right(del_idstr, 1) == ",")
        {
            del_idstr = Left(del_idstr, del_idstr.Length - 1);
        }
        if (del_idstr + "CS" != "CS")
        {
            // The delete runs only after the JSON text is complete, so the response holds the rows
            // as they were before deletion.
            del_old_info(del_idstr);
        }

       

        return json_return;
    }

    private void del_old_info(String del_id)
    {
        String sqlstr = "";

        //按分割成数组
        String idstr = del_id;
        // "5,9" splits into "5" and "9".
        string[] idarray = idstr.Split(',');
        for (int i = 0; i < idarray.Length; i++)
        {
            // Each id gets its own delete statement, and the statements are joined with semicolons
            // into one batch, e.g. "delete ... id='5';delete ... id='9';", which is sent in a
            // single ExecSQL call.
            String sqlstr_tmp = "delete from file_edit_log where id='" + idarray[i] + "';";
            sqlstr += sqlstr_tmp;
        }

        if (sqlstr + "CS" != "CS")
        {
            DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
            DbConn.ExecSQL(sqlstr);
        }
    }

    private String Left(String param, int length)
    {
        // Substring throws ArgumentOutOfRangeException when length exceeds the string length,
        // which is why callers first check that the string is non-empty.
        return param.Substring(0, length);
    }
    public String Right(String param, int length)
    {
        // Takes the last length characters, e.g. Right(",5,9", 3) gives "5,9".
        return param.Substring(param.Length - length, length);
    }
}
