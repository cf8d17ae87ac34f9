/*
 * Shows one pending work-liaison audit to the signed-in user, and sets the protected strings that
 * the page markup reads. Page_Load first validates the session with one of two cookie checks; both
 * set username, which every later query uses. It then stops unless a pending audit row matches the
 * request, and loads the liaison's header fields. It also flags whether any audit on the liaison
 * was rejected. If the user's newest audit row is still pending while a rejection exists, it ends
 * the liaison and its audit rows in the database before resolving the auditor's display name.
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

public class MIS_weixin_oa_work_liaison_detail_audit : System.Web.UI.Page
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

    protected string audit_types = "";
    protected string audit_types_name = "";

    protected string rs2content = "";
    protected string audit_state = "";
    protected string auditor = "";
    /// <summary>
    /// Stays "0" unless some audit row for this send id has the rejection result "不同意", in which
    /// case it becomes "1".
    /// </summary>
    protected string audit_flag = "0";
    protected string user_name_i = "";




    /// <summary>
    /// Every query is built by joining text, and each user-supplied value is first passed through
    /// SqlQuote. Response.End stops the request, so a failed check or a missing pending row leaves
    /// the later steps unrun.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        int check_value = 1;
         // Choose the check by whether the app verify-code cookie is present. Either check returns
         // 1 for a valid session and 0 otherwise.
         if (Common.GetCookie("oabusyappverifycode") != "")
        {
            check_value = checkXxtCookie();
        }
        else
        {
            check_value = checkCookie();
        }
        string sql;
        DataSet ds;
        DataTable dt;
        int i;
        int i2;

        if (check_value == 1)
        {
            id = Request["id"] ?? "";
            work_liaison_id = Request["work_liaison_id"] ?? "";
            // Hour-precision timestamp with the username appended, so the value changes each hour
            // and differs between users.
            time_stamp = Convert.ToDateTime(System.DateTime.Now).ToString("yyyyMMddHH") + username;
            // Fills the user_* fields; if no user row matches, they keep their empty defaults.
            get_user_info(username);
            DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
            UserPopedomNameSpace.UserPopedom up = new UserPopedomNameSpace.UserPopedom();
            // Two permission codes read for the same user; a value below 1 means the user lacks
            // that permission and gets narrower filters below.
            int pepedom_value = up.AppGet_userpopedom(username, "00.100185");
            int pepedom_value2 = up.AppGet_userpopedom(username, "00.100211");

            string str_insert = " and work_liaison_audit.send_id='" + SqlQuote(id) + "'";
            // Appending "CS" and comparing is this file's empty test: null and "" both give "CS".
            // A supplied work_liaison_id replaces the send_id filter.
            if (work_liaison_id + "CS" != "CS")
            {
                str_insert = " and work_liaison_audit.work_liaison_id='" + SqlQuote(work_liaison_id) + "'";
            }
            sql = "SELECT work_liaison.*,work_liaison_audit.work_liaison_id,work_liaison_audit.audit_state,work_liaison_audit.auditor FROM work_liaison INNER JOIN work_liaison_audit ON (work_liaison.work_liaison_id = work_liaison_audit.work_liaison_id) where work_liaison_audit.audit_state='待审'" + str_insert;
            if (pepedom_value < 1)
            {
                sql = sql + " and work_liaison_audit.auditor='" + SqlQuote(username) + "'";
            }
            sql = sql + " order by work_liaison.ID desc";

            ds = db_conn.GetDataSet(sql, "dtst2");
            dt = ds.Tables["dtst2"];
            // No pending row for this request, or none assigned to this user when the first
            // permission is missing, ends the page with an alert.
            if (dt == null || dt.Rows.Count <= 0)
            {
                HtmEndNameSpace.HtmEnd end = new HtmEndNameSpace.HtmEnd();
                end.GetAlert("该联络单已审或不需要审核。");
                Response.End();
            }

            string sql_view;
            sql_view = "SELECT work_liaison.*, work_liaison_audit.auditor FROM work_liaison LEFT OUTER JOIN work_liaison_audit ON work_liaison.ID = work_liaison_audit.send_id";
            sql = "select top 1 * from (" + sql_view + ") cs_view where id='" + SqlQuote(id) + "'";
            // Without either permission the user sees the liaison only when named in a recipient
            // or audit list, or as sender or auditor. The LIKE pattern matches a name only when it
            // sits between commas, and for recipients only in the listed states.
            if (pepedom_value < 1 && pepedom_value2 < 1)
            {
                string user_q = SqlQuote(username);
                sql = sql + " and (((sendto_zs_username like '%," + user_q + ",%' or sendto_cs_username like '%," + user_q + ",%' or sendto_zf_username like '%," + user_q + ",%') and (state='已送达' or state='已发送' or state='进行中' or state='已结案')) or sender='" + user_q + "' or audit_user_name like '%," + user_q + ",%' or auditor='" + user_q + "')";
            }

            DataSet ds1 = db_conn.GetDataSet(sql, "dtst1");
            DataTable dt1 = ds1.Tables["dtst1"];
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                // If this lookup returns nothing, id and the header fields keep their earlier
                // values.
                id = dt1.Rows[0]["id"].ToString();
                sender_i = dt1.Rows[0]["sender"].ToString();
                sendto_zs_username = dt1.Rows[0]["sendto_zs_username"].ToString();
                sendto_cs_username = dt1.Rows[0]["sendto_cs_username"].ToString();
                title = keepformat1(Server.HtmlEncode(dt1.Rows[0]["title"].ToString()));
                type_name = Server.HtmlEncode(dt1.Rows[0]["type_name"].ToString());

                audit_types = dt1.Rows[0]["audit_types"].ToString();
                // An audit_types of "1" selects "审核"; anything else, including empty, selects
                // "会签".
                if (audit_types + "CS" == "1CS")
                {
                    audit_types_name = "审核";
                }
                else
                {
                    audit_types_name = "会签";
                }
            }

            sql = "select * from work_liaison_audit where send_id='" + SqlQuote(id) + "'";
            if (work_liaison_id + "CS" != "CS")
            {
                sql = sql + " and work_liaison_id='" + SqlQuote(work_liaison_id) + "'";
            }
            DataSet ds1_2 = db_conn.GetDataSet(sql, "datast4");
            DataTable dt1_2 = ds1_2.Tables["datast4"];
            if (dt1_2 != null && dt1_2.Rows.Count > 0)
            {
                // Stops at the first rejected row, since one rejection is enough to set the flag.
                for (i2 = 0; i2 < dt1_2.Rows.Count; i2++)
                {
                    if (dt1_2.Rows[i2]["audit_result"].ToString() + "CS" == "不同意CS")
                    {
                        audit_flag = "1";
                        break;
                    }
                }
            }

            // Ordered newest first, so row 0 is the user's latest audit on this send id or liaison
            // id.
            sql = "select * from work_liaison_audit where auditor='" + SqlQuote(username) + "' and (send_id='" + SqlQuote(id) + "' or work_liaison_id='" + SqlQuote(work_liaison_id) + "') order by id desc";
            DataSet ds2 = db_conn.GetDataSet(sql, "datast3");
            DataTable dt2 = ds2.Tables["datast3"];
            if (dt2 != null && dt2.Rows.Count > 0)
            {
                rs2content = dt2.Rows[0]["audit_opinion"].ToString();
                auditor = dt2.Rows[0]["auditor"].ToString();
                audit_state = dt2.Rows[0]["audit_state"].ToString();

                // A pending row when another audit already rejected the liaison cannot change the
                // outcome. The code therefore shows it as audited and runs two updates in one
                // batch: the liaison, found by the row's own work_liaison_id, is set to "已中止".
                // Every audit row matching the send id or liaison id is set to "已审".
                if (audit_state + "CS" == "待审CS" && audit_flag + "CS" == "1CS")
                {
                    audit_state = "已审";
                    db_conn.ExecSQL("update work_liaison set state='已中止' where work_liaison_id='" + SqlQuote(dt2.Rows[0]["work_liaison_id"].ToString()) + "';update work_liaison_audit set audit_state='已审' where send_id='" + SqlQuote(id) + "' or work_liaison_id='" + SqlQuote(work_liaison_id) + "';");
                }
            }

            // When no audit row was found, auditor is empty, the lookup matches nothing and
            // user_name_i stays empty.
            sql = "SELECT name from userinf where username='" + SqlQuote(auditor) + "'";
            DataSet ds3 = db_conn.GetDataSet(sql, "datast5");
            DataTable dt3 = ds3.Tables["datast5"];
            if (dt3 != null && dt3.Rows.Count > 0)
            {
                user_name_i = dt3.Rows[0]["name"].ToString();
            }



        }
        else
        {
            Response.End();
        }
    }

    /// <summary>
    /// Session check used when the app verify-code cookie is present. Unlike checkCookie, it alerts
    /// on failure without redirecting.
    /// </summary>
    private int checkXxtCookie()
    {
        int check_value = 1;
        int ue_check = 0;

        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        ue_check = ue.AppXxt_GetUserEfficacy();

        username = Common.GetCookie("oabusyusername");

        if (ue_check != 0)
        {
            check_value = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }

        return check_value;
    }

    private void get_user_info(string str1)
    {
        // Takes the first matching row from the user view.
        string sql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SqlQuote(str1) + "'";
        DbConnNameSpace.DbConn db_conn = new DbConnNameSpace.DbConn();
        DataSet ds = db_conn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assistant position code is replaced with a fixed non-empty marker, so the
            // field is never left blank.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }

    }

    private int checkCookie()
    {
        int check_value = 1;
        int ue_check = 0;

        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        ue_check = ue.wx_GetUserEfficacy();

        username = Common.GetCookie("oabusyusername");

        DDCommon dd = new DDCommon();
        // The re-login address is fetched before the check, and used only in the redirect script
        // when validation fails.
        string LoginUrl = dd.getReLoginIndex();
        if (ue_check != 0)
        {
            check_value = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + LoginUrl + "'</script>");
        }

        return check_value;
    }

    private string keepformat1(string str)
    {
        // Empty text becomes &nbsp; so the rendered cell keeps its height.
        if (str + "CS" == "CS")
        {
            str = "&nbsp;";
        }

        return str;
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL string literal; null
    /// becomes an empty string.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return (value ?? "").Replace("'", "''");
    }


}
