/*
 * Shows one work-liaison record on a reply page for a user identified by a login cookie. Page_Load
 * first validates the session through one of two checks, and both of them set the username field
 * from a cookie. It then loads that user's profile and fetches the record by the numeric "id"
 * request value. Users who hold neither of two permission codes get extra SQL conditions, so they
 * reach only records they sent, received or audit. The results are left in protected fields.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DbConnNameSpace;
using UserPopedomNameSpace;
using UserEfficacyNameSpace;
using System.Security.Cryptography;

public partial class MIS_weixin_oa_work_liaison_detail_reply : System.Web.UI.Page
{
    protected string user_id = "";
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string close_win_str = "";
    protected string time_stamp = "";
    protected string notice_id = "";
    protected string id = "";
    protected string work_liaison_id = "";
    protected string title = "";
    protected string type_name = "";
    protected string sendto_zs_username = "";
    protected string sendto_cs_username = "";
    protected string sender_i = "";
    /// <summary>
    /// A value of 1 means the session check passed; Page_Load overwrites it with whichever check it
    /// runs.
    /// </summary>
    protected int checkresult = 1;
    protected void Page_Load(object sender, EventArgs e)
    {           
        // A non-empty verify-code cookie selects the checkXxtCookie path; otherwise checkCookie is
        // used.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            checkresult = checkXxtCookie();
        }
        else
        {
            checkresult = checkCookie();
        }
        if (checkresult == 1)
        {
            id = Request["id"] == null ? "" : Request["id"].ToString();
            work_liaison_id = Request["work_liaison_id"] == null ? "" : Request["work_liaison_id"].ToString();
            // This must come after the cookie check, because that check is what fills username.
            get_user_info(username);
            DbConn dc = new DbConn();
            long id_num;
            // The id goes into the SQL only as a parsed long, so "007" becomes "7", and a missing
            // or non-numeric value such as "12abc" becomes "0".
            string id_value = long.TryParse(id, out id_num) ? id_num.ToString() : "0";
            string safe_username = sql_escape(username);
            // The left join yields one row per matching audit row, so the outer "top 1" keeps a
            // single row per liaison.
            string sql = "SELECT work_liaison.*, work_liaison_audit.auditor FROM work_liaison LEFT OUTER JOIN work_liaison_audit ON work_liaison.ID = work_liaison_audit.send_id";
            string sqlstr = "select top 1 * from (" + sql + ") cs_view where id=" + id_value;
            UserPopedom up = new UserPopedom();
            int cnum = up.AppGet_userpopedom(username, "00.100185");
            int num = up.AppGet_userpopedom(username, "00.100211");
            if (cnum < 1 && num < 1)
            {
                // The comma-wrapped LIKE patterns match a whole name inside a comma-delimited
                // list: ",bob,ann," matches "%,bob,%", but ",bobby," does not.
                sqlstr += " and (((sendto_zs_username like '%," + safe_username + ",%' or sendto_cs_username like '%," + safe_username + ",%' or sendto_zf_username like '%," + safe_username + ",%') and (state='已送达' or state='已发送' or state='进行中' or state='已结案')) or sender='" + safe_username + "' or audit_user_name like '%," + safe_username + ",%' or auditor='" + safe_username + "')";
            }
            DataSet ds = dc.GetDataSet(sqlstr, "dtst1");
            DataTable dt = ds.Tables["dtst1"];
            // When no row matches or access is filtered out, every display field keeps its empty
            // default.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Here id is replaced by the value stored in the database.
                id = dt.Rows[0]["id"].ToString();
                sender_i = dt.Rows[0]["sender"].ToString();
                sendto_zs_username = dt.Rows[0]["sendto_zs_username"].ToString();
                sendto_cs_username = dt.Rows[0]["sendto_cs_username"].ToString();
                // Encoding happens before keepformat1, so the &nbsp; it adds is not escaped.
                title = keepformat1(Server.HtmlEncode(dt.Rows[0]["title"].ToString()));
                type_name = Server.HtmlEncode(dt.Rows[0]["type_name"].ToString());
            }
        }
        else
        {
            //退出
            Response.End();
        }
    }

    private int checkXxtCookie()
    {
        // This local shadows the field; Page_Load stores the returned value.
        int checkresult = 1;
        UserEfficacy ue = new UserEfficacy();
        int result = ue.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // Any non-zero result counts as failure; the alert is written here, and Page_Load then
        // ends the response.
        if (result != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return checkresult;
    }
    private int checkCookie()
    {
        int checkresult = 1;
        UserEfficacy ue = new UserEfficacy();
        int result = ue.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string url = new DDCommon().getReLoginIndex();
        // On failure this path also redirects to the re-login address fetched above.
        if (result != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + url + "'</script>");
        }
        return checkresult;
    }
    private void get_user_info(string str1)
    {
        // The query matches on username only; with no matching row, all profile fields stay empty.
        string sqlstr = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + sql_escape(str1) + "'";
        DbConn dc = new DbConn();
        DataSet ds = dc.GetDataSet(sqlstr, "menuTable");
        System.Data.DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code is replaced by a fixed non-empty string, so this field is never
            // left blank after a match.
            if (user_assist_position_all_code == "")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }
    private string keepformat1(string str)
    {
        // Empty input becomes "&nbsp;", so a blank title still produces non-empty markup.
        if (str == "")
        {
            str = "&nbsp;";
        }
        return str;
    }
    private string sql_escape(string str)
    {
        // Null becomes empty, and each quote is doubled, e.g. o'neil becomes o''neil.
        return (str ?? "").Replace("'", "''");
    }
}
