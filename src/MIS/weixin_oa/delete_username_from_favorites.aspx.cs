using System;

// The WeChat colleague card's (chat_userinfo.aspx) "移出常联列表" button: removes target from the logged-in
// user's frequent contacts, as the app's chat_delete_favorites does; "1" when done.
public partial class MIS_weixin_oa_delete_username_from_favorites : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string result = "0";
        string[,] para = { { "myname", Common.GetCookie("oabusyusername") }, { "username", Request["target"] ?? "" } };
        if (new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy() == 0
            && new DbConnNameSpace.DbConn().ExecSQL("delete from Onlineuser_Favorites where myname=@myname and username=@username", para) == 0)
        {
            result = "1";
        }
        Response.Write(result);
    }
}
