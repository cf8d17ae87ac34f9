/*
 * Returns one memo record as JSON to an app callback. Page_Load checks four request parameters and
 * asks CheckAppPagesn to verify the username, phone_sn and page_sn combination. Only when that
 * check returns 1 does it call get_memo_list and wrap the result in brackets. get_memo_list
 * queries new_memo for a row matching both the file id and the username, then builds a single JSON
 * object by hand. Left and Right are substring helpers used to trim the trailing comma from that
 * object.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_app_callback_memo_list_update_file_id : System.Web.UI.Page
{
protected void Page_Load(object sender, EventArgs e)
{
string  nowusername =Request["username"];
string phone_sn =Request["phone_sn"];
string page_sn =Request["page_sn"];
string file_id = Request["file_id"];

// Prefixing "" turns a missing (null) parameter into an empty string, so absent and blank values
// both produce info_error.
if ("" + nowusername == "" || "" + phone_sn == "" || "" + page_sn == "" || "" + file_id == "")
{
Response.Write("info_error");
return;
}
CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
int chk_result = CheckAppPagesn.check_pagesn(nowusername,phone_sn,page_sn);
// Any result other than 1 is treated as a failed check.
if (chk_result == 1)
{
    string strJson = get_memo_list(nowusername, file_id);
    // When no matching row exists, strJson is empty and the response is "[]".
    Response.Write("["+strJson+"]");
}
else
{
Response.Write("check_error");
}   

}

private string get_memo_list(string nowusername, string file_id)
{
    string result = "";
    DbConnNameSpace.DbConn con = new DbConnNameSpace.DbConn();
    PopedomSqlNamespace.PopedomSql PopedomSql = new PopedomSqlNamespace.PopedomSql();
    PopedomSql.GetPopedomSql(nowusername);
    UserPopedomNameSpace.UserPopedom UserPopedom = new UserPopedomNameSpace.UserPopedom();
    UserPopedom.AppGet_userpopedom(nowusername, "00.100163");
    string strJson = "";
    string sql = "";
    // Single quotes in file_id are doubled before it is spliced into the SQL text, while username
    // goes in as the @username parameter, so only the owner's memo matches.
    sql = "SELECT id, memo_sort,memo_type, title, input_time,wait_deal FROM new_memo where id='" + ("" + file_id).Replace("'", "''") + "' and username=@username";
    string memo_info = "";

    DataSet ds = con.GetDataSet(sql, "menuTable", new string[,] { { "username", nowusername } });
    DataTable dt = ds.Tables["menuTable"];
    // Only the first row is read.
    if (dt != null && dt.Rows.Count > 0)
     {
            string id = "";
            string title = "";
            string input_time = "";
            string memo_type = "";
            string memo_sort = "";
            string wait_deal = "";
        memo_info += "{\"sort\":\"memo_info\",";
        memo_info += "\"sub_sort\":\"memo_list\",";
        id = dt.Rows[0]["id"].ToString();
        memo_info = memo_info + "\"id\":\"" + id + "\",";
        // Title and memo_sort are URL-encoded, so quotes or other special characters in them do
        // not break the hand-built JSON.
        title = HttpUtility.UrlEncode(dt.Rows[0]["title"].ToString());
        memo_info = memo_info + "\"title\":\"" + title + "\",";
        string input_time_Temp = dt.Rows[0]["input_time"].ToString();
        // An empty input_time falls back to a fixed default date; otherwise it is formatted as
        // year-month-day.
        if (input_time_Temp + "" != "")
        {
            input_time = Convert.ToDateTime(input_time_Temp).ToString("yyyy-MM-dd");
        }
        else
        {
            input_time = "2010-01-01";
        }
        memo_info = memo_info + "\"input_time\":\"" + input_time + "\",";
        memo_sort = HttpUtility.UrlEncode(dt.Rows[0]["memo_sort"].ToString());
        memo_info = memo_info + "\"memo_sort\":\"" + memo_sort + "\",";
        memo_type = dt.Rows[0]["memo_type"].ToString();
        memo_info = memo_info + "\"memo_type\":\"" + memo_type + "\",";

        wait_deal = dt.Rows[0]["wait_deal"].ToString();
        memo_info = memo_info + "\"wait_deal\":\"" + wait_deal + "\"},";

    }
    if ("" + memo_info != "" && Left(memo_info, 1) == ",")
    {
        memo_info = Right(memo_info, memo_info.Length - 1);
    }

    // The object is built ending in "},", and this strips the comma; a 120-character string
    // becomes Left(s, 119).
    if ("" + memo_info != "" && Right(memo_info, 1) == ",")
    {
        memo_info = Left(memo_info, memo_info.Length - 1);
    }
    if ("" + memo_info != "")
    {
        strJson = memo_info;
    }

    return result = strJson;
}

/// <summary>
/// Both helpers use Substring, which throws if length is negative or exceeds the string's length.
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
