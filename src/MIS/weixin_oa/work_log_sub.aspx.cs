/*
 * Renders one user's completed-work thumbnails for a given day as inline HTML image tags,
 * alongside helpers for week numbering and SQL quoting. sqlvalue escapes every value that
 * displaysmallworkrec splices into its query, and the query's result table is kept in the dtw
 * field.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Linq;


public partial class MIS_weixin_oa_work_log_sub : System.Web.UI.Page
{
    public DataSet dsf=new DataSet();
    public string username="";//记录用户名

    public static int GetWeekOfYear(DateTime dt)
    {
        System.Globalization.GregorianCalendar gc = new System.Globalization.GregorianCalendar();
        // With the FirstDay rule and Sunday start, week 1 is the week containing January 1, so
        // January 1 is always week 1 even when it falls on a Saturday.
        return gc.GetWeekOfYear(dt, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
    }

    public static string sqlvalue(string value)
    {
        // Doubling single quotes keeps the value inside a SQL string literal; null becomes an
        // empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    public string input_button_name = "";

    public string day_7 = "";
    public string day_1 = "";
    public string day_2 = "";
    public string day_3 = "";
    public string day_4 = "";
    public string day_5 = "";
    public string day_6 = "";
    public DataTable dtw;
    public DataTable dt_out;
    public DataTable dt_shr;
    public DataTable dt_dgn;
    public DataTable dt_fl;
    public DataTable dt_getname;
    public DataTable dt_flary;
    public String myweek = "";
    public String myyear = "";

    public string thisweek = "";
    public string thisyear = "";
    public string myweek_day_7 = "";
    public string myweek_day_1 = "";
    public string myweek_day_2 = "";
    public string myweek_day_3 = "";
    public string myweek_day_4 = "";
    public string myweek_day_5 = "";
    public string myweek_day_6 = "";
    public string myweek_day_7_day = "";
    public string myweek_day_1_day = "";
    public string myweek_day_2_day = "";
    public string myweek_day_3_day = "";
    public string myweek_day_4_day = "";
    public string myweek_day_5_day = "";
    public string myweek_day_6_day = "";

    public string displaysmallworkrec(String myweek_day, string username)
    {
        string smallwork = "";
        // The LIKE pattern has no wildcards of its own, so only rows released at midnight on that
        // day match, and myweek_day must use the stored date format.
        string strsql = "select distinct(T_id),skillsname as T_ProductName,size,folder,small_img from doneworkrec1 where  release_time like '" + sqlvalue(myweek_day) + " 00:00:00' and release_man ='" + sqlvalue(username) + "'";
        // dtw is shared page state, replaced on every call.
        dtw = connf.GetDataSet(strsql, "dtw").Tables["dtw"];

        if (dtw != null && dtw.Rows.Count > 0)
        {

            foreach (DataRow drv in dtw.Rows)
            {
                string imgsrc = HttpUtility.HtmlEncode(drv["folder"].ToString() + drv["small_img"].ToString());
                string productname = HttpUtility.HtmlEncode(drv["T_ProductName"].ToString());
                // Each row adds one 15px icon with the product name as tooltip; onerror swaps in a
                // default image if the thumbnail fails to load.
                smallwork = smallwork + @"<img onerror=""this.src='config/default.png'"" src='" + imgsrc + "' width='15px' height='15px' alt='" + productname + "' title='" + productname + "' border='0px'>";
            }

        }

        // Returns an empty string when no rows match.
        return smallwork;
    }
}
