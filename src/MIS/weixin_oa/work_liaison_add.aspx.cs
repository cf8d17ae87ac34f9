/*
 * Prepares a form page for adding a work liaison record. On load it checks the login through one
 * of two cookie checks, and only when the check passes does it fill the type dropdown, load the
 * current user's details and build a liaison number prefix. The check sets username. get_user_info
 * reads username and sets user_dept, and the department lookup then reads user_dept, so these
 * calls must run in this order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class MIS_weixin_oa_work_liaison_add : System.Web.UI.Page
{
   protected System.Web.UI.HtmlControls.HtmlSelect type_name;
   protected string username = "";
   protected string user_id = "";
   protected string user_name = "";
   protected string user_dept = "";
   protected string work_liaison_id = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        int isHasRight = 1;
        // If the "oabusyappverifycode" cookie is present, checkXxtCookie is used; otherwise
        // checkCookie is used. Both return 1 to allow the page and 0 to deny it.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            isHasRight = checkXxtCookie();
        }
        else
        {
            isHasRight = checkCookie();
        }
        if (isHasRight == 1)
        {
            get_slc_type_name();
            get_user_info(username);
            // Two-digit month, for example "03" in March.
            string yearMonth = DateTime.Now.ToString("MM");

            #region 获取联络单号
            // Single quotes in the department name are doubled so that it stays inside the SQL
            // string literal.
            string sql = "select deptcode from dept where dept='" + (user_dept ?? "").Replace("'", "''") + "'";
            DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
            DataSet myData = dc.GetDataSet(sql, "dt");
            DataTable myTable = myData.Tables["dt"];
            string deptcode = "";
            if (myTable != null && myTable.Rows.Count > 0)
            {
                deptcode = myTable.Rows[0]["deptcode"].ToString();
            }
            else
            {
                // If no dept row matches the user's department, the response stops here and no
                // liaison number prefix is built.
                Response.End();
            }
            // For example, deptcode "AB" in March 2024 gives "MIS-AB-24-03-", which ends with a
            // hyphen.
            work_liaison_id = "MIS-" + deptcode + "-" + System.DateTime.Now.ToString("yy") + "-" + yearMonth + "-";
            #endregion
        }
    }

    /// <summary>
    /// 新接入点Cookie验证
    /// </summary>
    private int checkXxtCookie()
    {
        int isHasRight = 1;
        UserEfficacyNameSpace.UserEfficacy userEf = new UserEfficacyNameSpace.UserEfficacy();
        int efResult = userEf.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        // Any nonzero result counts as failure. This path only shows an alert and does not
        // redirect.
        if (efResult != 0)
        {
            isHasRight = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return isHasRight;
    }

    /// <summary>
    /// 验证cookies中用户信息是否正确
    /// </summary>
    /// <returns>是否合法</returns>
    private int checkCookie()
    {
        //判断是否合法登录，防止跳过验证登录页面直接访问其他业务页面

        int isHasRight = 1;
        UserEfficacyNameSpace.UserEfficacy userEf = new UserEfficacyNameSpace.UserEfficacy();
        int efResult = userEf.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");

        string strUrl = new DDCommon().getReLoginIndex();

        if (efResult != 0)
        {
            //跳转到登录界面
            isHasRight = 0;
            // Shows an alert and then sends the browser to the re-login URL from getReLoginIndex.
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + strUrl + "'</script>");
        }
        return isHasRight;
    }

    /// <summary>
    /// 获取用户信息
    /// </summary>
    /// <param name="str1">用户名</param>
    private void get_user_info(string str1)
    {
        string sql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
        DataSet myData = dc.GetDataSet(sql, "menuTable");
        DataTable myTable = myData.Tables["menuTable"];
        // If no user row is found, user_id, user_name and user_dept stay empty, and the department
        // lookup in Page_Load then searches for an empty name.
        if (myTable != null && myTable.Rows.Count > 0)
        {
            user_id = myTable.Rows[0]["ID"].ToString();
            user_name = myTable.Rows[0]["name"].ToString();
            user_dept = myTable.Rows[0]["userdept"].ToString();
        }
    }

    /// <summary>
    /// 联络单类型
    /// </summary>
    private void get_slc_type_name()
    {
        // Lists only types whose delflag is 0, ordered by number. Each item uses typename as both
        // its value and its text.
        string sql = "select * from texttype where delflag=0 order by number";
        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
        DataSet myData = dc.GetDataSet(sql, "datatb");
        DataTable myTable = myData.Tables["datatb"];
        if (myTable!=null&&myTable.Rows.Count>0)
        {
            for(int i=0;i<myTable.Rows.Count;i++)
            {
                ListItem li = new ListItem();
                li.Value = myTable.Rows[i]["typename"].ToString();
                li.Text = myTable.Rows[i]["typename"].ToString();
                type_name.Items.Add(li);
            }
        }
        else
        {
            // When there are no active types, six default names are inserted into texttype and
            // also added to the dropdown directly, so this first load shows them without querying
            // again.
            dc.ExecSQL("insert into texttype (typename) values ('请求批复');insert into texttype (typename) values ('工作建议');insert into texttype (typename) values ('业务联络');insert into texttype (typename) values ('通知事项');insert into texttype (typename) values ('征集意见');insert into texttype (typename) values ('其他');");
            type_name.Items.Add(new ListItem("请求批复", "请求批复"));
            type_name.Items.Add(new ListItem("工作建议", "工作建议"));
            type_name.Items.Add(new ListItem("业务联络", "业务联络"));
            type_name.Items.Add(new ListItem("通知事项", "通知事项"));
            type_name.Items.Add(new ListItem("征集意见", "征集意见"));
            type_name.Items.Add(new ListItem("其他", "其他"));
        }
    }
}
