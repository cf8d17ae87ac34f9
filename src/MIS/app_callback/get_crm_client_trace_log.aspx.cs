/*
 * Returns, for an app client, a JSON array of CRM follow-up records, each with its client name,
 * author, type, date and plain-text content. Page_Load rejects requests that lack username,
 * phone_sn or page_sn, then requires check_pagesn to return exactly 1. It then calls
 * get_user_info, which fills the page fields that the visibility filter in
 * get_crm_client_trace_log reads, so it must run first. get_crm_client_trace_log builds and runs
 * one SQL query and turns the rows into comma-joined JSON objects, which Page_Load wraps in
 * brackets.
 */
using System;
using System.Data;

public partial class MIS_app_callback_get_crm_client_trace_log : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Both position codes start with this fixed value and get_user_info puts it back whenever the
    /// database value is blank, so the LIKE patterns in the visibility filter never get an empty
    /// code.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";
    protected void Page_Load(object sender, EventArgs e)
    {
        //检测用户是否登录/登录已超时
        string username = Request["username"];
        user_username = username;
        string phone_uid = Request["phone_sn"];
        string page_uid = Request["page_sn"];
        // Appending "CS" makes null and empty both compare equal to "CS", so one test covers a
        // missing parameter and a blank one.
        if (username + "CS" == "CS" || phone_uid + "CS" == "CS" || page_uid + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn cak = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_counts = cak.check_pagesn(username, phone_uid, page_uid);
        // Only a count of exactly 1 is accepted; zero or several matches both give "check_error".
        if (check_counts == 1)
        {
            get_user_info(username);
            
            string json_data = "";

            // get_user_info has already set the position codes used by the filter inside this
            // call.
            string arr_ywlb = get_crm_client_trace_log();
            json_data = json_data + "," + arr_ywlb;

            // With no records json_data is just ","; Left gives ",", Right(",", 0) gives "", and
            // the response is "[]".
            if (json_data + "CS" != "CS" && Left(json_data, 1) == ",")
            {
                json_data = Right(json_data, json_data.Length - 1);
            }
            if (json_data + "CS" != "CS" && Right(json_data, 1) == ",")
            {
                json_data = Left(json_data, json_data.Length - 1);
            }                                    

            Response.Write("[" + json_data + "]");

        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_crm_client_trace_log()
    {
        string json_record = "";

        UserPopedomNameSpace.UserPopedom userPopedom = new UserPopedomNameSpace.UserPopedom();

        // The end date is tomorrow and the query uses a strict "<", so records from any time today
        // are included.
        string end_date = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
        string start_date = DateTime.Now.AddMonths(-3).ToString("yyyy-MM-dd");
        string date_range = Common.getReqValue("date_range", "int", 5, 2);
        string searchname = Common.FilterWord(Server.UrlDecode(Common.getReqValue("searchname", "otext", 50, 0)));
        string user = Common.FilterWord(Server.UrlDecode(Common.getReqValue("rusername", "otext", 50, 0)));
        string cid = Common.FilterWord(Server.UrlDecode(Common.getReqValue("cid", "text", 100, 0)));
        string limitnum = "10";
        // A specific client gets up to 200 rows and an unbounded date range (see below); otherwise
        // only the 10 newest rows from the window come back.
        if (cid != "")
        {
            limitnum = "200";
        }
        // date_range 1 widens the default three-month window to six months, 2 to twelve, and 3
        // removes it; any other value keeps three months.
        if (date_range == "1")
        {
            start_date = DateTime.Now.AddMonths(-6).ToString("yyyy-MM-dd");
        }
        if (date_range == "2")
        {
            start_date = DateTime.Now.AddMonths(-12).ToString("yyyy-MM-dd");
        }
        if (date_range == "3" || cid != "")
        {
            start_date = "2000-1-1";
        }

        // A result of zero or less adds the visibility restriction below; a positive result shows
        // all matching records.
        int viewtag = userPopedom.AppGet_userpopedom(user_username, "19.101724");


        string sqlRecord = "SELECT top " + limitnum + " CRM_records.rId, CRM_records.client_name, CRM_records.ruser, CRM_records.rDate, CRM_records.rType, CRM_records.rContent,CRM_records.record_innerid, CRM_records.record_status FROM CRM_client RIGHT OUTER JOIN CRM_records ON CRM_client.c_flow_id = CRM_records.client_flow_id LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_records.rusername = userinf.username";

        string where = "";
        where = where + " and CRM_records.rDate>='" + start_date + "' and CRM_records.rDate<'" + end_date + "'";
        if (cid != "")
        {
            where = where + " and CRM_client.cid = '" + SqlQuote(cid) + "'";
        }
        if (user != "")
        {
            where = where + " and CRM_records.ruser='" + SqlQuote(user) + "'";
        }
        if (searchname != "")
        {
            where = where + " and CRM_client.cCompany like '%" + SqlQuote(searchname) + "%'";
        }

        if (viewtag <= 0)
        {
            // The lists are matched as ",name," inside comma-delimited columns, so a name only
            // matches a whole entry, not part of another name. In SQL LIKE "_" matches one
            // character, so "code_%" matches positions whose code starts with the user's code and
            // is at least one character longer.
            string safe_username = SqlQuote(user_username);
            string safe_position_code = SqlQuote(user_position_all_code);
            string safe_assist_position_code = SqlQuote(user_assist_position_all_code);
            where = where + " and (CRM_records.rusername='" + safe_username + "'" + " or (CRM_records.popedom_username like '%," + safe_username + ",%') or (CRM_records.zf_username like '%," + safe_username + ",%')" + " or (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + safe_username + "')" + " or CRM_client.edit_username like '%," + safe_username + ",%'" + " or CRM_client.edit_position_code like '%," + safe_position_code + ",%' or CRM_client.edit_position_code like '%," + safe_assist_position_code + ",%'" + " or CRM_client.check_username like '%," + safe_username + ",%'" + " or CRM_client.check_position_code like '%," + safe_position_code + ",%' or CRM_client.check_position_code like '%," + safe_assist_position_code + ",%'" + " or mis_position.position_all_code like '" + safe_position_code + "_%' or mis_position.position_all_code like '" + safe_assist_position_code + "_%'))";
        }
        if (where + "CS" != "CS")
        {
            where = " where " + Right(where, where.Length - 4);
        }
        // Sorting by rid descending puts the newest ids first, so TOP keeps the latest records.
        sqlRecord = sqlRecord + where + " order by CRM_records.rid desc";

        ClearHtmlNamespace.ClearHtml ClearHtml = new ClearHtmlNamespace.ClearHtml();
        HtmlToNtextNameSpace.HtmlToNtext htmlToNtext = new HtmlToNtextNameSpace.HtmlToNtext();

        DbConnNameSpace.DbConn dbcon = new DbConnNameSpace.DbConn();

        DataSet ds = dbcon.GetDataSet(sqlRecord, "menuTable");//查datasheet数据集中的［menuTable］数据表

        DataTable dtmenu = ds.Tables["menuTable"];
        if (dtmenu != null && dtmenu.Rows.Count > 0)
        {
            for (int i = 0; i < dtmenu.Rows.Count; i++)//循环遍历datatable中的each row
            {
                string rid = dtmenu.Rows[i]["rId"].ToString();
                string rtype = dtmenu.Rows[i]["rType"].ToString();
                string ruser = dtmenu.Rows[i]["ruser"].ToString();
                string client_name = dtmenu.Rows[i]["client_name"].ToString();
                string rdate = dtmenu.Rows[i]["rDate"].ToString();
                // The stored content is passed through GetHtml and then GetClearHtml before it is
                // URL-encoded.
                string rcontent = ClearHtml.GetClearHtml(htmlToNtext.GetHtml(dtmenu.Rows[i]["rContent"].ToString()));
                string record_innerid = dtmenu.Rows[i]["record_innerid"].ToString();
                string record_status = dtmenu.Rows[i]["record_status"].ToString();

                json_record = json_record + "{\"id\":\"" + rid + "\",";
                // Text fields are URL-encoded so quotes or commas in the data cannot break the
                // hand-built JSON; id and record_status are written as they are.
                json_record = json_record + "\"ruser\":\"" + System.Web.HttpUtility.UrlEncode(ruser) + "\",";
                json_record = json_record + "\"rtype\":\"" + System.Web.HttpUtility.UrlEncode(rtype) + "\",";
                json_record = json_record + "\"rdate\":\"" + System.Web.HttpUtility.UrlEncode(rdate) + "\",";
                json_record = json_record + "\"rcontent\":\"" + System.Web.HttpUtility.UrlEncode(rcontent) + "\",";
                json_record = json_record + "\"record_status\":\"" + record_status + "\",";
                // Each object ends with "},"; the last trailing comma is removed after the loop.
                json_record = json_record + "\"client_name\":\"" + System.Web.HttpUtility.UrlEncode(client_name) + "\"},";
            }
        }

        if (json_record + "CS" != "CS" && Left(json_record, 1) == ",")
        {
            json_record = Right(json_record, json_record.Length - 1);
        }
        if (json_record + "CS" != "CS" && Right(json_record, 1) == ",")
        {
            json_record = Left(json_record, json_record.Length - 1);
        }
        return json_record;
    }

    //获取用户信息
    private void get_user_info(string username)
    {
        // The username is quoted with SqlQuote before it is placed in the query; only the first
        // row returned is used.
        string sqlNews = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlQuote(username) + "'";

        DbConnNameSpace.DbConn dbcon = new DbConnNameSpace.DbConn();

        DataSet ds = dbcon.GetDataSet(sqlNews, "menuTable");//查datasheet数据集中的［menuTable］数据表

        DataTable dtmenu = ds.Tables["menuTable"];

        // If the user has no row in userinf_view, name and dept stay empty and the
        // visibility filter runs with the defaults.
        if (dtmenu != null && dtmenu.Rows.Count > 0)
        {
            user_name = dtmenu.Rows[0]["name"].ToString();
            user_dept = dtmenu.Rows[0]["userdept"].ToString();
            user_position_all_code = dtmenu.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dtmenu.Rows[0]["assist_position_all_code"].ToString();
            // A blank position code falls back to the default, because an empty code would turn
            // the filter's "code_%" pattern into "_%", which matches any non-empty code.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            if (user_position_all_code + "CS" == "CS")
            {
                user_position_all_code = "jalnevik2015";
            }
        }
    }

    /// <summary>
    /// Doubling single quotes keeps a value inside its quoted SQL literal; a null value becomes an
    /// empty string.
    /// </summary>
    private string SqlQuote(string value)
    {
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }

    private string Left(string param, int length)
    {
        //我们自己写的Left方法 
        string result = "";
        // On an empty string both Left and Right return ""; otherwise length must not exceed the
        // string's length or Substring throws.
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    private string Right(string param, int length)
    {
        //我们自己写的Right方法 
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
