/*
 * Serves an app request for older notices. It validates the username, phone and page serial
 * numbers and a numeric min_id, checks them through CheckAppPagesn, and writes either an error
 * token or a JSON array. When the check passes, get_user_info loads the caller's fields first,
 * because readflag later reads user_id from them. get_notice_list then fetches up to ten notices
 * with ids below min_id, newest first, and filters them by the caller's visibility rules unless
 * the caller holds a specific permission. It builds each JSON object by string concatenation and
 * adds a read flag for each notice.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_notice_list_more : System.Web.UI.Page
{
    protected string user_id = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Default for the assist-position field; get_user_info puts this same value back when the
    /// database column is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        string nowusername = Request["username"];
        user_username = nowusername;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string minid = Request["min_id"];
        // Appending "CS" turns both null and empty into "CS", so this rejects any missing
        // parameter; the "0CS" test also rejects a min_id of zero.
        if (nowusername + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || minid + "CS" == "CS" || minid + "CS" == "0CS")
        {
            Response.Write("info_error");
            return;

        }
        long minid_value;
        // min_id is later concatenated into the SQL as a number, so anything that does not parse
        // as a long stops here.
        if (!long.TryParse(minid, out minid_value))
        {
            Response.Write("info_error");
            return;
        }
        CheckAppPagesnNamespace.CheckAppPagesn checkAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int sn_flag = checkAppPagesn.check_pagesn(nowusername, phone_sn, page_sn);
        // Only a result of 1 counts as passing; any other value answers check_error.
        if (sn_flag == 1)
        {
            get_user_info(nowusername);
            string noticelist = get_notice_list(nowusername, minid);
            // An empty result becomes "[]".
            Response.Write("[" + noticelist + "]");
            return;

        }
        else {
            Response.Write("check_error");
            return;
        }
    }
    private string get_notice_list(string nowusername, string minid)
    {
        string str_content = "";
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();
        PopedomSqlNamespace.PopedomSql PopedomSql = new PopedomSqlNamespace.PopedomSql();
        string popedomvalue = PopedomSql.GetPopedomSql(nowusername);
        UserPopedomNameSpace.UserPopedom UserPopedom = new UserPopedomNameSpace.UserPopedom();
        // A result of 1 or more lets the caller see every notice below min_id; a result below 1
        // makes the query add the visibility filter.
        int blnmodify = UserPopedom.AppGet_userpopedom(nowusername, "00.100163");
        string sqlstr = "";
        string safe_username = nowusername.Replace("'", "''");
       
        string sqlstrtemp = "SELECT newnotice.id, newnotice.sendusername, newnotice.title, newnotice.input_time, dept.dept_short_name, newnotice.popedom_user, newnotice.popedom_position_like, newnotice.popedom_position_only, newnotice.popedom_level_like, newnotice.popedom_level_only, newnotice.popedom_dept_like, newnotice.popedom_dept_only, newnotice.brower_popedom, newnotice.popedom , newnotice.inputor_username , newnotice.feedback_user FROM newnotice LEFT OUTER JOIN dept ON newnotice.sendusername = dept.inner_id";
        if (minid + "CS" != "0CS" && minid + "CS" != "CS")
        {
            if (blnmodify < 1)
            {
                // A notice is visible if it matches the caller's permission SQL, is public
                // (popedom '0'), was entered by the caller, or lists the caller in feedback_user.
                // Appending a comma lets the LIKE match the last entry too: feedback_user "x:bob"
                // becomes "x:bob," and matches "%:bob,%".
                sqlstr = "SELECT top 10 id, title, input_time, dept_short_name FROM (" + sqlstrtemp + ") cs_notice where id<" + minid + " and ((" + popedomvalue + ") or popedom='0' or inputor_username='" + safe_username + "' or (feedback_user+',') like '%:" + safe_username + ",%') order by id desc ";
            }
            else
            {
                sqlstr = "SELECT top 10 id, title, input_time, dept_short_name FROM (" + sqlstrtemp + ") cs_notice where id<" + minid + " order by id desc ";
            }
        }
        string temp = "";
        DataSet dataSet = dbc.GetDataSet(sqlstr, "menuTable");
        DataTable dtabtotal = dataSet.Tables["menuTable"];
        if (dtabtotal != null && dtabtotal.Rows.Count > 0)
        {
            string notice_id = "";
            string notice_title = "";
            string notice_time = "";
            string notice_dept = "";
            int read_flag = 0;
            for (int i = 0; i < dtabtotal.Rows.Count; i++)
            {
                notice_id = dtabtotal.Rows[i]["id"].ToString();
                temp = temp + "{\"id\":\"" + notice_id + "\",";
                // URL-encoding keeps quotes and backslashes in titles from breaking the hand-built
                // JSON.
                notice_title = HttpUtility.UrlEncode(dtabtotal.Rows[i]["title"].ToString());
                temp = temp + "\"title\":\"" + notice_title + "\",";
                string sendtime = dtabtotal.Rows[i]["input_time"].ToString();
                // A null time converts to an empty string, which takes the fixed fallback date
                // instead of failing in Convert.ToDateTime.
                if (sendtime + "CS" != "CS")
                {
                    DateTime dt_send = Convert.ToDateTime(sendtime);
                    notice_time = dt_send.ToString("yyyy-MM-dd");
                }
                else
                {
                    notice_time = "2010-01-01";
                }
                temp = temp + "\"input_time\":\"" + notice_time + "\",";
                notice_dept = HttpUtility.UrlEncode(dtabtotal.Rows[i]["dept_short_name"].ToString());
                temp = temp + "\"dept_short_name\":\"" + notice_dept + "\",";

                read_flag = readflag(notice_id, nowusername);
                // Each object ends with a comma, so a non-empty string always has one trailing
                // comma to remove below.
                temp = temp + "\"read_flag\":\"" + read_flag + "\"},";
            }
        }

        if (temp + "CS" != "CS" && Left(temp, 1) == ",") { temp = Right(temp, temp.Length - 1); }
        // Example: "{a},{b}," becomes "{a},{b}" before Page_Load wraps it in brackets.
        if (temp + "CS" != "CS" && Right(temp, 1) == ",") { temp = Left(temp, temp.Length - 1); }
        if (temp + "CS" != "CS")
        {
            str_content = temp;
        }
        return str_content;

    }
    /// <summary>
    /// Returns 0 when the notice's readuserid lacks "(user_id)", meaning not yet read. Returns 1
    /// when it contains that entry or when no row matches the id. Needs get_user_info to have set
    /// user_id first; otherwise the pattern becomes "%()%".
    /// </summary>
    private int readflag(string notice_id, string username)
    {
        int readflag = 1;
        DbConnNameSpace.DbConn dbc=new DbConnNameSpace.DbConn();
        string sqlstr_readtemp = "select id from newnotice where (readuserid NOT LIKE '%(" + user_id.Replace("'", "''") + ")%') and id='" + notice_id.Replace("'", "''") + "'";
        DataSet readDataSet = dbc.GetDataSet(sqlstr_readtemp, "notice_readTable");
        DataTable dtab_read = readDataSet.Tables["notice_readTable"];
        if (dtab_read != null && dtab_read.Rows.Count > 0)
        {
            readflag = 0;
        }
        return readflag;

    }
    /// <summary>
    /// Returns an empty string for empty input; a length longer than the string makes Substring
    /// throw.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;

    }
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    private void get_user_info(string username)
    {
        string sqlstr = "select ID,name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + username.Replace("'", "''") + "'";
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();

        DataSet ds = dbc.GetDataSet(sqlstr, "menuTable");
        DataTable dtab_path = ds.Tables["menuTable"];
        // With no matching user, the fields keep their initial values.
        if (dtab_path != null && dtab_path.Rows.Count > 0)
        {
            user_id = dtab_path.Rows[0]["ID"].ToString();
            user_name = dtab_path.Rows[0]["name"].ToString();
            user_dept = dtab_path.Rows[0]["userdept"].ToString();
            user_position_all_code = dtab_path.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dtab_path.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }
}
