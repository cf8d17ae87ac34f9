/*
 * Builds a SQL condition for a user name that matches rows whose popedom_* columns mention several
 * things: the user's department or related and ancestor departments, the user's pri level, the
 * user's main position or related and ancestor positions, or the user by name. It first reads the
 * user's department and main position, then runs further queries through DbConn to collect
 * inner_ids. It joins one LIKE test per id with " or ". A user with no row, department level or
 * position level gets "1=2", which matches nothing.
 */
using DbConnNameSpace;
using RightStrNameSpace;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace PopedomSqlNamespace
{
    public class PopedomSql
    {
        public PopedomSql()
        {
        }
        public string GetPopedomSql(string username)
        {
            string popedom_sql="";
            // A null or empty user name gives "1=2" before any query runs.
            if (username + "CS" == "CS")
            {
                popedom_sql = "1=2";
                return popedom_sql;
            }
            string dept_inner_id = "", dept_all_code = "", dept_level = "";
            string popedom_level = ""; //查询2个数据库得到的权限等级
            string popedom_position_inner_id = "", position_all_code = "", position_level = "";

            // Single quotes are doubled so the name stays inside the quoted literal; this escaped
            // form is also reused in the popedom_user test at the end.
            string username_act = username.Replace("'", "''");//账户持有人：
            DbConn conn = new DbConn();
            string sql_popedom = "";
            //获得当前账户的姓名,部门等信息
            sql_popedom = "SELECT dept.dept_all_code,userinf.dept_inner_id,dept.dept_level,mis_position_main.pri,userinf.position_inner_id,mis_position_main.position_all_code,mis_position_main.position_level FROM userinf LEFT OUTER JOIN mis_position AS mis_position_assist ON userinf.assist_position_inner_id = mis_position_assist.inner_id LEFT OUTER JOIN mis_position AS mis_position_main ON userinf.position_inner_id = mis_position_main.inner_id LEFT OUTER JOIN stafaddressinf ON userinf.username = stafaddressinf.username LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id where userinf.username='" + username_act + "'";

            // Only the first returned row is read below; any further rows the joins produce for
            // the same user are ignored.
            DataSet ds_popedom = conn.GetDataSet(sql_popedom, "user_infTable");
            DataTable dtable_popedom = ds_popedom.Tables["user_infTable"];
            if (dtable_popedom != null && dtable_popedom.Rows.Count > 0)
            {
                dept_inner_id = dtable_popedom.Rows[0]["dept_inner_id"].ToString();
                dept_all_code = dtable_popedom.Rows[0]["dept_all_code"].ToString();
                dept_level = dtable_popedom.Rows[0]["dept_level"].ToString();
                popedom_level = dtable_popedom.Rows[0]["pri"].ToString();

                popedom_position_inner_id = dtable_popedom.Rows[0]["position_inner_id"].ToString();
                position_all_code = dtable_popedom.Rows[0]["position_all_code"].ToString();
                position_level = dtable_popedom.Rows[0]["position_level"].ToString();
            }
            // No user row, department or main position leaves its level empty: no grant.
            if (dept_level == "" || position_level == "")
            {
                popedom_sql = "1=2";
                return popedom_sql;
            }

            string sql_popedom_dept_only = "";
            string dept_all_code_allarry = "";//获得的上级权限部门
            string sql_popedom_dept_only_where = "";
            string sql_popedom_dept_only_values = "";

            string sql_popedom_dept_like = "";
            string sql_popedom_dept_like_where = "";
            string sql_popedom_dept_like_values = "";
            string where_popedom_dept = "";

            // Finds every department whose dept_all_code contains the user's dept inner_id as a
            // substring.
            sql_popedom_dept_only = "select inner_id from dept where dept_all_code like '%" + dept_inner_id + "%'";
            DataSet ds_popedom_dept_only = conn.GetDataSet(sql_popedom_dept_only, "dept_allTable");
            DataTable dtable_popedom_dept_only = ds_popedom_dept_only.Tables["dept_allTable"];
            if (dtable_popedom_dept_only != null && dtable_popedom_dept_only.Rows.Count > 0)
            {
                for (int i = 0; i < dtable_popedom_dept_only.Rows.Count; i++)
                {
                    dept_all_code_allarry = dtable_popedom_dept_only.Rows[i]["inner_id"].ToString();
                    sql_popedom_dept_only_where = "popedom_dept_only like '%" + dept_all_code_allarry + "%'";
                    sql_popedom_dept_only_values = sql_popedom_dept_only_values + " or " + sql_popedom_dept_only_where;

                    sql_popedom_dept_like_where = "popedom_dept_like like '%" + dept_all_code_allarry + "%'";
                    sql_popedom_dept_like_values = sql_popedom_dept_like_values + " or " + sql_popedom_dept_like_where;

                    // The string is rebuilt on each pass from both running lists, so afterwards it
                    // holds all popedom_dept_only tests followed by all popedom_dept_like tests;
                    // ids 7 and 9 give the only-tests for 7 and 9, then the like-tests for 7 and
                    // 9.
                    where_popedom_dept = sql_popedom_dept_only_values + sql_popedom_dept_like_values;
                }
            }
            // This test is appended even when the lookup found nothing, so the department part is
            // never empty.
            where_popedom_dept = where_popedom_dept + " or popedom_dept_only like '%" + dept_inner_id + "%'";

            string dept_parentarry = "";//获得的上级权限部门
            string sql_popedom_dept_like_parentarry = "";
            string sql_popedom_dept_like_where_parentarry = "";
            string sql_popedom_dept_like_values_parentarry = "";
            // Walks up the department code: pass i cuts (i-1)*10 characters off the end. A
            // 30-character code with level 3 tries prefixes of length 30, 20 and 10. The loop
            // stops early once a prefix would be shorter than 9. dept_level must parse as an
            // integer or Convert.ToInt32 throws.
            for (int i = 1; i <= Convert.ToInt32(dept_level); i++)
            {
                if (dept_all_code.Length - (i - 1) * 10 < 9)
                {
                    break;
                }
                dept_parentarry = Left(dept_all_code, dept_all_code.Length - (i - 1) * 10);
                // Each prefix is matched exactly, and the inner_ids found feed only
                // popedom_dept_like tests, not popedom_dept_only.
                sql_popedom_dept_like_parentarry = "select inner_id from dept where dept_all_code='" + dept_parentarry + "'";
                DataSet ds_popedom_dept_like_parentarry = conn.GetDataSet(sql_popedom_dept_like_parentarry, "dept_likeTable");
                DataTable dtable_popedom_dept_like_parentarry = ds_popedom_dept_like_parentarry.Tables["dept_likeTable"];
                if (dtable_popedom_dept_like_parentarry != null && dtable_popedom_dept_like_parentarry.Rows.Count > 0)
                {
                    for (int j = 0; j < dtable_popedom_dept_like_parentarry.Rows.Count; j++)
                    {
                        dept_all_code_allarry = dtable_popedom_dept_like_parentarry.Rows[j]["inner_id"].ToString();
                        sql_popedom_dept_like_where_parentarry = "popedom_dept_like like '%" + dept_all_code_allarry + "%'";
                        sql_popedom_dept_like_values_parentarry = sql_popedom_dept_like_values_parentarry + " or " + sql_popedom_dept_like_where_parentarry;
                    }
                }
            }

            //类别权限
            string where_popedom_level = "";
            // Two level tests: popedom_level_only must contain pri as a substring, and
            // popedom_level_like is compared with >= against the quoted pri value.
            where_popedom_level = where_popedom_level + " or popedom_level_only like '%" + popedom_level + "%'";
            where_popedom_level = where_popedom_level + " or popedom_level_like>='" + popedom_level + "'";

            string sql_popedom_position_only = "";
            string position_inner_id_allarry = "";//获得的上级权限职位
            string sql_popedom_position_only_where = "";
            string sql_popedom_position_only_values = "";

            string sql_popedom_position_like = "";
            string sql_popedom_position_like_where = "";
            string sql_popedom_position_like_values = "";
            string where_popedom_position = "";

            // This repeats the department pattern on mis_position, using the user's main
            // position_inner_id.
            sql_popedom_position_only = "select inner_id from mis_position where position_all_code like '%" + popedom_position_inner_id + "%'";
            DataSet ds_popedom_position_only = conn.GetDataSet(sql_popedom_position_only, "position_allTable");
            DataTable dtable_popedom_position_only = ds_popedom_position_only.Tables["position_allTable"];
            if (dtable_popedom_position_only != null && dtable_popedom_position_only.Rows.Count > 0)
            {
                for (int i = 0; i < dtable_popedom_position_only.Rows.Count; i++)
                {
                    position_inner_id_allarry = dtable_popedom_position_only.Rows[i]["inner_id"].ToString();
                    sql_popedom_position_only_where = "popedom_position_only like '%" + position_inner_id_allarry + "%'";
                    sql_popedom_position_only_values = sql_popedom_position_only_values + " or " + sql_popedom_position_only_where;

                    sql_popedom_position_like_where = "popedom_position_like like '%" + position_inner_id_allarry + "%'";
                    sql_popedom_position_like_values = sql_popedom_position_like_values + " or " + sql_popedom_position_like_where;

                    where_popedom_position = sql_popedom_position_only_values + sql_popedom_position_like_values;
                }
            }

            where_popedom_position = where_popedom_position + " or popedom_position_only like '%" + popedom_position_inner_id + "%'";

            string position_inner_id_parentarry = "";//获得的上级权限职位
            string sql_popedom_position_like_parentarry = "";
            string sql_popedom_position_like_where_parentarry = "";
            string sql_popedom_position_like_values_parentarry = "";
            // This is the same ten-character walk, over position_all_code and bounded by
            // position_level.
            for (int i = 1; i <= Convert.ToInt32(position_level); i++)
            {
                if (position_all_code.Length - (i - 1) * 10 < 9)
                {
                    break;
                }
                position_inner_id_parentarry = Left(position_all_code, position_all_code.Length - (i - 1) * 10);
                sql_popedom_position_like_parentarry = "select inner_id from mis_position where position_all_code='" + position_inner_id_parentarry + "'";
                DataSet ds_popedom_position_like_parentarry = conn.GetDataSet(sql_popedom_position_like_parentarry, "position_likeTable");
                DataTable dtable_popedom_position_like_parentarry = ds_popedom_position_like_parentarry.Tables["position_likeTable"];
                if (dtable_popedom_position_like_parentarry != null && dtable_popedom_position_like_parentarry.Rows.Count > 0)
                {
                    for (int j = 0; j < dtable_popedom_position_like_parentarry.Rows.Count; j++)
                    {
                        position_inner_id_allarry = dtable_popedom_position_like_parentarry.Rows[j]["inner_id"].ToString();
                        sql_popedom_position_like_where_parentarry = "popedom_position_like like '%" + position_inner_id_allarry + "%'";
                        sql_popedom_position_like_values_parentarry = sql_popedom_position_like_values_parentarry + " or " + sql_popedom_position_like_where_parentarry;
                    }
                }
            }
            string where_popedom_position_user = "";
            // Appending a comma to popedom_user lets ":name," also match the last entry;
            // "a:bob,c:ann" becomes "a:bob,c:ann," and ann matches "%:ann,%".
            where_popedom_position_user = where_popedom_position_user +  " or (popedom_user+',') like '%:" + username_act + ",%'";

            // The parts are joined in this order: department, ancestor departments, level,
            // position, ancestor positions, user.
            string where_popedom = where_popedom_dept + sql_popedom_dept_like_values_parentarry + where_popedom_level + where_popedom_position + sql_popedom_position_like_values_parentarry + where_popedom_position_user;
            // Every part begins with " or ", and the department part is never empty. Keeping the
            // last Length-3 characters therefore drops the leading " or" and leaves a leading
            // space.
            popedom_sql = Right(where_popedom, where_popedom.Length - 3);
            return popedom_sql;
        }
        /// <summary>
        /// Substring is called with the exact length, so callers must pass 0 to the string length
        /// or it throws.
        /// </summary>
        private string Left(string param, int length)
        {
            return param.Substring(0, length);
        }
        public string Right(string param, int length)
        {
            return param.Substring(param.Length - length, length);
        }
    }
}
