/*
 * Records a user's feedback on a notice and replies with a small JSON array that reports success.
 * Page_Load first checks the login with one of two cookie checks, and both of them set username.
 * get_user_info then fills the user fields from that name. Only after that does it read the notice
 * row, put the feedback entry before the stored HTML, move the user's id to the end of the reader
 * list and update the row. save_sucess stays 0 when the login fails, the content is empty, the id
 * is not an integer or no notice row matches.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Web.Profile;
using System.Security.Cryptography;

public class MIS_app_msg_notice_comment_ajax : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected string user_id = "";
    protected string user_name = "";
    protected string username = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string close_win_str = "";

    protected void Page_Load(object sender, EventArgs e) {
        string notice_id = Request["notice_id"] ?? "";
        string re_content = Request["re_content"] ?? "";
        int save_sucess = 0;
        int login_ok = 1;
        // The verify-code cookie decides which check runs. Both checks return 1 for a valid login
        // and 0 otherwise, and on 0 they first write an alert script.
        if (Common.GetCookie("oabusyappverifycode") != "") {
            login_ok = checkXxtCookie();
        } else {
            login_ok = checkCookie();
        }
        if (login_ok == 1) {
            get_user_info(username);
            int notice_key;
            // Because notice_id must parse as an int, only the number in notice_key goes into the
            // SQL built below.
            if (re_content != "" && int.TryParse(notice_id, out notice_key)) {
                re_content = System.Web.HttpUtility.UrlDecode(re_content, Encoding.UTF8);
                string sql = "select re_content,readuserid from newnotice where ID=" + notice_key.ToString();
                DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
                DataSet ds = conn.GetDataSet(sql, "news_infoTable");
                DataTable dt = ds.Tables["news_infoTable"];
                if (dt != null && dt.Rows.Count > 0) {
                    string readuserid = dt.Rows[0]["readuserid"].ToString();
                    string old_content = dt.Rows[0]["re_content"].ToString();
                    // Adding "CS" and comparing is a test for a non-empty list. Any "(user_id)"
                    // already present is removed and then added again, so "(7)(3)" becomes
                    // "(3)(7)" for user 7, with that user last.
                    if (readuserid + "CS" != "CS") {
                        readuserid = readuserid.Replace("(" + user_id + ")", "");
                    }
                    readuserid = readuserid + "(" + user_id + ")";
                    // The new entry goes before old_content, so entries are stored newest first.
                    // User-supplied parts are HTML-encoded, and the time uses the server's current
                    // culture format.
                    string new_content = "<span style=\"font-size: 9pt;\">[反馈部门：</span><span style=\"font-size: 9pt;font-weight:bold;color:blue;\">"
                        + System.Web.HttpUtility.HtmlEncode(user_dept)
                        + "</span><span style=\"font-size: 9pt;\">] [反馈人：</span><span style=\"font-size: 9pt;font-weight:bold;color:blue;\">"
                        + System.Web.HttpUtility.HtmlEncode(user_name)
                        + "</span><span style=\"font-size: 9pt;\">] [反馈时间：</span><span style=\"font-size: 9pt;font-weight:bold;color:blue;\">"
                        + DateTime.Now.ToString()
                        + "</span><span style=\"font-size: 9pt;\">]</span><span style=\"font-size: 9pt\"><br></span><font color=red><span style=\"font-size: 9pt\">"
                        + System.Web.HttpUtility.HtmlEncode(re_content)
                        + "</span></font><br><br>"
                        + old_content;
                    // Every string value goes through SqlText, which doubles single quotes so that
                    // they stay inside the quoted literals.
                    sql = "update newnotice set readuserid='" + SqlText(readuserid)
                        + "', re_content='" + SqlText(new_content)
                        + "', last_feedbacker='" + SqlText(user_name)
                        + "', last_feedback_time='" + DateTime.Now.ToString()
                        + "' where id=" + notice_key.ToString();
                    conn.ExecSQL(sql);
                    save_sucess = 1;
                }
            }
        }
        // This is written even when the login failed, so the response can come after an alert
        // script.
        Response.Write("[{\"save_sucess\":\"" + save_sucess + "\"}]");
    }

    private int checkXxtCookie() {
        int result = 1;
        // A nonzero result counts as an expired login. username is read from the cookie in either
        // case.
        int efficacy = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        if (efficacy != 0) {
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return result;
    }

    private int checkCookie() {
        int result = 1;
        int efficacy = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // relogin_url is fetched before the check but is used only in the redirect script.
        string relogin_url = new DDCommon().getReLoginIndex();
        if (efficacy != 0) {
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + relogin_url + "'</script>");
        }
        return result;
    }

    /// <summary>
    /// Looks up one user row by login name and fills the protected user fields. If no row matches,
    /// the fields keep their empty defaults, and feedback would then be saved with the reader entry
    /// "()".
    /// </summary>
    private void get_user_info(string str1) {
        string sql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SqlText(str1) + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0) {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code is replaced by a fixed marker value.
            if (user_assist_position_all_code + "CS" == "CS") {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }

    /// <summary>
    /// Turns null into an empty string and doubles each single quote, so O'Neil becomes O''Neil.
    /// </summary>
    private static string SqlText(string value) {
        return (value ?? "").Replace("'", "''");
    }
}
