using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using UserPopedomNameSpace;
using PopedomSqlNamespace;
using AppCellPopedomNamespace;

public partial class MIS_weixin_oa_workflow_add_list : System.Web.UI.Page
{
    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
    protected string username = "";
    protected string page_content = "";
    protected string page_ttl = "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string all_popedom = "";
    protected string all_apply_popedom = "";
    protected string option = "";
    protected int getcell_popedom_100180 = 0;
    protected int popedom100185 = 0;
    protected int popedom101957 = 0;
    protected int popedom101965 = 0;
    protected int dzyhp_mgn = 0;
    protected int podedom101687=0;
    protected int car_book = 0;
    protected int checkresult = 1;
    protected int popedom100741 = 0;
    protected DataTable dtf = null;
    protected DataTable dtf1 = null;
    protected DataTable dttop = null;
    protected DataTable dtthry = null;
    protected DataTable dt0 = null;

    /// <summary>
    /// Sign-in is checked first. Everything loaded below runs only when that check returns 1, and
    /// the markup tests the same flag before it reads any of these fields.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // A non-empty app verify cookie selects the app sign-in check. Otherwise the chat app
        // check runs, and on failure it also redirects to the re-login page.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            this.checkresult = this.checkXxtCookie();
        }
        else
        {
            this.checkresult = this.checkCookie();
        }
        if (this.checkresult == 1)
        {
            this.get_user_info(this.username);
            this.get_notice_list();
            this.get_dzyhp_mgn();
            this.get_car_book();
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, and turns null into
    /// "". Example: O'Neil becomes O''Neil.
    /// </summary>
    protected static string SqlValue(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    private int checkXxtCookie()
    {
        int checkresult = 1;
        UserEfficacyNameSpace.UserEfficacy pgInfo = new UserEfficacyNameSpace.UserEfficacy();
        int out_checkresult = pgInfo.AppXxt_GetUserEfficacy();
        this.username = Common.GetCookie("oabusyusername");
        if (out_checkresult != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return checkresult;
    }

    private int checkCookie()
    {
        int checkresult = 1;
        UserEfficacyNameSpace.UserEfficacy pgInfo = new UserEfficacyNameSpace.UserEfficacy();
        int out_checkresult = pgInfo.wx_GetUserEfficacy();
        this.username = Common.GetCookie("oabusyusername");

        DDCommon ddc = new DDCommon();
        string reloginUrl = ddc.getReLoginIndex();
        if(out_checkresult != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='"+reloginUrl+"'</script>");
        }
        return checkresult;
    }

    private void get_notice_list()
    {
        //快捷流程查询
        AppCellPopedom appCellPopedom = new AppCellPopedom();
        this.getcell_popedom_100180 = appCellPopedom.GetCell("100180", this.username);

        //获得权限
        UserPopedom popedom = new UserPopedom();
        // Users whose position code is exactly 01_100000 get the 100185 right whatever the lookup
        // returned. Appending "CS" makes a null code compare as empty.
        this.popedom100185 = popedom.Get_userpopedom("00.100185");
        if (this.user_position_all_code + "CS" == "01_100000CS")
        {
            this.popedom100185 = 1;
        }
        PopedomSql all_popedom1 = new PopedomSql();
        this.all_popedom = all_popedom1.GetPopedomSql(this.username);
        this.all_apply_popedom = this.GetApplyPopedomSql(this.username);

        // The budget rights are only looked up when the cell check returns 0. In every other case
        // they stay 0 and the budget section is hidden.
        if (this.getcell_popedom_100180 + "CS" == "0CS")
        {
            this.popedom101957 = popedom.Get_userpopedom("20.101957");
            this.popedom101965 = popedom.Get_userpopedom("20.101965");
        }
        this.popedom100741 = popedom.Get_userpopedom("00.100741");
    }

    private void get_dzyhp_mgn()
    {
        // The seal-use links appear only when this function row exists with Y_Using=0. The
        // contract-entry right is read only in that case.
        DataTable dt = connf.GetDataSet("SELECT id FROM popedom_table WHERE Y_InterID='01.100304' and Y_Using=0", "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            this.dzyhp_mgn = 1;
            UserPopedom popedom = new UserPopedom();
            this.podedom101687 = popedom.Get_userpopedom("00.101687");
        }
    }

    private void get_car_book()
    {
        DataTable dt = connf.GetDataSet("SELECT id FROM popedom_table WHERE Y_InterID='01.100297' and Y_Using=0", "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            this.car_book = 1;
        }
    }

    private void get_user_info(string str1)
    {
        string strs1 = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SqlValue(str1) + "'";
        DbConnNameSpace.DbConn Conn1 = new DbConnNameSpace.DbConn();
        DataSet ds1 = Conn1.GetDataSet(strs1, "menuTable");
        DataTable Table1 = ds1.Tables["menuTable"];
        if (Table1 != null && Table1.Rows.Count > 0)
        {
            this.user_id = Table1.Rows[0]["ID"].ToString();
            this.user_name = Table1.Rows[0]["name"].ToString();
            this.user_dept = Table1.Rows[0]["userdept"].ToString();
            this.user_position_all_code = Table1.Rows[0]["position_all_code"].ToString();

            this.user_assist_position_all_code = Table1.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code is replaced with a fixed non-empty value, so later
            // code never sees it empty.
            if (this.user_assist_position_all_code + "CS" == "CS")
            {
                this.user_assist_position_all_code = "jalnevik2015";
            }
            this.user_level = Table1.Rows[0]["userlevel"].ToString();
        }
    }

    /// <summary>
    /// Builds a SQL condition of OR-joined tests on the workflow's apply_* columns. Each fragment
    /// starts with " or ", and the leading one is cut off at the end.
    /// </summary>
    private string GetApplyPopedomSql(string str1)
    {
        string strvalue = "";

        string UserName = SqlValue(str1); //登录ID
        //根据登录号，得到部门、职务信息
        string dept_inner_id = "";
        string dept_all_code = "";
        string dept_level = "";
        string position_inner_id = "";
        string position_all_code = "";
        string position_level = "";
        string pri = "";
        DbConnNameSpace.DbConn Conn = new DbConnNameSpace.DbConn();
        string strs = "SELECT dept.dept_all_code,userinf.dept_inner_id,dept.dept_level,mis_position_main.pri,userinf.position_inner_id,mis_position_main.position_all_code,mis_position_main.position_level FROM userinf LEFT OUTER JOIN mis_position AS mis_position_assist ON userinf.assist_position_inner_id = mis_position_assist.inner_id LEFT OUTER JOIN mis_position AS mis_position_main ON userinf.position_inner_id = mis_position_main.inner_id LEFT OUTER JOIN stafaddressinf ON userinf.username = stafaddressinf.username LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id where userinf.username='" + UserName + "'";
        DataSet Ds = Conn.GetDataSet(strs, "user_infTable");
        DataTable TableU = Ds.Tables["user_infTable"];
        if (TableU != null && TableU.Rows.Count > 0)
        {
            dept_inner_id = TableU.Rows[0]["dept_inner_id"].ToString();
            dept_all_code = TableU.Rows[0]["dept_all_code"].ToString();
            dept_level = TableU.Rows[0]["dept_level"].ToString();
            pri = TableU.Rows[0]["pri"].ToString();
            position_inner_id = TableU.Rows[0]["position_inner_id"].ToString();
            // This overwrites user_position_all_code with the main position's code from this
            // query. The position walk below reads that field.
            this.user_position_all_code = position_all_code = TableU.Rows[0]["position_all_code"].ToString();
            position_level = TableU.Rows[0]["position_level"].ToString();
        }
        if (dept_level == "" || position_level == "")
        {
            strvalue = "1=2";
            return strvalue;
        }

        //用于访问部门信息表
        string strdept1 = "";
        string strdept2 = "";
        string strdep3 = "";
        string strdep4 = "";
        string strdep5 = "";
        string apply_dept_like_find = "";

        //部门相同的情况
        string s = "select inner_id from dept where dept_all_code like '%" + dept_inner_id + "%'";
        DataSet Ds_dept_all = Conn.GetDataSet(s, "dept_allTable");
        DataTable Table_dept_all = Ds_dept_all.Tables["dept_allTable"];
        if (Table_dept_all != null && Table_dept_all.Rows.Count > 0)
        {
            // All apply_dept_only tests for matching departments come first, then all
            // apply_dept_like tests. The string is rebuilt on each pass, so the last pass holds
            // the full list.
            for (int i = 0; i < Table_dept_all.Rows.Count; i++)
            {
                strdept1 = Table_dept_all.Rows[i]["inner_id"].ToString();
                strdept2 = "apply_dept_only like '%" + strdept1 + "%'";
                strdep3 = strdep3 + " or " + strdept2;

                strdep4 = "apply_dept_like like '%" + strdept1 + "%'";
                strdep5 = strdep5 + " or " + strdep4;

                apply_dept_like_find = strdep3 + strdep5;
            }
        }
        string apply_dept_search = " or apply_dept_only like '%" + dept_inner_id + "%'";

        #region
        //部门不同的情况
        string s_inner_id = "";
        string s_dept_all_code_like = "";
        string strdept_like = "";
        string strdept_like_find = "";
        string dept_like_find = "";
        // Walks up the department tree by cutting 10 characters off the code for each level. It
        // stops when fewer than 9 characters would remain. Example: a 29-character code at level 3
        // checks lengths 29, 19 and 9. dept_level must be numeric text.
        for (int i = 1; i <= Convert.ToInt32(dept_level); i++)
        {
            if (dept_all_code.Length - (i - 1) * 10 < 9)
            {
                break;
            }
            s_inner_id = Common.Left(dept_all_code, dept_all_code.Length - (i - 1) * 10);
            s_dept_all_code_like = "select inner_id from dept where dept_all_code='" + s_inner_id + "'";
            DataSet Ds_dept_all_code_like = Conn.GetDataSet(s_dept_all_code_like, "dept_likeTable");
            DataTable Table_dept_all_code_like = Ds_dept_all_code_like.Tables["dept_likeTable"];
            if (Table_dept_all_code_like != null && Table_dept_all_code_like.Rows.Count > 0)
            {
                for (int k = 0; k < Table_dept_all_code_like.Rows.Count; k++)
                {
                    strdept_like = Table_dept_all_code_like.Rows[k]["inner_id"].ToString();
                    strdept_like_find = "apply_dept_like like '%" + strdept_like + "%'";
                    dept_like_find = dept_like_find + " or " + strdept_like_find;
                }
            }
        }
        #endregion

        // Wrapping apply_level_only in commas lets the first and last entries in the list match
        // like the middle ones.
        string apply_level_search = " or ','+apply_level_only+',' like '%" + pri + "%'";
        // This is a string comparison, so the order is by text and not by number.
        string apply_level_search_like = " or apply_level_like>='" + pri + "'";
        string apply_position_search = " or apply_position_only like '%" + position_inner_id + "%'";

        //职务的情况
        string position_like = "";
        string position_all_code_like = "";
        string s_position_all_code_like = "";
        string position_like_find = "";
        string s_position_like = "";
        // The same upward walk as for departments, applied to the position code. Each ancestor
        // position adds an apply_position_like test.
        for (int i = 1; i <= Convert.ToInt32(position_level); i++)
        {
            if (this.user_position_all_code.Length - (i - 1) * 10 < 9)
            {
                break;
            }
            position_all_code_like = Common.Left(this.user_position_all_code, this.user_position_all_code.Length - (i - 1) * 10);
            s_position_all_code_like = "select inner_id from mis_position where position_all_code='" + position_all_code_like + "'";
            DataSet Ds_position_all_code_like = Conn.GetDataSet(s_position_all_code_like, "position_likeTable");
            DataTable Table_position_all_code_like = Ds_position_all_code_like.Tables["position_likeTable"];
            if (Table_position_all_code_like != null && Table_position_all_code_like.Rows.Count > 0)
            {
                for (int k = 0; k < Table_position_all_code_like.Rows.Count; k++)
                {
                    s_position_like = Table_position_all_code_like.Rows[k]["inner_id"].ToString();
                    position_like_find = "apply_position_like like '%" + s_position_like + "%'";
                    position_like = position_like + " or " + position_like_find;
                }
            }
        }

        //个人的情况
        string apply_user_find = "";
        // Matches the user inside apply_user, where each entry is preceded by ':' and followed by
        // ','. Adding ':' in front and ',' after makes the first and last entries match as well.
        apply_user_find = " or (':' + apply_user + ',') like '%:" + UserName + ",%'";

        string apply_all_popedom;
        // The level, position and user fragments are always appended, so this string is never
        // empty and the cut below always has text to work on.
        apply_all_popedom = apply_dept_like_find + apply_dept_search + dept_like_find + apply_level_search + apply_level_search_like + apply_position_search + position_like + apply_user_find;

        string apply_all_popedom_final;
        // Drops the first three characters, the leading " or". Example: " or a or b" becomes " a
        // or b".
        apply_all_popedom_final = Common.Right(apply_all_popedom, apply_all_popedom.Length - 3);

        strvalue = apply_all_popedom_final;

        return strvalue;
    }
}
