/*
 * Marks a notice as received by the current user and answers as an AJAX endpoint. Page_Load picks
 * one of two login checks, depending on whether the "oabusyappverifycode" cookie is non-empty;
 * both checks fill username from a cookie. Only a result of 1 reads notice_id and inf_feedback_id
 * and runs confirm_receive_notice. That method looks up the user's ID, rewrites the notice's
 * reader list and the feedback row, then writes a JSON success array. On any other result the
 * response ends after the alert script.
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
using System.Data.SqlClient;
using DbConnNameSpace;

public partial class MIS_app_msg_notice_confirm_ajax : System.Web.UI.Page
{
    protected string username = "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string notice_type = "";
    protected string sendusername = "";
    protected string all_popedom = "";
    protected string page_sn = "";
    protected string page_content = "";
    protected string min_id = "";
    protected string notice_id = "";
    protected string inf_feedback_id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        int intCookie = 1;
        // With a non-empty verify-code cookie the app check only shows an alert on failure; the
        // other check also redirects to the re-login URL.
        if (Common.GetCookie("oabusyappverifycode") != "") intCookie = checkXxtCookie();
        else intCookie = checkCookie();

        if (intCookie == 1)
        {
            // Missing parameters become empty strings, so the later statements match no rows
            // instead of failing on null.
            notice_id = Request["notice_id"] == null ? "" : Request["notice_id"];
            inf_feedback_id = Request["inf_feedback_id"] == null ? "" : Request["inf_feedback_id"];
            confirm_receive_notice();
        }
        else Response.End();
    }

    private int checkXxtCookie()
    {
        int intCookie = 1;
        int temp = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // Any nonzero result from the efficacy call counts as expired.
        if (temp != 0) 
        {
            intCookie = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }

        return intCookie;
    }

    private int checkCookie()
    {
        int intCookie = 1;
        int temp = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string login_url = new DDCommon().getReLoginIndex();
        if (temp != 0) 
        {
            intCookie = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='"+ login_url +"'</script>");
        }
        return intCookie;
    }

    private void confirm_receive_notice()
    {
        get_user_info(username);

        //获取该公告的已阅读人
        string sql = "select readuserid from newnotice where ID='" + notice_id.Replace("'", "''") + "'";
        string readuserid = "";
        DbConn d = new DbConn();
        DataSet ds = d.GetDataSet(sql, "news_infoTable");
        DataTable dt = ds.Tables["news_infoTable"];

        if ((dt != null) && (dt.Rows.Count > 0))
        {
            readuserid = dt.Rows[0]["readuserid"].ToString();
        }
        if (readuserid != "")
        {
            // Removes an existing "(id)" entry before the append below, so repeated confirmations
            // keep one copy. For user 7, "(3)(7)" becomes "(3)" and then "(3)(7)" again.
            readuserid = readuserid.Replace("(" + user_id + ")", "");

        }

        //更新公告的已阅读人为此人
        readuserid = readuserid + "(" + user_id + ")";

        //更新到inf_feedback表中
        string now_status = "已理解！";
        string browsed = "已签收";
        // Both statements are sent in one call. The feedback row changes only if its feedback_user
        // matches the caller, but the notice's reader list is updated either way.
        string sql2 = "update inf_feedback set browsed='" + browsed + "', now_status='" + now_status + "', feedback_time='" + DateTime.Now.ToString() + "' where id='" + inf_feedback_id.Replace("'", "''") + "' and feedback_user=@username;update newnotice set readuserid='" + readuserid.Replace("'", "''") + "' where id='"+ notice_id.Replace("'", "''") +"'";
        d.ExecSQL(sql2, new string[,] { { "username", username } });

        string rnt = "[{\"save_sucess\":\"1\"}]";
        Response.Write(rnt);

    }

    //根据用户名获取用户信息，分割函数
    private void get_user_info(string str1)
    {
        // Only the first row is read. With no match, every user field keeps its empty default.
        string sql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";
        DbConn d = new DbConn();
        DataSet newds = d.GetDataSet(sql, "menuTable");
        DataTable DT_combined_popedom = newds.Tables["menuTable"];

        if ((DT_combined_popedom != null) && (DT_combined_popedom.Rows.Count > 0))
        {
            user_id = DT_combined_popedom.Rows[0]["ID"].ToString();
            user_name = DT_combined_popedom.Rows[0]["name"].ToString();
            user_dept = DT_combined_popedom.Rows[0]["userdept"].ToString();
            user_position_all_code = DT_combined_popedom.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = DT_combined_popedom.Rows[0]["assist_position_all_code"].ToString();
            // Appending "CS" equals "CS" only when the value is empty, so an empty code is
            // replaced with a fixed literal.
            if (user_assist_position_all_code + "CS" == "CS") user_assist_position_all_code = "jalnevik2015";
            user_level = DT_combined_popedom.Rows[0]["userlevel"].ToString();
        }
    }

}
