/*
 * Checks the user's session when the page loads, builds the type filter options and picks the page
 * id the markup links back to. A non-empty oabusyappverifycode cookie selects checkXxtCookie,
 * otherwise checkCookie runs. A failed check ends the response. The protected fields are set here
 * for the page markup.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class MIS_weixin_oa_work_liaison_list : System.Web.UI.Page
{
    protected string username = "";
    protected string select_typename = "";
    protected string append_page_id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        int check_num = 1;
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            check_num = checkXxtCookie();
        }
        else
        {
            check_num = checkCookie();
        }
        if (check_num == 1)
        {
            html_select_typename();
        }
        else
        {
            // Response.End stops the request here, so append_page_id is never set after a failed
            // check.
            Response.End();
        }

        append_page_id = "home";
        // Adding "CS" to the cookie value makes a null and an empty cookie both compare equal to
        // "CS", so either one keeps "home".
        if ((Common.GetCookie("oabusywxopenid") + "CS") != "CS")
        {
            append_page_id = "page_lv1";
        }
    }

    private int checkXxtCookie()
    {
        int check_num = 1;
        int getUserEfficacy_Num = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // Any non-zero result from the validity check counts as expired. username is read from the
        // cookie before this test, so it is set either way.
        if (getUserEfficacy_Num != 0)
        {
            check_num = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return check_num;
    }

    private int checkCookie()
    {
        int check_num = 1;
        int getUserEfficacy_Num = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string loginIndex = new DDCommon().getReLoginIndex();
        if (getUserEfficacy_Num != 0)
        {
            check_num = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + loginIndex + "'</script>");
        }
        return check_num;
    }

    private void html_select_typename()
    {
        string sql = "select * from texttype where delflag=0";
        DbConnNameSpace.DbConn MyConn = new DbConnNameSpace.DbConn();
        DataSet myData = MyConn.GetDataSet(sql, "menuTable");
        DataTable MyDT = myData.Tables["menuTable"];
        if (MyDT != null && MyDT.Rows.Count > 0)
        {
            // The empty-valued "all types" option is added only when rows exist. With no rows,
            // select_typename stays "".
            select_typename = "<option value=\"\">全部类型</option>";
            for (int i = 0; i < MyDT.Rows.Count; i++)
            {
                string typename_val = MyDT.Rows[i]["typename"].ToString();
                // Each row's typename is used as both the option value and its visible label.
                select_typename = select_typename + "<option value=\"" + typename_val + "\">" + typename_val + "</option>";
            }
        }
    }

}
