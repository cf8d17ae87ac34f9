using System;
using System.Data;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BackgroundUINameSpace;

public partial class MIS_hr_emp_work_arrange : System.Web.UI.Page
{
    Power pw = new Power();
    public string pagestr;
    public string pageprefix = "/";
    public int maxpage = 0;
    public int maxcount = 0;
    public int recordcount = 0;
    public string slcoption;
    public DataSet ds;
    public DataTable dt;
    public int day_count;
    public string cmd;

    public DateTime hire_date_start;
    public DateTime hire_date_end;
    public string readonlystr;
    public string disabledstr;
    public int popedom100051;
    public int popedom100185;
    public int popedom102478;
    public int popedom102479;
    public string strid;
    public string printflag;
    public string flag = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        popedom100051 = pw.GetPower(_userNo, "100051");
        popedom102478 = pw.GetPower(_userNo, "102478");
        popedom102479 = pw.GetPower(_userNo, "102479");
        popedom100185 = pw.GetPower(_userNo, "100185");
        if (popedom100051 <= 0 && popedom102478 <= 0 && popedom100185 <= 0)
        {
            Response.Write("<script language='javascript'>alert('对不起！你的权限不够！请与管理员联系。');window.close();</script>");
            Response.End();
        }

        if (Request.Form["save_arng"] == "yes")
        {
            save();

            string redirect_date = Request.Form["redirect_date"];
            if(redirect_date == ""){
                DateTime redirect_dt = Convert.ToDateTime(Request.Form["save_date"]);
                string forms_str = string.Format("?year={0}&month={1}", redirect_dt.ToString("yyyy"), redirect_dt.ToString("MM"));
                for (int i = 0; i < Request.Form["save_multi_month"].Split(',').Length; i++)
                {
                    string save_multi_month = Request.Form["save_multi_month"].Split(',')[i];
                    if (save_multi_month != "")
                    {
                        forms_str = forms_str + string.Format("&form{0}={1}_{2}", Common.Right("0" + save_multi_month.Split('_')[0], 2), save_multi_month.Split('_')[1], Request.Form["save_date"]);
                    }
                }

                Response.Write("<script language='javascript'>window.top.msg_box('编辑信息已成功保存！', '', '', '', 'show_box(\"form" + jsnested(Request.Form["save_date"].Replace("-", "")) + "\", \"" + jsnested(Request.Form["save_date"]) + "\", \"" + jsnested(Request.Form["rest"]) + "\");save_multi_check(\"" + jsnested(forms_str) + "\");', '', '', '');window.history.go(-1);</script>");
            }else{
                string location_js = is_local_url(redirect_date) ? "location=\"" + jsnested(redirect_date) + "\";" : "";
                Response.Write("<script language='javascript'>window.top.msg_box('编辑信息已成功保存！', '', '', '', '" + location_js + "', '', '', '');window.history.go(-1);</script>");
            }

            Response.End();
        }
        if (Request.Form["save_multi"] == "yes")
        {
            save_multi();
        }

        string hire_date_start_str = Request["hire_date_start"];
        if (hire_date_start_str == "" || hire_date_start_str == null)
        {
            hire_date_start = DateTime.Now.AddDays(3);
        }
        else
        {
            hire_date_start = Convert.ToDateTime(hire_date_start_str);
        }
        string hire_date_end_str = Request["hire_date_end"];
        if (hire_date_end_str == "" || hire_date_end_str == null)
        {
            hire_date_end = DateTime.Now.AddDays(3);
        }
        else
        {
            hire_date_end = Convert.ToDateTime(hire_date_end_str);
        }
        day_count = (Convert.ToDateTime(hire_date_end) - Convert.ToDateTime(hire_date_start)).Days + 1;


    }

    protected override void Render(HtmlTextWriter writer)
    {
        writer.Write("\r\n<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">\r\n<title>员工排班管理</title>\r\n");
        writer.Write(BackgroundUI.skin_file_response);
        writer.Write(index_top_content);
        writer.Write("\r\n");
        writer.Write(search_result_up_content);
        writer.Write(hire_date_start.ToString("yyyy-MM-dd"));
        writer.Write(hire_date_end.ToString("yyyy-MM-dd"));
        if (popedom102479 > 0 || popedom100185 > 0)
        {
            writer.Write("\r\n                <input type=\"button\" value=\"批量删除\" class=\"button_60px\"  onclick=\"window.top.top_dilog_show('勾选要删除的日期', '/mis/hr/emp_work_arrange_slcdate.asp?del=yes', 714, 353, 0)\" style=\"\">\r\n                ");
        }
        for (int day = 0; day < day_count; day++)
        {
            render_day(writer, hire_date_start.AddDays(day));
        }
        writer.Write("\r\n</table>\r\n");
        writer.Write(search_result_down_content);
        write_options(writer, 23);
        writer.Write("\r\n            </select>:<select name=\"slc_starttm\" id=\"slc_startm\">\r\n            ");
        write_options(writer, 59);
        writer.Write("\r\n            </select>\r\n            <br /><br />\r\n            结束\r\n            <select name=\"slc_starttm\" id=\"slc_endh\">\r\n            ");
        write_options(writer, 23);
        writer.Write("\r\n            </select>:<select name=\"slc_starttm\" id=\"slc_endm\">\r\n            ");
        write_options(writer, 59);
    }

    private void write_options(HtmlTextWriter writer, int max)
    {
        for (int n = 0; n <= max; n++)
        {
            string val = n.ToString().PadLeft(2, '0');
            writer.Write("\r\n            <option value=\"" + val + "\">" + val + "</option>\r\n            ");
        }
    }

    private void render_day(HtmlTextWriter writer, DateTime date)
    {
        string day = date.ToString("yyyyMMdd");
        string day_str = date.ToString("yyyy-MM-dd");
        string start_str = hire_date_start.ToString("yyyy-MM-dd");
        string end_str = hire_date_end.ToString("yyyy-MM-dd");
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
        slcoption = "";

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
                if (!can_edit && row == dt.Rows.Count - 1)
                {
                    border = "";
                    listheight = 0;
                }
                typename_html = typename_html + rowdiv(border) + "<input type=\"text\" class=\"noborder div-input\" style=\"color:#333333\" value=\"" + dr["check_typename"].ToString() + "\" name=\"check_typename" + day + "\" readonly><input type=\"hidden\" name=\"id" + day + "\" value=\"" + dr["id"].ToString() + "\"></div>";
                slcoption = slcoption + "," + dr["check_typename"].ToString();
                time1_html = time1_html + rowdiv(border) + slchtml(dr["start_time_h1"].ToString(), dr["start_time_m1"].ToString(), dr["end_time_h1"].ToString(), dr["end_time_m1"].ToString(), "time" + day, "1") + "</div>";
                time2_html = time2_html + rowdiv(border) + slchtml(dr["start_time_h2"].ToString(), dr["start_time_m2"].ToString(), dr["end_time_h2"].ToString(), dr["end_time_m2"].ToString(), "time" + day, "2") + "</div>";
                time3_html = time3_html + rowdiv(border) + slchtml(dr["start_time_h3"].ToString(), dr["start_time_m3"].ToString(), dr["end_time_h3"].ToString(), dr["end_time_m3"].ToString(), "time" + day, "3") + "</div>";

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

                early_html = early_html + numberhtml(border, "check_early" + day, dr["check_early"].ToString(), " " + readonlystr);
                delay_html = delay_html + numberhtml(border, "check_delay" + day, dr["check_delay"].ToString(), " " + readonlystr);
                hour_html = hour_html + numberhtml(border, "work_day_time" + day, dr["work_day_time"].ToString(), " " + readonlystr);

                string rest_checked = "";
                string rest_value = "0";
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
            SQL = "select * from hr_attendance_time_setting where state=0 and check_regular<>2";
            ds = connf.GetDataSet(SQL, "dt");
            dt = ds.Tables["dt"];
            for (int row = 0; row < dt.Rows.Count; row++)
            {
                DataRow dr = dt.Rows[row];
                typename_html = typename_html + rowdiv(" tb-div-border") + "<input type=\"text\" class=\"noborder div-input\" style=\"color:#333333\" value=\"" + dr["attendance_name"].ToString() + "\" name=\"check_typename" + day + "\" readonly><input type=\"hidden\" name=\"id" + day + "\" value=\"0\"></div>";
                slcoption = slcoption + "," + dr["attendance_name"].ToString();
                time1_html = time1_html + rowdiv(" tb-div-border") + slchtml(dr["attendance_begin_time_h_1"].ToString(), dr["attendance_begin_time_m_1"].ToString(), dr["attendance_end_time_h_1"].ToString(), dr["attendance_end_time_m_1"].ToString(), "time" + day, "1") + "</div>";
                time2_html = time2_html + rowdiv(" tb-div-border") + slchtml(dr["attendance_begin_time_h_2"].ToString(), dr["attendance_begin_time_m_2"].ToString(), dr["attendance_end_time_h_2"].ToString(), dr["attendance_end_time_m_2"].ToString(), "time" + day, "2") + "</div>";
                time3_html = time3_html + rowdiv(" tb-div-border") + slchtml(dr["attendance_begin_time_h_3"].ToString(), dr["attendance_begin_time_m_3"].ToString(), dr["attendance_end_time_h_3"].ToString(), dr["attendance_end_time_m_3"].ToString(), "time" + day, "3") + "</div>";
                dept_html = dept_html + inputhtml("dept_only", date, 1);
                position_html = position_html + inputhtml("position_name", date, 1);
                worker_html = worker_html + inputhtml("worker", date, 1);
                nowork_html = nowork_html + inputhtml("nowork", date, 1);
                early_html = early_html + numberhtml(" tb-div-border", "check_early" + day, dr["attendance_period"].ToString(), "");
                delay_html = delay_html + numberhtml(" tb-div-border", "check_delay" + day, dr["attendance_delay"].ToString(), "");
                hour_html = hour_html + numberhtml(" tb-div-border", "work_day_time" + day, dr["work_day_time"].ToString(), "");
                rest_html = rest_html + resthtml(" tb-div-border", day);
            }
        }

        if (can_edit)
        {
            string prefix = "time" + day;
            new_typename_html = customhtml(" tb-div-border", "自定义1", day) + customhtml("", "自定义2", day) + "</div>";
            new_time1_html = blanktimehtml(prefix, "1");
            new_time2_html = blanktimehtml(prefix, "2");
            new_time3_html = blanktimehtml(prefix, "3");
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

        if (Common.Left(slcoption, 1) == ",")
        {
            slcoption = Common.Right(slcoption, slcoption.Length - 1);
        }
        string bgstyle = " style=\"background-color:#ffffff\"";
        if (has_arrange == 1)
        {
            bgstyle = " style=\"background-color:#d9ead3\"";
        }
        string form_id = "form" + day;

        writer.Write("\r\n    <form id=\"" + form_id + "\" action=\"emp_work_arrange.aspx\" method=\"post\">\r\n    <tr height=\"30\" id=\"" + day + "\">\r\n            <td align=\"center\" " + bgstyle + " class=\"td-btn-pd\">\r\n                " + day_str + "\r\n                ");
        if (can_edit)
        {
            writer.Write("\r\n                <br />\r\n                <input type=\"button\" value=\"校 验\" class=\"button_60px_df\"  onclick=\"javascript:verify_form_nosm('" + day + "');\" style=\"\" >\r\n\r\n                \r\n                \r\n                <input type=\"button\" value=\"清 空\" class=\"button_60px_df\"  onclick=\"javascript:open_clear_win('" + day + "','" + slcoption + "');\" style=\"margin-top:4px;\" title=\"清空表格\">\r\n\r\n                <input type=\"button\" value=\"删 除\" class=\"button_60px_df\"  onclick=\"javascript:del_arng('" + day_str + "','" + start_str + "','" + end_str + "');\" style=\"margin-top:4px;color:Red;\" title=\"删除这一天的班次信息\">\r\n\r\n                <input type=\"button\" value=\"复制到\" class=\"button_60px_df\"  onclick=\"javascript:settime2('" + day + "','" + day_str + "','" + slcoption + "');\" style=\"margin-top:4px;\" title=\"复制当前日期的排班信息到指定日期的表格中。\">\r\n\r\n                <input type=\"button\" value=\"保 存\" id=\"sendbtn" + day + "\" class=\"button_60px\" onclick=\"javascript:verify_form('" + form_id + "','" + day + "','" + start_str + "','" + end_str + "');\" style=\"margin-top:12px;\" title=\"保存这一天的班次信息\">\r\n                ");
        }
        writer.Write("\r\n                <input type=\"hidden\" name=\"save_arng\" value=\"yes\" />\r\n                <input type=\"hidden\" name=\"save_date\" value=\"" + day_str + "\" />\r\n                <input type=\"hidden\" name=\"redirect_date\" value=\"\" />\r\n                <input type=\"hidden\" name=\"rest\" value=\"\" />\r\n                <input type=\"hidden\" name=\"save_multi_month\" id=\"save_multi_month" + day + "\" value=\"\" />\r\n                <input type=\"hidden\" name=\"save_multi_month_checktype\" id=\"save_multi_month_checktype" + day + "\" value=\"\" />\r\n            </td>");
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
        if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\"))
        {
            return false;
        }
        Uri uri;
        return Uri.TryCreate(url, UriKind.Relative, out uri);
    }

    private string tdhtml(string content)
    {
        return "\r\n            <td align=\"center\" class=\"td-top\">" + content + "</td>";
    }

    private string rowdiv(string border)
    {
        return "<div class=\"etc tb-div-height" + border + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\">";
    }

    private string numberhtml(string border, string name, string value, string extra)
    {
        return rowdiv(border) + "<input type=\"text\" class=\"noborder div-input\" value=\"" + value + "\" name=\"" + name + "\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';validationNumber(this,2,1);\" onKeyPress=\"validationNumber(this,2,1);\" onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\"" + extra + "></div>";
    }

    private string resthtml(string border, string day)
    {
        return rowdiv(border) + "<input type=\"checkbox\" name=\"rest" + day + "\" value=\"0\" onclick=\"javascript:if(this.value==0){this.value=1;}else{this.value=0;}\"></div>";
    }

    private string customhtml(string border, string placeholder, string day)
    {
        return rowdiv(border) + "<input type=\"text\" class=\"noborder div-input\" value=\"\" placeholder=\"" + placeholder + "\" name=\"check_typename" + day + "\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';check_dh(this);\" onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\"><input type=\"hidden\" name=\"id" + day + "\" value=\"0\"></div>";
    }

    private string blanktimehtml(string prefix, string n)
    {
        return rowdiv(" tb-div-border") + slchtml("", "", "", "", prefix, n) + "</div>" + rowdiv("") + slchtml("", "", "", "", prefix, n) + "</div>";
    }

    private string sqlstr(string str)
    {
        if (str == null)
        {
            return null;
        }
        return str.Replace("'", "''");
    }

    public string check_popedom_dept(string str, string str2, int type)
    {
        string strwhere;
        int rut;

        if (popedom100051 <= 0 && str2.IndexOf("全体") < 0)
        {
            strwhere = null;
            strwhere = "STR_CODE in (" + Session["dhorder"];
            if (str == "全体")
            {
                strwhere = strwhere + ",999999";
            }
            else
            {
                strwhere = strwhere + "," + str;
            }
            strwhere = strwhere + ")";
            rut = pw.HasNavigationPopedomTotal(_userNo, 0, 130001, strwhere, "str_code");
            if (rut <= 0)
            {
                return "";
            }
        }
        if (type == 0)
        {
            return str;
        }
        return str2;
    }
    public string check_popedom_ps(string str, string str2, int type)
    {
        string strwhere;
        int rut;
        if (popedom100051 <= 0 && str2.IndexOf("全体") < 0)
        {
            strwhere = null;
            strwhere = "STR_CODE in ('" + str.Replace(",", "','") + "')";
            rut = pw.HasNavigationPopedomTotal(_userNo, 0, 130005, strwhere, "sort_index");
            if (rut <= 0)
            {
                return "";
            }
        }
        if (type == 0)
        {
            return str;
        }
        return str2;
    }
    public string check_popedom_user(string str, string str2, int type)
    {
        string strwhere;
        int rut;

        if (popedom100051 <= 0 && str2.IndexOf("全体") < 0)
        {
            strwhere = null;
            strwhere = "a.username in ('" + str.Replace(",", "','") + "')";
            rut = pw.HasNavigationPopedomTotal(_userNo, 0, 130008, strwhere, "username");
            if (rut <= 0)
            {
                return "";
            }
        }
        if (type == 0)
        {
            return str;
        }
        return str2;
    }
    public void save()
    {
        DateTime start_date = Convert.ToDateTime(Request.Form["save_date"]);
        NameValueCollection form = new NameValueCollection();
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
                                sqlu = sqlu + ",start_time_h3='" + form["time_start_h3" + start_date.ToString("yyyyMMdd")] + "',start_time_m3='" + form["time_start_m3" + start_date.ToString("yyyyMMdd")] + "',dept_only='" + form["dept_only" + start_date.ToString("yyyyMMdd")] + "',position='" + form["position" + start_date.ToString("yyyyMMdd")] + "',worker_username='" + form["worker_username" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",nowork_username='" + form["nowork_username" + start_date.ToString("yyyyMMdd")] + "',check_early='" + form["check_early" + start_date.ToString("yyyyMMdd")] + "',check_delay='" + form["check_delay" + start_date.ToString("yyyyMMdd")] + "',work_day_time='" + form["work_day_time" + start_date.ToString("yyyyMMdd")] + "',worker_name='" + form["worker_name" + start_date.ToString("yyyyMMdd")] + "'";
                                sqlu = sqlu + ",position_name='" + form["position_name_name" + start_date.ToString("yyyyMMdd")] + "',dept_only_name='" + form["dept_only_name" + start_date.ToString("yyyyMMdd")] + "',nowork_name='" + form["nowork_name" + start_date.ToString("yyyyMMdd")] + "',rest='" + form["rest" + start_date.ToString("yyyyMMdd")].Split(',')[i] + "',end_time_h1='" + form["time_end_h1" + start_date.ToString("yyyyMMdd")] + "' where id='" + idarr[i] + "'";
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
                    SQL = SQL + ",'" + form["time_start_m3" + start_date.ToString("yyyyMMdd")] + "','," + form["dept_only" + start_date.ToString("yyyyMMdd")] + ",','" + form["position_name" + start_date.ToString("yyyyMMdd")] + "','" + form["worker" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + form["nowork" + start_date.ToString("yyyyMMdd")] + "','" + check_early + "','" + check_delay + "','" + check_hour + "','" + form["worker_name" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + form["position_name_name" + start_date.ToString("yyyyMMdd")] + "','" + form["dept_only_name" + start_date.ToString("yyyyMMdd")] + "','" + form["nowork_name" + start_date.ToString("yyyyMMdd")] + "','" + rest + "','" + form["time_end_h1" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + form["time_end_m1" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m2" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_h3" + start_date.ToString("yyyyMMdd")] + "','" + form["time_end_m3" + start_date.ToString("yyyyMMdd")] + "'";
                    SQL = SQL + ",'" + start_date + "'";
                    SQL = SQL + ")";
                    connf.Execute(SQL);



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
    public string slchtml(string hr1, string mi1, string hr2, string mi2, string name1, string name2)
    {
        string str = "";
        string stryearh;
        int a;
        string stryearm;
        int b;
        stryearh = "<option value=''>--</option>";
        for (a = 0; a <= 23; a++)
        {
            stryearh = stryearh + "<option value='" + Common.Right("0" + a, 2) + "'>" + Common.Right("0" + a, 2) + "</option>";
        }
        stryearh = stryearh + "";
        stryearm = "<option value=''>--</option>";
        for (b = 0; b <= 59; b++)
        {
            stryearm = stryearm + "<option value='" + Common.Right("0" + b, 2) + "'>" + Common.Right("0" + b, 2) + "</option>";
        }
        stryearm = stryearm + "";
        str = str + "<select class=\"noborder date-slc\" name='" + name1 + "_start_h" + name2 + "' id='" + name1 + "_start_h" + name2 + "' onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\" style=\"border:none;\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';\"" + disabledstr + ">" + slcselected(stryearh, hr1) + "</select>:<select class=\"noborder date-slc\" name='" + name1 + "_start_m" + name2 + "' id='" + name1 + "_start_m" + name2 + "' onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\" style=\"border:none;\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';\"" + disabledstr + ">" + slcselected(stryearm, mi1) + "</select>&nbsp;~&nbsp;<select class=\"noborder date-slc\" name='" + name1 + "_end_h" + name2 + "' id='" + name1 + "_end_h" + name2 + "' onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\" style=\"border:none;\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';\"" + disabledstr + ">" + slcselected(stryearh, hr2) + "</select>:<select class=\"noborder date-slc\" name='" + name1 + "_end_m" + name2 + "' id='" + name1 + "_end_m" + name2 + "' onmouseover=\"this.style.cursor='pointer';\" onmouseout=\"this.style.cursor='default';\" style=\"border:none;\" onfocus=\"this.style.border='1px solid #666666';\" onblur=\"this.style.border='none';\"" + disabledstr + ">" + slcselected(stryearm, mi2) + "</select>";
        return str;
    }

    private string slcselected(string options, string value)
    {
        if (value == null || value == "")
        {
            return options;
        }
        return options.Replace("<option value='" + value + "'>", "<option value='" + value + "' selected>");
    }

    public string inputhtml(string type, DateTime date, int listheight, string text = "", string value = "0")
    {
        string re;
        string lh;
        lh = "";
        if (listheight != 0)
        {
            lh = " tb-div-border";
        }
        if (type == "dept_like")
        {
            re = "<div class=\"etc tb-div-height" + lh + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\"><input type=\"text\" class=\"noborder div-input\" size=\"40\" name=\"check_typename" + date.ToString("yyyyMMdd") + "\" readonly></div>";
        }
        else if (type == "dept_only")
        {
            re = "<div class=\"etc tb-div-height" + lh + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\"><input type=\"text\" class=\"noborder div-input\" value=\"" + text + "\" name=\"" + type + date.ToString("yyyyMMdd") + "\" readonly><input type=\"hidden\" name=\"" + type + "_name" + date.ToString("yyyyMMdd") + "\" value=\"" + value + "\"/></div>";
        }
        else if (type == "position_name")
        {
            re = "<div class=\"etc tb-div-height" + lh + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\"><input type=\"text\" class=\"noborder div-input\" value=\"" + text + "\" name=\"" + type + date.ToString("yyyyMMdd") + "\" readonly><input type=\"hidden\" name=\"" + type + "_name" + date.ToString("yyyyMMdd") + "\" value=\"" + value + "\"/></div>";
        }
        else if (type == "worker")
        {
            re = "<div class=\"etc tb-div-height" + lh + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\"><input type=\"text\" class=\"noborder div-input\" value=\"" + text + "\" name=\"" + type + "_name" + date.ToString("yyyyMMdd") + "\" readonly><input type=\"hidden\" name=\"" + type + date.ToString("yyyyMMdd") + "\" value=\"" + value + "\"/></div>";
        }
        else
        {
            re = "<div class=\"etc tb-div-height" + lh + "\" onmouseover=\"change_rowbg(this)\" onmouseout=\"reset_rowbg(this)\"><input type=\"text\" class=\"noborder div-input\" value=\"" + text + "\" name=\"" + type + "_name" + date.ToString("yyyyMMdd") + "\" readonly><input type=\"hidden\" name=\"" + type + date.ToString("yyyyMMdd") + "\" value=\"" + value + "\"/></div>";
        }
        return re;
    }

    public int newid()
    {
        string SQL;
        DataTable dt;
        int cmdcount;

        SQL = "select id from hr_class_arrange where id='0'";
        ds = connf.GetDataSet(SQL, "dt");
        dt = ds.Tables["dt"];
        cmdcount = dt.Rows.Count;
        if (cmdcount <= 0)
        {
            SQL = "insert into hr_class_arrange(id) values ('0')";
            connf.Execute(SQL);
        }
        else
        {
            return 0;
        }
        return 0;
    }

    public void save_multi()
    {
        string SQL;
        DataTable dt;
        string check_plan = "";
        string modify_plan = "";
        if (Request.Form["month_arng"] != "")
        {
            if ((Request.Form["month_arng"].Length - 1) - Request.Form["month_arng"].LastIndexOf(",") != 1)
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

        hire_date_start = Convert.ToDateTime(Request.Form["hire_date_start"]);
        hire_date_end = Convert.ToDateTime(Request.Form["hire_date_end"]);
        int day_count;
        string check_date;
        string SQLC;
        DataTable dtc;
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
        day_count = (Convert.ToDateTime(hire_date_end) - Convert.ToDateTime(hire_date_start)).Days + 1;
        if (day_count > 0)
        {
            for (int j = 0; j < day_count; j++)
            {
                check_date = Convert.ToDateTime(hire_date_start).AddDays(j).ToString("yyyy-MM-dd");



                sqlu = "delete from hr_class_arrange where check_date='" + check_date + "'";
                connf.Execute(sqlu);
                if (modify_plan != "")
                {
                    dhstrwhere = "dhorder in (" + modify_plan + ")";
                    SQL = "select * from Hr_Employees a,srrt_str b where a.dept_only=b.str_code and a.status=0 and " + dhstrwhere;
                    ds = connf.GetDataSet(SQL, "dt");
                    dt = ds.Tables["dt"];
                    cmdcount3 = dt.Rows.Count;
                    if (cmdcount3 > 0 && dt.Rows[0]["username"] != null)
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
                                        begin_time = dt.Rows[0]["attendance_begin_time_m_1"].ToString() + ":00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_h_1"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_h_1"].ToString() + ":00:00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_m_1"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_m_1"].ToString() + ":00";
                                    }
                                    //班次二
                                    if (dt.Rows[0]["attendance_begin_time_h_2"].ToString() != "")
                                    {
                                        begin_time = dt.Rows[0]["attendance_begin_time_h_2"].ToString() + ":00:00";
                                    }
                                    if (dt.Rows[0]["attendance_begin_time_m_2"].ToString() != "")
                                    {
                                        begin_time = dt.Rows[0]["attendance_begin_time_m_2"].ToString() + ":00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_h_2"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_h_2"].ToString() + ":00:00";
                                    }
                                    if (dt.Rows[0]["attendance_end_time_m_2"].ToString() != "")
                                    {
                                        end_time = dt.Rows[0]["attendance_end_time_m_2"].ToString() + ":00";
                                    }
                                    worker = worker + ",";
                                    if (worker.IndexOf("," + dt.Rows[k]["username"].ToString() + ",") >= 0)
                                    {
                                    }
                                    else
                                    {
                                        worker = worker + dt.Rows[k]["username"];
                                        worker2 = worker2 + dt.Rows[k]["username"];
                                        worker = worker + ",";
                                    }
                                    if (worker2 == "")
                                    {
                                        worker2 = dt.Rows[k]["username"] + "";
                                    }
                                    else
                                    {
                                        worker2 = worker2 + "," + dt.Rows[k]["username"] + "";
                                    }

                                    SQL = "select * from hr_class_arrange where worker_username='" + dt.Rows[k]["username"] + "' and check_typename='" + arrange_name + "' and start_time_h1='" + dt.Rows[0]["attendance_begin_time_h_1"] + "' and ";
                                    SQL = SQL + "end_time_h1='" + dt.Rows[0]["attendance_end_time_h_1"] + "' and check_date='" + check_date + "'";
                                    ds = connf.GetDataSet(SQL, "dt2");
                                    DataTable dt2 = ds.Tables["dt2"];

                                                if (dt2.Rows.Count <= 0)
                                                {
                                                    sqlu = "insert into hr_class_arrange(check_typename,start_time_h1,start_time_m1,start_time_h2,start_time_m2,start_time_h3,start_time_m3,dept_only,position,worker_username";
                                                    sqlu = sqlu + ",nowork_username,check_early,check_delay,work_day_time,worker_name,position_name,dept_only_name,nowork_name,rest,end_time_h1,end_time_m1,end_time_h2";
                                                    sqlu = sqlu + ",end_time_m2,end_time_h3,end_time_m3,check_date,start_time,end_time";
                                                    sqlu = sqlu + ") values ('" + arrange_name + "','" + dt.Rows[0]["attendance_begin_time_h_1"] + "','" + dt.Rows[0]["attendance_begin_time_m_1"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_begin_time_h_2"] + "','" + dt.Rows[0]["attendance_begin_time_m_2"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_begin_time_h_3"] + "','" + dt.Rows[0]["attendance_begin_time_m_3"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[k]["dept_only"] + "','" + dt.Rows[0]["position"] + "','" + dt.Rows[k]["username"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["username"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_period"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["attendance_delay"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["work_day_time"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[k]["user_name"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[0]["rest"] + "'";
                                                    sqlu = sqlu + ",'" + dt.Rows[k]["str_name"] + "'";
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

                                                if (k == cmdcount3 - 1)
                                                {
                                                    worker = Common.Left(worker, worker.Length - 1);
                                                    if (worker.Length > 1)
                                                    {
                                                        string[] worker2arr = worker2.Split(',');
                                                        string nowork = "";
                                                        SQL = "select * from Hr_Employees where status=0 and " + dhstrwhere;
                                                        ds = connf.GetDataSet(SQL, "dt1");
                                                        dt = ds.Tables["dt1"];
                                                        for (int s = 0; s < dt.Rows.Count; s++)
                                                        {
                                                            arri = null;
                                                            arri = dt.Rows[s]["username"].ToString().Split(',');
                                                            for (int m = 0; m < arri.Length; m++)
                                                            {
                                                                bool found = false;
                                                                for (int w = 0; w < worker2arr.Length; w++)
                                                                {
                                                                    if (worker2arr[w] == dt.Rows[s]["username"].ToString())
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
