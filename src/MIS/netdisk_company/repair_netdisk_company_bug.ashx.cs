/*
 * A one-off maintenance endpoint that rewrites the hierarchy of mis_netdisk_company rows that
 * still carry old_id/old_pnd values. After a session check and a move=yes request flag, it opens
 * one DbConn shared through the connf field. It first points each such row's parent_node at the
 * new id of the row whose old_id matches its old_pnd. It then rebuilds file_node_path from those
 * corrected parents, so the two steps must run in this order.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Data;
using DbConnNameSpace;

public class repair_netdisk_company_bug : IHttpHandler
{
    protected HttpContext hc;
    protected DbConn connf;
    protected string file_name;
    protected string file_physical_path;
    protected string file_size;
    protected string file_type;
    protected string parent_node;
    protected string file_node_path;
    protected string file_id;
    protected string inputor;
    protected string visitcode;
    protected string uploadlog_code;
    protected string file_ext;
    protected string file_hash_name;
    protected string pathphy;
    protected string pathvir;
    protected string MD5_value;
    //权限变量
    protected string popedom;
    protected string brower_popedom;
    protected string popedom_dept_only;
    protected string popedom_dept_like;
    protected string popedom_level_only;
    protected string popedom_level_like;
    protected string popedom_position_only;
    protected string popedom_position_like;

    protected string popedom_user;

    protected string modify_popedom_user;
    protected string modify_popedom_position_name;
    protected string modify_popedom_position_all_code;

    protected string download_popedom_user;

    public void ProcessRequest(HttpContext context)
    {
        hc = context;
        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        int allow_page = ue.mbapp_GetUserEfficacy();
        if (allow_page > 0)
        {
            // Any positive value from mbapp_GetUserEfficacy stops the request with a JSON error
            // and no database work.
            context.Response.Write("{\"error\":\"非法入侵！\"}");
            return;
        }
        // Appending "CS" to both sides turns a missing parameter into "CS", so only a value of
        // exactly "yes" lets the repair run.
        if (hc.Request["move"] + "CS" != "yesCS")
        {
            context.Response.End();
        }
        connf = new DbConn();
        resetParentNode();
        resetFileNodePath();
    }

    /// <summary>
    /// Escapes a value for a single-quoted SQL literal by doubling quotes; null becomes an empty
    /// literal.
    /// </summary>
    private static string sqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// 修正父节点
    /// </summary>
    private void resetParentNode()
    {
        string sql = "select id,old_id,parent_node,old_pnd from mis_netdisk_company where old_id is not null and old_pnd <>'0'";
        DataTable dt = connf.GetDataSet(sql, "dta").Tables["dta"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string sqls = "";
            int t = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string id = dt.Rows[i]["id"].ToString();
                // Only the first row whose old_id equals this row's old_pnd is used; with no
                // match, parent_node is left unchanged.
                string sqlb = "select id from mis_netdisk_company where old_id ='" + sqlText(dt.Rows[i]["old_pnd"].ToString()) + "'";
                DataTable dtb = connf.GetDataSet(sqlb, "dtb").Tables["dtb"];
                if (dtb != null && dtb.Rows.Count > 0)
                {
                    string pnd = dtb.Rows[0]["id"].ToString();
                    sqls += "update mis_netdisk_company set parent_node='" + sqlText(pnd) + "' where id='" + sqlText(id) + "';";
                }
                // t counts rows examined, not queued statements, so a batch can hold fewer than
                // 300 updates or be empty.
                t++;
                if (t >= 300)
                {
                    connf.ExecSQL(sqls);
                    sqls = "";
                    t = 0;
                }
            }
            // Flushes the final partial batch left after the loop.
            if (sqls != "")
            {
                connf.ExecSQL(sqls);
            }
        }
    }

    /// <summary>
    /// 修正节点路径
    /// </summary>
    private void resetFileNodePath()
    {
        // Reads parent_node after resetParentNode has committed its batches, so paths are built
        // from the corrected parents.
        string sql = "select id,parent_node from mis_netdisk_company where old_id is not null and old_pnd <>'0'";
        DataTable dt = connf.GetDataSet(sql, "dta").Tables["dta"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string sqls = "";
            int t = 0;
            bool is_del = false;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                is_del = false;
                string id = dt.Rows[i]["id"].ToString();
                string pnd = dt.Rows[i]["parent_node"].ToString();
                string file_node_path = "";
                try
                {
                    file_node_path = getAllPath(pnd);
                }
                catch (Exception)
                {
                    // A failed lookup skips only this row's update; the loop continues with the
                    // remaining rows.
                    is_del =true;
                }
                t++;
                if (t >= 300)
                {
                    // The flush happens before this row's statement is appended, so that statement
                    // lands in the next batch or the final flush.
                    connf.ExecSQL(sqls);
                    sqls = "";
                    t = 0;
                }
                // An empty path means the parent id matched no row, so nothing is written.
                if (!is_del && file_node_path != "")
                {
                    sqls += "update mis_netdisk_company set file_node_path='" + sqlText(file_node_path) + "' where id='" + sqlText(id) + "';";
                }
            }
            if (sqls != "")
            {
                connf.ExecSQL(sqls);
            }
        }
    }

    /// <summary>
    /// 获取所有父节点
    /// </summary>
    private string getAllPath(string id)
    {
        string all_path = "";
        // The recursive query climbs from the given id through parent_node, raising lvl at each
        // step, and sorts highest level first. A chain deeper than six steps makes SQL Server
        // raise an error, which the caller catches.
        string sqlt = "with CTE as (select id,parent_node,0 as lvl from mis_netdisk_company where id='" + sqlText(id) + "' union all select G.id,G.parent_node,CTE.lvl+1 from CTE inner join mis_netdisk_company as G on CTE.parent_node=G.id)select parent_node from CTE order by lvl desc option(maxrecursion 6)";
        DataTable dtt = connf.GetDataSet(sqlt, "dtp").Tables["dtp"];
        if (dtt != null && dtt.Rows.Count > 0)
        {
            for (int i = 0; i < dtt.Rows.Count; i++)
            {
                // E.g. for C→B→A with A's parent_node 0, rows give "/0/A/B", then "/C" is added
                // and trimming yields "0/A/B/C".
                all_path = all_path + "/" + dtt.Rows[i]["parent_node"].ToString() + "";
            }
            all_path += "/" + id;
            all_path = all_path.Trim('/');
        }
        return all_path;
    }
    /// <summary>
    /// False gives each request its own handler, so the per-request hc and connf fields are not
    /// shared.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
