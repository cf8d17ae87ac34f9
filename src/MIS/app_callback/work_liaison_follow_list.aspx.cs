/*
 * Returns a mobile app's follow-up list of work liaison records as a hand-built JSON array.
 * Page_Load checks that four request parameters are present and passes the user and session values
 * to check_pagesn. It then asks get_work_liaison_follow_list for up to ten records. For each
 * record, that method runs two more queries, one for the feedback time and one for the pending
 * auditor names. Separators are added in front of or behind each piece and then trimmed with the
 * Left and Right helpers.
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
using System.Data.OleDb;
using System.Security.Cryptography;

public partial class MIS_app_callback_work_liaison_follow_list : System.Web.UI.Page
{ 

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string maxid = Request["max_id"];

        // Appending "" turns a null parameter into "", so a missing parameter and an empty one
        // both produce "info_error".
        if (username + "" == "" || phone_sn + "" == "" || page_sn + "" == "" || maxid + "" == "")
        {
            Response.Write("info_error");
            return;
        }

        CheckAppPagesnNamespace.CheckAppPagesn checkapppagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int checkpagesn = checkapppagesn.check_pagesn(username, phone_sn, page_sn);
        // Only a result of exactly 1 builds the list; any other value writes "check_error".
        if (checkpagesn == 1)
        {
            string strrow = "";

            #region 联系单信息

            string work_liaison_info = get_work_liaison_follow_list(username, maxid);
            if (work_liaison_info + "" != "")
            {
                strrow = strrow + "," + work_liaison_info;
            }

            #endregion
            #region 去掉多余逗号

            // If no records match, strrow stays "" and the response is "[]"; otherwise ",{...}"
            // becomes "{...}".
            if (strrow + "" != "" && Left(strrow, 1) == ",")
            {
                strrow = Right(strrow, strrow.Length - 1);
            }
            if (strrow + "" != "" && Right(strrow, 1) == ",")
            {
                strrow = Left(strrow, strrow.Length - 1);
            }

            #endregion

            Response.Write("[" + strrow + "]");
        }
        else
        {
            Response.Write("check_error");
        }      
    }

    /// <summary>
    /// 联系单列表
    /// </summary>
    private string get_work_liaison_follow_list(string nowusername,string maxid)
    {
        string r = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();

        long maxidvalue;
        // A non-numeric max_id returns "" here, so the client gets "[]" rather than an error.
        if (!long.TryParse(maxid, out maxidvalue))
        {
            return r;
        }
        // Quotes are doubled so the name stays inside the SQL literal. The characters [, % and _
        // are bracketed so LIKE matches them literally. "[" is replaced first; otherwise the
        // brackets added for % and _ would be escaped again. Example: "a_b" becomes "a[_]b".
        string safeusername = nowusername.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");

        string str_row = "";
        // The pattern only matches the name with a comma on each side, so "li" does not match
        // ",lisi,". Only the two listed state values are kept. The query takes the ten highest ids
        // above max_id: with max_id 0 and 25 matches, ids 25 down to 16 are returned.
        string strwhere = "SELECT top 10 id,title,input_time,sender_name,state from work_liaison where (sendto_zs_username like '%," + safeusername + ",%' "
        + "or sendto_cs_username like '%," + safeusername + ",%' or sendto_zf_username like '%," + safeusername + ",%') "
        + "and (state='已送达' or state='进行中') and id>" + maxidvalue + " order by id desc";

        DataSet ds = conn.GetDataSet(strwhere, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            int i;

            string send_id = "";
            string title = "";
            string input_time = "";
            string send_name = "";
            string audit_state = "";
            string audit_name = "";
            string feedback_time = "";
            // Each row adds one object ending in "},". Text fields are URL-encoded so quotes or
            // non-ASCII text cannot break the hand-built JSON. id and the times are written
            // unencoded.
            for (i = 0; i < dt.Rows.Count; i++)
            {
                #region sort
                str_row = str_row + "{\"sort\":\"work_liaison_info\",";
                str_row = str_row + "\"sub_sort\":\"work_liaison_follow\",";
                #endregion

                #region id
                send_id = dt.Rows[i]["id"].ToString();
                str_row = str_row + "\"id\":\"" + send_id + "\",";
                #endregion

                #region title
                title = HttpUtility.UrlEncode(dt.Rows[i]["title"].ToString());
                str_row = str_row + "\"title\":\"" + title + "\",";
                #endregion

                #region input_time
                string ret_val = dt.Rows[i]["input_time"].ToString();
                if (ret_val + "" != "")
                {
                    // An empty input_time falls back to a fixed date with no time part, so this
                    // field's format differs between rows.
                    input_time = Convert.ToDateTime(ret_val).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    input_time = "2010-01-01";
                }
                str_row = str_row + "\"input_time\":\"" + input_time + "\",";
                #endregion

                #region send_name
                send_name = HttpUtility.UrlEncode(dt.Rows[i]["sender_name"].ToString());
                str_row = str_row + "\"send_name\":\"" + send_name + "\",";
                #endregion

                #region feedback_time
                // Each row costs two extra queries, so a full page runs up to 21 queries in total.
                feedback_time = work_liaison_follow_feedback_time(send_id);
                // feedback_time is the column's raw ToString, not reformatted like input_time.
                str_row = str_row + "\"feedback_time\":\"" + feedback_time + "\",";
                #endregion

                #region audit_name
                audit_name = HttpUtility.UrlEncode(work_liaison_follow_audit_name(send_id));
                str_row = str_row + "\"audit_name\":\"" + audit_name + "\",";
                #endregion

                #region audit_state
                audit_state = HttpUtility.UrlEncode(dt.Rows[i]["state"].ToString());
                str_row = str_row + "\"audit_state\":\"" + audit_state + "\"},";
                #endregion
            }
        }

        #region 去掉多余逗号

        if (str_row + "" != "" && Left(str_row, 1) == ",")
        {
            str_row = Right(str_row, str_row.Length - 1);
        }
        // This removes the "," left after the last "}".
        if (str_row + "" != "" && Right(str_row, 1) == ",")
        {
            str_row = Left(str_row, str_row.Length - 1);
        }

        #endregion

        if (str_row + "" != "")
        {
            r = str_row;
        }

        return r;
    }

    private string work_liaison_follow_audit_name(string send_id)
    {
        string r = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        // Only audit rows still in the pending state listed here are joined into the name list.
        string strnamewhere = "select audit_name from work_liaison_audit where send_id='" + send_id + "' and audit_state='待审'";
        DataSet dsname = conn.GetDataSet(strnamewhere, "audit_nameTable");
        DataTable dtname = dsname.Tables["audit_nameTable"];
        if (dtname != null && dtname.Rows.Count > 0)
        {
            for (int i = 0; i < dtname.Rows.Count; i++)
            {
                // The separator is prefixed each time and the first one stripped below, so "、A、B"
                // becomes "A、B".
                r = r + "、" + dtname.Rows[i]["audit_name"].ToString();
            }
        }
        #region 去掉多余逗号

        if (r + "" != "" && Left(r, 1) == "、")
        {
            r = Right(r, r.Length - 1);
        }
        if (r + "" != "" && Right(r, 1) == "、")
        {
            r = Left(r, r.Length - 1);
        }

        #endregion
        return r;
    }

    private string work_liaison_follow_feedback_time(string send_id)
    {
        string r = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string strtimewhere = "select feedback_time from work_liaison_feedback where send_id='" + send_id + "'";
        DataSet dstime = conn.GetDataSet(strtimewhere, "feedback_timeTable");
        DataTable dttime = dstime.Tables["feedback_timeTable"];
        if (dttime != null && dttime.Rows.Count > 0)
        {
            // Only the first row is used. The query has no ORDER BY, so with several feedback rows
            // the database decides which one comes first.
            r = dttime.Rows[0]["feedback_time"].ToString();
        }

        return r;
    }

    /// <summary>
    /// Substring throws if length exceeds the string. The callers only pass 1 or Length-1, and only
    /// on non-empty strings.
    /// </summary>
    private string Left(string param, int length)
    {
        //left函数的实现，返回最左边的N位字符
        return param.Substring(0, length);
    }

    /// <summary>
    /// Right(s, s.Length - 1) drops the first character: ",x" gives "x".
    /// </summary>
    private string Right(string param, int length)
    {
        //right函数的实现，返回最右边的N位字符
        return param.Substring(param.Length - length, length);
    }
}
