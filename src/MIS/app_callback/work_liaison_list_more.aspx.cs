/*
 * Answers a mobile app request for the next page of work liaison records as a JSON-style array
 * string. Page_Load needs username, phone_sn, page_sn and min_id, and checks them through
 * CheckAppPagesn. Then get_work_liaison_list reads up to ten records with id below min_id that the
 * user sent, or in which the user appears as a recipient or auditor. For each row, two more
 * queries fetch a feedback time and the pending auditors' names. SqlText and SqlLike escape values
 * before they are placed in SQL text.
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

public class MIS_app_callback_work_liaison_list_more : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string nowusername = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string minid = Request["min_id"];
        // Appending "" turns a missing parameter (null) into "", so absent and empty parameters
        // both get "info_error".
        if (nowusername + "" == "" || phone_sn + "" == "" || page_sn + "" == "" || minid + "" == "")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn chk = new CheckAppPagesnNamespace.CheckAppPagesn();
        int result = chk.check_pagesn(nowusername,phone_sn,page_sn);
        // Only a result of 1 passes; any other value writes "check_error".
        if (result == 1)
        {
            string aa;
            aa = get_work_liaison_list(nowusername,minid);
            // The brackets wrap the comma-joined objects, so with no rows the reply is "[]".
            Response.Write("["+aa+"]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private string get_work_liaison_list(string nowusername, string minid)
    {
        string result = "";

        DbConnNameSpace.DbConn sh = new DbConnNameSpace.DbConn();
        string sql = "";
        long minidValue;
        // When min_id is "0", empty or not a whole number, sql stays empty. Parsing it into a long
        // means only the parsed number is placed in the id< condition.
        if (minid + "" != "0" && minid + "" != "" && long.TryParse(minid, out minidValue))
        {
            string likeUser = SqlLike(nowusername);
            // The recipient and auditor columns are matched as comma-delimited lists, so user "li"
            // matches ",li," but not ",lily,". The sender is compared exactly. Top 10 with
            // descending id returns the ten newest records older than min_id, so the client sends
            // the smallest id it holds to get the next page.
            sql = "SELECT top 10 id,title,input_time,sender_name,state from work_liaison where (sendto_zs_username like '%," + likeUser + ",%' or sendto_cs_username like '%," + likeUser + ",%' or sendto_zf_username like '%," + likeUser + ",%' or sender='" + SqlText(nowusername) + "' or audit_user_name like '%," + likeUser + ",%') and id<" + minidValue + " order by id desc";
        }
        string aa = "";
        DataSet ds = sh.GetDataSet(sql, "menuTable");
        DataTable t = ds.Tables["menuTable"];
        if (t != null && t.Rows.Count > 0)
        {
            string id = "";
            string title = "";
            string input_time = "";
            string sender_name = "";
            string state = "";
            string audit_name = "";
            string feedback_time = "";
            for (int i = 0; i < t.Rows.Count; i++)
            {
                aa += "{\"sort\":\"work_liaison_info\",";
                aa += "\"sub_sort\":\"work_liaison_list\",";
                id = t.Rows[i]["id"].ToString();
                aa += "\"id\":\"" + id + "\",";
                title = HttpUtility.UrlEncode(t.Rows[i]["title"].ToString());
                aa += "\"title\":\"" + title + "\",";
                string aaa;
                aaa = t.Rows[i]["input_time"].ToString();
                // A null input_time gives "" from ToString, which falls back to the fixed
                // placeholder date.
                if (aaa + "" != "")
                {
                    input_time = Convert.ToDateTime(aaa).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    input_time = "2010-01-01";
                }
                aa += "\"input_time\":\"" + input_time + "\",";
                sender_name = HttpUtility.UrlEncode(t.Rows[i]["sender_name"].ToString());
                aa += "\"send_name\":\"" + sender_name + "\",";
                // Each row costs two extra queries, so a full page runs 1 + 2×10 = 21 queries.
                feedback_time = work_liaison_list_feedback_time(id);
                aa += "\"feedback_time\":\"" + feedback_time + "\",";
                audit_name = HttpUtility.UrlEncode(work_liaison_list_audit_name(id));
                aa += "\"audit_name\":\"" + audit_name + "\",";
                state = HttpUtility.UrlEncode(t.Rows[i]["state"].ToString());
                aa += "\"audit_state\":\"" + state + "\"},";
            }
        }
        // Every object is written with a trailing comma, so the trailing trim does the work:
        // "{a},{b}," becomes "{a},{b}".
        if (aa + "" != "" && Left(aa, 1) == ",")
        {
            aa = Right(aa, aa.Length - 1);
        }
        if (aa + "" != "" && Right(aa, 1) == ",")
        {
            aa = Left(aa, aa.Length - 1);
        }
        if (aa + "" != "")
        {
            result = aa;
        }
        return result;
    }

    private string work_liaison_list_audit_name(string send_id)
    {
        string result = "";

        DbConnNameSpace.DbConn sh = new DbConnNameSpace.DbConn();
        // Only audit rows whose audit_state equals the fixed literal are included.
        string sql = "select audit_name from work_liaison_audit where send_id='"+SqlText(send_id)+"' and audit_state='待审'";
        DataSet ds = sh.GetDataSet(sql, "audit_nameTable");
        DataTable t = ds.Tables["audit_nameTable"];
        if (t != null && t.Rows.Count > 0)
        {
            for (int i = 0; i < t.Rows.Count; i++)
            {
                // Each name is prefixed with the "、" separator, and the leading trim below removes
                // the first one: "、A、B" becomes "A、B".
                result += "、" + t.Rows[i]["audit_name"].ToString() ;
            }
        }

        if (result + "" != "" && Left(result, 1) == "、")
        {
            result = Right(result, result.Length - 1);
        }
        if (result + "" != "" && Right(result, 1) == "、")
        {
            result = Left(result, result.Length - 1);
        }

        return result;
    }

    private string work_liaison_list_feedback_time(string send_id)
    {
        string result = "";

        DbConnNameSpace.DbConn sh = new DbConnNameSpace.DbConn();
        string sql = "select feedback_time from work_liaison_feedback where send_id='" + SqlText(send_id) + "'";
        DataSet ds = sh.GetDataSet(sql, "feedback_timeTable");
        DataTable t = ds.Tables["feedback_timeTable"];
        if (t != null && t.Rows.Count > 0)
        {
            // Only the first returned row is used, and its value is written into the reply as
            // ToString gives it, with no URL encoding.
            result = t.Rows[0]["feedback_time"].ToString();
        }

        return result;
    }

    private string SqlText(string value)
    {
        // Doubling single quotes keeps the value inside a SQL string literal. A null value becomes
        // "".
        return (value + "").Replace("'", "''");
    }

    private string SqlLike(string value)
    {
        // "[", "%" and "_" are LIKE wildcards; wrapping each in brackets makes it match literally.
        // "[" is replaced first so that the brackets added afterwards are not escaped again.
        return SqlText(value).Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
    }

    private string Left(string param, int length)
    {
        // Substring throws when length exceeds the string's length, so callers test that the
        // string is non-empty before taking one character.
        return param.Substring(0, length);
    }

    //right函数 
    private string Right(string param, int length)
    {
        //start at the index based on the lenghth of the sting minus 
        //the specified lenght and assign it a variable 
        return param.Substring(param.Length - length, length);
    }
}
