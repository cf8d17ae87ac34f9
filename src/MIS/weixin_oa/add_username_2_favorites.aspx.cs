using System;
using System.Data;

// The WeChat colleague card's (chat_userinfo.aspx) "加入常联列表" button: adds target to the logged-in
// user's frequent contacts under the rules of the app's chat_add_favorites (at most 51, no duplicates); "1" when added.
public partial class MIS_weixin_oa_add_username_2_favorites : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string result = "0";
        string target = Request["target"] ?? "";
        string[,] para = { { "myname", Common.GetCookie("oabusyusername") }, { "username", target } };
        if (new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy() == 0 && target + "CS" != "CS")
        {
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            DataTable dt = db.GetDataSet("select username from Onlineuser_Favorites where myname=@myname", "dt", para).Tables["dt"];
            int found = 0;
            foreach (DataRow row in dt.Rows)
            {
                if (row["username"].ToString() == target) { found = 1; }
            }
            if (dt.Rows.Count <= 50 && found == 0 && db.ExecSQL("insert into Onlineuser_Favorites (myname,username) values (@myname,@username)", para) == 0)
            {
                result = "1";
            }
        }
        Response.Write(result);
    }
}
