using System;
using System.Data;
using System.Web;
using DbConnNameSpace;
using CheckAppPagesnNamespace;

namespace UserEfficacyNameSpace
{
    /// <summary>
    /// 登录有效性校验。返回0为有效，非0为无效（未登录或登录已过期）。
    /// PC端：cookie oabusyusername + oabusyusertoken，对 userinf.username / userinf.temp_code
    /// 微信、企业微信、钉钉端：cookie oabusyusername + oabusywxopenid，对 userinf_weixin.username / openid
    /// 信息通APP端：cookie oabusyusername + oabusyappverifycode，对 mis_white_list（ip_type=2）的 inputor / tmpvc
    /// APP接口：username + page_sn，对 userinf_app.phone_sn（CheckAppPagesn）
    /// 停用的账号（userinf.forbid 不是 'no'）一律无效。
    /// </summary>
    public class UserEfficacy
    {
        public UserEfficacy()
        {
        }

        /// <summary>
        /// PC端登录校验：有效时更新当前用户的在线时间并返回用户名；
        /// 无效时提示重新登录并结束页面输出。
        /// </summary>
        public string GetUserEfficacy()
        {
            string username = Common.GetCookie("oabusyusername");
            string user_token = Common.GetCookie("oabusyusertoken");
            if (check_pc_login(username, user_token) == 0)
            {
                //更新当前用户的上下线状态时间及在线状态
                DbConn conn = new DbConn();
                conn.ExecSQL("update userinf set online_time=getdate(),pc_online_time=getdate() where username=@username", new string[,] { { "username", username } });
                return username;
            }
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert('账号信息已过期，请重新登录。');top.location.href='/';</script>");
            HttpContext.Current.Response.End();
            return "";
        }

        /// <summary>
        /// 微信、企业微信、钉钉端登录校验
        /// </summary>
        public int wx_GetUserEfficacy()
        {
            string username = Common.GetCookie("oabusyusername");
            string openid = Common.GetCookie("oabusywxopenid");
            if (username + "CS" == "CS" || openid + "CS" == "CS")
            {
                return 1;
            }
            DbConn conn = new DbConn();
            string sql = "select a.id from userinf_weixin a inner join userinf b on a.username=b.username where a.username=@username and a.openid=@openid and b.forbid='no'";
            DataTable dt = conn.GetDataSet(sql, "wxTable", new string[,] { { "username", username }, { "openid", openid } }).Tables["wxTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// 信息通APP内网页的登录校验
        /// </summary>
        public int AppXxt_GetUserEfficacy()
        {
            string username = Common.GetCookie("oabusyusername");
            string verifycode = Common.GetCookie("oabusyappverifycode");
            if (username + "CS" == "CS" || verifycode + "CS" == "CS")
            {
                return 1;
            }
            DbConn conn = new DbConn();
            string sql = "select a.id from mis_white_list a inner join userinf b on a.inputor=b.username where a.inputor=@username and a.tmpvc=@verifycode and a.ip_type=2 and b.forbid='no'";
            DataTable dt = conn.GetDataSet(sql, "xxtTable", new string[,] { { "username", username }, { "verifycode", verifycode } }).Tables["xxtTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// 移动端网页（mb_app）登录校验：按所带的cookie分别走APP、微信或PC的校验
        /// </summary>
        public int mbapp_GetUserEfficacy()
        {
            if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
            {
                return AppXxt_GetUserEfficacy();
            }
            if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")
            {
                return wx_GetUserEfficacy();
            }
            return check_pc_login(Common.GetCookie("oabusyusername"), Common.GetCookie("oabusyusertoken"));
        }

        /// <summary>
        /// APP接口的用户校验：0 通过；1 用户不存在或已停用；2 页面序列号（page_sn）校验不通过
        /// </summary>
        /// <param name="flag">"1" 为易维通APP（userinf_app_ywt），其他为信息通APP（userinf_app）</param>
        public int APP_GetUserLogin(string username, string page_sn, string flag)
        {
            if (username + "CS" == "CS")
            {
                return 1;
            }
            DbConn conn = new DbConn();
            string sql = "select id from userinf where username=@username and forbid='no'";
            DataTable dt = conn.GetDataSet(sql, "userTable", new string[,] { { "username", username } }).Tables["userTable"];
            if (dt == null || dt.Rows.Count == 0)
            {
                return 1;
            }
            CheckAppPagesn check = new CheckAppPagesn();
            int check_result;
            if (flag + "CS" == "1CS")
            {
                check_result = check.check_pagesn_ywt(username, page_sn);
            }
            else
            {
                check_result = check.check_pagesn_db(username, page_sn);
            }
            if (check_result != 1)
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// PC端登录令牌校验，0 有效，1 无效
        /// </summary>
        private int check_pc_login(string username, string user_token)
        {
            if (username + "CS" == "CS" || user_token + "CS" == "CS")
            {
                return 1;
            }
            DbConn conn = new DbConn();
            string sql = "select id from userinf where username=@username and temp_code=@temp_code and forbid='no'";
            DataTable dt = conn.GetDataSet(sql, "userTable", new string[,] { { "username", username }, { "temp_code", user_token } }).Tables["userTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                return 0;
            }
            return 1;
        }
    }
}
