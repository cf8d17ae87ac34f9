/*
 * Serves a meeting list to an app client as array text built by hand. Page_Load requires username,
 * phone_sn, page_sn and max_id and checks them through CheckAppPagesn. It then calls
 * get_meeting_list, which picks a SQL query on view_meetingsummary according to the user's rights
 * and turns each row into an object string. For each row it also calls readflag to mark whether
 * the user has a read log entry for that meeting. Failures come back as the bare texts info_error
 * or check_error, not as an array.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_meeting_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string max_id = Request["max_id"];

        // Appending "" turns a null request value into an empty string, so a missing parameter and
        // an empty one both give info_error.
        if (username + "" == "" || phone_sn + "" == "" || page_sn + "" == "" || max_id + "" == "")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn pagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_pagesn = pagesn.check_pagesn(username, phone_sn, page_sn);

        // Only a result of exactly 1 from check_pagesn lets the list through; any other value
        // yields check_error.
        if (check_pagesn == 1)
        {
            string strReturnList = "";
            strReturnList = get_meeting_list(username, max_id);
            // get_meeting_list returns comma-joined objects without brackets, so no rows is
            // written as "[]".
            Response.Write("[" + strReturnList + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }


    private string get_meeting_list(string user_username, string maxid)
    {
        string strReturn = "";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string sqlMax = "";

        //顺序检索
        PopedomSqlNamespace.PopedomSql PopedomSqlHandle = new PopedomSqlNamespace.PopedomSql();
        string strPopedomSql = PopedomSqlHandle.GetPopedomSql(user_username);
        UserPopedomNameSpace.UserPopedom UserPopedomHandle = new UserPopedomNameSpace.UserPopedom();
        //是否管理员
        int isManager = UserPopedomHandle.AppGet_userpopedom(user_username, "00.100183");

        long maxidValue;
        // A max_id that is not a whole number becomes 0, so the id filter admits every id, but the
        // raw text still picks the branch below: "abc" parses to 0 yet is not "0", so no top 10
        // limit applies.
        if (!long.TryParse(maxid, out maxidValue))
        {
            maxidValue = 0;
        }
        // Single quotes are doubled so the name can sit inside a SQL string literal.
        string safeUsername = (user_username + "").Replace("'", "''");

        // "0" fetches only the ten highest ids; any other value fetches every id above it, highest
        // first.
        if (maxid + "" == "0" || maxid + "" == "")
        {
            // Below 1, rows must match the GetPopedomSql clause, have popedom '0', be entered by
            // the user, or list the user in attendstuff3; otherwise all rows are returned.
            if (isManager < 1)
            {
                // Wrapping attendstuff3 in commas makes the LIKE match a whole list entry only:
                // ",ann,bob," contains ",bob," but not ",bo,".
                sqlMax = "SELECT top 10 id, meetingname, inputdate, dept_short_name FROM view_meetingsummary where id>" + maxidValue + " and ((" + strPopedomSql + ") or popedom='0' or inputor_username='" + safeUsername + "' or (','+attendstuff3+',') like '%," + safeUsername + ",%') order by id desc ";
            }
            else
            {
                sqlMax = "SELECT top 10 id, meetingname, inputdate, dept_short_name FROM view_meetingsummary where id>" + maxidValue + " order by id desc ";
            }

        }
        else
        {
            if (isManager < 1)
            {
                sqlMax = "SELECT id, meetingname, inputdate, dept_short_name FROM view_meetingsummary where id>" + maxidValue + " and ((" + strPopedomSql + ") or popedom='0' or inputor_username='" + safeUsername + "' or (','+attendstuff3+',') like '%," + safeUsername + ",%') order by id desc ";
            }
            else
            {
                sqlMax = "SELECT id, meetingname, inputdate, dept_short_name FROM view_meetingsummary where id>" + maxidValue + " order by id desc ";
            }
        }

        string strTemp = "";
        DataSet ds = db.GetDataSet(sqlMax, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string meeting_id = "";
            string meeting_title = "";
            string input_time = "";
            string dept_short_name = "";
            int read_flag = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                meeting_id = dt.Rows[i]["id"].ToString();
                strTemp = strTemp + "{\"id\":\"" + meeting_id + "\",";

                // URL-encoding the title and department name keeps quotes and backslashes out of
                // the hand-built strings; the client has to decode them.
                meeting_title = System.Web.HttpUtility.UrlEncode(dt.Rows[i]["meetingname"].ToString());
                strTemp = strTemp + "\"title\":\"" + meeting_title + "\",";

                string strInputtime = dt.Rows[i]["inputdate"].ToString();
                if (strInputtime + "" != "")
                {
                    // Convert.ToDateTime throws on text it cannot parse; only an empty value gets
                    // the 2010-01-01 fallback.
                    DateTime dtTemp = Convert.ToDateTime(strInputtime);
                    input_time = dtTemp.ToString("yyyy-MM-dd");
                }
                else
                {
                    input_time = "2010-01-01";
                }

                strTemp = strTemp + "\"input_time\":\"" + input_time + "\",";

                dept_short_name = System.Web.HttpUtility.UrlEncode(dt.Rows[i]["dept_short_name"].ToString());
                strTemp = strTemp + "\"dept_short_name\":\"" + dept_short_name + "\",";
                //查看是否已经看过 
                read_flag = readflag(meeting_id, user_username);
                // Each object ends in "},", so two rows give "{...},{...}," before trimming.
                strTemp = strTemp + "\"read_flag\":\"" + read_flag + "\"},";

            }
        }

        if (strTemp + "" != "" && Left(strTemp, 1) == ",")
        {
            strTemp = Right(strTemp, strTemp.Length - 1);
        }
        // Removes that final comma, giving "{...},{...}".
        if (strTemp + "" != "" && Right(strTemp, 1) == ",")
        {
            strTemp = Left(strTemp, strTemp.Length - 1);
        }

        if (strTemp + "" != "")
        {
            strReturn = strTemp;
        }
        return strReturn;
    }

    //查看是否被读过
    private int readflag(string meeting_id, string username)
    {
        // readflag returns 1 if at least one file_brower_log row with file_sort 'meeting' matches
        // this meeting id and user, else 0; it runs one query per listed meeting.
        int read_flag = 0; 

        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string sqlReadflag = "select id from file_brower_log where file_sort='meeting' and file_id='" + (meeting_id + "").Replace("'", "''") + "' and username='" + (username + "").Replace("'", "''") + "'";
        DataSet ds = db.GetDataSet(sqlReadflag, "meeting_readTable");
        DataTable dt = ds.Tables["meeting_readTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            read_flag = 1;
        }

        return read_flag;
    }

    private string Left(string param, int length)
    {
        return param.Substring(0, length);
    }

    private string Right(string param, int length)
    {
        // Start is counted back from the end: Right("abc,", 3) starts at 1 and gives "bc,".
        int start = param.Length - length;
        return param.Substring(start, length);
    }
}
