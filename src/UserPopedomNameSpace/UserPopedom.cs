using System;
using System.Collections.Generic;
using System.Data;
using DbConnNameSpace;

namespace UserPopedomNameSpace
{
    /// <summary>
    /// 获取内部用户权限的类（外部用户见 OutUserPopedomNameSpace.OutUserPopedom）
    /// 权限值0,1,2,3,4
    /// 0:禁止使用
    /// 1：使用需权限申请
    /// 2：目标权限
    /// 3：管理权限
    /// 4：网管权限
    /// 权限授予本人或本人的主职位、兼职位（popedom_user），权限编号可通过 popedom_table 关联到其他编号。
    /// </summary>
    public class UserPopedom
    {
        // 构造方法
        public UserPopedom()
        {
        }

        /// <summary>
        /// 获取当前登录用户（cookie oabusyusername）的权限值
        /// </summary>
        public int Get_userpopedom(string popedom_id)
        {
            string username = Common.GetCookie("oabusyusername");
            return AppGet_userpopedom(username, popedom_id);
        }

        /// <summary>
        /// 获取指定用户的权限值
        /// </summary>
        public int AppGet_userpopedom(string username, string popedom_id)
        {
            int popedom_value = 0;
            if (username + "CS" == "CS" || popedom_id + "CS" == "CS")
            {
                return popedom_value;
            }
            if (username == "admin")
            {
                //网管权限
                return 4;
            }
            DbConn oaconn2 = new DbConn();
            //获取用户的主职位、兼职位
            string position_inner_id = "";
            string assist_position_inner_id = "";
            string SQLstr2 = "select position_inner_id,assist_position_inner_id from userinf where username=@username";
            DataTable dt2 = oaconn2.GetDataSet(SQLstr2, "popedomTable", new string[,] { { "username", username } }).Tables["popedomTable"];
            if (dt2 != null && dt2.Rows.Count > 0)
            {
                position_inner_id = dt2.Rows[0]["position_inner_id"].ToString();
                assist_position_inner_id = dt2.Rows[0]["assist_position_inner_id"].ToString();
            }
            //查询popedom_table表关联的权限编号
            List<string> popedom_ids = new List<string>();
            popedom_ids.Add(popedom_id);
            string SQLstr3 = "select Y_InterID from popedom_table where S_InterID=@popedom_id";
            DataTable dt3 = oaconn2.GetDataSet(SQLstr3, "codeTable", new string[,] { { "popedom_id", popedom_id } }).Tables["codeTable"];
            if (dt3 != null && dt3.Rows.Count > 0)
            {
                for (int i = 0; i < dt3.Rows.Count; i++)
                {
                    string y_interid = dt3.Rows[i]["Y_InterID"].ToString();
                    if (y_interid + "CS" != "CS" && !popedom_ids.Contains(y_interid))
                    {
                        popedom_ids.Add(y_interid);
                    }
                }
            }
            //组织参数
            List<string[]> sql_params = new List<string[]>();
            sql_params.Add(new string[] { "username", username });
            string where_user = "username=@username";
            if (position_inner_id + "CS" != "CS")
            {
                where_user = where_user + " or position_inner_id=@position_inner_id";
                sql_params.Add(new string[] { "position_inner_id", position_inner_id });
            }
            if (assist_position_inner_id + "CS" != "CS")
            {
                where_user = where_user + " or position_inner_id=@assist_position_inner_id";
                sql_params.Add(new string[] { "assist_position_inner_id", assist_position_inner_id });
            }
            string where_id = "";
            for (int i = 0; i < popedom_ids.Count; i++)
            {
                where_id = where_id + ",@y" + i;
                sql_params.Add(new string[] { "y" + i, popedom_ids[i] });
            }
            where_id = where_id.Trim(',');
            string[,] arr_params = new string[sql_params.Count, 2];
            for (int i = 0; i < sql_params.Count; i++)
            {
                arr_params[i, 0] = sql_params[i][0];
                arr_params[i, 1] = sql_params[i][1];
            }
            //查询用户权限
            string SQLstr = "select popedom from popedom_user where (" + where_user + ") and Y_InterID in (" + where_id + ")";
            DataTable dt = oaconn2.GetDataSet(SQLstr, "userpopedomTable", arr_params).Tables["userpopedomTable"];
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

        /// <summary>
        /// 获取用户查看某员工工作日志的权限：上级职位、员工向其分享日志或指派其关注该员工时大于0
        /// </summary>
        public int Get_worklog_popedom(string username, string target)
        {
            DbConn oaconn = new DbConn();
            return oaconn.GetDataSet("select userinf.username from userinf left outer join mis_position on userinf.position_inner_id = mis_position.inner_id left outer join mis_position as assist_mis_position on userinf.assist_position_inner_id = assist_mis_position.inner_id where userinf.username=@target and ("
                + "exists (select me.id from userinf me inner join mis_position my_position on my_position.inner_id in (me.position_inner_id, me.assist_position_inner_id) where me.username=@username and my_position.position_all_code<>'' and mis_position.position_all_code like my_position.position_all_code + '_%')"
                + " or exists (select id from mis_workrep_forward where info_code='T100025' and W_value=1 and username=@target and CHARINDEX(',' + @username + ',', T_value)>0)"
                + " or exists (select id from mis_workrep_forward where info_code='T100025' and W_value=2 and username=@username and (CHARINDEX(',' + @target + ',', ',' + convert(nvarchar(max), T_value) + ',')>0 or CHARINDEX(',' + mis_position.position_all_code + ',', ',' + convert(nvarchar(max), followed_position) + ',')>0 or CHARINDEX(',' + assist_mis_position.position_all_code + ',', ',' + convert(nvarchar(max), followed_position) + ',')>0)))", "dt_view", new string[,] { { "target", target }, { "username", username } }).Tables["dt_view"].Rows.Count;
        }
    }
}
