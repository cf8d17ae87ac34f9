using System;
using System.Data;
using DbConnNameSpace;

namespace VerifyUserHardwareNamespace
{
    /// <summary>
    /// 核对用户绑定的机器码（userinf.hardware_code，桌面客户端登记）
    /// </summary>
    public class VerifyUserHardware
    {
        public VerifyUserHardware()
        {
        }
        /// <summary>
        /// 用户名与机器码相符返回1，否则返回0
        /// </summary>
        public int GetVerifyUserHardware(string username, string hardware_code)
        {
            int result = 0;
            if (username + "CS" == "CS" || hardware_code + "CS" == "CS")
            {
                return result;
            }
            DbConn conn = new DbConn();
            string sql = "SELECT id FROM userinf WHERE username=@username and hardware_code=@hardware_code";
            string[,] sql_params = { { "username", username }, { "hardware_code", hardware_code } };
            DataTable dt = conn.GetDataSet(sql, "user_infTable", sql_params).Tables["user_infTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                result = 1;
            }
            return result;
        }
    }
}
