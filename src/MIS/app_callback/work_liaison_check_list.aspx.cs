/*
 * Answers a mobile app callback with a bracketed, JSON-style list of up to ten work liaison items
 * that are waiting for the requesting user's audit and have an id above the client's max_id.
 * Page_Load first validates four request parameters and checks them with CheckAppPagesn. It then
 * calls get_work_liaison_check_list, which runs one query for the items and one further query per
 * row through work_liaison_audit_name. Each level trims a stray leading or trailing separator with
 * Left and Right. The response is "info_error", "check_error" or "[...]".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DbConnNameSpace;

public class MIS_app_callback_work_liaison_check_list : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string nowusername = Request["username"];
        string the_phone_sn = Request["phone_sn"];
        string the_page_sn = Request["page_sn"];
        string maxid = Request["max_id"];
        // Appending "CS" and comparing to "CS" treats null and empty alike, so any missing
        // parameter writes info_error.
        if (nowusername + "CS" == "CS" || the_phone_sn + "CS" == "CS" || the_page_sn + "CS" == "CS" || maxid + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn check_app_pagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_value = check_app_pagesn.check_pagesn(nowusername, the_phone_sn, the_page_sn);
        // Only a result of exactly 1 continues; every other value writes check_error.
        if (check_value == 1)
        {
            string return_str = "";
            string work_liaison_check_str = get_work_liaison_check_list(nowusername, maxid);
            if (work_liaison_check_str + "CS" != "CS")
            {
                return_str = return_str + "," + work_liaison_check_str;
            }

            if (return_str + "CS" != "CS" && Left(return_str, 1) == ",")
            {
                return_str = Right(return_str, return_str.Length - 1);
            }
            if (return_str + "CS" != "CS" && Right(return_str, 1) == ",")
            {
                return_str = Left(return_str, return_str.Length - 1);
            }

            Response.Write("[" + return_str + "]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_work_liaison_check_list(string nowusername, string maxid)
    {
        string return_str = "";

        long max_id_value;
        // A non-numeric max_id returns an empty string, which makes the page write "[]" instead of
        // running the query.
        if (!long.TryParse(maxid, out max_id_value))
        {
            return return_str;
        }
        // Doubling single quotes lets the username sit inside the quoted SQL literal below.
        string safe_username = (nowusername ?? "").Replace("'", "''");

        DbConn con = new DbConn();
        string sql = "";
        // Because of top 10 with descending id, the query returns the ten newest matching rows
        // above max_id, not the ten just after it.
        sql = "SELECT top 10 work_liaison.id,work_liaison.title,work_liaison.input_time,work_liaison.sender_name,work_liaison.sendto_zs_name,work_liaison.sendto_cs_name FROM work_liaison INNER JOIN work_liaison_audit ON (work_liaison.work_liaison_id = work_liaison_audit.work_liaison_id) where work_liaison.id>" + max_id_value + " and work_liaison_audit.audit_state='待审' and work_liaison_audit.auditor='" + safe_username + "' order by work_liaison.id desc";

        string json_data = "";
        DataSet ds = con.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string id_str = "";
            string title_str = "";
            string input_time_str = "";
            string send_name_str = "";
            string audit_state_str = "";
            string audit_name_str = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                json_data = json_data + "{\"sort\":\"work_liaison_info\","; //工作联络单信息
                json_data = json_data + "\"sub_sort\":\"work_liaison_check\",";
                id_str = dt.Rows[i]["id"].ToString();
                json_data = json_data + "\"id\":\"" + id_str + "\",";
                // Title, sender and auditor names are URL-encoded, so quotes in them cannot break
                // the hand-built JSON; id and time are written raw.
                title_str = HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                json_data = json_data + "\"title\":\"" + title_str + "\",";
                string the_input_time = dt.Rows[i]["input_time"].ToString();
                // An empty input_time falls back to a date-only string, unlike the "yyyy-MM-dd
                // HH:mm:ss" form used otherwise.
                if (the_input_time + "CS" != "CS")
                {
                    input_time_str = Convert.ToDateTime(the_input_time).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    input_time_str = "2010-01-01";
                }
                json_data = json_data + "\"input_time\":\"" + input_time_str + "\",";
                send_name_str = HttpUtility.UrlEncode(dt.Rows[i]["sender_name"].ToString());
                json_data = json_data + "\"send_name\":\"" + send_name_str + "\",";
                // This runs one extra database query for each returned row.
                audit_name_str = HttpUtility.UrlEncode(work_liaison_audit_name(id_str));
                json_data = json_data + "\"audit_name\":\"" + audit_name_str + "\",";
                audit_state_str = HttpUtility.UrlEncode("待审");
                json_data = json_data + "\"audit_state\":\"" + audit_state_str + "\"},";
            }

        }
        if (json_data + "CS" != "CS" && Left(json_data, 1) == ",")
        {
            json_data = Right(json_data, json_data.Length - 1);
        }
        if (json_data + "CS" != "CS" && Right(json_data, 1) == ",")
        {
            json_data = Left(json_data, json_data.Length - 1);
        }
        if (json_data + "CS" != "CS")
        {
            return_str = json_data;
        }
        return return_str;
    }

    private string work_liaison_audit_name(string send_id)
    {
        string return_str = "";
        DbConn con = new DbConn();
        // Rows are matched on send_id using the work_liaison id. Every pending auditor name is
        // joined with "、", so two rows give "A、B".
        string sql = "select audit_name from work_liaison_audit where send_id='" + (send_id ?? "").Replace("'", "''") + "' and audit_state='待审'";
        DataSet ds = con.GetDataSet(sql, "audit_nameTable");
        DataTable dt = ds.Tables["audit_nameTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                return_str = return_str + "、" + dt.Rows[i]["audit_name"].ToString();
            }
        }

        if (return_str + "CS" != "CS" && Left(return_str, 1) == "、")
        {
            return_str = Right(return_str, return_str.Length - 1);
        }
        if (return_str + "CS" != "CS" && Right(return_str, 1) == "、")
        {
            return_str = Left(return_str, return_str.Length - 1);
        }
        return return_str;
    }

    //取左边
    private string Left(string param, int length)
    {
        // Substring throws if length exceeds the string. Callers pass 1 or Length-1 only after a
        // non-empty check.
        return param.Substring(0, length);
    }

    //取右边
    private string Right(string param, int length)
    {
        return param.Substring(param.Length - length, length);
    }
}
