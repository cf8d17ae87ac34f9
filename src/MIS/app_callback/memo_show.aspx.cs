/*
 * Answers a mobile-app callback by returning one memo record as JSON array text. Page_Load
 * requires four request values and passes username, phone_sn and page_sn to a page-serial check.
 * Only when that check returns 1 does it call get_memo_show with username and memo_id.
 * get_memo_show reads the matching new_memo row, unescapes HTML entities, normalises font sizes
 * and builds one JSON object, which Page_Load wraps in square brackets; in every other case a
 * plain error word is written.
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

public class MIS_app_callback_memo_show : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string memo_id = Request["memo_id"];
        // Appending "CS" and comparing with "CS" is true when the value is null or empty, so any
        // missing or blank parameter ends the request with info_error.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || memo_id + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }
        CheckAppPagesnNamespace.CheckAppPagesn checkobj = new CheckAppPagesnNamespace.CheckAppPagesn();
        int adlowid = checkobj.check_pagesn(username, phone_sn, page_sn);
        if (adlowid == 1)
        {
            string returnvalue=get_memo_show(username, memo_id);
            // When no row matches, returnvalue is empty and the response is "[]".
            Response.Write("[" + returnvalue + "]");
        }
        else
            Response.Write("check_error");
    }
    private string get_memo_show(string nowusername, string memo_id)
    {
        string returnvalue = "";
        DbConnNameSpace.DbConn dbobj = new DbConnNameSpace.DbConn();
        string sqlin = "";
        // Single quotes are doubled so each value stays inside its quoted SQL literal.
        string safeusername = nowusername.Replace("'", "''");
        string safememoid = memo_id.Replace("'", "''");
        sqlin = "select * from new_memo where username='" + safeusername + "' and id='" + safememoid + "'";
        string json = "";
        System.Data.DataSet ds = dbobj.GetDataSet(sqlin, "menuTable");
        System.Data.DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string mytitle = dt.Rows[0]["title"].ToString();
            // &amp; is unescaped last, so stored "&amp;quot;" becomes the text "&quot;" rather
            // than a double quote.
            mytitle = mytitle.Replace("&quot;", "\"");
            mytitle = mytitle.Replace("&amp;", "&");
            string mydotime = "";
            string dotime = dt.Rows[0]["do_time"].ToString();
            // An empty date column falls back to the fixed string 2010-01-01, which is date-only,
            // unlike the formatted value.
            if (dotime + "CS" != "CS")
            {
                System.DateTime time1 = Convert.ToDateTime(dotime);
                mydotime = time1.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                mydotime = "2010-01-01";
            }
            string myinputtime = "";
            string inputtime = dt.Rows[0]["input_time"].ToString();
            if (inputtime + "CS" != "CS")
            {
                myinputtime = Convert.ToDateTime(inputtime).ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                myinputtime = "2010-01-01";
            }
            string mycontent = dt.Rows[0]["content"].ToString();
            mycontent = mycontent.Replace("&lt;", "<");
            mycontent = mycontent.Replace("&gt;", ">");
            mycontent = mycontent.Replace("&quot;", "\"");
            mycontent = mycontent.Replace("&amp;", "&");

            //字体替换
            System.Text.RegularExpressions.Regex rexfontsize = new System.Text.RegularExpressions.Regex("(?<=font-size:).*?(?=\")", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The lazy match runs from after "font-size:" to the next double quote, so
            // style="font-size:14px;color:red" becomes style="font-size:1em", and the rest of that
            // attribute is dropped too.
            mycontent = rexfontsize.Replace(mycontent, "1em");

            System.Text.RegularExpressions.Regex rexfontsize2 = new System.Text.RegularExpressions.Regex("(?<=FONT-SIZE:).*?(?=\")", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            mycontent = rexfontsize2.Replace(mycontent, "1em");


            // Title and content are URL-encoded so quotes and line breaks in them cannot break the
            // JSON string, while the times are written as they are.
            json = json + "{\"title\":\"" + System.Web.HttpUtility.UrlEncode(mytitle) + "\",";
            json = json + "\"input_time\":\"" + myinputtime + "\",";
            json = json + "\"do_time\":\"" + mydotime + "\",";
            json = json + "\"content\":\"" + System.Web.HttpUtility.UrlEncode(mycontent) + "\"},";

        }
        if (json + "CS" != "CS" && Left(json, 1) == ",")
        {
            json = Right(json, json.Length - 1);    //去掉首字符
        }

        // The trailing comma is removed, so "{...}," becomes "{...}".
        if (json + "CS" != "CS" && Right(json, 1) == ",")
        {
            json = Left(json, json.Length - 1);    //去掉尾字符
        }

        if (json + "CS" != "CS")
            returnvalue = json;

        return returnvalue;
    }


    /// <summary>
    /// Substring throws ArgumentOutOfRangeException if length exceeds the string length, so the
    /// callers check for a non-empty string first.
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
