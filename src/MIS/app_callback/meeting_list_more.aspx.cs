/*
 * Serves the next batch of up to ten meeting summaries older than a given id, as text shaped like
 * a JSON array. Page_Load requires four non-empty request values and passes the page check before
 * get_meeting_list runs. get_meeting_list limits rows by the user's permission fragment unless
 * AppGet_userpopedom returns 1 or more, URL-encodes text fields and adds a read flag per row from
 * readflag. Failures are written as the plain strings "info_error" or "check_error".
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

using DbConnNameSpace;
using PopedomSqlNamespace;
using CheckAppPagesnNamespace;
using UserPopedomNameSpace;

public partial class MIS_app_callback_meeting_list_more : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        string nowusername = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string minid = Request["min_id"];

        // Appending "CS" and comparing to "CS" is true for both null and empty values, so a
        // missing parameter and a blank one are rejected alike.
        if (nowusername + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || minid + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesn nowcheck_pagesn = new CheckAppPagesn();
        int ret = nowcheck_pagesn.check_pagesn(nowusername, phone_sn, page_sn);
        if (ret == 1)
        {
            string json_list = get_meeting_list(nowusername, minid);
            // An empty result still produces "[]", because get_meeting_list returns "" when there
            // are no rows.
            Response.Write("[" + json_list + "]");
        }
        else
        {
            Response.Write("check_error");
        }

    }

    private string get_meeting_list(string nowusername, string minid)
    {
        string ret = "";

        DbConn nowdb = new DbConn();

        PopedomSql nowpopedomsql = new PopedomSql();
        string PopedomStr = nowpopedomsql.GetPopedomSql(nowusername);

        UserPopedom nowuserpopedom = new UserPopedom();
        int user_popedom = nowuserpopedom.AppGet_userpopedom(nowusername, "00.100183");

        string sql = "";

        long minid_value;
        // The query is built only when min_id parses as a long other than "0". Otherwise sql stays
        // empty.
        if (!(minid + "CS" == "0CS") && !(minid + "CS" == "CS") && long.TryParse(minid, out minid_value))
        {
            //根据权限规则进行查询
            //如果不是系统管理员角色则按权限查，如果是系统管理员则查所有
            if (user_popedom < 1)
            {
                // Restricted users see rows allowed by the permission fragment, public rows
                // (popedom '0'), their own entries, or meetings listing them in attendstuff3.
                // Wrapping that list in commas makes "bob" match ",amy,bob," as a whole entry but
                // not ",bobby,".
                sql = "SELECT top 10 id, meetingname, inputdate, dept_short_name FROM view_meetingsummary where id<" + minid_value + " and ((" + PopedomStr + ") or popedom='0' or inputor_username='" + SqlEscape(nowusername) + "' or (','+attendstuff3+',') like '%," + LikeEscape(nowusername) + ",%') order by id desc ";
            }
            else
            {
                sql = "SELECT top 10 id, meetingname, inputdate, dept_short_name FROM view_meetingsummary where id<" + minid_value + " order by id desc ";
            }
        }

        // 执行SQL
        string json_out_sn = "";
        DataSet ds = nowdb.GetDataSet(sql, "menuTable");
        DataTable datatable = ds.Tables["menuTable"];
        if (datatable != null && datatable.Rows.Count > 0)
        {
            string id = "";
            string title = "";
            string input_time = "";
            string dept_short_name = "";
            int read_flag = 0;
            for (int i = 0; i < datatable.Rows.Count; i++)
            {
                id = datatable.Rows[i]["id"].ToString();
                json_out_sn = json_out_sn + "{\"id\":\"" + id + "\",";

                title = HttpUtility.UrlEncode(datatable.Rows[i]["meetingname"].ToString());
                json_out_sn = json_out_sn + "\"title\":\"" + title + "\",";


                string inputdate = datatable.Rows[i]["inputdate"].ToString();
                // Rows with no inputdate get a fixed placeholder date so the field is never blank.
                if (inputdate + "CS" != "CS")
                {
                    DateTime nowinput_time = Convert.ToDateTime(inputdate);
                    input_time = nowinput_time.ToString("yyyy-MM-dd");
                }
                else
                {
                    input_time = "2010-01-01";
                }
                json_out_sn = json_out_sn + "\"input_time\":\"" + input_time + "\",";

                dept_short_name = HttpUtility.UrlEncode(datatable.Rows[i]["dept_short_name"].ToString());
                json_out_sn = json_out_sn + "\"dept_short_name\":\"" + dept_short_name + "\",";

                // This runs one extra query per row, so at most ten.
                read_flag = readflag(id, nowusername);
                json_out_sn = json_out_sn + "\"read_flag\":\"" + read_flag + "\"},";
            }
        }

        if (json_out_sn + "CS" != "CS" && Left(json_out_sn, 1) == ",")
        {
            json_out_sn = Right(json_out_sn, json_out_sn.Length - 1);
        }

        // Each object is written with a trailing comma, so the last one is dropped. For example,
        // "{a},{b}," becomes "{a},{b}".
        if (json_out_sn + "CS" != "CS" && Right(json_out_sn, 1) == ",")
        {
            json_out_sn = Left(json_out_sn, json_out_sn.Length - 1);
        }


        if (json_out_sn + "CS" != "CS")
        {
            ret = json_out_sn;
        }

        return ret;
    }

    private int readflag(string meeting_id, string username)
    {
        int readflag = 0;
        DbConn nowdb = new DbConn();
        // The flag is 1 when any browse-log row exists for this meeting and user.
        string sql = "select id from file_brower_log where file_sort='meeting' and file_id='" + SqlEscape(meeting_id) + "' and username='" + SqlEscape(username) + "'";
        DataSet ds = nowdb.GetDataSet(sql, "meeting_readTable");
        DataTable datatable = ds.Tables["meeting_readTable"];

        if (datatable != null && datatable.Rows.Count > 0)
        {
            readflag = 1;
        }

        return readflag;
    }

    /// <summary>
    /// Doubles single quotes, so O'Neil becomes O''Neil. Null becomes "".
    /// </summary>
    private string SqlEscape(string value)
    {
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }

    private string LikeEscape(string value)
    {
        // "[" is replaced first so that the brackets added for % and _ are not escaped again. For
        // example, "a_b" becomes "a[_]b".
        return SqlEscape(value).Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
    }

    //左截取字符串
    private string Left(string param, int length)
    {
        // Substring throws if length exceeds the string. Callers check for a non-empty string
        // first.
        return param.Substring(0, length);
    }

    //右截取字符串
    private string Right(string param, int length)
    {
        // Returns the last length characters. For example, Right("abc,", 1) gives ",".
        return param.Substring(param.Length - length, length);
    }
}
