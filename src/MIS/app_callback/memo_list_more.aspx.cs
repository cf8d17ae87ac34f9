/*
 * Answers a mobile callback with a further page of a user's memo rows from new_memo, formatted as
 * a JSON-style array. Page_Load rejects requests missing any of four query values, then checks the
 * user, phone serial and page serial through CheckAppPagesn. Only when that returns 1 does it call
 * get_memo_list with the lowest id the caller already has. get_memo_list reads up to ten older
 * rows and joins them into objects by string concatenation. Left and Right trim the stray comma.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using CheckAppPagesnNamespace;
using DbConnNameSpace;

public partial class MIS_app_callback_memo_list_more : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string nowusername = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string minid = Request["min_id"];

        // Appending "CS" and comparing with "CS" is true for both a null and an empty value, so a
        // missing or blank parameter gets "info_error".
        if (nowusername + "CS" == "CS"
        || phone_sn + "CS" == "CS"
        || page_sn + "CS" == "CS"
        || minid + "CS" == "CS"
        )
        {
            Response.Write("info_error");

            return;
        }

        CheckAppPagesn ckpg = new CheckAppPagesn();
        int result = ckpg.check_pagesn(nowusername, phone_sn, page_sn);

        // Any result other than 1 is answered with "check_error".
        if (result == 1)
        {
            string memo_info = get_memo_list(nowusername, minid);

            // When get_memo_list returns an empty string, the response is "[]".
            Response.Write("[" + memo_info + "]");

            return;
        }
        else
        {
            Response.Write("check_error");

            return;
        }
    }

    /// <summary>
    /// 获取待办信息
    /// </summary>
    private string get_memo_list(string nowusername, string minid)
    {
        String retstr = "";

        long minid_value;
        // A non-numeric min_id returns an empty string before any database call, so the caller
        // writes "[]".
        if (!long.TryParse(minid, out minid_value))
        {
            return retstr;
        }
        // Doubling single quotes keeps the username inside its SQL string literal. The id is
        // written from the parsed long, not the raw text.
        string safe_username = (nowusername ?? "").Replace("'", "''");

        DbConn cnn = new DbConn();

        // Picks rows below min_id, newest first, at most 10. For example, min_id 50 yields ids 49
        // downward, and sending the smallest returned id as the next min_id continues the list.
        string str = "SELECT top 10 id, memo_sort,memo_type, title, input_time,wait_deal " +
            "FROM new_memo where id<" + minid_value.ToString() + " and username='" + safe_username + "' and wait_deal='0' order by id desc ";
        string memoinfostr = "";

        DataSet ds = cnn.GetDataSet(str, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id = "";
            string title = "";
            string input_time = "";
            string memo_type = "";
            string memo_sort = "";
            string wait_deal = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                memoinfostr = memoinfostr + "{\"sort\":\"memo_info\",";
                memoinfostr = memoinfostr + "\"sub_sort\":\"memo_list\",";

                id = dt.Rows[i]["id"].ToString();
                memoinfostr = memoinfostr + "\"id\":\"" + id + "\",";

                // title and memo_sort are URL-encoded so quotes or commas in them cannot break the
                // hand-built JSON. id, memo_type and wait_deal are written as stored.
                title = System.Web.HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                memoinfostr = memoinfostr + "\"title\":\"" + title + "\",";

                string date_temp = dt.Rows[i]["input_time"].ToString();
                // A blank input_time becomes 2010-01-01. Otherwise only the yyyy-MM-dd date part
                // is kept.
                if (date_temp + "CS" != "CS")
                {
                    input_time = Convert.ToDateTime(date_temp).ToString("yyyy-MM-dd");
                }
                else
                {
                    input_time = "2010-01-01";
                }
                memoinfostr = memoinfostr + "\"input_time\":\"" + input_time + "\",";

                memo_sort = System.Web.HttpUtility.UrlEncode(dt.Rows[i]["memo_sort"].ToString());
                memoinfostr = memoinfostr + "\"memo_sort\":\"" + memo_sort + "\",";

                memo_type = dt.Rows[i]["memo_type"].ToString();
                memoinfostr = memoinfostr + "\"memo_type\":\"" + memo_type + "\",";

                wait_deal = dt.Rows[i]["wait_deal"].ToString();
                memoinfostr = memoinfostr + "\"wait_deal\":\"" + wait_deal + "\"},";
            }
        }

        if (memoinfostr + "CS" != "CS" && Left(memoinfostr, 1) == ",")
        {
            memoinfostr = Right(memoinfostr, (memoinfostr.Length - 1));
        }
        // Every object is written with a trailing comma, so the last one is removed here before
        // the list is returned.
        if (memoinfostr + "CS" != "CS" && Right(memoinfostr, 1) == ",")
        {
            memoinfostr = Left(memoinfostr, (memoinfostr.Length - 1));
        }
        if (memoinfostr + "CS" != "CS")
        {
            retstr = memoinfostr;
        }

        return retstr;
    }

    /// <summary>
    /// Left and Right need length between 0 and the string's length. Here they run only after the
    /// string is checked to be non-empty.
    /// </summary>
    private string Left(string param, int length)
    {
        return param.Substring(0, length);
    }

    private string Right(string param, int length)
    {
        return param.Substring(param.Length - length, length);
    }
}
