using System;
using System.Data;
using DbConnNameSpace;
using UserPopedomNameSpace;

/// <summary>
/// 权限查询（emp_work_arrange 以 pw.GetPower(_userNo, "100051") 调用）。
/// 权限编号只给出数字部分（如 100051），按 popedom_user 中以“.编号”结尾的完整编号（如 00.100051）
/// 逐一查该用户的权限值，取最大值；查法同 UserPopedom.AppGet_userpopedom。
/// </summary>
public class Power
{
    public int GetPower(string userNo, string popedomNo)
    {
        int popedom_value = 0;
        if (userNo + "CS" == "CS" || popedomNo + "CS" == "CS")
        {
            return popedom_value;
        }
        UserPopedom check_user = new UserPopedom();
        DbConn conn = new DbConn();
        string sql = "select distinct Y_InterID from popedom_user where Y_InterID like @popedom_id";
        DataTable dt = conn.GetDataSet(sql, "powerTable", new string[,] { { "popedom_id", "%." + popedomNo } }).Tables["powerTable"];
        if (dt != null)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int pop = check_user.AppGet_userpopedom(userNo, dt.Rows[i]["Y_InterID"].ToString());
                if (pop > popedom_value)
                {
                    popedom_value = pop;
                }
            }
        }
        if (popedom_value == 0 && userNo == "admin")
        {
            //网管权限
            popedom_value = check_user.AppGet_userpopedom(userNo, "00." + popedomNo);
        }
        return popedom_value;
    }
}
