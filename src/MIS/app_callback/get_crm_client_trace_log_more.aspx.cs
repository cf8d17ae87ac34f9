/*
 * Serves an app callback that returns the next page of CRM client trace records as a JSON-like
 * array. Page_Load checks that the request fields are present and passes them to CheckAppPagesn.
 * Only when that returns 1 does it load the caller's name, department and position codes into the
 * page fields. get_crm_client_trace_log then uses those fields to build a SQL query, and turns
 * each row into an object with URL-encoded values. Left and Right trim the stray commas that the
 * string building leaves behind.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public class MIS_app_callback_get_crm_client_trace_log_more : System.Web.UI.Page
{    
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Position codes start with this default, and get_user_info replaces them only when
    /// userinf_view returns a row with non-empty values; the permission filter matches against
    /// whatever value is present.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";

    protected void Page_Load(object sender, EventArgs e)
    {

        string username = Request["username"];
        this.user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string minid = Request["min_id"];
        // Appending "CS" catches both null and empty in one comparison, since null + "CS" is "CS";
        // a min_id of "0" is also rejected, so paging needs a positive upper bound.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || minid + "CS" == "CS" || minid + "CS" == "0CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn1;
        CheckAppPagesn1 = new CheckAppPagesnNamespace.CheckAppPagesn();
        int tmp_check_status = CheckAppPagesn1.check_pagesn(username, phone_sn, page_sn);
        if (tmp_check_status == 1)
        {
            // Must run before get_crm_client_trace_log, which reads user_position_all_code and
            // user_assist_position_all_code for its permission filter.
            this.get_user_info(username);

            string json = "";


            string tmp_json = get_crm_client_trace_log(minid);
            json = json + "," + tmp_json;
            
            // The prefix "," makes the string start with a comma; for ",{a},{b}" Right(json, 8)
            // keeps "{a},{b}", and if no rows came back json is just "," and becomes empty, giving
            // "[]".
            if (json + "CS" != "CS" && this.Left(json, 1) == ",")
            {
                json = this.Right(json, json.Length - 1);
            }
            if (json + "CS" != "CS" && this.Right(json, 1) == ",")
            {
                json = this.Left(json, json.Length - 1);
            }

            Response.Write("[" + json + "]");
        }
        else
        {

            Response.Write("check_error");
        }
    }

    private string get_crm_client_trace_log(string minid)
    {

        string json = "";
         
        UserPopedomNameSpace.UserPopedom UserPopedom3;
        UserPopedom3 = new UserPopedomNameSpace.UserPopedom();

        string currdate;
        string sarchdate;
        string tmpstr;
        int m5;

        long minid_value;
        // A min_id that is not a long yields an empty result, so the response is "[]" rather than
        // an error.
        if (!long.TryParse(minid, out minid_value))
        {
            return json;
        }

        System.DateTime tmpNowTime1 = System.DateTime.Now;
        System.DateTime tmpNowTime2 = tmpNowTime1.AddDays(1);
        // The upper bound is tomorrow's date with rDate < currdate, so records from any time today
        // are included.
        currdate = tmpNowTime2.ToString("yyyy-MM-dd");

        System.DateTime tmpNowTime3 = System.DateTime.Now;
        System.DateTime tmpNowTime4 = tmpNowTime3.AddMonths(-3);
        sarchdate = tmpNowTime4.ToString("yyyy-MM-dd");

        string date_range = Common.getReqValue("date_range", "int", 5, 2);
        string searchname = Common.FilterWord(Server.UrlDecode(Common.getReqValue("searchname", "otext", 50, 0)));
        string rusername = Common.FilterWord(Server.UrlDecode(Common.getReqValue("rusername", "otext", 50, 0)));
        // date_range widens the default three-month window: "1" gives six months, "2" twelve
        // months, "3" everything since 2000-1-1; any other value keeps three months.
        if (date_range == "1")
        {
            System.DateTime tmpNowTime5 = System.DateTime.Now;
            System.DateTime tmpNowTime6 = tmpNowTime5.AddMonths(-6);
            sarchdate = tmpNowTime6.ToString("yyyy-MM-dd");
        }

        if (date_range == "2")
        {
            System.DateTime tmpNowTime7 = System.DateTime.Now;
            System.DateTime tmpNowTime8 = tmpNowTime7.AddMonths(-12);
            sarchdate = tmpNowTime8.ToString("yyyy-MM-dd");
        }

        if (date_range == "3")
        {

            sarchdate = "2000-1-1";
        }
         

        int has_all_datagroup_datapermission;
        // A result of zero or less means the caller lacks this permission, and the visibility
        // conditions below are added.
        has_all_datagroup_datapermission = UserPopedom3.AppGet_userpopedom(user_username, "19.101724");

        string safe_username = SqlText(user_username);
        string safe_position_all_code = SqlText(user_position_all_code);
        string safe_assist_position_all_code = SqlText(user_assist_position_all_code);

        string sql1 = "SELECT top 10 CRM_records.rId, CRM_records.client_name, CRM_records.ruser, CRM_records.rDate, CRM_records.rType, CRM_records.rContent,CRM_records.record_innerid, CRM_records.record_status FROM CRM_client RIGHT OUTER JOIN CRM_records ON CRM_client.c_flow_id = CRM_records.client_flow_id LEFT OUTER JOIN mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON CRM_records.rusername = userinf.username";

        tmpstr = "";
        // Records are paged by id: with top 10 and descending rId, the client passes the smallest
        // id it has seen to fetch the next older ten.
        tmpstr = tmpstr + " and CRM_records.rId<" + minid_value + " and CRM_records.rDate>='" + sarchdate + "' and CRM_records.rDate<'" + currdate + "'";
        if (rusername != "")
        {
            tmpstr = tmpstr + " and CRM_records.ruser='" + SqlText(rusername) + "'";
        }
        if (searchname != "")
        {
            tmpstr = tmpstr + " and CRM_client.cCompany like '%" + SqlText(searchname) + "%'";
        }

        if (has_all_datagroup_datapermission <= 0)
        {
            // Without the permission, a record is visible if the caller wrote it, or appears in a
            // comma-delimited popedom or zf list. It is also visible through the client: the
            // client is unprotected, or is protected and owned by the caller, or lists the caller
            // or either position code in its edit or check lists. Finally, the writer's position
            // code may start with one of the caller's codes followed by at least one more
            // character.
            tmpstr = tmpstr + " and (CRM_records.rusername='" + safe_username + "'" + " or (CRM_records.popedom_username like '%," + safe_username + ",%')" + " or (CRM_records.zf_username like '%," + safe_username + ",%')" + " or (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + safe_username + "') or CRM_client.edit_username like '%," + safe_username + ",%' or CRM_client.edit_position_code like '%," + safe_position_all_code + ",%' or CRM_client.edit_position_code like '%," + safe_assist_position_all_code + ",%' or CRM_client.check_username like '%," + safe_username + ",%' or CRM_client.check_position_code like '%," + safe_position_all_code + ",%' or CRM_client.check_position_code like '%," + safe_assist_position_all_code + ",%' or mis_position.position_all_code like '" + safe_position_all_code + "_%' or mis_position.position_all_code like '" + safe_assist_position_all_code + "_%'))"; //权限查询
        }

        if (tmpstr + "CS" != "CS")
        {
            // tmpstr always begins with " and" (four characters) because the rId condition is
            // always added, so this drops it; for " and x<5" the result is " where  x<5".
            tmpstr = " where " + this.Right(tmpstr, tmpstr.Length - 4);
        }
        sql1 = sql1 + tmpstr + " order by CRM_records.rid desc";

        ClearHtmlNamespace.ClearHtml ClearHtml1;
        ClearHtml1 = new ClearHtmlNamespace.ClearHtml();

        HtmlToNtextNameSpace.HtmlToNtext HtmlToNtext1;
        HtmlToNtext1 = new HtmlToNtextNameSpace.HtmlToNtext();

        ///建立数据库连接对象
        DbConnNameSpace.DbConn DbConn1;
        DbConn1 = new DbConnNameSpace.DbConn();
        DataSet DataSet1 = DbConn1.GetDataSet(sql1, "menuTable");
        DataTable RecTable1 = DataSet1.Tables["menuTable"];



        if (RecTable1 != null && RecTable1.Rows.Count > 0)
        {

            for (m5 = 0; m5 < RecTable1.Rows.Count; m5++)
            {
                string rid = RecTable1.Rows[m5]["rId"].ToString();
                string rtype = RecTable1.Rows[m5]["rType"].ToString();
                string ruser = RecTable1.Rows[m5]["ruser"].ToString();
                string client_name = RecTable1.Rows[m5]["client_name"].ToString();
                string rdate = RecTable1.Rows[m5]["rDate"].ToString();
                // rContent is converted by HtmlToNtext then passed through ClearHtml before
                // encoding.
                string rcontent = ClearHtml1.GetClearHtml(HtmlToNtext1.GetHtml(RecTable1.Rows[m5]["rContent"].ToString()));
                string record_innerid = RecTable1.Rows[m5]["record_innerid"].ToString();
                string record_status = RecTable1.Rows[m5]["record_status"].ToString();
                // Values are URL-encoded so quotes and commas in text cannot break the hand-built
                // JSON, while id and record_status are written as they are.
                json = json + "{\"id\":\"" + rid + "\",";
                json = json + "\"ruser\":\"" + System.Web.HttpUtility.UrlEncode(ruser) + "\",";
                json = json + "\"rtype\":\"" + System.Web.HttpUtility.UrlEncode(rtype) + "\",";
                json = json + "\"rdate\":\"" + System.Web.HttpUtility.UrlEncode(rdate) + "\",";
                json = json + "\"rcontent\":\"" + System.Web.HttpUtility.UrlEncode(rcontent) + "\",";
                json = json + "\"record_status\":\"" + record_status + "\",";
                json = json + "\"client_name\":\"" + System.Web.HttpUtility.UrlEncode(client_name) + "\"},";
            }
        }
        // Each object ends with "," so the trailing comma is removed here; the leading-comma check
        // has no effect on what the loop produces.
        if (json + "CS" != "CS" && this.Left(json, 1) == ",")
        {
            json = this.Right(json, json.Length - 1);
        }
        if (json + "CS" != "CS" && this.Right(json, 1) == ",")
        {
            json = this.Left(json, json.Length - 1);
        }
        return json;   
    }
     

    private void get_user_info(string username)
    {

        ///查询用户信息
        string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConnNameSpace.DbConn DbConn1;
        DbConn1 = new DbConnNameSpace.DbConn();

        DataSet DataSet1 = DbConn1.GetDataSet(sql, "menuTable");
        DataTable RecTable1 = DataSet1.Tables["menuTable"];

        if (RecTable1 != null && RecTable1.Rows.Count > 0)
        {
            // Only the first matching row is used.
            user_name = RecTable1.Rows[0]["name"].ToString();
            user_dept = RecTable1.Rows[0]["userdept"].ToString();
            user_position_all_code = RecTable1.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = RecTable1.Rows[0]["assist_position_all_code"].ToString();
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

    private string SqlText(string value)
    {
        if (value == null)
        {
            return value;
        }
        // Doubling single quotes lets the value sit inside a quoted SQL literal; null is returned
        // unchanged.
        return value.Replace("'", "''");
    }

    private string Left(string param, int length)
    {
        string result = "";
        // An empty string returns "" without calling Substring; for "abc" and length 2 the result
        // is "ab".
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
            // Takes the last length characters: for "abc" and length 2, start index 1 gives "bc".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
