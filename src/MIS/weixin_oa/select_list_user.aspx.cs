/*
 * Serves a page for picking users, and first checks that the visitor's login is still valid. One
 * of two cookie checks is used, and each fills username from a cookie. If the check fails, an
 * alert script is written and the response ends. If it passes, the page copies the request's
 * target and option values into fields. It then loads the user's record and fills the department
 * drop-down, preselecting the user's own department. get_user_info must run before get_slcuser,
 * because the preselection reads user_dept.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class MIS_weixin_oa_select_list_user : System.Web.UI.Page
{
    /// <summary>
    /// Department drop-down. get_slcuser either disables it or fills it.
    /// </summary>
    protected HtmlSelect select_list_user_slcdept;
    protected DataTable datatb;

    protected DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
    /// <summary>
    /// These request values default to "" when the parameter is absent, so later code never sees
    /// null.
    /// </summary>
    protected string view_target = "";
    protected string allinfo_target = "";
    protected string name_target = "";
    protected string username_target = "";
    protected string dept_target = "";
    protected string emailaddr_target = "";
    protected string multi = "";
    protected string user_id = "";
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string time_stamp = "";
    protected string id = "";
    protected string work_liaison_id = "";
    protected string sendnumber_no = "";
    protected string argslist = "";
    protected string app_msg = "";
    protected string notop = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        int Superbusylogin = 1;
        app_msg = Request["app_msg"] ?? "";

        // Which check runs depends only on whether the oabusyappverifycode cookie is non-empty.
        // Its value is not otherwise read here.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            Superbusylogin = checkXxtCookie();
        }
        else
        {
            Superbusylogin = checkCookie();
        }
        if (Superbusylogin == 1)
        {
            view_target = Request["view_target"] ?? "";
            allinfo_target = Request["allinfo_target"] ?? "";
            name_target = Request["name_target"] ?? "";
            username_target = Request["username_target"] ?? "";
            dept_target = Request["dept_target"] ?? "";
            emailaddr_target = Request["emailaddr_target"] ?? "";
            multi = Request["multi"] ?? "";
            notop = Request["notop"] ?? "";
            argslist = Request["argslist"] ?? "";

            get_user_info(username);
            get_slcuser();
        }
        else
        {
            // Ends the response, so the buffered alert script is sent and none of the page's
            // markup is rendered.
            Response.End();
        }
    }
    private int checkXxtCookie()
    {
        int thecode = 1;
        int ex = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // Any nonzero result counts as expired. This path alerts but does not redirect, unlike
        // checkCookie.
        if (ex != 0)
        {
            thecode = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return thecode;
    }
    private int checkCookie()
    {
        int thecode = 1;
        int ex = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // The relogin URL is looked up on every call, even when the check passes and the URL is
        // not used.
        string reloginurl = new DDCommon().getReLoginIndex();

        if (ex != 0)
        {
            thecode = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reloginurl + "'</script>");
        }
        return thecode;
    }
    private void get_slcuser()
    {
        // Appending "CS" makes null and "" compare alike. Any non-empty argslist disables the
        // drop-down and leaves it without items.
        if (argslist + "CS" != "CS")
        {
            select_list_user_slcdept.Disabled = true;
        }
        else
        {
            // Only departments with label below 6 are listed, ordered by dept_all_code. Each
            // item's value is that code, and its text is the indented short name.
            string mysql = "SELECT dept as userdept,dept_all_code,dept_level,dept_short_name FROM dept where dept.label<6 ORDER BY dept_all_code ASC";
            DbConnNameSpace.DbConn conndp = new DbConnNameSpace.DbConn();
            DataSet cmdtmp = conndp.GetDataSet(mysql, "datatb");
            // This local hides the datatb field, so the field stays unassigned.
            DataTable datatb = cmdtmp.Tables["datatb"];
            if (datatb != null && datatb.Rows.Count > 0)
            {
                for (int i = 0; i < datatb.Rows.Count; ++i)
                {
                    string level_val = "";
                    // Level 1 gets no indent, and each further level adds three spaces. For
                    // example, dept_level 3 gives six leading spaces; a NULL level gets none. A
                    // dept_level that is not a whole number makes Convert.ToInt16 throw.
                    for (int tmpi = 1; tmpi < Convert.ToInt16("0" + datatb.Rows[i]["dept_level"].ToString()); ++tmpi)
                    {
                        level_val = level_val + "   ";
                    }
                    ListItem newitem = new ListItem();
                    newitem.Value = datatb.Rows[i]["dept_all_code"].ToString();
                    newitem.Text = level_val + datatb.Rows[i]["dept_short_name"].ToString();
                    // Items are matched by department name, not code. Every row whose dept equals
                    // user_dept is marked selected. A user with no department matches any row
                    // whose dept is empty or NULL.
                    if (user_dept + "CS" == datatb.Rows[i]["userdept"].ToString() + "CS")
                    {
                        newitem.Selected = true;
                    }
                    select_list_user_slcdept.Items.Add(newitem);
                }
            }
        }
    }
    private void get_user_info(string str1)
    {
        //登录用户信息
        string mysql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet myset = conn.GetDataSet(mysql, "menuTable");
        DataTable datatb = myset.Tables["menuTable"];
        // Only the first matching row is read. If no row matches, every user_ field keeps its ""
        // default, and no department is preselected later.
        if (datatb != null && datatb.Rows.Count > 0)
        {
            user_id = datatb.Rows[0]["ID"].ToString();
            user_name = datatb.Rows[0]["name"].ToString();
            user_dept = datatb.Rows[0]["userdept"].ToString();
            user_position_all_code = datatb.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = datatb.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")//解决当该用户上级为空时，却会匹配上级为空用户的问题，为空时赋值jalnevik2015，2015.10.23
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = datatb.Rows[0]["userlevel"].ToString();
        }
    }
}
