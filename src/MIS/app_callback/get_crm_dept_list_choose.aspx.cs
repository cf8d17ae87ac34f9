/*
 * Serves an app callback that checks a user, phone and page token, then returns department rows as
 * a JSON array string. Page_Load answers "info_error" when a parameter is missing and
 * "check_error" when the page-sn check does not return 1. Only a check result of 1 reaches
 * get_dept. get_dept queries the dept table, builds one JSON object per row by hand, and trims the
 * trailing comma with the Left and Right helpers before Page_Load wraps the text in brackets.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_app_callback_get_crm_dept_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        //取得前端Request
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        // Appending "CS" turns both null and "" into "CS", so any absent or empty parameter fails
        // here.
        if ((username + "CS" == "CS") || (phone_sn + "CS" == "CS") || (page_sn + "CS" == "CS"))
        {
            Response.Write("info_error");
            return;
        }

        //檢查User是否為app合法使用者
        //每個頁面有各自的page_sn並存在db，user對應這page_sn來與db的page_sn來比對看是否合法
        CheckAppPagesnNamespace.CheckAppPagesn CheckPagesnCS = new CheckAppPagesnNamespace.CheckAppPagesn();

        int result01 = CheckPagesnCS.check_pagesn(username, phone_sn, page_sn);

        if (result01 == 1)
        {
            string response_str = "";

            //取得部門清單
            string tmp_str = get_dept();
            response_str = tmp_str;

            //回應Response給前端
            Response.Write("[" + response_str + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    /// <summary>
    /// 取得部門清單
    /// </summary>
    /// <returns></returns>
    private string get_dept()
    {
        string result = "";

        DbConnNameSpace.DbConn WorkFlow = new DbConnNameSpace.DbConn();

        string sql;
        sql = "SELECT id,dept_level,dept_all_code,dept_short_name FROM dept WHERE (dept.label < 6) ORDER BY dept_all_code ASC";

        string s = "";

        DataSet ds = WorkFlow.GetDataSet(sql, "menuTable");

        DataTable dt = ds.Tables["menuTable"];

        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string id, dept_level, dept_all_code, dept_short_name;

                id = dt.Rows[i]["id"].ToString();
                dept_level = dt.Rows[i]["dept_level"].ToString();
                dept_all_code = dt.Rows[i]["dept_all_code"].ToString();
                dept_short_name = dt.Rows[i]["dept_short_name"].ToString();


                s = s + "{\"id\":\"" + id + "\",";
                s = s + "\"dept_level\":\"" + dept_level + "\",";
                s = s + "\"dept_all_code\":\"" + dept_all_code + "\",";
                // Only the short name is URL-encoded, so the client must decode it (a space
                // arrives as "+"); the other fields are written as read.
                s = s + "\"dept_short_name\":\"" + HttpUtility.UrlEncode(dept_short_name) + "\"},";
            }
        }

        if ((s + "CS" != "CS") && (Left(s, 1) == ","))
        {
            s = Right(s, s.Length - 1);
        }

        // Each object ends with a comma, so two rows give "{…},{…}," and this drops the final
        // comma.
        if ((s + "CS" != "CS") && (Right(s, 1) == ","))
        {
            s = Left(s, s.Length - 1);
        }

        // With no rows, result stays "" and Page_Load writes "[]".
        if (s + "CS" != "CS")
        {
            result = s;
        }

        return result;
    }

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
    /// Returns the last length characters; an empty param gives "" without calling Substring.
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
