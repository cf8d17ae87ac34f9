/*
 * Runs an HR attendance entry page for one date. It identifies the current user from the
 * oabusyusername cookie and decides from general and per-department rights whether that date may
 * be entered. It then saves any posted statuses and remarks and loads the department's staff, with
 * their attendance for the date, into dt. Page_Load drives everything in order: get_user_info and
 * get_popedom_bl must run before the permission checks, which read popedom_add and popedom_bl.
 * Department rights live in all_personal_value rows whose T_value holds usernames separated by
 * full-width commas, with T100267 granting entry and T100268 granting backfilling.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.Mail;



public partial class MIS_hr_attendance_data_input : System.Web.UI.Page
{
    /// <summary>
    /// Login name of the current user, read from the cookie and empty when the cookie is absent; it
    /// is the editor in every rights lookup and is stored as inputor on inserted rows.
    /// </summary>
    protected string oabusyusername = System.Web.HttpContext.Current.Request.Cookies["oabusyusername"] != null ? System.Web.HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";

    protected string dept_all_code = "";
    protected string att_date = "";
    protected string att_date_form = "";
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_innerid = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string user_dept_all_code = "";
    protected string user_post_name = "";
    protected string user_dept_inner_id = "";

    protected string showsub = "";

    protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();

    /// <summary>
    /// Greater than zero when the user holds general right 00.100185, which lifts the department
    /// restrictions on dates, saving and listing.
    /// </summary>
    protected int popedom100185;
    /// <summary>
    /// Set to 1 by get_popedom_bl when the user may backfill past dates for the selected
    /// department; otherwise it keeps its default of 0.
    /// </summary>
    protected int popedom_bl;
    /// <summary>
    /// Set to 1 by get_popedom_bl when the user may enter today's attendance for the selected
    /// department.
    /// </summary>
    protected int popedom_add;

    /// <summary>
    /// Captured once per request, so the date checks and the input_time of every inserted row share
    /// one timestamp.
    /// </summary>
    protected DateTime nowdate = DateTime.Now;

    protected DateTime hire_date_start;
    protected DateTime hire_date_end;
    protected int day_count;
    protected int tdi;
    protected int show_saveinfo; 

    /// <summary>
    /// Result of the final listing query: one row per employee, with the attendance columns empty
    /// where no record exists for att_date.
    /// </summary>
    protected DataTable dt;

    protected DataTable dt1;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy efficiency = new UserEfficacyNameSpace.UserEfficacy();
        efficiency.GetUserEfficacy();

        get_user_info(oabusyusername);

        popedom100185 = new UserPopedomNameSpace.UserPopedom().Get_userpopedom("00.100185");

        showsub = Request["showsub"];

        dept_all_code = Request["dept_all_code"];

        //得到补录权限与录入权限
        get_popedom_bl();

        Response.Write("<script type=\"text/javascript\">window.top.show_loading();</script>");

        att_date = Request["att_date"];
        att_date_form = Request["att_date_form"];
        // The x + "CS" != "CS" test is true only when x is neither null nor empty, since null +
        // "CS" is "CS"; so a non-empty att_date_form replaces att_date.
        if (att_date_form + "CS" != "CS")
        {
            att_date = att_date_form;
        }

        /***权限控制 开始***/

        if (popedom100185 > 0)
        {//管理员权限
            //判断是否是以往时间，只可以录入当天
            if (Convert.ToDateTime(att_date).Date <= nowdate.Date)
            {
                //正常录入
            }
            else
            {
                Common.Alert("只允许录入当天或补录以往的考勤信息。");
                // Response.End stops the page here, so no saving or listing happens for a future
                // date.
                Response.End();
            }
        }
        else
        { //不是管理员权限的，部门管理员

            //判断是否是以往时间
            if (Convert.ToDateTime(att_date).Date <= nowdate.Date)
            {
                //当天的

                if ((Convert.ToDateTime(att_date).Date == nowdate.Date) && (popedom_add <= 0) && (dept_all_code + "CS" != "allCS"))
                {
                    //无录入权限
                    Common.Alert("您无该部门的录入权限，禁止访问。");
                    // Today's date needs the entry right unless the 'all' view was chosen; that
                    // view is narrowed later by the T100267 department filter instead.
                    Response.End();
                }

                //以往的

                if ((Convert.ToDateTime(att_date).Date < nowdate.Date) && (popedom_bl <= 0))
                {
                    //无补录权限
                    Common.Alert("您没有" + att_date + "的补录权限，禁止访问。");
                    Response.End();
                }
            }
            else
            {
                //为后面的时间，不允许录入
                //判断是否是以往时间，只可以录入当天
                Common.Alert("只允许录入当天或补录以往的考勤信息。");
                Response.End();
            }
        }

        /***权限控制 结束***/



        /**********保存信息开始**********/
        if (Request["saveflag"] + "CS" == "yesCS")
        {

            // Parallel lists: position i of att_user, att_status and the remark values belong to
            // the same employee, so they must be posted in the same order and length.
            string att_user = Request["att_user"];
            string att_status = Request["att_status"];


            string[] arr_att_user = new string[0];
            string[] arr_att_status = new string[0];
            string[] arr_remark = new string[0];

            if (att_user + "CS" != "CS")
            {
                // Spaces are stripped before splitting, e.g. "u1, u2" gives u1 and u2.
                arr_att_user = att_user.Replace(" ", "").Split(',');
                arr_att_status = att_status.Replace(" ", "").Split(',');
                arr_remark = Request.Params.GetValues("remark");
                for (int i = 0; i < arr_att_user.Length; i++)
                {
                    // Skips users the editor could not see in the list, so saving stays within the
                    // same department scope as the display.
                    if (!user_in_scope(arr_att_user[i]))
                    {
                        continue;
                    }
                    // One record per user and date is kept: an existing one is updated in place by
                    // its id (first match), otherwise a new one is inserted.
                    string sql = "select * from attendance_data_mgn where username='" + SqlText(arr_att_user[i]) + "' and att_date='" + SqlText(att_date) + "'";
                    DataTable dtselect = connf.GetDataSet(sql, "dtselect").Tables["dtselect"];
                    if (dtselect != null && dtselect.Rows.Count > 0)
                    {
                        string tmpid = dtselect.Rows[0]["id"].ToString();
                        string sqlupdate = "update attendance_data_mgn set att_status='" + SqlText(arr_att_status[i]) + "',remark='" + SqlText(arr_remark[i]) + "' where id=" + tmpid;
                        connf.ExecSQL(sqlupdate);
                    }
                    else
                    {
                        string targetname = "";
                        string targetid = "''";
                        // The employee's name and userinf id are copied into the new row;
                        // userinfid is the column the listing query joins on.
                        get_target_info(arr_att_user[i], out targetname, out targetid);
                        string sqlinsert = "insert into attendance_data_mgn(att_date,username,name,att_status,remark,input_time,inputor,userinfid)values('" + SqlText(att_date) + "','" + SqlText(arr_att_user[i]) + "','" + SqlText(targetname) + "','" + SqlText(arr_att_status[i]) + "','" + SqlText(arr_remark[i]) + "','" + nowdate.ToString() + "','" + SqlText(oabusyusername) + "'," + targetid + ");";
                        connf.ExecSQL(sqlinsert);
                    }

                }
            }

            // Shown after the loop even when some users were skipped by the scope check.
            Common.Alert("保存成功！");
        }
        /**********保存信息结束**********/



        /****得到数据源开始****/
        string qlb = "='" + SqlText(dept_all_code) + "'";
        // showsub=yes widens the filter to the department and its sub-departments by prefix match,
        // e.g. code 0102 also matches 010203.
        if (showsub + "CS" == "yesCS")
        {
            qlb = "like '" + SqlText(dept_all_code) + "%'";
        }





        // Lists every employee of the filtered departments with their attendance setting and,
        // through the outer join on userinfid and att_date, that day's status and remark; only
        // departments with label below 6 are kept, ordered by department code and position
        // priority.
        string get_dt_sql = "SELECT "
                    + "userinf.dept_inner_id,userinf.position_inner_id,userinf.check_regular"
                    + ",userinf.name, userinf.username, dept.dept_short_name"
                    + ", att_date,att_status,attendance_data_mgn.remark,"
                    + "hr_attendance_time_setting.* FROM "
                    + "userinf LEFT OUTER JOIN  hr_attendance_time_setting "
                    + "ON userinf.kaoqin_sort = hr_attendance_time_setting.attendance_name LEFT OUTER JOIN "
                        + "mis_position ON userinf.position_inner_id = mis_position.inner_id "
                        + "LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id "
                    + "LEFT OUTER JOIN attendance_data_mgn "
                    + "ON dbo.userinf.ID = attendance_data_mgn.userinfid and att_date='" + SqlText(att_date) + "' WHERE "
                    + "userinf.dept_all_code " + qlb + " and dept.label < 6 ORDER BY dept.dept_all_code,mis_position.pri ASC";

        // For the 'all' view the filter is rebuilt from every department whose T100267 entry list
        // contains the current user.
        if (dept_all_code + "CS" == "allCS")
        {
            //不显示离职与退休人员
            string getgppdmsql = "select dept_all_code from all_personal_value  LEFT OUTER JOIN dept ON all_personal_value.N_value = dept.inner_id where info_code='T100267' and '，'+T_value+'，' like '%，" + SqlText(oabusyusername) + "，%'";
            qlb = "";
            DataTable dtgppdm = connf.GetDataSet(getgppdmsql, "dtgppdm").Tables["dtgppdm"];
            if (dtgppdm != null && dtgppdm.Rows.Count > 0)
            {
                for (int i = 0; i < dtgppdm.Rows.Count; i++)
                {
                    if (showsub + "CS" == "yesCS")
                    {
                        qlb = qlb + "or userinf.dept_all_code like '" + SqlText(dtgppdm.Rows[i]["dept_all_code"].ToString()) + "%' ";
                    }
                    else
                    {
                        qlb = qlb + "or userinf.dept_all_code ='" + SqlText(dtgppdm.Rows[i]["dept_all_code"].ToString()) + "' ";
                    }
                }
                // Each clause starts with "or ", so the first three characters are cut: "or a or b
                // " becomes "a or b ".
                if (Common.Left(qlb, 2) == "or")
                {
                    qlb = Common.Right(qlb, qlb.Length - 3);
                }
                qlb = "(" + qlb + ")";
            }
            if (popedom100185 > 0)
            {
                // Holders of the general right see every department, overriding the list built
                // above.
                qlb = "1=1 ";
            }


            get_dt_sql = "SELECT "
                     + "userinf.dept_inner_id,userinf.position_inner_id,userinf.check_regular"
                     + ",userinf.name, userinf.username, dept.dept_short_name"
                     + ", att_date,att_status,attendance_data_mgn.remark,"
                     + "hr_attendance_time_setting.* FROM "
                     + "userinf LEFT OUTER JOIN  hr_attendance_time_setting "
                     + "ON userinf.kaoqin_sort = hr_attendance_time_setting.attendance_name LEFT OUTER JOIN "
                         + "mis_position ON userinf.position_inner_id = mis_position.inner_id "
                         + "LEFT OUTER JOIN dept ON userinf.dept_inner_id = dept.inner_id "
                     + "LEFT OUTER JOIN attendance_data_mgn "
                     + "ON dbo.userinf.ID = attendance_data_mgn.userinfid and att_date='" + SqlText(att_date) + "' WHERE "
                     + "" + qlb + " and dept.label < 6 ORDER BY dept.dept_all_code,mis_position.pri ASC";

        }


        dt = connf.GetDataSet(get_dt_sql, "dt").Tables["dt"];

        /****得到数据源结束****/

    }


    private static string SqlText(string value)
    {
        // Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil
        // becomes O''Neil; null stays null and concatenates as empty.
        return value == null ? null : value.Replace("'", "''");
    }


    private bool user_in_scope(string username)
    {
        // Repeats the listing's department filter for one username as a parameterised query: an
        // exact or prefix match on dept_all_code, or, for the 'all' view, any department whose
        // T100267 list holds the editor. General-right holders pass without a query.
        if (popedom100185 > 0)
        {
            return true;
        }
        bool sub = (showsub + "CS" == "yesCS");
        string cond;
        if (dept_all_code + "CS" == "allCS")
        {
            cond = "exists (select 1 from all_personal_value LEFT OUTER JOIN dept ON all_personal_value.N_value = dept.inner_id where info_code='T100267' and '，'+T_value+'，' like '%，'+@editor+'，%' and "
                + (sub ? "userinf.dept_all_code like dept.dept_all_code+'%'" : "userinf.dept_all_code = dept.dept_all_code") + ")";
        }
        else
        {
            cond = sub ? "userinf.dept_all_code like @dept_all_code+'%'" : "userinf.dept_all_code =@dept_all_code";
        }
        string sql = "select id from userinf where username=@username and " + cond;
        DataTable dscope = connf.GetDataSet(sql, "dtscope", new string[,] { { "username", username }, { "editor", oabusyusername }, { "dept_all_code", dept_all_code } }).Tables["dtscope"];
        return dscope != null && dscope.Rows.Count > 0;
    }


    private void get_user_info(string str1)
    {
        // Fills the current user's profile fields from the first matching userinf_view row; when
        // none matches, they keep their empty defaults.
        string sql = "select ID,name,userdept,dept_inner_id,dept_all_code,position_inner_id,position_all_code,assist_position_all_code,post_name,userlevel from userinf_view where username='" + SqlText(str1) + "'";
        //建立数据库对象
        DbConnNameSpace.DbConn mycon = new DbConnNameSpace.DbConn();

        DataSet dsc = mycon.GetDataSet(sql, "menuTable");
        DataTable myc = dsc.Tables["menuTable"];

        if (myc != null && myc.Rows.Count > 0)
        {
            user_id = myc.Rows[0]["ID"].ToString();
            user_name = myc.Rows[0]["name"].ToString();
            user_dept = myc.Rows[0]["userdept"].ToString();
            user_dept_all_code = myc.Rows[0]["dept_all_code"].ToString();

            user_position_innerid = myc.Rows[0]["position_inner_id"].ToString();
            user_position_all_code = myc.Rows[0]["position_all_code"].ToString();
            user_post_name = myc.Rows[0]["post_name"].ToString();
            user_assist_position_all_code = myc.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code is replaced with a fixed non-empty string, so this
            // field is never left empty.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = myc.Rows[0]["userlevel"].ToString();
            user_dept_inner_id = myc.Rows[0]["dept_inner_id"].ToString();
        }
    }




    private void get_target_info(string str1, out string targetname, out string targetid)
    {
        targetname = "";
        targetid = "";
        // Returns the name and userinf id for a username, both empty when no row matches; the
        // caller places targetid unquoted into the insert.
        string sql = "select name,id from userinf where username='" + SqlText(str1) + "'";
        //建立数据库对象
        DbConnNameSpace.DbConn mycon = new DbConnNameSpace.DbConn();

        DataSet dsc = mycon.GetDataSet(sql, "menuTable");
        DataTable myc = dsc.Tables["menuTable"];

        if (myc != null && myc.Rows.Count > 0)
        {
            targetname = myc.Rows[0]["name"].ToString();
            targetid = myc.Rows[0]["id"].ToString();
        }
    }




    private void get_popedom_bl()
    {
        string inner_id = "";
        // Resolves the selected department's inner_id from its code first, since rights rows store
        // the department as N_value.
        string deptsql = "select inner_id from dept where dept_all_code='" + SqlText(dept_all_code) + "'";
        DataTable d1 = connf.GetDataSet(deptsql, "dtbl0").Tables["dtbl0"];
        if (d1 != null && d1.Rows.Count > 0)
        {
            inner_id = d1.Rows[0]["inner_id"].ToString();
        }

        // T100268 rows grant backfilling; any matching row sets popedom_bl.
        string sqlbl = "select * from all_personal_value where info_code='T100268' and N_value='" + SqlText(inner_id) + "' and '，'+T_value+'，' like '%，" + SqlText(oabusyusername) + "，%'";
        DataTable dtbl = connf.GetDataSet(sqlbl, "dtbl").Tables["dtbl"];
        if (dtbl != null && dtbl.Rows.Count > 0)
        {
            popedom_bl = 1;
        }
        
        // T100267 rows grant entry for the same department; a match sets popedom_add.
        string sqladd = "select * from all_personal_value where info_code='T100267' and N_value='" + SqlText(inner_id) + "' and '，'+T_value+'，' like '%，" + SqlText(oabusyusername) + "，%'";
        DataTable dtbl1 = connf.GetDataSet(sqladd, "dtbl1").Tables["dtbl1"];
        if (dtbl1 != null && dtbl1.Rows.Count > 0)
        {
            popedom_add = 1;
        }

    }




}
