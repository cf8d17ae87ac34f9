/*
 * On each load, reads a username and openid from cookies, deletes matching rows from
 * userinf_weixin when a username is present, and always replies "success".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_weixin_oa_login_exit_user : System.Web.UI.Page
{
    protected string username = "";
    protected string openid = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Common.GetCookie("oabusyusername");
        openid = Common.GetCookie("oabusywxopenid");
        // Appending "" turns a null cookie into "", so the delete runs only when a username
        // exists, whatever the openid.
        if (username + "" != "")
        {
            DbConnNameSpace.DbConn sp = new DbConnNameSpace.DbConn();
            // Rows matching either value are removed; single quotes are doubled before
            // concatenation.
            sp.ExecSQL("delete from userinf_weixin where openid='" + (openid + "").Replace("'", "''") + "' or username='" + (username + "").Replace("'", "''") + "'");
        }
        // Sent whether or not any row was deleted.
        Response.Write("success");
    }
}
