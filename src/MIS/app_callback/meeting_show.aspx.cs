/*
 * Serves one meeting record as JSON to an app client. Page_Load first requires four request
 * parameters and a page check from CheckAppPagesn before calling get_meeting_show. That method
 * builds a query whose row filter depends on the user's permission level, reads at most the first
 * row, and formats its fields. It then emits a single URL-encoded JSON object, which Page_Load
 * wraps in square brackets. The Left and Right helpers trim stray commas from the built string.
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


using System.Net.Mail;

public partial class MIS_app_callback_meeting_show : System.Web.UI.Page
{
    //新会议系统
    protected void Page_Load(object sender, EventArgs e)
    {
        string nowusername = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string meeting_id = Request["meeting_id"];//会议ID
        // Appending "CS" turns a null or empty parameter into exactly "CS", so this one comparison
        // catches both a missing and a blank value for each of the four inputs.
        if (nowusername + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || meeting_id + "CS" == "CS")
        {
            Response.Write("info_error"); return;
        }
        CheckAppPagesnNamespace.CheckAppPagesn createappPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int intcheckpagesn = createappPagesn.check_pagesn(nowusername, phone_sn, page_sn);
        // Only a result of 1 lets the request through; any other value from check_pagesn yields
        // "check_error".
        if (intcheckpagesn == 1)
        {
            string meetingshowlist = get_meeting_show(nowusername, meeting_id);
            // get_meeting_show returns an empty string when nothing matches, so the client then
            // receives "[]" rather than an error.
            Response.Write("[" + meetingshowlist + "]");
            return;
        }
        else
        {
            Response.Write("check_error"); return;
        }
    }
    /// <summary>
    /// Returns one JSON object as text, or an empty string when the id is not an integer or no row
    /// is visible to this user.
    /// </summary>
    private string get_meeting_show(string nowusername, string meeting_id)
    {
        string A = "";
        int intmeeting_id;
        // Parsing first means only a number is placed into the id filter of the query text below.
        if (!int.TryParse(meeting_id, out intmeeting_id))
        {
            return A;
        }
        // Doubling single quotes lets the name sit inside a quoted SQL literal. likeusername
        // additionally brackets [, % and _ so they match literally inside the LIKE pattern.
        string safeusername = nowusername.Replace("'", "''");
        string likeusername = safeusername.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();
        PopedomSqlNamespace.PopedomSql popedomsql = new PopedomSqlNamespace.PopedomSql();
        string strpopedomsql = popedomsql.GetPopedomSql(nowusername);//权限SQL

        UserPopedomNameSpace.UserPopedom UserPopedom1 = new UserPopedomNameSpace.UserPopedom();
        int intGetpopedom = UserPopedom1.AppGet_userpopedom(nowusername, "00.100183");
        string querystr = "";
        // A result below 1 from the permission lookup restricts the query. A row is then visible
        // through the permission SQL, a popedom of '0', authorship, or the user's name appearing
        // in the comma-separated attendstuff3 list. Otherwise, only the id is filtered.
        if (intGetpopedom < 1)
        {
            // Wrapping attendstuff3 in commas lets ",name," match the first and last entries too,
            // so "bob,ann" becomes ",bob,ann," and matches ",ann,".
            querystr = "SELECT id, dept_short_name,meeting_no_number,meeting_no,inputdate,meetingname,meetingday,meetingtime,meetingaddress,attendstuff2,attendstuff,absencestuff,latestuff,toastmaster,recorder,subject,brower_popedom,content,notice_content,signatory,sendusername FROM view_meetingsummary where id=" + intmeeting_id + " and ((" + strpopedomsql + ") or popedom='0' or inputor_username='" + safeusername + "' or (','+attendstuff3+',') like '%," + likeusername + ",%') ";
        }
        else
        {
            querystr = "SELECT id, dept_short_name,meeting_no_number,meeting_no,inputdate,meetingname,meetingday,meetingtime,meetingaddress,attendstuff2,attendstuff,absencestuff,latestuff,toastmaster,recorder,subject,brower_popedom,content,notice_content,signatory,sendusername FROM view_meetingsummary where id=" + intmeeting_id + "";
        }
        string bindeditems = "";
        System.Data.DataSet mydata = dbc.GetDataSet(querystr, "menuTable");
        DataTable menutable = mydata.Tables["menuTable"];
        if (menutable != null && menutable.Rows.Count > 0)
        {
            string dept_short_name = menutable.Rows[0]["dept_short_name"].ToString();
            string meeting_no_number = menutable.Rows[0]["meeting_no_number"].ToString();
            // Pads the number to three digits: 7 becomes "007" and 42 becomes "042", while 100 and
            // above stay unchanged. The second test still works after padding because "007"
            // converts back to 7.
            if (Convert.ToInt32(meeting_no_number) < 10)
            {
                meeting_no_number = "00" + meeting_no_number;
            }
            if (Convert.ToInt32(meeting_no_number) > 9 && Convert.ToInt32(meeting_no_number) < 100)
            {
                meeting_no_number = "0" + meeting_no_number;
            }
            string meeting_no = menutable.Rows[0]["meeting_no"].ToString();

            string inputdate = "";
            string strinputdate = menutable.Rows[0]["inputdate"].ToString();
            // An empty or null date falls back to "2010-01-01", which keeps the Convert.ToDateTime
            // calls further down from receiving an empty string.
            if (strinputdate + "CS" != "CS")
            {
                DateTime dinputdate = Convert.ToDateTime(strinputdate);
                inputdate = dinputdate.ToString("yyyy-MM-dd");
            }
            else
            {
                inputdate = "2010-01-01";
            }

            string meetingname = menutable.Rows[0]["meetingname"].ToString();
            string strmeetingday = menutable.Rows[0]["meetingday"].ToString();
            string meetingday = "";
            if (strmeetingday + "CS" != "CS")
            {
                DateTime dmeetingday = Convert.ToDateTime(strmeetingday);
                meetingday = dmeetingday.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                meetingday = "2010-01-01";
            }
            // Month and Day are taken as plain integers, so March 5 gives "3" and "5" with no
            // leading zeros, unlike meetingyear.
            string meetingyear = Convert.ToDateTime(meetingday).ToString("yyyy");
            string meetingmonth = Convert.ToDateTime(meetingday).Month.ToString();
            string meetingdate = Convert.ToDateTime(meetingday).Day.ToString();
            
            string meetingtime = menutable.Rows[0]["meetingtime"].ToString();
            string meetingaddress = menutable.Rows[0]["meetingaddress"].ToString();

            string attendstuff2 = menutable.Rows[0]["attendstuff2"].ToString();
            string attendstuff = menutable.Rows[0]["attendstuff"].ToString();
            // Both attendee lists are merged into one HTML field, separated by a line break.
            attendstuff = attendstuff + "<br/>" + attendstuff2;


            string absencestuff = menutable.Rows[0]["absencestuff"].ToString();
            if (absencestuff.Length <= 0)
            {
                absencestuff = "无缺席人员";
            }
            string latestuff = menutable.Rows[0]["latestuff"].ToString();
            if (latestuff.Length <= 0)
            {
                latestuff = "无迟到人员";
            }
            string toastmaster = menutable.Rows[0]["toastmaster"].ToString();
            string recorder = menutable.Rows[0]["recorder"].ToString();
            string subject = menutable.Rows[0]["subject"].ToString();
            string brower_popedom = menutable.Rows[0]["brower_popedom"].ToString();
            string meeting_content = menutable.Rows[0]["content"].ToString();
            string meeting_notice_content = menutable.Rows[0]["notice_content"].ToString();
            // An empty body or a lone "&nbsp;" counts as no minutes yet. The notice text is then
            // shown under a red heading instead.
            if (meeting_content + "CS" == "CS" || meeting_content + "CS" == "&nbsp;CS")
            {
                meeting_content = "<br><font color=\"#ff0000\"><b>会议纪要待上传，会议主要拟讨论事宜：</b></font><br><br>" + meeting_notice_content + "<br><br><br><br>";
            }
            string signatory = menutable.Rows[0]["signatory"].ToString();
            string sendusername = menutable.Rows[0]["sendusername"].ToString();

            string inputdateyear = Convert.ToDateTime(inputdate).ToString("yyyy");
            string inputdatemonth = Convert.ToDateTime(inputdate).Month.ToString();
            string inputdateday = Convert.ToDateTime(inputdate).Day.ToString();

            // Each value is URL-encoded, so quotes, backslashes and line breaks in the data cannot
            // end the JSON string early. The client must decode every field.
            bindeditems = bindeditems + "{\"dept_short_name\":\"" + HttpUtility.UrlEncode(dept_short_name) + "\",";
            bindeditems = bindeditems + "\"meeting_no\":\"" + HttpUtility.UrlEncode(meeting_no + meeting_no_number) + "\",";
            bindeditems = bindeditems + "\"inputdate\":\"" + HttpUtility.UrlEncode(inputdate) + "\",";
            bindeditems = bindeditems + "\"meetingname\":\"" + HttpUtility.UrlEncode(meetingname) + "\",";
            bindeditems = bindeditems + "\"meetingyear\":\"" + HttpUtility.UrlEncode(meetingyear) + "\",";
            bindeditems = bindeditems + "\"meetingmonth\":\"" + HttpUtility.UrlEncode(meetingmonth) + "\",";
            bindeditems = bindeditems + "\"meetingday\":\"" + HttpUtility.UrlEncode(meetingdate) + "\",";
            bindeditems = bindeditems + "\"meetingtime\":\"" + HttpUtility.UrlEncode(meetingtime) + "\",";
            bindeditems = bindeditems + "\"meetingaddress\":\"" + HttpUtility.UrlEncode(meetingaddress) + "\",";
            bindeditems = bindeditems + "\"attendstuff\":\"" + HttpUtility.UrlEncode(attendstuff) + "\",";
            bindeditems = bindeditems + "\"absencestuff\":\"" + HttpUtility.UrlEncode(absencestuff) + "\",";
            bindeditems = bindeditems + "\"latestuff\":\"" + HttpUtility.UrlEncode(latestuff) + "\",";
            bindeditems = bindeditems + "\"toastmaster\":\"" + HttpUtility.UrlEncode(toastmaster) + "\",";
            bindeditems = bindeditems + "\"recorder\":\"" + HttpUtility.UrlEncode(recorder) + "\",";
            bindeditems = bindeditems + "\"subject\":\"" + HttpUtility.UrlEncode(subject) + "\",";
            bindeditems = bindeditems + "\"brower_popedom\":\"" + HttpUtility.UrlEncode(brower_popedom) + "\",";
            bindeditems = bindeditems + "\"meeting_content\":\"" + HttpUtility.UrlEncode(meeting_content) + "\",";
            bindeditems = bindeditems + "\"signatory\":\"" + HttpUtility.UrlEncode(signatory) + "\",";
            bindeditems = bindeditems + "\"sendusername\":\"" + HttpUtility.UrlEncode(sendusername) + "\",";
            bindeditems = bindeditems + "\"inputdateyear\":\"" + HttpUtility.UrlEncode(inputdateyear) + "\",";
            bindeditems = bindeditems + "\"inputdatemonth\":\"" + HttpUtility.UrlEncode(inputdatemonth) + "\",";
            // The object ends with a trailing comma, which the trimming steps below remove.
            bindeditems = bindeditems + "\"inputdateday\":\"" + HttpUtility.UrlEncode(inputdateday) + "\"},";
        }

        // Leading and trailing commas are stripped only when the string is non-empty, because Left
        // and Right would otherwise take a substring of an empty string.
        if (bindeditems + "CS" != "CS" && Left(bindeditems, 1) == ",")
        {
            bindeditems = Right(bindeditems, bindeditems.Length - 1);
        }
        if (bindeditems + "CS" != "CS" && Right(bindeditems, 1) == ",")
        {
            bindeditems = Left(bindeditems, bindeditems.Length - 1);
        }
        if (bindeditems + "CS" != "CS")
        {
            A = bindeditems;
        }
        return A;
    }
    /// <summary>
    /// Returns the first length characters. Substring throws if length exceeds the string's length.
    /// </summary>
    private string Left(string param, int length)
    {
        return param.Substring(0, length);
    }
    /// <summary>
    /// Returns the last length characters. For example, Right("abc", 2) gives "bc", which is how
    /// the leading comma is dropped above.
    /// </summary>
    private string Right(string param, int length)
    {
        return param.Substring(param.Length - length, length);
    }
}
