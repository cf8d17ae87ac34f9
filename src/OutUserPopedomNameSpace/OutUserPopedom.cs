/*
 * Computes a permission level from 0 to 4 for an outside user on a given permission id.
 * Get_userpopedom identifies the user from the username and token cookies and matches the token
 * against the stored one before any permission lookup. AppGet_userpopedom takes the username as an
 * argument and does no token check. Both expand the permission id with the ids listed for it in
 * out_popedom_table, then take the highest popedom granted to the user or to the user's role; when
 * nothing matches, the result is 0.
 */
using System;
using System.Data;
using DbConnNameSpace;

namespace OutUserPopedomNameSpace
{
    /// <summary>
    /// 获取外部权限的类
    /// 权限值0,1,2,3,4
    /// 0:禁止使用
    /// 1：使用需权限申请
    /// 2：目标权限
    /// 3：管理权限
    /// 4：网管权限
    /// </summary>
    public class OutUserPopedom
    {
        // 构造方法
        public OutUserPopedom()
        {
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal, e.g. a'b
            // becomes a''b; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 以表名称获取用户权限值
        /// </summary>
        public int Get_userpopedom(string popedom_id)
        {
            // 1，获取用户名
            string username = Common.GetCookie("oabusyusername");
            // 2，获取临时口令
            string temp_code = Common.GetCookie("oabusyusertoken");
            // 3，从数据库获取权限值
            int popedom_value = 0;
            string role_name = "";
            //创建数据库连接对象
            DbConn oaconn2 = new DbConn();
            // The cookies are used only when the username is shorter than 26 characters and the
            // token is exactly 40; the lengths are checked before stripping, so a token with
            // removed characters ends up shorter than 40.
            if (username != "" && username.Length < 26 && temp_code != "" && 40 == temp_code.Length)
            {
                //用户名过滤非法字符
                username = username.Replace("'", "");
                username = username.Replace(" ", "");
                username = username.Replace("#", "");
                username = username.Replace("%", "");
                username = username.Replace("\"", "");
                //临时口令过滤非法字符
                temp_code = temp_code.Replace("'", "");
                temp_code = temp_code.Replace(" ", "");
                temp_code = temp_code.Replace("#", "");
                temp_code = temp_code.Replace("%", "");
                temp_code = temp_code.Replace("\"", "");
                //组织SQL语句
                string SQLstr2 = "SELECT out_userinf.role_name FROM out_userinf "
                    + "LEFT OUTER JOIN out_userinf_temp_code ON out_userinf.username = out_userinf_temp_code.username "
                    + "where out_userinf.username='" + username + "' and out_userinf_temp_code.temp_code='" + temp_code + "'";

                //获取数据结果集
                DataSet ds2 = oaconn2.GetDataSet(SQLstr2, "popedomTable");
                DataTable dt2 = ds2.Tables["popedomTable"];
                // A row exists only when the token stored for this username equals the cookie, so
                // a missing or different token leaves the result at 0.
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    role_name = dt2.Rows[0]["role_name"].ToString();
                    // The 网管 role and a few fixed usernames get the top level 4 without consulting
                    // the permission tables.
                    if (role_name == "网管" || username == "admin" || username == "superuser1" || username == "superuser2" || username == "superuser3")
                    {
                        //如果是网管权限
                        popedom_value = 4;
                    }
                    else
                    {
                        popedom_id = SqlEscape(popedom_id);
                        //查询popedom_table表权限编号popedom_id
                        string SQLstr3 = "select Y_InterID from out_popedom_table where S_InterID='" + popedom_id + "'";
                        DataSet ds3 = oaconn2.GetDataSet(SQLstr3, "codeTable");
                        DataTable dt3 = ds3.Tables["codeTable"];
                        if (dt3 != null && dt3.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt3.Rows.Count; i++)
                            {
                                // Extends the quoted value into an OR chain, e.g. id P1 mapped to
                                // Y1 and Y2 yields Y_InterID='P1' or Y_InterID='Y1' or
                                // Y_InterID='Y2' inside the final query.
                                popedom_id = popedom_id + "' or Y_InterID='" + SqlEscape(dt3.Rows[i]["Y_InterID"].ToString());
                            }
                        }
                        //查询用户权限
                        string SQLstr = "select popedom from out_popedom_user where (username='" + username + "' or role_name='" + SqlEscape(role_name) + "') and (Y_InterID='" + popedom_id + "')";
                        DataSet ds = oaconn2.GetDataSet(SQLstr, "userpopedomTable");
                        DataTable dt = ds.Tables["userpopedomTable"];

                        // Rows can come from both the user and the role, and the highest value
                        // wins, e.g. 1 and 3 give 3; a non-numeric popedom makes Convert.ToInt32
                        // throw.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            popedom_value = 0;
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                int pop = Convert.ToInt32(dt.Rows[i]["popedom"].ToString());
                                if (pop > popedom_value)
                                {
                                    //只取最大的权限值
                                    popedom_value = pop;
                                }
                            }
                        }
                    }
                }
            }
            //返回权限值
            return popedom_value;
        }

        /// <summary>
        /// 以表名称获取用户权限值
        /// </summary>
        public int AppGet_userpopedom(string username, string popedom_id)
        {
            // 1，获取用户名
            string userName2 = SqlEscape(username);
            // 3，从数据库获取权限值
            int popedom_value = 0;
            string role_name = "";
            //创建数据库连接对象
            DbConn oaconn2 = new DbConn();

            // With no user row role_name stays empty, so the later query also matches rows whose
            // role_name is empty.
            string SQLstr2 = "select role_name from out_userinf where username='" + userName2 + "'";
            DataSet ds2 = oaconn2.GetDataSet(SQLstr2, "popedomTable");
            DataTable dt2 = ds2.Tables["popedomTable"];
            if (dt2 != null && dt2.Rows.Count > 0)
            {
                role_name = dt2.Rows[0]["role_name"].ToString();
            }
            popedom_id = SqlEscape(popedom_id);
            //查询popedom_table表权限编号popedom_id
            string SQLstr3 = "select Y_InterID from out_popedom_table where S_InterID='" + popedom_id + "'";
            DataSet ds3 = oaconn2.GetDataSet(SQLstr3, "codeTable");
            DataTable dt3 = ds3.Tables["codeTable"];
            if (dt3 != null && dt3.Rows.Count > 0)
            {
                for (int i = 0; i < dt3.Rows.Count; i++)
                {
                    // Same expansion as in Get_userpopedom; this method has no top-level shortcut,
                    // so every username gets only what the tables grant.
                    popedom_id = popedom_id + "' or Y_InterID='" + SqlEscape(dt3.Rows[i]["Y_InterID"].ToString());
                }
            }
            //查询用户权限
            string SQLstr = "select popedom from out_popedom_user where (username='" + userName2 + "' or role_name='" + SqlEscape(role_name) + "') and (Y_InterID='" + popedom_id + "')";
            DataSet ds = oaconn2.GetDataSet(SQLstr, "userpopedomTable");
            DataTable dt = ds.Tables["userpopedomTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                popedom_value = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int pop = Convert.ToInt32(dt.Rows[i]["popedom"].ToString());
                    if (pop > popedom_value)
                    {
                        //只取最大的权限值
                        popedom_value = pop;
                    }
                }
            }
            //返回权限值
            return popedom_value;
        }
    }
}
