/*
 * Backs an attendance settings page that stores two per-department user lists in
 * all_personal_value, one under info_code T100267 and one under T100268, each row keyed by the
 * department inner id in N_value. Page_Load identifies the user from the oabusyusername cookie,
 * checks a permission value and, on a save post, writes both lists from comma-separated form
 * fields before re-reading every department with both lists joined on. The result lands in dt and
 * in HTML fragment fields that the markup renders, so reads after Page_Load see the saved values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using System.Web.SessionState;
using System.Data;

public partial class MIS_hr_attendance_data_setting : System.Web.UI.Page
{
    /// <summary>
    /// Read when the page object is created; empty when the cookie is not on the request.
    /// </summary>
    protected string oabusyusername = System.Web.HttpContext.Current.Request.Cookies["oabusyusername"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";

    /// <summary>
    /// HTML fragments produced by BackGround in Page_Load for the page header and the search/result
    /// frames.
    /// </summary>
    protected string index_top_content = "", search_result_up_content = "", search_result_down_content = "",
        search_term_up_content = "", dept_margin = "", search_term_down_content = "", dept_img = "";

    /// <summary>
    /// Permission level for code 00.100185; zero or below means access is refused.
    /// </summary>
    protected int popedom100185;
    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();

    //用户信息
    protected string user_id = "", user_name = "", user_dept = "", user_position_innerid = "", user_position_all_code = "",
        user_assist_position_all_code = "", user_level = "", user_dept_all_code = "", user_post_name = "";

    protected DateTime nowdate = System.DateTime.Now;
    protected DateTime hire_date_start, hire_date_end;

    /// <summary>
    /// Department rows with both stored lists; filled at the end of Page_Load for the markup to
    /// loop over.
    /// </summary>
    protected System.Data.DataTable dt;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy useefficacy = new UserEfficacyNameSpace.UserEfficacy();
        useefficacy.GetUserEfficacy();
        this.get_user_info(oabusyusername);

        UserPopedomNameSpace.UserPopedom popedom = new UserPopedomNameSpace.UserPopedom();
        // The user info must already be loaded, since the permission check follows the cookie
        // lookup above.
        this.popedom100185 = popedom.Get_userpopedom("00.100185");

        // Written before the permission check, so the loading indicator is shown even on a refused
        // request.
        Response.Write("<script type=\"text/javascript\">window.top.show_loading();</script>");


        if (this.popedom100185 <= 0)
        {
            Common.HtmEnd("仅网管使用，您无权访问。");
        }

        // Appending "CS" lets a missing field compare without a null check: null gives "CS", so
        // only a posted value of exactly "yes" saves.
        if (this.Request["saveflag"] + "CS" == "yesCS")
        {
            //显示人可编辑人设置begin
            string[] alloweditorarr = this.Request["hidden_alloweditor"].Split(',');
            // These form arrays are read by position: element i of each belongs to the department
            // in dept_innerid[i].
            string[] alloweditorarr2 = this.Request["alloweditor"].Split(',');
            string[] inner_id = this.Request["dept_innerid"].Split(',');
            for (int i = 0; i < alloweditorarr.Length; i++)
            {
                long dept_innerid;
                // A blank or non-numeric inner id skips that position, which also keeps the number
                // safe to concatenate into the SQL.
                if (!long.TryParse(inner_id[i], out dept_innerid))
                {
                    continue;
                }
                string share_sql = "select * from all_personal_value where info_code='T100267' and N_value=" + dept_innerid;
                DataTable smtable = connf.GetDataSet(share_sql, "dtslc").Tables["dtslc"];
                // Upsert by lookup: an existing T100267 row for the department is updated,
                // otherwise a new one is inserted.
                if (smtable != null && smtable.Rows.Count > 0)
                {
                    string str_sql = "update all_personal_value set T_value='" + SqlText(alloweditorarr[i]) + "',M_value='" + SqlText(alloweditorarr2[i]) + "' where info_code='T100267' and N_value=" + dept_innerid;
                    this.connf.ExecSQL(str_sql);
                }
                else
                {
                    // T_value takes the hidden_alloweditor element and M_value the alloweditor
                    // element at the same index.
                    string str_sql = "insert into all_personal_value(info_code,username,T_value,N_value,M_value)values('T100267','jalnevik','" + SqlText(alloweditorarr[i]) + "'," + dept_innerid + ",'" + SqlText(alloweditorarr2[i]) + "')";
                    this.connf.ExecSQL(str_sql);
                }

            }
            //显示人可编辑人设置end

            //黑名单begin
            string[] alloweditorarr_add = this.Request["hidden_alloweditor_add"].Split(',');
            string[] alloweditorarr_add2 = this.Request["alloweditor_add"].Split(',');
            // Same upsert as above for T100268, reusing the inner id array of the first section by
            // index.
            for (int i = 0; i < alloweditorarr_add.Length; i++)
            {
                long dept_innerid;
                if (!long.TryParse(inner_id[i], out dept_innerid))
                {
                    continue;
                }
                string share_sql = "select * from all_personal_value where info_code='T100268' and N_value=" + dept_innerid;
                DataTable smtable = connf.GetDataSet(share_sql, "dtslc").Tables["dtslc"];
                if (smtable != null && smtable.Rows.Count > 0)        //update
                {
                    string str_sql = "update all_personal_value set T_value='" + SqlText(alloweditorarr_add[i]) + "',M_value='" + SqlText(alloweditorarr_add2[i]) + "' where info_code='T100268' and N_value=" + dept_innerid;
                    this.connf.ExecSQL(str_sql);
                }
                else        //insert
                {
                    string str_sql = "insert into all_personal_value(info_code,username,T_value,N_value,M_value)values('T100268','jalnevik','" + SqlText(alloweditorarr_add[i]) + "'," + dept_innerid + ",'" + SqlText(alloweditorarr_add2[i]) + "')";
                    this.connf.ExecSQL(str_sql);
                }

            }
            //黑名单end

            Common.Alert("保存成功！");
        }

        // Each department with label below 6 appears once per matching row; the two left joins
        // keep departments without stored values, with NULL columns. The T100268 values are
        // aliased blusname and blname.
        string str_sql2 = "SELECT  dept.inner_id, dept.dept, dept.dept_all_code, dept.dept_level, dept.dept_short_name, all_personal_value_1.N_value, all_personal_value_1.M_value,all_personal_value_1.T_value, all_personal_value.T_value AS blusname, all_personal_value.N_value AS Expr2, all_personal_value.M_value AS blname FROM dept LEFT OUTER JOIN all_personal_value ON dept.inner_id = all_personal_value.N_value AND all_personal_value.info_code = 'T100268' LEFT OUTER JOIN all_personal_value AS all_personal_value_1 ON dept.inner_id = all_personal_value_1.N_value AND all_personal_value_1.info_code = 'T100267' WHERE  (dept.label < 6) ORDER BY dept.dept_all_code";
        DataTable _dt = connf.GetDataSet(str_sql2, "dt").Tables["dt"];
        // Loaded after any save, so the page shows the values just written.
        this.dt = _dt;

        BackGroundNameSpace.BackGround ccc = new BackGroundNameSpace.BackGround();
        this.index_top_content = ccc.Index_top("录入人员设置", "当前位置：考勤管理&nbsp;->&nbsp;录入人员设置", "42", "100004", "");
        this.search_result_up_content = ccc.Search_result_up("录入人员设置", "");
        this.search_term_down_content = ccc.Search_term_down();

        this.search_result_down_content = ccc.Search_result_down();
        
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, e.g. a'b becomes a''b; null
    /// becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Looks up the user by username in userinf_view and copies the first row into the user_*
    /// fields; when no row matches, the fields keep their empty defaults.
    /// </summary>
    private void get_user_info(string str1)
    {
        string _str_sql = "select ID,name,userdept,dept_all_code,position_inner_id,position_all_code,assist_position_all_code,post_name,userlevel from userinf_view where username='" + SqlText(str1) + "'";
        DbConnNameSpace.DbConn this_dbconn = new DbConnNameSpace.DbConn();
        DataSet dt = this_dbconn.GetDataSet(_str_sql, "menuTable");
        DataTable _userdt = dt.Tables["menuTable"];
        if (_userdt != null && _userdt.Rows.Count > 0)
        {
            this.user_id = _userdt.Rows[0]["ID"].ToString();
            this.user_name = _userdt.Rows[0]["name"].ToString();
            this.user_dept = _userdt.Rows[0]["userdept"].ToString();
            this.user_dept_all_code = _userdt.Rows[0]["dept_all_code"].ToString();
            this.user_position_innerid = _userdt.Rows[0]["position_inner_id"].ToString();
            this.user_position_all_code = _userdt.Rows[0]["position_all_code"].ToString();
            this.user_post_name = _userdt.Rows[0]["post_name"].ToString();
            this.user_assist_position_all_code = _userdt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code ("" + "CS" equals "CS") is replaced with a fixed
            // non-empty string.
            if (this.user_assist_position_all_code + "CS" == "CS")
            {
                this.user_assist_position_all_code = "jalnevik2015";
            }
            this.user_level = _userdt.Rows[0]["userlevel"].ToString();
        }
    }

    /// <summary>
    /// Returns the name and id from userinf for the given username, or two empty strings when no
    /// row matches.
    /// </summary>
    private void get_target_info(string str1, out string targetname, out string targetid)
    {
        targetname = "";
        targetid = "";
        string str_sql = "select name,id from userinf where username='" + SqlText(str1) + "'";
        DbConnNameSpace.DbConn this_dbconn = new DbConnNameSpace.DbConn();
        DataSet dt = this_dbconn.GetDataSet(str_sql, "menuTable");
        DataTable _userdt = dt.Tables["menuTable"];
        if (_userdt != null && _userdt.Rows.Count > 0)
        {
            targetname = _userdt.Rows[0]["name"].ToString();
            targetid = _userdt.Rows[0]["id"].ToString();
        }
    }


}
