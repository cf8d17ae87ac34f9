using System;
using System.Data;
using System.Web;
using DbConnNameSpace;
using UserPopedomNameSpace;

// The members work_liaison_show.aspx.cs (code from another code base) uses but never declares:
// its data helper `dbc`, the caller `userid` (the user of this site's WeChat login, checked as the
// other weixin_oa pages do; empty when the login does not hold) and the SQL text `sqlStr`. Written for this site.
public partial class MIS_weixin_oa_work_liaison_show
{
    protected string sqlStr;
    protected string userid = HttpContext.Current == null || new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy() != 0 ? "" : Common.GetCookie("oabusyusername");
    protected LiaisonShowDbc dbc = new LiaisonShowDbc();

    protected class LiaisonShowDbc
    {
        // A function right is held when the user's popedom value for that right code is above 0.
        public bool FunctionAuth(string user, string function_id)
        {
            return new UserPopedom().AppGet_userpopedom(user, function_id) > 0;
        }

        public DataSet GetDataSet(string sql)
        {
            return new DbConn().GetDataSet(sql, "Table");
        }
    }
}
