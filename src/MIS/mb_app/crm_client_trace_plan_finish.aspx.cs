/*
 * Serves a page for finishing a CRM follow-up plan from a WeChat or app login. Page_Load ends the
 * response with an error code unless a login cookie is set and its validity check returns zero or
 * less. It then loads the current user's name, department and position codes. Next it reads the
 * plan named by the rId request value and copies its client and owner fields into the page's
 * hidden inputs. A permission lookup decides whether the plan query is limited to the user's own
 * or unprotected clients.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

public partial class MIS_mb_app_crm_client_trace_plan_finish : System.Web.UI.Page
{
    protected string user_username = Common.GetCookie("oabusyusername");
    protected string allcheck_box_id = "";
    protected string rKind = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Appending "CS" and comparing makes a null and an empty cookie behave alike, so this
        // branch runs only when the WeChat openid cookie holds text. The WeChat cookie is tried
        // first, then the app code; with neither, the request ends with "info_error".
        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")
        {
            int wx_efficacy = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
            // Any result above zero writes a channel-specific error code and ends the response;
            // zero or below lets the page go on.
            if (wx_efficacy > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }
        else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
        {
            int app_efficacy = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
            if (app_efficacy > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {
            Response.Write("info_error");
            Response.End();
        }

        get_user_info(user_username);
        // The Request indexer reads query string or form alike, so rId may be null; get_plan_info
        // treats null as an empty id.
        string plan_id = Request["rId"];
        get_plan_info(plan_id);

        post_url.Value = "";
        login_type.Value = "";
        username.Value = user_username;
        phone_sn.Value = user_username;
        rId.Value = plan_id;
    }

    private void get_plan_info(string rId)
    {
        // The RIGHT OUTER JOIN keeps the plan row even when no client has a matching c_flow_id,
        // and the client columns then come back null. Single quotes in rId are doubled before it
        // goes into the literal.
        string sql = "SELECT CRM_client.cId, CRM_client.c_own_id,CRM_client.client_protect_status, CRM_client.cUsername, CRM_recordsPlan.rId,CRM_recordsPlan.client_flow_id, CRM_recordsPlan.client_name, CRM_recordsPlan.contact_flow_id_list, CRM_recordsPlan.contact_name_list, CRM_recordsPlan.rUsername, CRM_recordsPlan.rUser, CRM_recordsPlan.rDate, CRM_recordsPlan.rKind, CRM_recordsPlan.rType, CRM_recordsPlan.rContent, CRM_recordsPlan.rDay, CRM_recordsPlan.rDone, CRM_recordsPlan.input_time, CRM_recordsPlan.inputor, CRM_recordsPlan.inputor_name FROM CRM_client RIGHT OUTER JOIN CRM_recordsPlan ON CRM_client.c_flow_id = CRM_recordsPlan.client_flow_id where CRM_recordsPlan.rId='" + (rId ?? "").Replace("'", "''") + "'";
        // Users scoring below 1 on this permission see only plans whose client is unprotected
        // ('0') or where they are client owner, plan owner or inputor; @username is passed either
        // way.
        if (new UserPopedomNameSpace.UserPopedom().Get_userpopedom("19.101724") < 1)
        {
            sql = sql + " and (CRM_client.client_protect_status='0' or CRM_client.cUsername=@username or CRM_recordsPlan.rUsername=@username or CRM_recordsPlan.inputor=@username)";
        }
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataSet ds = db.GetDataSet(sql, "menuTable", new string[,] { { "username", user_username } });
        DataTable dt = ds.Tables["menuTable"];
        // Only the first row is read; with no row, the hidden fields and rKind stay unchanged.
        // cUsername takes the plan's rUsername, not the client's.
        if (dt != null && dt.Rows.Count > 0)
        {
            client_name.Value = dt.Rows[0]["client_name"].ToString();
            c_flow_id.Value = dt.Rows[0]["client_flow_id"].ToString();
            cid.Value = dt.Rows[0]["cId"].ToString();
            all_check_box_id.Value = dt.Rows[0]["rType"].ToString();
            rKind = dt.Rows[0]["rKind"].ToString();
            cUsername.Value = dt.Rows[0]["rUsername"].ToString();
            cUser.Value = dt.Rows[0]["rUser"].ToString();
        }
    }

    private void get_user_info(string username)
    {
        string sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataSet ds = db.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // The same "CS" test swaps a null or empty assist code for the value the field starts
            // with, so it is never left empty once a row is found.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    private string Left(string param, int length)
    {
        string result = "";
        // Only an empty param skips Substring; otherwise length must not exceed param.Length.
        // Left("abcd", 2) gives "ab".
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
            // Right("abcd", 2) starts at 4 - 2 = 2 and gives "cd".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
