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
using BackgroundUINameSpace;

public partial class MIS_hr_emp_work_arrange : System.Web.UI.Page
{
    //读取cookies帐号
    protected string oabusyusername = HttpContext.Current.Request.Cookies["oabusyusername"].Value;

    protected string index_top_content = "";
    protected string cssFile = "";
    protected string search_term_up_content = "";
    protected string search_term_down_content = "";
    protected string search_result_up_content = "";
    protected string search_result_down_content = "";
    protected string slcoption = "";

    protected string readonlystr = "";
    protected string disabledstr = "";
    protected string printflag = "";

    protected int popedom100185 = 0;
    protected int popedom102478 = 0;
    protected int popedom102479 = 0;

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

    protected DateTime nowdate = DateTime.Now;
    protected DateTime hire_date_start;
    protected DateTime hire_date_end;
    protected int day_count = 0;
    protected int tdi = 0;

    protected int show_saveinfo = 0;

    protected DataSet ds;
    protected DataTable dt;

    protected void Page_Load(object sender, EventArgs e)
    {
        //判断用户是否已经登录OA系统
        UserEfficacy user_efficacy = new UserEfficacy();
        user_efficacy.GetUserEfficacy();
        get_user_info(oabusyusername);
        UserPopedom check_user = new UserPopedom();
        popedom100185 = check_user.Get_userpopedom("00.100185");
        popedom102478 = check_user.Get_userpopedom("02.102478");
        popedom102479 = check_user.Get_userpopedom("02.102479");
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
        if (Request["save_arng"] + "CS" == "yesCS")
        {
            string save_date = Request["save_date"];
            string aj = save_date.Replace("-", "");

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
            string rest = Request["rest"];

            string save_multi_month = Request["save_multi_month"];
            string save_multi_month_checktype = Request["save_multi_month_checktype"];

            string id = Request["id" + aj];
            string qrystr = "";
            for (int i = 0; i < check_typename.Split(',').Length; i++)
            {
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
                    if ((tp15 + "CS" != "CS") && (check_appear_count("," + check_typename + ",", "," + tp15 + ",") > 1))
                    {
                        Common.HtmEnd(save_date + "存在相同班次名称，请修改后再保存。");
                    }
                }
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
                string tp_position_name = "";
                string tp_h_position_name = "";
                if (position_name + "CS" != "CS")
                {
                    tp_position_name = position_name.Split(',')[i];
                    tp_h_position_name = h_position_name.Split(',')[i];
                }
                string tp_worker = "";
                string tp_h_worker = "";
                if (worker + "CS" != "CS")
                {
                    string[] tp6a = worker.Split(',');
                    string[] tp6h = h_worker.Split(',');
                    tp_worker = tp6a[i];
                    tp_h_worker = tp6h[i];
                }
                string tp_nowork = "";
                string tp_h_nowork = "";
                if (nowork + "CS" != "CS")
                {
                    string[] tp7a = nowork.Split(',');
                    string[] tp7h = h_nowork.Split(',');
                    tp_nowork = tp7a[i];
                    tp_h_nowork = tp7h[i];
                }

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

                string tp_id = "";
                if (id + "CS" != "CS")
                {
                    tp_id = id.Split(',')[i];
                }

                string tp_attendance_need = "0";
                if (tp1 + tp7 + tp2 + tp8 + tp3 + tp9 + "CS" != "CS")
                {
                    tp_attendance_need = "1";
                }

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
                            qrystr = qrystr + "update hr_class_arrange set start_time_h1='" + sqlsafe(tp1) + "',start_time_h2='" + sqlsafe(tp2) + "',start_time_h3='" + sqlsafe(tp3) + "',start_time_m1='" + sqlsafe(tp4) + "',start_time_m2='" + sqlsafe(tp5) + "',start_time_m3='" + sqlsafe(tp6) + "',end_time_h1='" + sqlsafe(tp7) + "',end_time_h2='" + sqlsafe(tp8) + "',end_time_h3='" + sqlsafe(tp9) + "',end_time_m1='" + sqlsafe(tp10) + "',end_time_m2='" + sqlsafe(tp11) + "',end_time_m3='" + sqlsafe(tp12) + "',check_early='" + sqlsafe(tp_check_early) + "',check_delay='" + sqlsafe(tp_check_delay) + "',work_day_time='" + sqlsafe(tp_work_day_time) + "',dept_only='" + sqlsafe(new_dept_only) + "',dept_only_name='" + sqlsafe(new_dept_only_name) + "',position='" + sqlsafe(new_position) + "',position_name='" + sqlsafe(new_position_name) + "',worker_username='" + sqlsafe(new_worker_username) + "',worker_name='" + sqlsafe(new_worker_name) + "',nowork_username='" + sqlsafe(new_nowork_username) + "',nowork_name='" + sqlsafe(new_nowork_name) + "',rest=" + sql_rest + ",attendance_need=" + tp_attendance_need + " where id='" + sqlsafe(tp_id) + "';";
                        }
                    }
                }
            }
            connf.ExecSQL(qrystr);

            //查看以下月份存在同名班次的排班日期，是否需要保存“同名班次”
            if (save_multi_month + "CS" != "CS")
            {
                string checkstr = "";
                if (save_multi_month_checktype + "CS" != "CS")
                {
                    checkstr = " and check_typename='" + sqlsafe(save_multi_month_checktype) + "'";
                }
                string[] t_date = save_multi_month.Split(',');
                string sql_del = "";
                string sql_add = "";
                for (int i = 0; i < t_date.Length; i++)
                {
                    //删除原来的排班
                    if (save_date != t_date[i])
                    {
                        sql_del = sql_del + "delete from hr_class_arrange where check_date='" + sqlsafe(t_date[i]) + "'" + checkstr + ";";
                    }
                    //增加指定日期的排班
                    sql_add = sql_add + "insert into hr_class_arrange(check_date,check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,end_time_h1,end_time_m1,end_time_h2,end_time_m2,end_time_h3,end_time_m3,dept_only,dept_only_name,position,position_name,worker_username,worker_name,nowork_username,nowork_name,check_early,check_delay,work_day_time,rest,attendance_need,input_time,inputor) select '" + sqlsafe(t_date[i]) + "',check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,end_time_h1,end_time_m1,end_time_h2,end_time_m2,end_time_h3,end_time_m3,dept_only,dept_only_name,position,position_name,worker_username,worker_name,nowork_username,nowork_name,check_early,check_delay,work_day_time,rest,attendance_need,input_time,inputor  from hr_class_arrange where check_date='" + sqlsafe(save_date) + "'" + checkstr + ";";
                }
                connf.ExecSQL(sql_del);
                connf.ExecSQL(sql_add);
            }
            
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
        if (Request["del_arng"] == "yes")
        {
            string del_date = Request["del_date"];
            string hire_date_start_p = Request["hire_date_start"];
            string hire_date_end_p = Request["hire_date_end"];
            if (del_date + "CS" != "CS")
            {
                string qrystr = "delete from hr_class_arrange where check_date='" + sqlsafe(del_date) + "'";
                connf.ExecSQL(qrystr);
                Common.AlertUrl("已删除" + del_date + "的排班", "emp_work_arrange.aspx?hire_date_start=" + hire_date_start_p + "&hire_date_end=" + hire_date_end_p);
            }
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
        day_count = (hire_date_end.AddDays(1) - hire_date_start).Days;
        if (day_count > 365)
        {
            Common.HtmEnd("请将时间范围限制在365天内。");
        }
    }

    //方法：求这个月第一天
    private DateTime FirstDayOfMonth(DateTime datetime)
    {
        return datetime.AddDays(1 - datetime.Day);
    }
    //求这个月的最后一天
    private DateTime LastDayOfMonth(DateTime datetime)
    {
        DateTime d = datetime.AddDays(1 - datetime.Day);
        return d.AddMonths(1).AddDays(-1);
    }
    //判断空置
    protected string keepformat1(string str)
    {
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
        if (str1 + "CS" == str2 + "CS")
        {
            slc = " selected";
        }
        return slc;
    }

    //生成input
    protected string slchtml(string sh, string sm, string eh, string em, string namepre, string t)
    {
        string res = "";
        string stime = "";
        string etime = "";
        string timestr = "";
        tdi = tdi + 1;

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
        tdi = tdi + 1;
        return tdi.ToString();
    }

    //生成input
    protected string inputhtml(string namepre, DateTime curdate, int borderBtmFlag)
    {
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
        string id = newid();
        string checkstr = "";
        if (borderBtmFlag == 1)
        {
            checkstr = " tb-div-border";
        }
        string res = "<div class=\"wrap tb-div-height" + checkstr + "\">" + dbval + "</div>";
        return res;
    }

    //统计字符串
    private int check_appear_count(string oldstr, string findstr)
    {
        string l = oldstr;
        string target = findstr;

        int start = 0, n = 0;
        while ((start = l.IndexOf(target, start)) != -1)
        {
            n++;
            start += target.Length - 1;
        }
        return n;
    }

    //判断权限选部门
    protected string check_popedom_dept(string innerid, string strname, int rtnmod)
    {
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
                string sqlstr = "select dept, Y_InterID FROM dept LEFT OUTER JOIN popedom_user ON dept.dept_all_code = RIGHT(popedom_user.Y_InterID, LEN(popedom_user.Y_InterID) - 3) where popedom_user.popedom = 1 and dept.inner_id='" + sqlsafe(arrayl_inner_id[l_i]) + "'";
                DataTable dtc = connf.GetDataSet(sqlstr, "dtc").Tables["dtc"];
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
                string sqlstr = "select position_name from mis_position LEFT OUTER JOIN popedom_user ON mis_position.dept_all_code = RIGHT(popedom_user.Y_InterID, LEN(popedom_user.Y_InterID) - 3) where popedom_user.popedom = 1 and mis_position.inner_id='" + sqlsafe(arrayl_inner_id[l_i]) + "'";
                DataTable dtc = connf.GetDataSet(sqlstr, "dtc").Tables["dtc"];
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
                string sqlstr = "select userinf.name from userinf LEFT OUTER JOIN popedom_user ON userinf.dept_all_code = RIGHT(popedom_user.Y_InterID, LEN(popedom_user.Y_InterID) - 3) where popedom_user.popedom = 1 and userinf.username='" + sqlsafe(arrayl_inner_id[l_i]) + "'";
                DataTable dtc = connf.GetDataSet(sqlstr, "dtc").Tables["dtc"];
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
        if (str == null)
        {
            return "";
        }
        return str.Replace("'", "''");
    }
}
