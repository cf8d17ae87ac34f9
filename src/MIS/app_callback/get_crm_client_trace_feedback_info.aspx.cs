/*
 * Answers an app request with the feedback entries attached to one CRM record, written to the
 * response as a JSON-style array. Page_Load requires username, phone_sn, page_sn and rId, then has
 * CheckAppPagesn validate the page serial. get_user_info must run before
 * get_client_trace_view_popedom, because it fills the user_* fields that the record-level
 * permission query matches on. The caller needs the general popedom or a match on the record;
 * otherwise an empty array is written. get_feedback_list builds the array body from scm_feedback
 * rows, newest first.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DbConnNameSpace;
using HtmlToNtextNameSpace;
using ClearHtmlNamespace;
using CheckAppPagesnNamespace;

public partial class MIS_app_callback_get_crm_client_trace_feedback_info : System.Web.UI.Page
{
    /// <summary>
    /// Set from the request in Page_Load and used in every username match of the permission query.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Default that get_user_info keeps when it finds no row or an empty code, so the position LIKE
    /// patterns are never built from an empty code, which with '_%' would match every non-empty
    /// position_all_code.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "jalnevik2015";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username;
        string phone_sn;
        string page_sn;
        string rId;

        username = Request["username"];
        user_username= username;
        phone_sn = Request["phone_sn"];
        page_sn = Request["page_sn"];
        rId = Request["rId"];

        // Appending "CS" and comparing with "CS" is true only for null or empty values: a missing
        // rId gives null + "CS" == "CS", so info_error is written.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || rId + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesn oCheckAppPagesn = new CheckAppPagesn();
        int check_pagesn;
        // Only a return of 1 counts as a valid serial; any other value writes check_error.
        check_pagesn = oCheckAppPagesn.check_pagesn(username, phone_sn, page_sn);
        if (check_pagesn == 1)
        {
            get_user_info(username);

            // Access is refused only when the general popedom result is below 1 and the record
            // check is not 1; because && short-circuits, the record query runs only when the
            // general check fails.
            if (new UserPopedomNameSpace.UserPopedom().AppGet_userpopedom(username, "19.101724") < 1 && get_client_trace_view_popedom(rId) != 1)
            {
                Response.Write("[]");
                return;
            }

            string feedback_list = get_feedback_list(rId);

            // get_feedback_list returns comma-joined objects or an empty string, so no rows gives
            // [].
            Response.Write("[" + feedback_list + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_feedback_list(string rId)
    {
        string result_str = "";
        DbConn Conn = new DbConn();

        string sSql = "";
        // SqlText doubles single quotes in rId so the value stays inside its string literal.
        sSql = "select * from scm_feedback where source_sort='CDM客户信息交互' and source_id='" + SqlText(rId) + "' order by feedback_time desc";

        string boby_str = "";

        ClearHtml oClearHtml = new ClearHtml();
        HtmlToNtext oHtmlToNtext = new HtmlToNtext();

        DataSet ds = Conn.GetDataSet(sSql, "menuTable");
        DataTable dTable = ds.Tables["menuTable"];
        if (dTable != null && dTable.Rows.Count > 0)
        {
            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                //富文本转文本
                string id = dTable.Rows[i]["id"].ToString();
                string feedback_user_IP = dTable.Rows[i]["feedback_user_IP"].ToString();
                string feedback_time = dTable.Rows[i]["feedback_time"].ToString();
                string feedbackor = dTable.Rows[i]["feedbackor"].ToString();
                string feedback_dept = dTable.Rows[i]["feedback_dept"].ToString();

                string feedback_content = oClearHtml.GetClearHtml(oHtmlToNtext.GetHtml(dTable.Rows[i]["feedback_content"].ToString()));

                // Text fields are URL-encoded so quotes or line breaks in them cannot end the JSON
                // string; id is written as stored.
                boby_str += "{\"id\":\"" + id + "\",";
                boby_str += "\"feedbackor\":\"" + HttpUtility.UrlEncode(feedbackor) + "\",";
                boby_str += "\"feedback_dept\":\"" + HttpUtility.UrlEncode(feedback_dept) + "\",";
                boby_str += "\"feedback_time\":\"" + HttpUtility.UrlEncode(feedback_time) + "\",";
                // Every object ends with a comma, e.g. two rows give {..},{..}, and the trailing
                // comma is cut below.
                boby_str += "\"feedback_content\":\"" + HttpUtility.UrlEncode(feedback_content) + "\"},";
            }
        }

        if (boby_str + "CS" != "CS" && Left(boby_str, 1) == ",")
        {
            boby_str = Right(boby_str, boby_str.Length - 1);
        }

        if (boby_str + "CS" != "CS" && Right(boby_str, 1) == ",")
        {
            // Drops the last character, turning "{a},{b}," into "{a},{b}".
            boby_str = Left(boby_str, boby_str.Length - 1);
        }

        if (boby_str + "CS" != "CS")
        {
            result_str = boby_str;
        }

        return result_str;
    }

    //取指定长度的字符串
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // An empty param returns "" without calling Substring; callers pass a length no
            // greater than param.Length.
            result = param.Substring(0, length);
        }
        return result;
    }

    //取指定长度的字符串
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters, starting at index param.Length - length.
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    //SQL 字符串转义
    private string SqlText(string value)
    {
        if (value == null)
        {
            return "";
        }
        // Null becomes "" so the concatenated SQL in the callers always gets a value.
        return value.Replace("'", "''");
    }

    private void get_user_info(string username)
    {
        string sSql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlText(username) + "'";
        DbConn Conn = new DbConn();
        DataSet ds = Conn.GetDataSet(sSql, "menuTable");
        DataTable dTable = ds.Tables["menuTable"];
        // Only the first row is used; with no row, the user_* fields keep their defaults.
        if (dTable != null && dTable.Rows.Count > 0)
        {
            user_name = dTable.Rows[0]["name"].ToString();
            user_dept = dTable.Rows[0]["userdept"].ToString();
            user_position_all_code = dTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dTable.Rows[0]["assist_position_all_code"].ToString();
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

    //权限查看(是否能看到指定的ID)
    private int get_client_trace_view_popedom(string rid)
    {
        int popedom = 0;
        DbConn Conn = new DbConn();

        string sSql;
        // A row comes back if the user owns the record, appears in its comma-wrapped popedom or zf
        // lists, or the linked client is unprotected, protected to this user, or lists the user or
        // one of their position codes for edit or check. A row also comes back when the record
        // owner's position code starts with one of the user's codes and has at least one more
        // character.
        sSql = sSql = "select CRM_records.rid "
        + " FROM CRM_client RIGHT OUTER JOIN CRM_records ON CRM_client.c_flow_id = CRM_records.client_flow_id LEFT OUTER JOIN "
        + " mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ON "
        + " CRM_records.rusername = userinf.username where CRM_records.rid='" + SqlText(rid) + "' and "
        + " (CRM_records.rusername='" + SqlText(user_username) + "' or (CRM_records.popedom_username like '%," + SqlText(user_username) + ",%')"
        + " or (CRM_records.zf_username like '%," + SqlText(user_username) + ",%')"

        + " or (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername='" + SqlText(user_username) + "')"
        + " or CRM_client.edit_username like '%," + SqlText(user_username) + ",%'"
        + " or CRM_client.edit_position_code like '%," + SqlText(user_position_all_code) + ",%'"
        + " or CRM_client.edit_position_code like '%," + SqlText(user_assist_position_all_code) + ",%'"
        + " or CRM_client.check_username like '%," + SqlText(user_username) + ",%'"
        + " or CRM_client.check_position_code like '%," + SqlText(user_position_all_code) + ",%'"
        + " or CRM_client.check_position_code like '%," + SqlText(user_assist_position_all_code) + ",%'"
        + " or mis_position.position_all_code like '" + SqlText(user_position_all_code) + "_%'"
        + " or mis_position.position_all_code like '" + SqlText(user_assist_position_all_code) + "_%'))";

        DataSet ds = Conn.GetDataSet(sSql, "menuTable");
        DataTable dTable = ds.Tables["menuTable"];//读取指定的客户数据
        // Any matching row gives 1; zero rows leaves 0, which Page_Load treats as no access when
        // the general check also fails.
        if (dTable.Rows.Count > 0)
        {
            popedom = 1;
        }

        return popedom;
    }
}
