/*
 * Serves the employee shift-arrangement page. It draws one table row per day of a chosen date
 * range, showing that day's shift types, up to three time slots, departments, positions, assigned
 * and excluded staff and check settings, and writes edits back to hr_class_arrange. Page_Load
 * first loads the login account and its permission values, then handles any single-day save,
 * single-day delete or department batch post, and finally fixes the date range. Render then writes
 * the HTML itself, calling render_day once per date. Saving and rendering share one naming rule:
 * per-day inputs carry a yyyyMMdd suffix and repeat once per shift row, so posted values arrive
 * comma-joined and are matched back by position. The permission values set in Page_Load are read
 * again by the check_popedom_* helpers, which hide departments, positions and people outside the
 * user's scope and keep them when saving.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using UserEfficacyNameSpace;
using UserPopedomNameSpace;
using DbConnNameSpace;
using System.Collections.Generic;
using System.Collections.Specialized;
using BackgroundUINameSpace;

public partial class MIS_hr_emp_work_arrange : System.Web.UI.Page
{
    //读取cookies帐号
    protected string oabusyusername = HttpContext.Current.Request.Cookies["oabusyusername"] != null ? HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";

    /// <summary>
    /// HTML fragments built by BackgroundUI in Page_Load; Render writes the top, result-up and
    /// result-down fragments into fixed places in the page.
    /// </summary>
    protected string index_top_content = "";
    protected string cssFile = "";
    protected string search_term_up_content = "";
    protected string search_term_down_content = "";
    protected string search_result_up_content = "";
    protected string search_result_down_content = "";
    /// <summary>
    /// Comma-joined shift type names of the day being rendered; render_day resets it for each day,
    /// strips the leading comma and hands it to the clear and copy buttons of that day.
    /// </summary>
    protected string slcoption = "";

    /// <summary>
    /// Attribute text appended to the check-time inputs and rest checkboxes of stored rows.
    /// Page_Load sets it for users without edit rights or in print mode, and save_multi can replace
    /// it with grey styled variants driven by a g_set value.
    /// </summary>
    protected string readonlystr = "";
    protected string disabledstr = "";
    /// <summary>
    /// Print mode flag taken from the request; the value "yes" forces the read-only attributes even
    /// for users who hold edit permissions.
    /// </summary>
    protected string printflag = "";

    /// <summary>
    /// Permission values returned by Get_userpopedom; the page treats any value above zero as
    /// granted. Either 100185 or 102478 allows saving and deleting days. Either 102479 or 100185
    /// lifts the department, position and staff scope filtering and shows the batch delete button.
    /// </summary>
    protected int popedom100185 = 0;
    protected int popedom102478 = 0;
    protected int popedom102479 = 0;

    /// <summary>
    /// Details of the logged-in account filled by get_user_info from userinf_view; they keep their
    /// empty defaults when no row matches the cookie account.
    /// </summary>
    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_innerid = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string user_dept_all_code = "";
    protected string user_post_name = "";

    //建立连接对象
    protected DbConn connf = new DbConn();

    /// <summary>
    /// Captured once per request. It seeds the default month range and stamps input_time on every
    /// row inserted by the same save, so all rows from one post share one timestamp.
    /// </summary>
    protected DateTime nowdate = DateTime.Now;
    /// <summary>
    /// Inclusive bounds of the displayed range. Page_Load defaults them to the current month, and
    /// save_multi overwrites them from its own form fields.
    /// </summary>
    protected DateTime hire_date_start;
    protected DateTime hire_date_end;
    /// <summary>
    /// Number of days Render loops over, counting both ends of the range.
    /// </summary>
    protected int day_count = 0;
    /// <summary>
    /// Running counter behind generated element ids, advanced by slchtml and newid. It is never
    /// reset during a request, so ids stay unique across all days drawn by one Render call.
    /// </summary>
    protected int tdi = 0;

    protected int show_saveinfo = 0;

    /// <summary>
    /// Shared scratch results. render_day and save_multi overwrite them on each query, so nothing
    /// stored here survives from one call to the next.
    /// </summary>
    protected DataSet ds;
    protected DataTable dt;

    //以下为第二部分（emp_work_arrange.2）所加
    Power pw = new Power();
    public string pagestr;
    public string pageprefix = "/";
    public int maxpage = 0;
    public int maxcount = 0;
    public int recordcount = 0;
    public string cmd;
    /// <summary>
    /// Read in Page_Load and consulted only by save_multi when it chooses disabledstr.
    /// </summary>
    public int popedom100051;
    public string strid;
    public string flag = "";
    //当前用户编号（登录帐号）
    protected string _userNo { get { return oabusyusername; } }

    /// <summary>
    /// Runs on every request in a fixed order: user details and permissions, the loading script,
    /// read-only flags, any save, delete or batch request, then the UI fragments and the date range
    /// that Render needs. A save or delete finishes by passing a link back to this page, with the
    /// viewed range, to Common.AlertUrl.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //判断用户是否已经登录OA系统
        UserEfficacy user_efficacy = new UserEfficacy();
        user_efficacy.GetUserEfficacy();
        get_user_info(oabusyusername);
        UserPopedom check_user = new UserPopedom();
        // Each permission code is looked up on its own. The three results decide read-only mode
        // here and scope filtering later in the check_popedom_* helpers.
        popedom100185 = check_user.Get_userpopedom("00.100185");
        popedom102478 = check_user.Get_userpopedom("02.102478");
        popedom102479 = check_user.Get_userpopedom("02.102479");
        popedom100051 = pw.GetPower(_userNo, "100051");
        printflag = Request["printflag"];

        //显示“加载中……”
        Response.Write("<script type=\"text/javascript\">window.top.show_loading();</script>");

        //只读状态设置
        if ((popedom100185 <= 0 && popedom102478 <= 0) || printflag == "yes")
        {
            readonlystr = " readonly";
            disabledstr = " disabled";
        }

        //保存排班信息
        if (Request["save_arng"] + "CS" == "yesCS" && (popedom100185 > 0 || popedom102478 > 0))
        {
            string save_date = Request["save_date"];
            // The yyyy-MM-dd date drops its dashes and becomes the yyyyMMdd suffix that render_day
            // puts on every field name of that day, so "check_typename" + aj addresses exactly the
            // posted day.
            string aj = save_date.Replace("-", "");

            // Each of these fields was rendered once per shift row, so the request returns them
            // comma-joined. Index i of every list refers to the same row only as long as every
            // column contributes exactly one value per row, which render_day keeps.
            string check_typename = Request["check_typename" + aj];
            string time1 = Request["time" + aj + "_1"];
            string time2 = Request["time" + aj + "_2"];
            string time3 = Request["time" + aj + "_3"];
            string dept_like = Request["dept_like" + aj];
            string h_dept_like = Request["hidden_dept_like" + aj];
            string dept_only = Request["dept_only" + aj];
            string h_dept_only = Request["hidden_dept_only" + aj];
            string position_name = Request["position_name" + aj];
            string h_position_name = Request["hidden_position_name" + aj];
            string worker = Request["worker" + aj];
            string h_worker = Request["hidden_worker" + aj];
            string nowork = Request["nowork" + aj];
            string h_nowork = Request["hidden_nowork" + aj];
            string check_early = Request["check_early" + aj];
            string check_delay = Request["check_delay" + aj];
            string work_day_time = Request["work_day_time" + aj];
            // Read without a day suffix, from the plain hidden "rest" field that each day's form
            // declares, not from the rest+yyyyMMdd checkboxes.
            string rest = Request["rest"];

            // save_multi_month is a comma list of check dates that receive a copy of this day's
            // rows. The checktype value, when present, limits both the delete and the copy to one
            // shift type name.
            string save_multi_month = Request["save_multi_month"];
            string save_multi_month_checktype = Request["save_multi_month_checktype"];

            // Row ids: "0" marks a row drawn from an attendance template or a blank custom row;
            // any other value is an existing hr_class_arrange id.
            string id = Request["id" + aj];
            // All insert and update statements are appended here and executed together in one
            // ExecSQL call after the loop.
            string qrystr = "";
            // One pass per posted shift row. The count comes from check_typename, so blank custom
            // rows are visited too and are then skipped by the empty-name test.
            for (int i = 0; i < check_typename.Split(',').Length; i++)
            {
                // tp1-tp3 receive the start hours of slots 1-3, tp4-tp6 the start minutes, tp7-tp9
                // the end hours and tp10-tp12 the end minutes, matching the column order of the
                // insert below. tp15 receives the shift type name.
                string tp1 = "";
                string tp2 = "";
                string tp3 = "";
                string tp4 = "";
                string tp5 = "";
                string tp6 = "";
                string tp7 = "";
                string tp8 = "";
                string tp9 = "";
                string tp10 = "";
                string tp11 = "";
                string tp12 = "";
                string tp15 = "";
                if (check_typename + "CS" != "CS")
                {
                    tp15 = check_typename.Split(',')[i];
                    // Wrapping both the list and the name in commas makes check_appear_count match
                    // whole names only. For names "A,AB,A", searching ",A," in ",A,AB,A," finds
                    // two hits, so the duplicate is reported, while "AB" is never counted as "A".
                    if ((tp15 + "CS" != "CS") && (check_appear_count("," + check_typename + ",", "," + tp15 + ",") > 1))
                    {
                        Common.HtmEnd(save_date + "存在相同班次名称，请修改后再保存。");
                    }
                }
                // A slot value looks like "08:30～17:00", as built by slchtml. Splitting on the
                // full-width tilde gives start and end, and each part splits on ':' into hour and
                // minute, giving tp1="08", tp4="30", tp7="17", tp10="00". An empty entry leaves
                // all four empty.
                if (time1 + "CS" != "CS")
                {
                    string[] tp = time1.Split(',');
                    if (tp[i] + "CS" != "CS")
                    {
                        tp1 = tp[i].Split('～')[0].Split(':')[0];
                        tp4 = tp[i].Split('～')[0].Split(':')[1];
                        tp7 = tp[i].Split('～')[1].Split(':')[0];
                        tp10 = tp[i].Split('～')[1].Split(':')[1];
                    }
                }
                // Slot 2 is parsed the same way into tp2, tp5, tp8 and tp11.
                if (time2 + "CS" != "CS")
                {
                    string[] tp = time2.Split(',');
                    if (tp[i] + "CS" != "CS")
                    {
                        tp2 = tp[i].Split('～')[0].Split(':')[0];
                        tp5 = tp[i].Split('～')[0].Split(':')[1];
                        tp8 = tp[i].Split('～')[1].Split(':')[0];
                        tp11 = tp[i].Split('～')[1].Split(':')[1];
                    }
                }
                // Slot 3 fills tp3, tp6, tp9 and tp12.
                if (time3 + "CS" != "CS")
                {
                    string[] tp = time3.Split(',');
                    if (tp[i] + "CS" != "CS")
                    {
                        tp3 = tp[i].Split('～')[0].Split(':')[0];
                        tp6 = tp[i].Split('～')[0].Split(':')[1];
                        tp9 = tp[i].Split('～')[1].Split(':')[0];
                        tp12 = tp[i].Split('～')[1].Split(':')[1];
                    }
                }
                // Visible and hidden lists are split in parallel. The visible input carries
                // display names and the hidden input carries codes, both at index i. The hidden
                // value goes to the code column and the visible value to the matching *_name
                // column in the statements below.
                string tp_dept_like = "";
                string tp_h_dept_like = "";
                if (dept_like + "CS" != "CS")
                {
                    string[] tp3a = dept_like.Split(',');
                    string[] tp4h = h_dept_like.Split(',');
                    tp_dept_like = tp3a[i];
                    tp_h_dept_like = tp4h[i];
                }
                string tp_dept_only = "";
                string tp_h_dept_only = "";
                if (dept_only + "CS" != "CS")
                {
                    string[] tp5a = dept_only.Split(',');
                    string[] tp5h = h_dept_only.Split(',');
                    tp_dept_only = tp5a[i];
                    tp_h_dept_only = tp5h[i];
                }
                // Positions follow the same pairing: codes from the hidden field, names from the
                // visible one.
                string tp_position_name = "";
                string tp_h_position_name = "";
                if (position_name + "CS" != "CS")
                {
                    tp_position_name = position_name.Split(',')[i];
                    tp_h_position_name = h_position_name.Split(',')[i];
                }
                // Assigned staff: the hidden field holds usernames and the visible field holds
                // display names.
                string tp_worker = "";
                string tp_h_worker = "";
                if (worker + "CS" != "CS")
                {
                    string[] tp6a = worker.Split(',');
                    string[] tp6h = h_worker.Split(',');
                    tp_worker = tp6a[i];
                    tp_h_worker = tp6h[i];
                }
                // Excluded staff use the same pair, stored in nowork_username and nowork_name.
                string tp_nowork = "";
                string tp_h_nowork = "";
                if (nowork + "CS" != "CS")
                {
                    string[] tp7a = nowork.Split(',');
                    string[] tp7h = h_nowork.Split(',');
                    tp_nowork = tp7a[i];
                    tp_h_nowork = tp7h[i];
                }

                // Defaults to an SQL empty-string literal. A part is written unquoted only when
                // decimal.TryParse accepts it, so "1" becomes rest=1 while "x" stays ''.
                string sql_rest = "''";
                if (rest + "CS" != "CS")
                {
                    string tp_rest = rest.Split(',')[i];
                    decimal tp_rest_num;
                    if (decimal.TryParse(tp_rest, out tp_rest_num))
                    {
                        sql_rest = tp_rest;
                    }
                }

                // Check-early, check-delay and working-hour values are taken per row by index and
                // stored as text.
                string tp_check_early = "";
                if (check_early + "CS" != "CS")
                {
                    tp_check_early = check_early.Split(',')[i];
                }

                string tp_check_delay = "";
                if (check_delay + "CS" != "CS")
                {
                    tp_check_delay = check_delay.Split(',')[i];
                }

                string tp_work_day_time = "";
                if (work_day_time + "CS" != "CS")
                {
                    tp_work_day_time = work_day_time.Split(',')[i];
                }

                // With no id field at all, tp_id stays empty, which is neither "0" nor a real id.
                string tp_id = "";
                if (id + "CS" != "CS")
                {
                    tp_id = id.Split(',')[i];
                }

                // attendance_need becomes 1 when any start or end hour of the three slots is
                // filled. For example, a row with only "08:30～17:00" in slot 1 gives 1; minutes
                // alone do not count.
                string tp_attendance_need = "0";
                if (tp1 + tp7 + tp2 + tp8 + tp3 + tp9 + "CS" != "CS")
                {
                    tp_attendance_need = "1";
                }

                // Rows with an empty shift name, such as unused custom rows, produce no statement,
                // and an existing row whose name was cleared is left as stored.
                if (tp15 != "")
                {
                    //修改排班人
                    if (tp_id + "CS" == "0CS")
                    {
                        qrystr = qrystr + "insert into hr_class_arrange(check_date,check_typename,start_time_h1,start_time_h2,start_time_h3,start_time_m1,start_time_m2,start_time_m3,end_time_h1,end_time_h2,end_time_h3,end_time_m1,end_time_m2,end_time_m3,check_early,check_delay,work_day_time,dept_only,dept_only_name,dept_like,dept_like_name,position,position_name,worker_username,worker_name,nowork_username,nowork_name,rest,attendance_need,input_time,inputor)";
                        qrystr = qrystr + "values('" + sqlsafe(save_date) + "','" + sqlsafe(tp15) + "','" + sqlsafe(tp1) + "','" + sqlsafe(tp2) + "','" + sqlsafe(tp3) + "','" + sqlsafe(tp4) + "','" + sqlsafe(tp5) + "','" + sqlsafe(tp6) + "','" + sqlsafe(tp7) + "','" + sqlsafe(tp8) + "','" + sqlsafe(tp9) + "','" + sqlsafe(tp10) + "','" + sqlsafe(tp11) + "','" + sqlsafe(tp12) + "','" + sqlsafe(tp_check_early) + "','" + sqlsafe(tp_check_delay) + "','" + sqlsafe(tp_work_day_time) + "','" + sqlsafe(tp_h_dept_only) + "','" + sqlsafe(tp_dept_only) + "','" + sqlsafe(tp_h_dept_like) + "','" + sqlsafe(tp_dept_like) + "','" + sqlsafe(tp_h_position_name) + "','" + sqlsafe(tp_position_name) + "','" + sqlsafe(tp_h_worker) + "','" + sqlsafe(tp_worker) + "','" + sqlsafe(tp_h_nowork) + "','" + sqlsafe(tp_nowork) + "'," + sql_rest + "," + tp_attendance_need + ",'" + nowdate.ToString("yyyy-MM-dd HH:mm:ss") + "','" + sqlsafe(oabusyusername) + "');";
                    }
                    else
                    {
                        // For an existing id, the stored row is read first so the scope lists can
                        // be merged with the posted ones. If no row has this id, nothing is queued
                        // for it.
                        string tmpsql = "select * from hr_class_arrange where id='" + sqlsafe(tp_id) + "'";
                        DataTable tp_dt = connf.GetDataSet(tmpsql, "tmpdt").Tables["tmpdt"];
                        if (tp_dt != null && tp_dt.Rows.Count > 0)
                        {
                            string new_dept_only = tp_dt.Rows[0]["dept_only"].ToString();
                            string new_dept_only_name = tp_dt.Rows[0]["dept_only_name"].ToString();
                            string new_position = tp_dt.Rows[0]["position"].ToString();
                            string new_position_name = tp_dt.Rows[0]["position_name"].ToString();
                            string new_worker_username = tp_dt.Rows[0]["worker_username"].ToString();
                            string new_worker_name = tp_dt.Rows[0]["worker_name"].ToString();
                            string new_nowork_username = tp_dt.Rows[0]["nowork_username"].ToString();
                            string new_nowork_name = tp_dt.Rows[0]["nowork_name"].ToString();

                            //权限指定范围内的排班人员，禁止影响范围外的排班人员
                            if ((popedom102479 <= 0 && popedom100185 <= 0))
                            {
                                new_dept_only = delsplitor(check_popedom_dept(new_dept_only, new_dept_only_name, 3) + "，" + tp_h_dept_only, "，");
                                new_dept_only_name = delsplitor(check_popedom_dept(new_dept_only, new_dept_only_name, 4) + "、" + tp_dept_only, "、");
                                new_position = delsplitor(check_popedom_ps(new_position, new_position_name, 3) + "，" + tp_h_position_name, "，");
                                new_position_name = delsplitor(check_popedom_ps(new_position, new_position_name, 4) + "、" + tp_position_name, "、");
                                new_worker_username = delsplitor(check_popedom_user(new_worker_username, new_worker_name, 3) + "，" + tp_h_worker, "，");
                                new_worker_name = delsplitor(check_popedom_user(new_worker_username, new_worker_name, 4) + "、" + tp_worker, "、");
                                new_nowork_username = delsplitor(check_popedom_user(new_nowork_username, new_nowork_name, 3) + "，" + tp_h_nowork, "，");
                                new_nowork_name = delsplitor(check_popedom_user(new_nowork_username, new_nowork_name, 4) + "、" + tp_nowork, "、");
                            }
                            else
                            {
                                new_dept_only = delsplitor(tp_h_dept_only, "，");
                                new_dept_only_name = delsplitor(tp_dept_only, "、");
                                new_position = delsplitor(tp_h_position_name, "，");
                                new_position_name = delsplitor(tp_position_name, "、");
                                new_worker_username = delsplitor(tp_h_worker, "，");
                                new_worker_name = delsplitor(tp_worker, "、");
                                new_nowork_username = delsplitor(tp_h_nowork, "，");
                                new_nowork_name = delsplitor(tp_nowork, "、");
                            }
                            // The update never touches check_typename, check_date, input_time or
                            // inputor. Only times, check settings, scope lists, rest and
                            // attendance_need follow the form.
                            qrystr = qrystr + "update hr_class_arrange set start_time_h1='" + sqlsafe(tp1) + "',start_time_h2='" + sqlsafe(tp2) + "',start_time_h3='" + sqlsafe(tp3) + "',start_time_m1='" + sqlsafe(tp4) + "',start_time_m2='" + sqlsafe(tp5) + "',start_time_m3='" + sqlsafe(tp6) + "',end_time_h1='" + sqlsafe(tp7) + "',end_time_h2='" + sqlsafe(tp8) + "',end_time_h3='" + sqlsafe(tp9) + "',end_time_m1='" + sqlsafe(tp10) + "',end_time_m2='" + sqlsafe(tp11) + "',end_time_m3='" + sqlsafe(tp12) + "',check_early='" + sqlsafe(tp_check_early) + "',check_delay='" + sqlsafe(tp_check_delay) + "',work_day_time='" + sqlsafe(tp_work_day_time) + "',dept_only='" + sqlsafe(new_dept_only) + "',dept_only_name='" + sqlsafe(new_dept_only_name) + "',position='" + sqlsafe(new_position) + "',position_name='" + sqlsafe(new_position_name) + "',worker_username='" + sqlsafe(new_worker_username) + "',worker_name='" + sqlsafe(new_worker_name) + "',nowork_username='" + sqlsafe(new_nowork_username) + "',nowork_name='" + sqlsafe(new_nowork_name) + "',rest=" + sql_rest + ",attendance_need=" + tp_attendance_need + " where id='" + sqlsafe(tp_id) + "';";
                        }
                    }
                }
            }
            // The multi-date copy below reads this day's rows back from the table, so this batch
            // has to run first for the copies to carry the values just saved.
            connf.ExecSQL(qrystr);

            //查看以下月份存在同名班次的排班日期，是否需要保存“同名班次”
            if (save_multi_month + "CS" != "CS")
            {
                string checkstr = "";
                if (save_multi_month_checktype + "CS" != "CS")
                {
                    // The type filter is shared by the delete and by the copy, so only rows of
                    // that one shift name are replaced on the target dates.
                    checkstr = " and check_typename='" + sqlsafe(save_multi_month_checktype) + "'";
                }
                string[] t_date = save_multi_month.Split(',');
                string sql_del = "";
                string sql_add = "";
                // Each target date other than the saved day itself loses its rows, or only the
                // named type's rows, and receives this day's rows with check_date replaced.
                // input_time and inputor are copied from the source rows, not refreshed.
                for (int i = 0; i < t_date.Length; i++)
                {
                    //删除原来的排班
                    if (save_date != t_date[i])
                    {
                        sql_del = sql_del + "delete from hr_class_arrange where check_date='" + sqlsafe(t_date[i]) + "'" + checkstr + ";";
                    //增加指定日期的排班
                    sql_add = sql_add + "insert into hr_class_arrange(check_date,check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,end_time_h1,end_time_m1,end_time_h2,end_time_m2,end_time_h3,end_time_m3,dept_only,dept_only_name,position,position_name,worker_username,worker_name,nowork_username,nowork_name,check_early,check_delay,work_day_time,rest,attendance_need,input_time,inputor) select '" + sqlsafe(t_date[i]) + "',check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,end_time_h1,end_time_m1,end_time_h2,end_time_m2,end_time_h3,end_time_m3,dept_only,dept_only_name,position,position_name,worker_username,worker_name,nowork_username,nowork_name,check_early,check_delay,work_day_time,rest,attendance_need,input_time,inputor  from hr_class_arrange where check_date='" + sqlsafe(save_date) + "'" + checkstr + ";";
                    }
                }
                // All deletes run before any insert, so a target date never keeps its old rows
                // alongside the copies.
                connf.ExecSQL(sql_del);
                connf.ExecSQL(sql_add);
            }
            
            // redirect_date carries "start,end" of the range the user was viewing, so the link
            // handed to AlertUrl returns to that range. When it is absent, both parts stay empty
            // and the page falls back to the current month.
            string redirect_date = Request["redirect_date"];
            string hire_date_start_p = "";
            string hire_date_end_p = "";
            if (redirect_date + "CS" != "CS")
            {
                hire_date_start_p = redirect_date.Split(',')[0];
                hire_date_end_p = redirect_date.Split(',')[1];
            }
            Common.AlertUrl("保存成功！", "emp_work_arrange.aspx?hire_date_start=" + hire_date_start_p + "&hire_date_end=" + hire_date_end_p);
        }

        //删除排班数据
        if (Request["del_arng"] == "yes" && (popedom100185 > 0 || popedom102478 > 0))
        {
            string del_date = Request["del_date"];
            string hire_date_start_p = Request["hire_date_start"];
            string hire_date_end_p = Request["hire_date_end"];
            if (del_date + "CS" != "CS")
            {
                string qrystr = "delete from hr_class_arrange where check_date='" + sqlsafe(del_date) + "'";
                connf.ExecSQL(qrystr);
                // The viewed range comes back from the request unchanged and is put into the
                // return link.
                Common.AlertUrl("已删除" + del_date + "的排班", "emp_work_arrange.aspx?hire_date_start=" + hire_date_start_p + "&hire_date_end=" + hire_date_end_p);
            }
        }

        //按部门批量排班
        if (Request.Form["save_multi"] == "yes")
        {
            // Runs the department batch arrangement when the posted form carries save_multi=yes.
            save_multi();
        }

        //--------------------这是开始部分前端显示的信息
        BackgroundUI useBgUI = new BackgroundUI();
        //首页头部
        index_top_content = useBgUI.Index_top("员工排班管理", "当前位置：业务管理&nbsp;->&nbsp;员工排班管理", "42", "100003", "");
        //搜索条件上部分
        search_term_up_content = useBgUI.Search_term_up("邮件列表");
        //搜索条件下部分
        search_term_down_content = useBgUI.Search_term_down();
        //搜索结果上部分
        search_result_up_content = useBgUI.Search_result_up("查询结果", "<div style=\"height:24px;line-height:24px;color:navy;float:right;\">温馨提示：本页面可为“弹性考勤时间”人员排班，需配合“考勤时间设定”页面使用。</div>");
        //搜索结果下部分
        search_result_down_content = useBgUI.Search_result_down();
        //--------------------这是结束部分前端显示的信息

        hire_date_start = FirstDayOfMonth(nowdate);
        hire_date_end = LastDayOfMonth(nowdate);
        if ((Request["hire_date_start"]) + "CS" != "CS")
        {
            hire_date_start = Convert.ToDateTime(Request["hire_date_start"]);
        }
        if ((Request["hire_date_end"]) + "CS" != "CS")
        {
            hire_date_end = Convert.ToDateTime(Request["hire_date_end"]);
        }
        // Inclusive day count: a range from the 1st to the 30th gives (31st minus 1st).Days = 30.
        // Ranges over 365 days go to Common.HtmEnd, so a full 366-day leap year is refused too.
        day_count = (hire_date_end.AddDays(1) - hire_date_start).Days;
        if (day_count > 365)
        {
            Common.HtmEnd("请将时间范围限制在365天内。");
        }
    }

    //方法：求这个月第一天
    private DateTime FirstDayOfMonth(DateTime datetime)
    {
        // Steps back Day−1 days: on the 17th it adds −16 and lands on the 1st, keeping the time of
        // day.
        return datetime.AddDays(1 - datetime.Day);
    }
    //求这个月的最后一天
    private DateTime LastDayOfMonth(DateTime datetime)
    {
        // Goes to the 1st, forward one month, then back one day. For a date in a 30-day month this
        // is the 1st of the next month minus one day, the 30th; AddMonths takes care of month
        // lengths and leap years.
        DateTime d = datetime.AddDays(1 - datetime.Day);
        return d.AddMonths(1).AddDays(-1);
    }
    //判断空置
    protected string keepformat1(string str)
    {
        // Null or empty becomes a non-breaking space so an empty table cell still renders with
        // height.
        if (str + "CS" == "CS")
        {
            str = "&nbsp;";
        }
        return str;
    }

    //select选定方式
    protected string selected(string str1, string str2)
    {
        string slc = "";
        // The CS suffix lets null and empty compare equal, so an unset value still selects an
        // empty option.
        if (str1 + "CS" == str2 + "CS")
        {
            slc = " selected";
        }
        return slc;
    }

    //生成input
    protected string slchtml(string sh, string sm, string eh, string em, string namepre, string t)
    {
        // Each call advances tdi to make the element id unique, while all slot boxes of one day
        // and slot share the name namepre_t, so the form posts them comma-joined in row order.
        string res = "";
        string stime = "";
        string etime = "";
        string timestr = "";
        tdi = tdi + 1;

        // The value is "hh:mm～hh:mm" only when both start and end have hour and minute. For
        // example, 08, 30, 17 and 00 give "08:30～17:00"; any missing part leaves the box empty,
        // which the save code reads as an unset slot.
        if (sh + "CS" != "CS" && sm + "CS" != "CS")
        {
            stime = sh + ":" + sm;
        }
        if (eh + "CS" != "CS" && em + "CS" != "CS")
        {
            etime = eh + ":" + em;
        }
        if (stime + "CS" != "CS" && etime + "CS" != "CS")
        {
            timestr = stime + "～" + etime;
        }
        res = "<input type=\"text\" name=\"" + namepre + "_" + t + "\" id=\"" + namepre + "_" + t + "_" + tdi + "\" class=\"noborder div-input\" value=\"" + timestr + "\" readonly onclick=\"settime(this.id)\" onmouseover=\"this.style.color='red';this.style.cursor='pointer';\" onmouseout=\"this.style.color='navy';this.style.cursor='default';\">";
        return res;
    }

    //生成新ID
    protected string newid()
    {
        // Advances the shared tdi counter and returns it, so ids from newid and slchtml never
        // collide within one render.
        tdi = tdi + 1;
        return tdi.ToString();
    }

    //生成input
    protected string inputhtml(string namepre, DateTime curdate, int borderBtmFlag)
    {
        // Renders a paired text box and hidden box for one row. The text box, named
        // namepre+yyyyMMdd, shows display names and calls setstr on click; the hidden box, named
        // hidden_ plus the same name, carries the codes. Both are posted once per row, so the save
        // code splits them at the same index. borderBtmFlag 1 adds the bottom border class.
        string id = newid();
        string checkstr = "";
        if (borderBtmFlag == 1)
        {
            checkstr = " tb-div-border";
        }
        string res = "<div class=\"etc tb-div-height" + checkstr + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\"><input type=\"text\" name=\"" + namepre + curdate.ToString("yyyyMMdd") + "\" class=\"div-input noborder\" id=\"" + namepre + id + "\" value=\"\" readonly onclick=\"setstr('" + namepre + "',this.id)\" onmouseover=\"this.style.color='red';this.style.cursor='pointer';this.title=this.value;\" onmouseout=\"this.style.color='navy';this.style.cursor='default';\"><input type=\"hidden\" name=\"hidden_" + namepre + curdate.ToString("yyyyMMdd") + "\" id=\"hidden_" + namepre + id + "\" onmouseover=\"this.style.color='red';this.style.cursor='pointer';\"></div>";
        return res;
    }

    //生成input读取已存数据
    protected string inputhtml(string namepre, DateTime curdate, int borderBtmFlag, string dbval, string dbval2)
    {
        // Same pair filled from storage: dbval goes into the visible names and dbval2 into the
        // hidden codes. render_day passes the strings returned by the check_popedom_* helpers, so
        // limited users only see their permitted entries.
        string id = newid();
        string checkstr = "";
        if (borderBtmFlag == 1)
        {
            checkstr = " tb-div-border";
        }
        string res = "<div class=\"etc tb-div-height" + checkstr + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\"><input type=\"text\" name=\"" + namepre + curdate.ToString("yyyyMMdd") + "\" class=\"div-input noborder\" id=\"" + namepre + id + "\" value=\"" + dbval + "\" readonly onclick=\"setstr('" + namepre + "',this.id)\" onmouseover=\"this.style.color='red';this.style.cursor='pointer';this.title=this.value;\" onmouseout=\"this.style.color='navy';this.style.cursor='default';\"><input type=\"hidden\" name=\"hidden_" + namepre + curdate.ToString("yyyyMMdd") + "\" id=\"hidden_" + namepre + id + "\" value=\"" + dbval2 + "\"></div>";
        return res;
    }

    //生成div
    protected string divhtml(int borderBtmFlag, string dbval)
    {
        // Wraps ready HTML in a wrapping div of row height; borderBtmFlag 1 adds the bottom border
        // class.
        string id = newid();
        string checkstr = "";
        if (borderBtmFlag == 1)
        {
            checkstr = " tb-div-border";
        }
        return "<div class=\"wrap tb-div-height" + checkstr + "\">" + dbval + "</div>";
    }

    //统计字符串
    private int check_appear_count(string oldstr, string findstr)
    {
        // Counts occurrences of findstr with repeated IndexOf, restarting length−1 characters
        // after each hit so a match may share its last character with the next. With comma-wrapped
        // names, ",A,A," searched for ",A," counts 2. An empty findstr advances by 1, which keeps
        // the loop finite.
        string l = oldstr;
        string target = findstr;

        int start = 0, n = 0;
        while (start <= l.Length && (start = l.IndexOf(target, start)) != -1)
        {
            n++;
            start += Math.Max(target.Length - 1, 1);
        }
        return n;
    }

    //判断权限选部门
    protected string check_popedom_dept(string innerid, string strname, int rtnmod)
    {
        // Splits the stored codes on the full-width comma. For users without 102479 or 100185, it
        // sorts each code into permitted and other lists. rtnmod picks the result: 0 permitted
        // codes, 1 permitted names, 3 other codes, 4 other names; codes are joined with '，' and
        // names with '、', and any other mode returns empty. Users with either permission get the
        // inputs back unchanged: codes for modes 0 and 3, names for modes 1 and 4.
        string l = innerid;
        string[] arrayl_inner_id = l.Split('，');
        string retstr = "";

        List<string> list_id = new List<string>();
        List<string> list_name = new List<string>();
        List<string> list_oid = new List<string>();
        List<string> list_oname = new List<string>();

        if ((popedom102479 <= 0 && popedom100185 <= 0))
        {
            for (int l_i = 0; l_i < arrayl_inner_id.Length; l_i++)
            {
                // A code counts as permitted when a popedom_user grant with popedom = 1 matches
                // the department's dept_all_code after dropping the first three characters of
                // Y_InterID. The grant must belong to the login account directly or to its main or
                // assist position, and the account "admin" passes that ownership test for any
                // grant.
                string sqlstr = "select dept, Y_InterID FROM dept LEFT OUTER JOIN popedom_user ON dept.dept_all_code = RIGHT(popedom_user.Y_InterID, LEN(popedom_user.Y_InterID) - 3) where popedom_user.popedom = 1 and dept.inner_id='" + sqlsafe(arrayl_inner_id[l_i]) + "' and (@username='admin' or exists (select me.id from userinf me where me.username=@username and (popedom_user.username=me.username or (popedom_user.position_inner_id<>'' and popedom_user.position_inner_id in (me.position_inner_id, me.assist_position_inner_id)))))";
                DataTable dtc = connf.GetDataSet(sqlstr, "dtc", new string[,] { { "username", oabusyusername } }).Tables["dtc"];
                // Permitted names come from the grant query itself. Other names come from a plain
                // dept lookup, so a code missing from dept gets no name and the name list can be
                // shorter than the code list.
                if (dtc != null && dtc.Rows.Count > 0)
                {
                    //有权限的部门
                    list_id.Add(arrayl_inner_id[l_i]);
                    list_name.Add(dtc.Rows[0]["dept"].ToString());
                }
                else
                {
                    //无权限的部门
                    list_oid.Add(arrayl_inner_id[l_i]);
                    DataTable dt_cdept = connf.GetDataSet("select dept from dept where inner_id='" + sqlsafe(arrayl_inner_id[l_i]) + "'", "dt_cdept").Tables["dt_cdept"];
                    if (dt_cdept != null && dt_cdept.Rows.Count > 0)
                    {
                        list_oname.Add(dt_cdept.Rows[0]["dept"].ToString());
                    }
                }
            }
            // Each mode builds its string from one list only, so a caller needing both codes and
            // names calls this twice, and the lookups run twice.
            if (rtnmod == 0) { retstr = String.Join("，", list_id.ToArray()); }
            else if (rtnmod == 1) { retstr = String.Join("、", list_name.ToArray()); }
            else if (rtnmod == 3) { retstr = String.Join("，", list_oid.ToArray()); }
            else if (rtnmod == 4) { retstr = String.Join("、", list_oname.ToArray()); }
        }
        else if (rtnmod == 0 || rtnmod == 3)
        {
            retstr = innerid;
        }
        else if (rtnmod == 1 || rtnmod == 4)
        {
            retstr = strname;
        }
        return retstr;
    }

    //判断权限选职位
    protected string check_popedom_ps(string psid, string psname, int rtnmod)
    {
        // Same scheme as check_popedom_dept, applied to mis_position codes: grants are matched on
        // the position's dept_all_code, and names come from position_name.
        string l = psid;
        string[] arrayl_inner_id = l.Split('，');
        string retstr = "";

        List<string> list_id = new List<string>();
        List<string> list_name = new List<string>();
        List<string> list_oid = new List<string>();
        List<string> list_oname = new List<string>();

        if ((popedom102479 <= 0 && popedom100185 <= 0))
        {
            for (int l_i = 0; l_i < arrayl_inner_id.Length; l_i++)
            {
                string sqlstr = "select position_name from mis_position LEFT OUTER JOIN popedom_user ON mis_position.dept_all_code = RIGHT(popedom_user.Y_InterID, LEN(popedom_user.Y_InterID) - 3) where popedom_user.popedom = 1 and mis_position.inner_id='" + sqlsafe(arrayl_inner_id[l_i]) + "' and (@username='admin' or exists (select me.id from userinf me where me.username=@username and (popedom_user.username=me.username or (popedom_user.position_inner_id<>'' and popedom_user.position_inner_id in (me.position_inner_id, me.assist_position_inner_id)))))";
                DataTable dtc = connf.GetDataSet(sqlstr, "dtc", new string[,] { { "username", oabusyusername } }).Tables["dtc"];
                if (dtc != null && dtc.Rows.Count > 0)
                {
                    //有权限的职位
                    list_id.Add(arrayl_inner_id[l_i]);
                    list_name.Add(dtc.Rows[0]["position_name"].ToString());
                }
                else
                {
                    //无权限的职位
                    list_oid.Add(arrayl_inner_id[l_i]);
                    DataTable dt_cps = connf.GetDataSet("select position_name from mis_position where inner_id='" + sqlsafe(arrayl_inner_id[l_i]) + "'", "dt_cps").Tables["dt_cps"];
                    if (dt_cps != null && dt_cps.Rows.Count > 0)
                    {
                        list_oname.Add(dt_cps.Rows[0]["position_name"].ToString());
                    }
                }
            }
            if (rtnmod == 0) { retstr = String.Join("，", list_id.ToArray()); }
            else if (rtnmod == 1) { retstr = String.Join("、", list_name.ToArray()); }
            else if (rtnmod == 3) { retstr = String.Join("，", list_oid.ToArray()); }
            else if (rtnmod == 4) { retstr = String.Join("、", list_oname.ToArray()); }
        }
        else if (rtnmod == 0 || rtnmod == 3)
        {
            retstr = psid;
        }
        else if (rtnmod == 1 || rtnmod == 4)
        {
            retstr = psname;
        }
        return retstr;
    }

    //判断权限选人
    protected string check_popedom_user(string allcode, string allname, int rtnmod)
    {
        // Same scheme for staff: the list holds usernames, grants match the employee's
        // dept_all_code, and names come from userinf.name.
        string l = allcode;
        string[] arrayl_inner_id = l.Split('，');
        string retstr = "";

        List<string> list_id = new List<string>();
        List<string> list_name = new List<string>();
        List<string> list_oid = new List<string>();
        List<string> list_oname = new List<string>();

        if ((popedom102479 <= 0 && popedom100185 <= 0))
        {
            for (int l_i = 0; l_i < arrayl_inner_id.Length; l_i++)
            {
                string sqlstr = "select userinf.name from userinf LEFT OUTER JOIN popedom_user ON userinf.dept_all_code = RIGHT(popedom_user.Y_InterID, LEN(popedom_user.Y_InterID) - 3) where popedom_user.popedom = 1 and userinf.username='" + sqlsafe(arrayl_inner_id[l_i]) + "' and (@username='admin' or exists (select me.id from userinf me where me.username=@username and (popedom_user.username=me.username or (popedom_user.position_inner_id<>'' and popedom_user.position_inner_id in (me.position_inner_id, me.assist_position_inner_id)))))";
                DataTable dtc = connf.GetDataSet(sqlstr, "dtc", new string[,] { { "username", oabusyusername } }).Tables["dtc"];
                if (dtc != null && dtc.Rows.Count > 0)
                {
                    //有权限的人
                    list_id.Add(arrayl_inner_id[l_i]);
                    list_name.Add(dtc.Rows[0]["name"].ToString());
                }
                else
                {
                    //无权限的人
                    list_oid.Add(arrayl_inner_id[l_i]);
                    DataTable dt_cus = connf.GetDataSet("select name from userinf where username='" + sqlsafe(arrayl_inner_id[l_i]) + "'", "dt_cus").Tables["dt_cus"];
                    if (dt_cus != null && dt_cus.Rows.Count > 0)
                    {
                        list_oname.Add(dt_cus.Rows[0]["name"].ToString());
                    }
                }
            }
            if (rtnmod == 0) { retstr = String.Join("，", list_id.ToArray()); }
            else if (rtnmod == 1) { retstr = String.Join("、", list_name.ToArray()); }
            else if (rtnmod == 3) { retstr = String.Join("，", list_oid.ToArray()); }
            else if (rtnmod == 4) { retstr = String.Join("、", list_oname.ToArray()); }
        }
        else if (rtnmod == 0 || rtnmod == 3)
        {
            retstr = allcode;
        }
        else if (rtnmod == 1 || rtnmod == 4)
        {
            retstr = allname;
        }
        return retstr;
    }

    //查询当前用户信息
    private void get_user_info(string str1)
    {
        // Loads the account named by the cookie; a missing cookie means an empty username. Only
        // the first matching row is used, and a fresh DbConn is opened instead of the shared one.
        string sqlstr = "select ID,name,userdept,dept_all_code,position_inner_id,position_all_code,assist_position_all_code,post_name,userlevel from userinf_view where username='" + sqlsafe(str1) + "'";
        DbConn conn = new DbConn();
        DataSet ds = conn.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_dept_all_code = dt.Rows[0]["dept_all_code"].ToString();
            user_position_innerid = dt.Rows[0]["position_inner_id"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_post_name = dt.Rows[0]["post_name"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code is replaced with a fixed non-empty literal, so the
            // field is never empty after a match.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }

    //去除逗号
    private string delsplitor(string str, string splitor)
    {
        // Removes at most one separator from each end: "，A，B，" becomes "A，B", while "，，A" keeps
        // one leading separator. Doubled separators inside the string are left alone.
        string l = str;
        if (Common.Left(l, 1) == splitor)
        {
            l = Common.Right(l, l.Length - 1);
        }
        if (Common.Right(l, 1) == splitor)
        {
            l = Common.Left(l, l.Length - 1);
        }
        return l;
    }

    //转义SQL字符串中的单引号
    private string sqlsafe(string str)
    {
        // Doubles single quotes so a value stays inside its quoted SQL literal, e.g. it's becomes
        // it''s. Null becomes empty, so absent fields are stored as ''.
        if (str == null)
        {
            return "";
        }
        return str.Replace("'", "''");
    }

    /// <summary>
    /// Replaces normal rendering entirely: the markup is written directly and base.Render is never
    /// called, so no server controls are output. Order: head, skin, header fragment, range dates,
    /// optional batch delete button, one row per day, the table close, then the hour and minute
    /// selects.
    /// </summary>
    protected override void Render(HtmlTextWriter writer)
    {
        writer.Write("\r\n<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">\r\n<title>员工排班管理</title>\r\n");
        writer.Write(BackgroundUI.skin_file_response);
        writer.Write(index_top_content);
        writer.Write("\r\n");
        writer.Write(search_result_up_content);
        writer.Write(hire_date_start.ToString("yyyy-MM-dd"));
        writer.Write(hire_date_end.ToString("yyyy-MM-dd"));
        // The batch delete button needs 102479 or 100185, the full-scope permissions; 102478 alone
        // is not enough.
        if (popedom102479 > 0 || popedom100185 > 0)
        {
            writer.Write("\r\n                <input type=\"button\" value=\"批量删除\" class=\"button_60px\"  onclick=\"window.top.top_dilog_show('勾选要删除的日期', '/mis/hr/emp_work_arrange_slcdate.asp?del=yes', 714, 353, 0)\" style=\"\">\r\n                ");
        }
        // One render_day call per day, starting at hire_date_start, so day_count decides how many
        // rows appear.
        for (int day = 0; day < day_count; day++)
        {
            render_day(writer, hire_date_start.AddDays(day));
        }
        writer.Write("\r\n</table>\r\n");
        writer.Write(search_result_down_content);
        writer.Write("\r\n            开始\r\n            <select name=\"slc_starttm\" id=\"slc_starth\">\r\n            ");
        // Hours use 0-23 and minutes 0-59.
        write_options(writer, 23);
        writer.Write("\r\n            </select>:<select name=\"slc_starttm\" id=\"slc_startm\">\r\n            ");
        write_options(writer, 59);
        writer.Write("\r\n            </select>\r\n            <br /><br />\r\n            结束\r\n            <select name=\"slc_starttm\" id=\"slc_endh\">\r\n            ");
        write_options(writer, 23);
        writer.Write("\r\n            </select>:<select name=\"slc_starttm\" id=\"slc_endm\">\r\n            ");
        write_options(writer, 59);
        writer.Write("\r\n            </select>\r\n");
    }

    private void write_options(HtmlTextWriter writer, int max)
    {
        // Includes max itself; values are zero padded, so 7 becomes "07", the same two-digit form
        // the slot boxes carry.
        for (int n = 0; n <= max; n++)
        {
            string val = n.ToString().PadLeft(2, '0');
            writer.Write("\r\n            <option value=\"" + val + "\">" + val + "</option>\r\n            ");
        }
    }

    /// <summary>
    /// Emits one table row wrapped in its own form for a date, so that day's save button posts only
    /// that day's fields. Each column string gets one entry per shift row in the same order, which
    /// lets the save code pair index i across all columns.
    /// </summary>
    private void render_day(HtmlTextWriter writer, DateTime date)
    {
        string day = date.ToString("yyyyMMdd");
        string day_str = date.ToString("yyyy-MM-dd");
        string start_str = hire_date_start.ToString("yyyy-MM-dd");
        string end_str = hire_date_end.ToString("yyyy-MM-dd");
        // Print mode counts as editable here, so buttons and blank rows are drawn, while
        // readonlystr and disabledstr from Page_Load still lock the check inputs of stored rows.
        bool can_edit = popedom100185 > 0 || popedom102478 > 0 || printflag == "yes";
        int has_arrange = 0;
        string typename_html = "";
        string time1_html = "";
        string time2_html = "";
        string time3_html = "";
        string dept_html = "";
        string position_html = "";
        string worker_html = "";
        string nowork_html = "";
        string rest_html = "";
        string early_html = "";
        string delay_html = "";
        string hour_html = "";
        string new_typename_html = "";
        string new_time1_html = "";
        string new_time2_html = "";
        string new_time3_html = "";
        string new_dept_html = "";
        string new_position_html = "";
        string new_worker_html = "";
        string new_nowork_html = "";
        string new_early_html = "";
        string new_delay_html = "";
        string new_hour_html = "";
        string new_rest_html = "";
        // Reset for every day so one day's type names never leak into the next day's buttons.
        slcoption = "";

        // One query per displayed day; the date text is formatted from the DateTime, not taken
        // from the request.
        string SQL = "select * from hr_class_arrange where check_date='" + day_str + "'";
        ds = connf.GetDataSet(SQL, "dt");
        dt = ds.Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            has_arrange = 1;
            for (int row = 0; row < dt.Rows.Count; row++)
            {
                DataRow dr = dt.Rows[row];
                string border = " tb-div-border";
                int listheight = 1;
                // Read-only viewers get no blank rows after the stored ones, so the last stored
                // row drops its bottom border, and listheight 0 does the same for the input
                // helpers.
                if (!can_edit && row == dt.Rows.Count - 1)
                {
                    border = "";
                    listheight = 0;
                }
                // The hidden id input carries the row's database id, which makes the save code
                // update that row instead of inserting. Type names are HTML-encoded here.
                typename_html = typename_html + rowdiv(border) + "<input type=\"text\" class=\"noborder div-input\" style=\"color:#333333\" value=\"" + HttpUtility.HtmlEncode(dr["check_typename"].ToString()) + "\" name=\"check_typename" + day + "\" readonly><input type=\"hidden\" name=\"id" + day + "\" value=\"" + dr["id"].ToString() + "\"></div>";
                slcoption = slcoption + "," + dr["check_typename"].ToString();
                time1_html = time1_html + rowdiv(border) + slchtml(dr["start_time_h1"].ToString(), dr["start_time_m1"].ToString(), dr["end_time_h1"].ToString(), dr["end_time_m1"].ToString(), "time" + day, "1") + "</div>";
                time2_html = time2_html + rowdiv(border) + slchtml(dr["start_time_h2"].ToString(), dr["start_time_m2"].ToString(), dr["end_time_h2"].ToString(), dr["end_time_m2"].ToString(), "time" + day, "2") + "</div>";
                time3_html = time3_html + rowdiv(border) + slchtml(dr["start_time_h3"].ToString(), dr["start_time_m3"].ToString(), dr["end_time_h3"].ToString(), dr["end_time_m3"].ToString(), "time" + day, "3") + "</div>";

                // Department, position and worker lists pass through check_popedom_* in modes 0
                // and 1, so users without full scope see only what they may manage. The
                // excluded-staff list is shown unfiltered.
                string dept_value = check_popedom_dept(dr["dept_only"].ToString(), dr["dept_only_name"].ToString(), 0);
                string dept_text = check_popedom_dept(dr["dept_only"].ToString(), dr["dept_only_name"].ToString(), 1);
                dept_html = dept_html + inputhtml("dept_only", date, listheight, dept_text, dept_value);
                string position_value = check_popedom_ps(dr["position"].ToString(), dr["position_name"].ToString(), 0);
                string position_text = check_popedom_ps(dr["position"].ToString(), dr["position_name"].ToString(), 1);
                position_html = position_html + inputhtml("position_name", date, listheight, position_text, position_value);
                string worker_value = check_popedom_user(dr["worker_username"].ToString(), dr["worker_name"].ToString(), 0);
                string worker_text = check_popedom_user(dr["worker_username"].ToString(), dr["worker_name"].ToString(), 1);
                worker_html = worker_html + inputhtml("worker", date, listheight, worker_text, worker_value);
                nowork_html = nowork_html + inputhtml("nowork", date, listheight, dr["nowork_name"].ToString(), dr["nowork_username"].ToString());

                // Stored check values get " " plus readonlystr, so read-only users cannot edit
                // them. Template and blank rows pass an empty extra and stay editable.
                early_html = early_html + numberhtml(border, "check_early" + day, dr["check_early"].ToString(), " " + readonlystr);
                delay_html = delay_html + numberhtml(border, "check_delay" + day, dr["check_delay"].ToString(), " " + readonlystr);
                hour_html = hour_html + numberhtml(border, "work_day_time" + day, dr["work_day_time"].ToString(), " " + readonlystr);

                string rest_checked = "";
                string rest_value = "0";
                // A stored rest of "1" renders a checked box with value 1; clicking toggles the
                // value between 0 and 1 in the browser.
                if (dr["rest"].ToString() == "1")
                {
                    rest_checked = "checked";
                    rest_value = "1";
                }
                rest_html = rest_html + rowdiv(border) + "<input type=\"checkbox\" name=\"rest" + day + "\" value=\"" + rest_value + "\" " + rest_checked + " onclick=\"javascript:if(this.value==0){this.value=1;}else{this.value=0;}\" " + disabledstr + "></div>";
            }
        }
        else if (can_edit)
        {
            // With no stored rows, editors get one prefilled row per attendance setting with state
            // 0 and check_regular other than 2. Their hidden id is 0, so saving inserts them as
            // new rows.
            SQL = "select * from hr_attendance_time_setting where state=0 and check_regular<>2";
            ds = connf.GetDataSet(SQL, "dt");
            dt = ds.Tables["dt"];
            for (int row = 0; row < dt.Rows.Count; row++)
            {
                DataRow dr = dt.Rows[row];
                typename_html = typename_html + rowdiv(" tb-div-border") + "<input type=\"text\" class=\"noborder div-input\" style=\"color:#333333\" value=\"" + HttpUtility.HtmlEncode(dr["attendance_name"].ToString()) + "\" name=\"check_typename" + day + "\" readonly><input type=\"hidden\" name=\"id" + day + "\" value=\"0\"></div>";
                slcoption = slcoption + "," + dr["attendance_name"].ToString();
                time1_html = time1_html + rowdiv(" tb-div-border") + slchtml(dr["attendance_begin_time_h_1"].ToString(), dr["attendance_begin_time_m_1"].ToString(), dr["attendance_end_time_h_1"].ToString(), dr["attendance_end_time_m_1"].ToString(), "time" + day, "1") + "</div>";
                time2_html = time2_html + rowdiv(" tb-div-border") + slchtml(dr["attendance_begin_time_h_2"].ToString(), dr["attendance_begin_time_m_2"].ToString(), dr["attendance_end_time_h_2"].ToString(), dr["attendance_end_time_m_2"].ToString(), "time" + day, "2") + "</div>";
                time3_html = time3_html + rowdiv(" tb-div-border") + slchtml(dr["attendance_begin_time_h_3"].ToString(), dr["attendance_begin_time_m_3"].ToString(), dr["attendance_end_time_h_3"].ToString(), dr["attendance_end_time_m_3"].ToString(), "time" + day, "3") + "</div>";
                dept_html = dept_html + inputhtml("dept_only", date, 1);
                position_html = position_html + inputhtml("position_name", date, 1);
                worker_html = worker_html + inputhtml("worker", date, 1);
                nowork_html = nowork_html + inputhtml("nowork", date, 1);
                // Check times and working hours start from the setting's attendance_period,
                // attendance_delay and work_day_time.
                early_html = early_html + numberhtml(" tb-div-border", "check_early" + day, dr["attendance_period"].ToString(), "");
                delay_html = delay_html + numberhtml(" tb-div-border", "check_delay" + day, dr["attendance_delay"].ToString(), "");
                hour_html = hour_html + numberhtml(" tb-div-border", "work_day_time" + day, dr["work_day_time"].ToString(), "");
                rest_html = rest_html + resthtml(" tb-div-border", day);
            }
        }

        // Editors always get two blank custom rows, and each column adds two entries so the
        // per-row alignment holds; the first row has the bottom border and the second does not.
        if (can_edit)
        {
            string prefix = "time" + day;
            new_typename_html = customhtml(" tb-div-border", "自定义1", day) + customhtml("", "自定义2", day) + "</div>";
            new_time1_html = blanktimehtml(prefix, "1");
            new_time2_html = blanktimehtml(prefix, "2");
            new_time3_html = blanktimehtml(prefix, "3");
            // Advances the id counter by two without placing those ids in the output.
            newid();
            newid();
            new_dept_html = inputhtml("dept_only", date, 1) + inputhtml("dept_only", date, 0);
            new_position_html = inputhtml("position_name", date, 1) + inputhtml("position_name", date, 0);
            new_worker_html = inputhtml("worker", date, 1) + inputhtml("worker", date, 0);
            new_nowork_html = inputhtml("nowork", date, 1) + inputhtml("nowork", date, 0);
            new_early_html = numberhtml(" tb-div-border", "check_early" + day, "", "") + numberhtml("", "check_early" + day, "", "");
            new_delay_html = numberhtml(" tb-div-border", "check_delay" + day, "", "") + numberhtml("", "check_delay" + day, "", "");
            new_hour_html = numberhtml(" tb-div-border", "work_day_time" + day, "", "") + numberhtml("", "work_day_time" + day, "", "");
            new_rest_html = resthtml(" tb-div-border", day) + resthtml("", day);
        }

        // slcoption was built with a comma before every name; dropping the first one gives "A,B"
        // for the clear and copy buttons.
        if (Common.Left(slcoption, 1) == ",")
        {
            slcoption = Common.Right(slcoption, slcoption.Length - 1);
        }
        string bgstyle = " style=\"background-color:#ffffff\"";
        // Days with stored rows are tinted green so they stand apart from days that show templates
        // or nothing.
        if (has_arrange == 1)
        {
            bgstyle = " style=\"background-color:#d9ead3\"";
        }
        // The form id carries the day so verify_form can address this day's form among all the
        // others on the page.
        string form_id = "form" + day;

        writer.Write("\r\n    <form id=\"" + form_id + "\" action=\"emp_work_arrange.aspx\" method=\"post\">\r\n    <tr height=\"30\" id=\"" + day + "\">\r\n            <td align=\"center\" " + bgstyle + " class=\"td-btn-pd\">\r\n                " + day_str + "\r\n                ");
        if (can_edit)
        {
            // slcoption is JavaScript-encoded and then attribute-encoded because it sits inside a
            // quoted script argument within an HTML attribute.
            writer.Write("\r\n                <br />\r\n                <input type=\"button\" value=\"校 验\" class=\"button_60px_df\"  onclick=\"javascript:verify_form_nosm('" + day + "');\" style=\"\" >\r\n\r\n                \r\n                \r\n                <input type=\"button\" value=\"清 空\" class=\"button_60px_df\"  onclick=\"javascript:open_clear_win('" + day + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(slcoption)) + "');\" style=\"margin-top:4px;\" title=\"清空表格\">\r\n\r\n                <input type=\"button\" value=\"删 除\" class=\"button_60px_df\"  onclick=\"javascript:del_arng('" + day_str + "','" + start_str + "','" + end_str + "');\" style=\"margin-top:4px;color:Red;\" title=\"删除这一天的班次信息\">\r\n\r\n                <input type=\"button\" value=\"复制到\" class=\"button_60px_df\"  onclick=\"javascript:settime2('" + day + "','" + day_str + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(slcoption)) + "');\" style=\"margin-top:4px;\" title=\"复制当前日期的排班信息到指定日期的表格中。\">\r\n\r\n                <input type=\"button\" value=\"保 存\" id=\"sendbtn" + day + "\" class=\"button_60px\" onclick=\"javascript:verify_form('" + form_id + "','" + day + "','" + start_str + "','" + end_str + "');\" style=\"margin-top:12px;\" title=\"保存这一天的班次信息\">\r\n                ");
        }
        // These hidden fields drive Page_Load: save_arng triggers the save and save_date names the
        // day. redirect_date, rest, save_multi_month and its checktype start empty.
        writer.Write("\r\n                <input type=\"hidden\" name=\"save_arng\" value=\"yes\" />\r\n                <input type=\"hidden\" name=\"save_date\" value=\"" + day_str + "\" />\r\n                <input type=\"hidden\" name=\"redirect_date\" value=\"\" />\r\n                <input type=\"hidden\" name=\"rest\" value=\"\" />\r\n                <input type=\"hidden\" name=\"save_multi_month\" id=\"save_multi_month" + day + "\" value=\"\" />\r\n                <input type=\"hidden\" name=\"save_multi_month_checktype\" id=\"save_multi_month_checktype" + day + "\" value=\"\" />\r\n            </td>");
        // Cells follow a fixed column order: type, three slots, departments, positions, workers,
        // excluded staff, early, delay, hours, rest. Each cell joins the stored or template rows
        // with the two blank rows.
        writer.Write(tdhtml(typename_html + new_typename_html));
        writer.Write(tdhtml(time1_html + new_time1_html));
        writer.Write(tdhtml(time2_html + new_time2_html));
        writer.Write(tdhtml(time3_html + new_time3_html));
        writer.Write("\r\n            ");
        writer.Write(tdhtml(dept_html + new_dept_html));
        writer.Write(tdhtml(position_html + new_position_html));
        writer.Write(tdhtml(worker_html + new_worker_html));
        writer.Write(tdhtml(nowork_html + new_nowork_html));
        writer.Write(tdhtml(early_html + new_early_html));
        writer.Write(tdhtml(delay_html + new_delay_html));
        writer.Write(tdhtml(hour_html + new_hour_html));
        writer.Write(tdhtml(rest_html + new_rest_html));
        writer.Write("\r\n            \r\n    </tr>\r\n    </form>         \r\n    ");
    }

    /// <summary>
    /// Encodes twice so the text survives two nested JavaScript string literals; a double quote
    /// becomes \" after the first pass and \\\" after the second.
    /// </summary>
    private static string jsnested(string value)
    {
        return HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(value));
    }

    private static bool is_local_url(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }
        // Values starting with "//", "/\" or "\" are refused first, because browsers can read them
        // as pointing at another host. After that, Uri.TryCreate with UriKind.Relative rejects
        // anything that carries a scheme, while "/mis/hr/page.aspx" passes.
        if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\"))
        {
            return false;
        }
        Uri uri;
        return Uri.TryCreate(url, UriKind.Relative, out uri);
    }

    /// <summary>
    /// Wraps one column's row entries in a top-aligned table cell.
    /// </summary>
    private string tdhtml(string content)
    {
        return "\r\n            <td align=\"center\" class=\"td-top\">" + content + "</td>";
    }

    /// <summary>
    /// Opens the row div shared by every column helper; border adds the bottom border class, and
    /// the caller closes the div.
    /// </summary>
    private string rowdiv(string border)
    {
        return "<div class=\"etc tb-div-height" + border + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\">";
    }

    /// <summary>
    /// validationNumber runs on key press and blur. extra carries the read-only text for stored
    /// rows and is empty for template and blank rows.
    /// </summary>
    private string numberhtml(string border, string name, string value, string extra)
    {
        return rowdiv(border) + "<input type=\"text\" class=\"noborder div-input\" value=\"" + value + "\" name=\"" + name + "\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';validationNumber(this,2,1);\" onKeyPress=\"validationNumber(this,2,1);\" onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\"" + extra + "></div>";
    }

    private string resthtml(string border, string day)
    {
        // New rows start unchecked with value 0; the click handler toggles between 0 and 1.
        return rowdiv(border) + "<input type=\"checkbox\" name=\"rest" + day + "\" value=\"0\" onclick=\"javascript:if(this.value==0){this.value=1;}else{this.value=0;}\"></div>";
    }

    private string customhtml(string border, string placeholder, string day)
    {
        // Blank custom shift name box; its hidden id 0 makes the save code insert any name typed
        // here, and check_dh runs on blur.
        return rowdiv(border) + "<input type=\"text\" class=\"noborder div-input\" value=\"\" placeholder=\"" + placeholder + "\" name=\"check_typename" + day + "\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';check_dh(this);\" onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\"><input type=\"hidden\" name=\"id" + day + "\" value=\"0\"></div>";
    }

    private string blanktimehtml(string prefix, string n)
    {
        // Two empty slot boxes, bordered then unbordered, matching the two custom rows.
        return rowdiv(" tb-div-border") + slchtml("", "", "", "", prefix, n) + "</div>" + rowdiv("") + slchtml("", "", "", "", prefix, n) + "</div>";
    }

    /// <summary>
    /// Like sqlsafe, but keeps null as null, so callers can still tell a missing form field from an
    /// empty one.
    /// </summary>
    private string sqlstr(string str)
    {
        if (str == null)
        {
            return null;
        }
        return str.Replace("'", "''");
    }

    public void save()
    {
        // Alternative save path built on a quote-doubled copy of the whole form. It expects
        // save_date plus per-day fields such as time_start_h1 and time_end_m3. Ids decide per row
        // between insert, update and delete, and a non-empty type name adds one more row for the
        // day. When save_multi_month_checktype is "yes", the content is also written to each date
        // listed in save_multi_month.
        DateTime start_date = Convert.ToDateTime(Request.Form["save_date"]);
        NameValueCollection form = new NameValueCollection();
        // Every posted value is copied with quotes doubled before use, so the string building
        // below splices form values from this copy and never reads Request.Form directly.
        foreach (string key in Request.Form.AllKeys)
        {
            if (key != null)
            {
                form[key] = sqlstr(Request.Form[key]);
            }
        }
        string SQL;
        int i;
        string[] idarr;
        DataTable dt;
        int cmdcount3;
        string sqlu;
        string idcount;

            // Entries of save_multi_month look like "part_date". The text after the underscore is
            // the date whose rows are deleted before anything is written, and the left part is
            // zero padded to two characters, e.g. "5" becomes "05".
            if (form["save_multi_month_checktype"].ToString() == "yes")
            {
                string[] save_multi_monts = form["save_multi_month"].ToString().Split(',');
                for (int j = 0; j < save_multi_monts.Length; j++)
                {
                    string save_multi_month = save_multi_monts[j];
                    if (save_multi_month != "")
                    {
                        string save_multi_month_day = Common.Right("0"+save_multi_month.Split('_')[0], 2);
                        string save_multi_month_day2 = save_multi_month.Split('_')[1];
                        if (save_multi_month_day != "")
                        {
                            SQL="delete from hr_class_arrange where check_date='" + save_multi_month_day2 + "'";
                            connf.Execute(SQL);
                        }
                    }
                }
            }


        string check_early;
        string check_delay;
        string check_hour;
        string rest;
        if (start_date != null)
        {
            // Each id from the comma list is looked up. rest is taken per row by index i, while
            // every other field is used whole, exactly as posted.
            if (form["id" + start_date.ToString("yyyyMMdd")] != null && form["id" + start_date.ToString("yyyyMMdd")] != "")
            {
                idarr = form["id" + start_date.ToString("yyyyMMdd")].Split(',');
                for (i = 0; i < idarr.Length; i++)
                {
                    if (idarr[i] != null)
                    {
                        SQL = "select * from hr_class_arrange where id='" + idarr[i] + "'";
                        ds = connf.GetDataSet(SQL, "dt");
                        dt = ds.Tables["dt"];
                        cmdcount3 = dt.Rows.Count;
                        // A non-empty type name inserts when the id has no row and updates when it
                        // does; an empty type name deletes the existing row.
                        if (form["check_typename" + start_date.ToString("yyyyMMdd")] != "")
                        {
                            //班次
                            if (cmdcount3 <= 0)
                            {
                                sqlu = "insert into hr_class_arrange(check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,dept_only,position,worker_username";
                                sqlu = sqlu + ",nowork_username,check_early,check_delay,work_day_time,worker_name,position_name,dept_only_name,nowork_name,rest,end_time_h1,end_time_m1,end_time_h2";
                                sqlu = sqlu + ",end_time_m2,end_time_h3,end_time_m3,check_date";
                                sqlu = sqlu + ") values ('" + form["check_typename" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h3" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",'" + form["time_start_m3" + start_date.ToString("yyyyMMdd")] + "','" + form["dept_only" + start_date.ToString("yyyyMMdd")] + "','" + form["position_name" + start_date.ToString("yyyyMMdd")] + "','" + form["worker" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",'" + form["nowork" + start_date.ToString("yyyyMMdd")] + "','" + form["check_early" + start_date.ToString("yyyyMMdd")] + "','" + form["check_delay" + start_date.ToString("yyyyMMdd")] + "','" + form["work_day_time" + start_date.ToString("yyyyMMdd")] + "','" + form["worker_name" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",'" + form["position_name_name" + start_date.ToString("yyyyMMdd")] + "','" + form["dept_only_name" + start_date.ToString("yyyyMMdd")] + "','" + form["nowork_name" + start_date.ToString("yyyyMMdd")] + "','" + form["rest" + start_date.ToString("yyyyMMdd")].Split(',')[i] + "','" + form["time_end_h1" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",'" + form["time_end_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h3" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m3" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",'" + start_date + "'";
                                sqlu = sqlu + ")";
                                connf.Execute(sqlu);

                                // The inserted content is copied to each date after the underscore
                                // in save_multi_month.
                                if (form["save_multi_month_checktype"] == "yes")
                                {
                                    string[] save_multi_months = form["save_multi_month"].ToString().Split(',');
                                    for (int j = 0; j < save_multi_months.Length; j++)
                                    {
                                        string save_multi_month = save_multi_months[j];
                                        if (save_multi_month != "")
                                        {
                                            string save_multi_month_day = Common.Right("0" + save_multi_month.Split('_')[0], 2);
                                            string save_multi_month_day2 = save_multi_month.Split('_')[1];
                                            if (save_multi_month_day != "")
                                            {
                                                sqlu = "insert into hr_class_arrange(check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,dept_only,position,worker_username";
                                                sqlu = sqlu + ",nowork_username,check_early,check_delay,work_day_time,worker_name,position_name,dept_only_name,nowork_name,rest,end_time_h1,end_time_m1,end_time_h2";
                                                sqlu = sqlu + ",end_time_m2,end_time_h3,end_time_m3,check_date";
                                                sqlu = sqlu + ") values ('" + form["check_typename" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h3" + start_date.ToString("yyyyMMdd")] + "'";
                                                sqlu = sqlu + ",'" + form["time_start_m3" + start_date.ToString("yyyyMMdd")] + "','" + form["dept_only" + start_date.ToString("yyyyMMdd")] + "','" + form["position_name" + start_date.ToString("yyyyMMdd")] + "','" + form["worker" + start_date.ToString("yyyyMMdd")] + "'";
                                                sqlu = sqlu + ",'" + form["nowork" + start_date.ToString("yyyyMMdd")] + "','" + form["check_early" + start_date.ToString("yyyyMMdd")] + "','" + form["check_delay" + start_date.ToString("yyyyMMdd")] + "','" + form["work_day_time" + start_date.ToString("yyyyMMdd")] + "','" + form["worker_name" + start_date.ToString("yyyyMMdd")] + "'";
                                                sqlu = sqlu + ",'" + form["position_name_name" + start_date.ToString("yyyyMMdd")] + "','" + form["dept_only_name" + start_date.ToString("yyyyMMdd")] + "','" + form["nowork_name" + start_date.ToString("yyyyMMdd")] + "','" + form["rest" + start_date.ToString("yyyyMMdd")].Split(',')[i] + "','" + form["time_end_h1" + start_date.ToString("yyyyMMdd")] + "'";
                                                sqlu = sqlu + ",'" + form["time_end_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h3" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m3" + start_date.ToString("yyyyMMdd")] + "'";
                                                sqlu = sqlu + ",'" + save_multi_month_day2 + "'";
                                                sqlu = sqlu + ")";
                                                connf.Execute(sqlu);
                                            }
                                        }
                                    }
                                }


                                connf.Dispose();
                            }
                            else
                            {
                                //修改
                                sqlu = "update hr_class_arrange set check_typename='" + form["check_typename" + start_date.ToString("yyyyMMdd")] + "',start_time_h1='" + form["time_start_h1" + start_date.ToString("yyyyMMdd")] + "',start_time_m1='" + form["time_start_m1" + start_date.ToString("yyyyMMdd")] + "',start_time_h2='" + form["time_start_h2" + start_date.ToString("yyyyMMdd")] + "',start_time_m2='" + form["time_start_m2" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",start_time_h3='" + form["time_start_h3" + start_date.ToString("yyyyMMdd")] + "',start_time_m3='" + form["time_start_m3" + start_date.ToString("yyyyMMdd")] + "',dept_only='" + form["dept_only" + start_date.ToString("yyyyMMdd")] + "',position='" + form["position_name" + start_date.ToString("yyyyMMdd")] + "',worker_username='" + form["worker" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",nowork_username='" + form["nowork" + start_date.ToString("yyyyMMdd")] + "',check_early='" + form["check_early" + start_date.ToString("yyyyMMdd")] + "',check_delay='" + form["check_delay" + start_date.ToString("yyyyMMdd")] + "',work_day_time='" + form["work_day_time" + start_date.ToString("yyyyMMdd")] + "',worker_name='" + form["worker_name" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",position_name='" + form["position_name_name" + start_date.ToString("yyyyMMdd")] + "',dept_only_name='" + form["dept_only_name" + start_date.ToString("yyyyMMdd")] + "',nowork_name='" + form["nowork_name" + start_date.ToString("yyyyMMdd")] + "',rest='" + form["rest" + start_date.ToString("yyyyMMdd")].Split(',')[i] + "',end_time_h1='" + form["time_end_h1" + start_date.ToString("yyyyMMdd")] + "',end_time_m1='" + form["time_end_m1" + start_date.ToString("yyyyMMdd")] + "',end_time_h2='" + form["time_end_h2" + start_date.ToString("yyyyMMdd")] + "',end_time_m2='" + form["time_end_m2" + start_date.ToString("yyyyMMdd")] + "',end_time_h3='" + form["time_end_h3" + start_date.ToString("yyyyMMdd")] + "',end_time_m3='" + form["time_end_m3" + start_date.ToString("yyyyMMdd")] + "' where id='" + idarr[i] + "'";
                                connf.Execute(sqlu);
                            }
                        }
                        else
                        {
                            //没有添时，删除
                            if (cmdcount3 > 0)
                            {
                                sqlu = "delete from hr_class_arrange where id='" + idarr[i] + "'";
                                connf.Execute(sqlu);
                            }
                        }
                    }
                }
            }
            // Apart from the id loop, a non-empty type name leads to one more insert for the day.
            if (form["check_typename" + start_date.ToString("yyyyMMdd")] != null && form["check_typename" + start_date.ToString("yyyyMMdd")] != "")
            {
                if (form["check_typename" + start_date.ToString("yyyyMMdd")] != "")
                {
                    //插入
                    if (form["id" + start_date.ToString("yyyyMMdd")] == null)

                    {
                        //period should default 0 instead of null
                        check_early = "0";
                        check_delay = "0";
                        rest = "0";
                        check_hour = "0";
                    }
                    else
                    {
                        // check_early and check_delay are rebuilt from as many entries as there
                        // are ids, each followed by a comma, so three ids and "5,10,0" give
                        // "5,10,0,". Without any id field, they default to "0".
                        idcount = form["id" + start_date.ToString("yyyyMMdd")].Split(',').Length.ToString();

                        check_early = "";
                        for (i = 1; i <= Convert.ToInt32(idcount); i++)
                        {
                            check_early = check_early + form["check_early" + start_date.ToString("yyyyMMdd")].Split(',')[i - 1] + ",";
                        }
                        check_delay = "";
                        for (i = 1; i <= Convert.ToInt32(idcount); i++)
                        {
                            check_delay = check_delay + form["check_delay" + start_date.ToString("yyyyMMdd")].Split(',')[i - 1] + ",";
                        }
                        // rest is rebuilt from all of its entries in the same comma-terminated
                        // form, or left empty when the field is absent.
                        if (form["rest" + start_date.ToString("yyyyMMdd")] == null)
                        {
                            rest = "";
                        }
                        else
                        {
                            rest = "";
                            for (i = 1; i <= form["rest" + start_date.ToString("yyyyMMdd")].Split(',').Length; i++)
                            {
                                rest = rest + form["rest" + start_date.ToString("yyyyMMdd")].Split(',')[i - 1] + ",";
                            }


                        }
                        //从复制调用的排班修改保存，时长为空时无法插入一条空值，因此会报错
                        if (form["work_day_time" + start_date.ToString("yyyyMMdd")] == null)
                        {
                            check_hour = "";
                        }
                        else
                        {
                            check_hour = form["work_day_time" + start_date.ToString("yyyyMMdd")];
                        }

                    }

                    SQL = "insert into hr_class_arrange(check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,dept_only,position,worker_username";
                    SQL = SQL + ",nowork_username,check_early,check_delay,work_day_time,worker_name,position_name,dept_only_name,nowork_name,rest,end_time_h1,end_time_m1,end_time_h2";
                    SQL = SQL + ",end_time_m2,end_time_h3,end_time_m3,check_date";
                    SQL = SQL + ") values ('" + form["check_typename" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h3" + start_date.ToString("yyyyMMdd")] + "'";
                    // dept_only is wrapped in commas here, so "D1" is stored as ",D1,".
                    SQL = SQL + ",'" + form["time_start_m3" + start_date.ToString("yyyyMMdd")] + "','," + form["dept_only" + start_date.ToString("yyyyMMdd")] + ",','" + form["position_name" + start_date.ToString("yyyyMMdd")] + "','" + form["worker" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + form["nowork" + start_date.ToString("yyyyMMdd")] + "','" + check_early + "','" + check_delay + "','" + check_hour + "','" + form["worker_name" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + form["position_name_name" + start_date.ToString("yyyyMMdd")] + "','" + form["dept_only_name" + start_date.ToString("yyyyMMdd")] + "','" + form["nowork_name" + start_date.ToString("yyyyMMdd")] + "','" + rest + "','" + form["time_end_h1" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + form["time_end_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h3" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m3" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + start_date + "'";
                    SQL = SQL + ")";
                    connf.Execute(SQL);



                    // The same row is copied to each date listed after the underscores.
                    if (form["save_multi_month_checktype"] == "yes")
                    {
                        string[] save_multi_months = form["save_multi_month"].ToString().Split(',');
                        for (int j = 0; j < save_multi_months.Length; j++)
                        {
                            string save_multi_month = save_multi_months[j];
                            if (save_multi_month != "")
                            {
                                string save_multi_month_day = Common.Right("0" + save_multi_month.Split('_')[0], 2);
                                string save_multi_month_day2 = save_multi_month.Split('_')[1];
                                if (save_multi_month_day != "")
                                {
                                    SQL = "insert into hr_class_arrange(check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,dept_only,position,worker_username";
                                    SQL = SQL + ",nowork_username,check_early,check_delay,work_day_time,worker_name,position_name,dept_only_name,nowork_name,rest,end_time_h1,end_time_m1,end_time_h2";
                                    SQL = SQL + ",end_time_m2,end_time_h3,end_time_m3,check_date";
                                    SQL = SQL + ") values ('" + form["check_typename" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_start_h3" + start_date.ToString("yyyyMMdd")] + "'";
                                    SQL = SQL + ",'" + form["time_start_m3" + start_date.ToString("yyyyMMdd")] + "','," + form["dept_only" + start_date.ToString("yyyyMMdd")] + ",','" + form["position_name" + start_date.ToString("yyyyMMdd")] + "','" + form["worker" + start_date.ToString("yyyyMMdd")] + "'";
                                    SQL = SQL + ",'" + form["nowork" + start_date.ToString("yyyyMMdd")] + "','" + check_early + "','" + check_delay + "','" + check_hour + "','" + form["worker_name" + start_date.ToString("yyyyMMdd")] + "'";
                                    SQL = SQL + ",'" + form["position_name_name" + start_date.ToString("yyyyMMdd")] + "','" + form["dept_only_name" + start_date.ToString("yyyyMMdd")] + "','" + form["nowork_name" + start_date.ToString("yyyyMMdd")] + "','" + rest + "','" + form["time_end_h1" + start_date.ToString("yyyyMMdd")] + "'";
                                    SQL = SQL + ",'" + form["time_end_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h3" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m3" + start_date.ToString("yyyyMMdd")] + "'";
                                    SQL = SQL + ",'" + save_multi_month_day2 + "'";
                                    SQL = SQL + ")";
                                    connf.Execute(SQL);
                                }
                            }
                        }
                    }


                }
            }
        }

    }

    public void save_multi()
    {
        // Batch arrangement by department. It resolves the selected department codes to dhorder
        // values, then for every day of the posted range it clears all rows of that date. It then
        // inserts rows for active employees of those departments from the shift setting named by
        // arrange_type_id.
        string SQL;
        DataTable dt;
        string check_plan = "";
        string modify_plan = "";
        if (Request.Form["month_arng"] != "")
        {
            // A trailing comma is cut. The last index equals LastIndexOf(',') only when the string
            // ends in a comma, so "A,B," becomes "A,B"; any other value is used as is.
            if ((Request.Form["month_arng"].Length - 1) - Request.Form["month_arng"].LastIndexOf(",") == 0)
            {
                if (Request.Form["month_arng"].LastIndexOf(",") >= 0)
                {
                    check_plan = Request.Form["month_arng"].Substring(0, Request.Form["month_arng"].LastIndexOf(",")).ToString();
                }
                else
                {
                    check_plan = Request.Form["month_arng"];
                }
            }
            else
            {
                check_plan = Request.Form["month_arng"];
            }
        }
        if (check_plan != "")
        {
            // Codes are quote-doubled, then each comma becomes "','", turning "A,B" into the IN
            // list ('A','B'). The dhorder values are joined back into modify_plan, e.g. "3,5", for
            // later IN clauses.
            SQL = "select dhorder from srrt_str where STR_CODE in ('" + sqlstr(check_plan).Replace(",", "','") + "')";
            ds = connf.GetDataSet(SQL, "dt");
            dt = ds.Tables["dt"];
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (modify_plan != "")
                    {
                        modify_plan = modify_plan + "," + dt.Rows[i][0] + "";
                    }
                    else
                    {
                        modify_plan = dt.Rows[i][0] + "";
                    }
                }
            }
        }

        // The batch range comes from the posted form, not from the query string used for display,
        // and overwrites the page's range fields.
        hire_date_start = Convert.ToDateTime(Request.Form["hire_date_start"]);
        hire_date_end = Convert.ToDateTime(Request.Form["hire_date_end"]);
        int day_count;
        string check_date;
        string SQLC;
        DataTable dtc;
        DataTable dt_emp;
        int cmdcount2;
        string sqlu;
        string dhstrwhere;
        int cmdcount3;
        int k;
        string dh;
        string worker;
        string worker2;
        string begin_time;
        string end_time;
        string arrange_id;
        string arrange_name;
        string[] arri;
        // The g_set row with csid 1 and id 301 controls styling: when it exists, readonly inputs
        // turn grey. disabledstr is set only when its value is 1 and the user holds none of
        // 102478, 100185 and 100051.
        SQLC = "select val from g_set where csid=1 and id=301";
        ds = connf.GetDataSet(SQLC, "dtc");
        dtc = ds.Tables["dtc"];
        cmdcount2 = dtc.Rows.Count;

        if (cmdcount2 > 0 && dtc.Rows[0][0] != null)
        {
            readonlystr = " readonly style=\"color:#fff;background-color:#cccccc;\"";
            if (Convert.ToInt32(dtc.Rows[0][0]) == 1 & popedom102478 <= 0 & popedom100185 <= 0 & popedom100051 <= 0)
            {
                disabledstr = " disabled style=\"color:#fff;background-color:#cccccc;\"";
            }
            else
            {
                disabledstr = "";
            }
        }
        else
        {
            readonlystr = "";
            disabledstr = "";
        }
        // Inclusive day count: start and end on the same day give 1, while an end before the start
        // gives 0 or less and skips the loop.
        day_count = (Convert.ToDateTime(hire_date_end) - Convert.ToDateTime(hire_date_start)).Days + 1;
        if (day_count > 0)
        {
            for (int j = 0; j < day_count; j++)
            {
                check_date = Convert.ToDateTime(hire_date_start).AddDays(j).ToString("yyyy-MM-dd");



                // Every existing row of the date is deleted before the batch rows are written,
                // whatever its type.
                sqlu = "delete from hr_class_arrange where check_date='" + check_date + "'";
                connf.Execute(sqlu);
                if (modify_plan != "")
                {
                    dhstrwhere = "dhorder in (" + modify_plan + ")";
                    // Selects active employees (status 0) whose dept_only matches a srrt_str code
                    // carrying one of the selected dhorder values.
                    SQL = "select * from Hr_Employees a,srrt_str b where a.dept_only=b.str_code and a.status=0 and " + dhstrwhere;
                    ds = connf.GetDataSet(SQL, "dt");
                    dt_emp = ds.Tables["dt"];
                    cmdcount3 = dt_emp.Rows.Count;
                    if (cmdcount3 > 0 && dt_emp.Rows[0]["username"] != null)
                    {
                        for (k = 0; k < cmdcount3; k++)
                        {
                            dh = k + 1 + "";
                            worker = "";
                            worker2 = "";
                            if (worker != "")
                            {
                                worker = "," + worker;
                            }
                            begin_time = "";
                            end_time = "";
                            //获取班次种类
                            arrange_id = Request.Form["arrange_type_id"];
                            //根据 ID 选择班次种类
                            if (arrange_id != "")
                            {
                                SQL = "select * from hr_attendance_time_setting where attendance_id='" + sqlstr(arrange_id) + "'";
                                ds = connf.GetDataSet(SQL, "dt");
                                dt = ds.Tables["dt"];

                                if (dt.Rows.Count > 0 && dt.Rows[0]["check_regular"] != null)
                                {
                                    arrange_name = dt.Rows[0]["attendance_name"].ToString();
                                    //班次一
                                    if (dt.Rows[0]["attendance_begin_time_h_1"].ToString() != "")
                                    {
                                        begin_time = dt.Rows[0]["attendance_begin_time_h_1"].ToString() + ":00:00";
                                    }
                                    if (dt.Rows[0]["attendance_begin_time_m_1"].ToString() != "")
                                    {
                                        begin_time = dt.Rows[0]["attendance_begin_time_h_1"].ToString() + ":" + dt.Rows[0]["attendance_begin_time_m_1"].ToString() + ":00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_h_1"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_h_1"].ToString() + ":00:00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_m_1"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_h_1"].ToString() + ":" + dt.Rows[0]["attendance_end_time_m_1"].ToString() + ":00";
                                    }
                                    //班次二
                                    if (dt.Rows[0]["attendance_begin_time_h_2"].ToString() != "")
                                    {
                                        begin_time = dt.Rows[0]["attendance_begin_time_h_2"].ToString() + ":00:00";
                                    }
                                    if (dt.Rows[0]["attendance_begin_time_m_2"].ToString() != "")
                                    {
                                        begin_time = dt.Rows[0]["attendance_begin_time_h_2"].ToString() + ":" + dt.Rows[0]["attendance_begin_time_m_2"].ToString() + ":00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_h_2"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_h_2"].ToString() + ":00:00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_m_2"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_h_2"].ToString() + ":" + dt.Rows[0]["attendance_end_time_m_2"].ToString() + ":00";
                                    }
                                    worker = worker + ",";
                                    if (worker.IndexOf("," + dt_emp.Rows[k]["username"].ToString() + ",") >= 0)
                                    {
                                    }
                                    else
                                    {
                                        worker = worker + dt_emp.Rows[k]["username"];
                                        worker2 = worker2 + dt_emp.Rows[k]["username"];
                                        worker = worker + ",";
                                    }
                                    if (worker2 == "")
                                    {
                                        worker2 = dt_emp.Rows[k]["username"] + "";
                                    }
                                    else
                                    {
                                        worker2 = worker2 + "," + dt_emp.Rows[k]["username"] + "";
                                    }

                                    // Skips the insert when this employee already has a row with
                                    // the same type name, first-slot hours and date, so an
                                    // employee listed twice is not arranged twice.
                                    SQL = "select * from hr_class_arrange where worker_username='" + dt_emp.Rows[k]["username"] + "' and check_typename='" + arrange_name + "' and start_time_h1='" + dt.Rows[0]["attendance_begin_time_h_1"] + "' and ";
                                    SQL = SQL + "end_time_h1='" + dt.Rows[0]["attendance_end_time_h_1"] + "' and check_date='" + check_date + "'";
                                    ds = connf.GetDataSet(SQL, "dt2");
                                    DataTable dt2 = ds.Tables["dt2"];

                                                if (dt2.Rows.Count <= 0)
                                                {
                                                    // The inserted row takes the setting's three slot
                                                    // times and check values, plus the employee's
                                                    // department, username and name.
                                                    sqlu = "insert into hr_class_arrange(check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,dept_only,position,worker_username";
                                                    sqlu = sqlu + ",nowork_username,check_early,check_delay,work_day_time,worker_name,position_name,dept_only_name,nowork_name,rest,end_time_h1,end_time_m1,end_time_h2";
                                                    sqlu = sqlu + ",end_time_m2,end_time_h3,end_time_m3,check_date,start_time,end_time";
                                                    sqlu = sqlu + ") values ('" + arrange_name + "','" + dt.Rows[0]["attendance_begin_time_h_1"] + "','" + dt.Rows[0]["attendance_begin_time_m_1"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_begin_time_h_2"] + "','" + dt.Rows[0]["attendance_begin_time_m_2"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_begin_time_h_3"] + "','" + dt.Rows[0]["attendance_begin_time_m_3"] + "'";
                                                    sqlu = sqlu + ",'" + dt_emp.Rows[k]["dept_only"] + "','" + dt.Rows[0]["position"] + "','" + dt_emp.Rows[k]["username"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["username"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_period"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_delay"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["work_day_time"] + "'";
                                                    sqlu = sqlu + ",'" + dt_emp.Rows[k]["user_name"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["rest"] + "'";
                                                    sqlu = sqlu + ",'" + dt_emp.Rows[k]["str_name"] + "'";
                                                    sqlu = sqlu + ",'不休息'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["rest"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_end_time_h_1"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_end_time_m_1"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_end_time_h_2"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_end_time_m_2"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_end_time_h_3"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_end_time_m_3"] + "'";
                                                    sqlu = sqlu + ",'" + check_date + "'";
                                                    sqlu = sqlu + ",'" + begin_time + "'";
                                                    sqlu = sqlu + ",'" + end_time + "'";
                                                    sqlu = sqlu + ")";

                                                    connf.Execute(sqlu);
                                                }

                                                // After the last employee, the shift's rows for this
                                                // date receive the combined worker and excluded
                                                // lists.
                                                if (k == cmdcount3 - 1)
                                                {
                                                    worker = Common.Left(worker, worker.Length - 1);
                                                    if (worker.Length > 1)
                                                    {
                                                        string[] worker2arr = worker2.Split(',');
                                                        string nowork = "";
                                                        // nowork collects, comma separated, the usernames of
                                                        // active employees in the selected departments that
                                                        // do not appear in worker2.
                                                        SQL = "select * from Hr_Employees a,srrt_str b where a.dept_only=b.str_code and a.status=0 and " + dhstrwhere;
                                                        ds = connf.GetDataSet(SQL, "dt1");
                                                        DataTable dt1 = ds.Tables["dt1"];
                                                        for (int s = 0; s < dt1.Rows.Count; s++)
                                                        {
                                                            arri = null;
                                                            arri = dt1.Rows[s]["username"].ToString().Split(',');
                                                            for (int m = 0; m < arri.Length; m++)
                                                            {
                                                                bool found = false;
                                                                for (int w = 0; w < worker2arr.Length; w++)
                                                                {
                                                                    if (worker2arr[w] == dt1.Rows[s]["username"].ToString())
                                                                    {
                                                                        found = true;
                                                                        break;
                                                                    }
                                                                }
                                                                if (!found)
                                                                {
                                                                    if (nowork != "")
                                                                    {
                                                                        nowork = nowork + ",";
                                                                    }
                                                                    nowork = nowork + arri[m];
                                                                }
                                                            }
                                                        }

                                                        connf.Execute(sqlu);
                                                        //修改工作
                                                        sqlu = "update hr_class_arrange set worker_username='" + worker + "',nowork_username='" + nowork + "' where check_typename='" + arrange_name + "' and start_time_h1='" + dt.Rows[0]["attendance_begin_time_h_1"] + "' and end_time_h1='" + dt.Rows[0]["attendance_end_time_h_1"] + "' and check_date='" + check_date + "'";
                                                        connf.Execute(sqlu);
                                                    }
                                                    //否则不操做
                                                }
                                            }
                                    else
                                    {
                                        break;
                                    }
                                }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
