/*
 * Imports spreadsheet salary rows that arrive as a JSON two-dimensional array, mapping each column
 * to a salary field through the chosen template and writing the result to the database.
 * ProcessRequest checks the login and the 02.100973 permission, loads the caller's name and
 * department through get_user_info, checks the array shape and calls SaveData. SaveData reads the
 * template's column map and finds the first-step auditors. It then walks each row, building
 * field-value inserts that it flushes in batches, plus one detail insert per row. On a validation
 * failure deldata removes the value rows already written under the current import_code; on success
 * a log entry is written and the auditors are mailed.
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
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UserEfficacyNameSpace;
using DbConnNameSpace;
using UserPopedomNameSpace;

/// <summary>
/// Fields hold per-request state: ProcessRequest and get_user_info fill them, and SaveData and
/// deldata read them. IsReusable returns false, so ASP.NET does not share an instance between
/// requests.
/// </summary>
public class salary_excel_save : System.Web.IHttpHandler
{
    protected string oabusyname = "";
    protected string oabusyuserdept = "";
    /// <summary>
    /// Read from the cookie when the handler is constructed, before ProcessRequest runs; it drives
    /// permissions, get_user_info and the inputor column.
    /// </summary>
    protected string oabusyusername = Common.GetCookie("oabusyusername");

    protected string testreadstr = "";
    protected string upload_result = "";
    protected string errcell_index = "";
    protected string template_code = "";
    protected string import_code = "";
    /// <summary>
    /// When "1", SaveData records the caller's department as import_range and checks for existing
    /// records only within that department.
    /// </summary>
    protected string usrng = "";//员工工资按员工部门交叉管理 1 or 0
    protected int popedom103751;
    protected int popedom100973;
    protected HttpResponse Response;
    protected HttpRequest Request;

    public void ProcessRequest(HttpContext context)
    {
        this.Response = System.Web.HttpContext.Current.Response;
        this.Request = System.Web.HttpContext.Current.Request;
        context.Response.ContentType = "text/plain";

        //身份验证
        UserEfficacy ueffy = new UserEfficacy();
        // Zero means the check passed; any other value ends the request with a login-failure
        // message.
        int iso = ueffy.mbapp_GetUserEfficacy();
        if (iso != 0)
        {
            Response.Write("身份验证失败，请重新登录。");
            return;
        }

        // Single quotes are doubled because template_code is concatenated into SQL string literals
        // in SaveData.
        template_code = Common.FilterWord(Request["template_code"] ?? "").Replace("'", "''");
        usrng = Common.FilterWord(Request["usrng"] ?? "");
        this.get_user_info(this.oabusyusername);

        // Only save=yes starts an import; any other request gets an empty response.
        if (Request["save"] + "CS" == "yesCS")//保存工资
        {
            UserPopedom up = new UserPopedom();
            popedom103751 = up.AppGet_userpopedom(oabusyusername, "02.103751");
            popedom100973 = up.AppGet_userpopedom(oabusyusername, "02.100973");
            if (popedom100973 < 1)
            {
                Response.Write("你未被授权访问本页面，如有需要请联系你的主管领导解决(02.100973)"); return;
            }

            string excel_data = Request.Form["excel_data"] ?? "";//Excel数据。传过来的是JSON结构，即二维数组——数据行数×数据列数
            // A missing or empty excel_data skips the import and just ends the response.
            if (excel_data + "CS" != "CS")
            {
                JArray jsonArray = (JArray)JsonConvert.DeserializeObject(excel_data);//从客户端提交到服务器的数据
                int iData = jsonArray.Count();//上传的数据有几行
                if (iData > 0)//至少有1行数据
                {
                    int jdata = jsonArray[0].Count();//判断第1行数据是否有数(如果开头有空格着第1行可能没有数据，职工证件头会产生这种情况),所有数据行的列数是一样的
                    if (jdata > 0)//至少有1列数据
                    {
                        // On failure, upload_result holds the message set by SaveData, and the
                        // client receives it joined to errcell_index with a pipe.
                        bool isOk = SaveData(jsonArray);
                        if (isOk == true)
                            Response.Write("save_ok");
                        else
                            Response.Write(upload_result + "|" + errcell_index);
                    }
                    else
                    {
                        Response.Write("没有列内容"); return;
                    }
                }
                else
                {
                    Response.Write("没有行内容"); return;
                }
            }

            Response.End();
        }
    }
    /// <summary>
    /// 将Excel内容保存到数据库
    /// </summary>
    /// <param name="data">Excel数据，二维数组，数据行数×数据列数</param>
    private bool SaveData(JArray data)
    {
        // Pairs template field ids with zero-based spreadsheet column indexes.
        List<fieldInf> fiArray = new List<fieldInf>();
        DbConn cnn = new DbConn();
        // Only template fields with a non-empty colindex are imported; int.Parse below needs each
        // such value to be numeric.
        DataTable dt1 = cnn.GetDataSet("SELECT field_id,colindex FROM hr_salary_template_field where template_code='" + template_code + "' and colindex<>'' and colindex is not null", "dt").Tables["dt"];
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            for (int i = 0; i < dt1.Rows.Count; i++)
            {
                string field_id = dt1.Rows[i]["field_id"].ToString();
                string colindex_str = dt1.Rows[i]["colindex"].ToString();//index从0开始
                fiArray.Add(new fieldInf(field_id, int.Parse(colindex_str)));
            }
        }

        // Puts year and month first so s_year and s_month are known before other fields build
        // inserts that include them; OrderBy is stable, so the rest keep their order. Example:
        // [@user_name@, base, @s_year@] becomes [@s_year@, @user_name@, base].
        fiArray = fiArray.OrderBy(f => (f.field_id == "@s_year@" || f.field_id == "@s_month@") ? 0 : 1).ToList();//先读取工资年和月
        bool isexitsrecord = false;
        string import_range = "";
        DataTable dtm = cnn.GetDataSet("select top 1 s_time from hr_salary_detail order by s_time desc", "dtm").Tables["dtm"];
        if (dtm != null && dtm.Rows.Count > 0)
        {
            string maxtime = dtm.Rows[0]["s_time"].ToString();
        }

        string auditors = "";//首级审核人
        string auditps = "";//首级审核岗位
        // Only the first step-1 setting is used: its user name and its position codes, with outer
        // ASCII and full-width commas trimmed.
        DataTable dta = cnn.GetDataSet("select * from hr_salary_audit_sett where audit_step=1", "dta").Tables["dta"];
        if (dta != null && dta.Rows.Count > 0)
        {
            auditors = dta.Rows[0]["audit_username"].ToString();
            string auditps_str = dta.Rows[0]["audit_pscode"].ToString();
            auditps = auditps_str.Trim(',').Trim('，');
        }
        string to = "";
        // Recipients are up to five enabled users outside departments 100000, 100001 and 119999
        // who are the step-1 auditor or hold a step-1 position; full-width commas in the position
        // list become ASCII for the IN clause.
        string inforgroup = "select top 5 username from userinf where dept_inner_id not in(100000,100001,119999) and forbid<>'yes' and ( username='" + auditors + "'";
        if (auditps + "CS" != "CS")
        {
            inforgroup += " or position_inner_id in (" + auditps.Replace("，", ",") + ")";
        }
        inforgroup += ")";
        DataTable dt = cnn.GetDataSet(inforgroup, "dts").Tables["dts"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                to = to + "," + dt.Rows[i]["username"].ToString();
            }
            to = to.Trim(',');
        }

        string salary = "";//工资数据
        string detail = "";//工资明细 和文件上传历史
        // Time to the second; it tags every value and detail row of this upload, prefixes rowpkey
        // and is the key deldata deletes by.
        import_code = DateTime.Now.ToString("yyyyMMddHHmmss");
        int rec_num = 0;//满足条件的记录数量
        int batch_num = 300;//一次保存的记录数
        //把数据保存到数据库
        for (int dataindex = 0; dataindex < data.Count; dataindex++)//遍历每一行
        {
            string s_year = "";//工资年份
            string s_month = "";//工资月份
            string user_name = "";//姓名
            string user_dept = "";//部门
            string user_code = "";//工号
            string remark = "";//备注
            string rowsalary = "";//本行工资数据
            // Zero-based row index appended after "r", linking a row's field values to its detail
            // record.
            string rowpkey = import_code + "r" + dataindex;
            int count = data[dataindex].Count();

            for (int infindex = 0; infindex < fiArray.Count; infindex++)//遍历保存的项目
            {
                string field_id = fiArray[infindex].field_id;//保存到数据库的项目代码
                int colindex = fiArray[infindex].colindex;//保存到数据库的项目，在Excel传输来的数据中所在的列

                // Cells past the end of a short row are skipped, so those fields get no value.
                if (colindex < count)
                {
                    // Quotes are removed because the value is placed inside SQL string literals.
                    string field_value = Common.FilterWord(data[dataindex][colindex].ToString().Replace("'", ""));//Excel列上的值
                    // Identity fields fill the row's variables; every other field becomes one
                    // value insert and counts toward the batch.
                    if ("@s_year@,@s_month@,@user_name@,@user_dept@,@user_code@,@remark@".Contains(field_id))
                    {
                        if (field_id == "@s_year@") s_year = field_value;
                        else if (field_id == "@s_month@") s_month = field_value;
                        else if (field_id == "@user_name@") user_name = field_value;
                        else if (field_id == "@user_dept@") user_dept = field_value;
                        else if (field_id == "@user_code@") user_code = field_value;
                        else if (field_id == "@remark@") remark = field_value;
                    }
                    else
                    {
                        rowsalary += "insert into hr_salary_template_fieldvalue(import_code,template_code,rowpkey,field_id,field_value,s_year,s_month)values('" + import_code + "','" + template_code + "','" + rowpkey + "','" + field_id + "','" + field_value + "','" + s_year + "','" + s_month + "');";
                        rec_num++;
                    }
                }
            }
            // A row with neither year nor month is skipped and its built inserts are dropped, as
            // for blank rows; a row with only one of them fails below.
            if (!(s_year == "" && s_month == ""))
            {
                string s_time = s_year + "-" + s_month + "-1";
                DateTime s_timeTemp;
                // Parses "year-month-1", so a month such as 13 fails and aborts the whole upload.
                bool hh = DateTime.TryParse(s_time, out s_timeTemp);

                if (s_year == "" || s_month == "" || hh == false)
                {
                    // Returning false drops unsent inserts; deldata removes value batches already
                    // executed, and no detail rows exist yet because they are only written at the
                    // end.
                    this.deldata();
                    // Row numbers in messages are one-based: dataindex 0 is reported as row 1.
                    upload_result = "第" + (dataindex + 1) + "行必须输入工资年和月";
                    return false;
                }
                if (user_name == "" || user_dept == "" || user_code == "")
                {
                    this.deldata();
                    upload_result = "第" + (dataindex + 1) + "行必须输入姓名、部门、工号";
                    return false;
                }
                if (usrng == "1")
                {
                    if (isexitsrecord == false)
                    {
                        import_range = oabusyuserdept;
                        // Looks for an existing record of this year and month in the caller's
                        // department, not the row's user_dept; the other branch checks the whole
                        // month regardless of department.
                        string sql = "SELECT top 1 id FROM hr_salary_detail WHERE s_year=" + s_timeTemp.Year + " and s_month=" + s_timeTemp.Month + " and user_dept='" + oabusyuserdept.Replace("'", "''") + "'";
                        DataTable dtmydept = cnn.GetDataSet(sql, "dtmydept").Tables["dtmydept"];
                        if (dtmydept != null && dtmydept.Rows.Count > 0)
                        {
                            this.deldata();
                            upload_result = "本次按部门导入未成功，因为已存在 " + s_year + " 年 " + s_month + " 月" + oabusyuserdept + "的记录，请删除该月份的记录再尝试导入。";
                            return false;
                        }
                    }
                }
                else
                {
                    if (isexitsrecord == false)
                    {
                        string sql = "SELECT top 1 id FROM hr_salary_detail WHERE s_year=" + s_timeTemp.Year + " and s_month=" + s_timeTemp.Month;
                        DataTable dtmydept = cnn.GetDataSet(sql, "dtmydept").Tables["dtmydept"];
                        if (dtmydept != null && dtmydept.Rows.Count > 0)
                        {
                            this.deldata();
                            upload_result = "本次完整导入未成功，因为已存在 " + s_year + " 年 " + s_month + " 月的记录，请删除该月份的记录再尝试导入。";
                            return false;
                        }
                    }
                }
                salary += rowsalary;
                // Value inserts are sent once 300 have accumulated; for example, with 40 salary
                // columns per row the first flush happens after the eighth row (320).
                if (rec_num >= batch_num)
                {
                    cnn.ExecSQL(salary);
                    rec_num = 0;
                    salary = "";
                }

                // Each accepted row starts at audit step 1 with the step-1 auditor and positions,
                // and is recorded with the caller's name and account.
                detail += "insert into hr_salary_detail (user_dept,user_code,user_name,s_year,s_month,s_time,template_code,import_code,cur_step,cur_auditor,cur_auditps,rowpkey,remark,input_time,input_name,inputor)values('" + user_dept + "','" + user_code + "','" + user_name + "','" + s_year + "','" + s_month + "','" + s_time + "','" + template_code + "','" + import_code + "','1','" + auditors + "','" + auditps + "','" + rowpkey + "','" + remark + "',getdate(),'" + oabusyname + "','" + (oabusyusername ?? "").Replace("'", "''") + "');";
            }
        }
        // Sends the value inserts left over from the last partial batch.
        if (salary != "")
        {
            cnn.ExecSQL(salary);
        }
        if (detail != "")
        {
            // All detail rows go in one batch after every row has passed validation; logging and
            // mailing happen only if at least one row was accepted.
            cnn.ExecSQL(detail);
            Common.InsertActionLog("HR信息系统", "导入员工工资", import_code, oabusyusername, "导入" + import_range + "员工工资数据", "");
            // Mail is sent only when the recipient query found someone.
            if (to + "CS" != "CS")
            {
                send_msg_Namespace.send_msg sm = new send_msg_Namespace.send_msg();
                sm.Send_mail(to, "您有" + import_range + "工资记录待审核", "您有" + import_range + "工资记录待审核，请及时处理。<br><a href=\"/mis/hr/salary_audit.asp\">前往审核</a>");
            }
        }
        return true;
    }
    /// <summary>
    /// 当保存过程中出现错误时，删除错误期间保存到hr_salary_template_fieldvalue表中的错误数据
    /// </summary>
    private void deldata()
    {
        DbConn cnn = new DbConn();
        // Removes every field value tagged with this upload's import_code.
        cnn.ExecSQL("delete from hr_salary_template_fieldvalue where import_code='" + import_code + "'");
    }
    /// <summary>
    /// 获取登录用户相关的信息
    /// </summary>
    /// <param name="username">用户帐号</param>
    private void get_user_info(string username)
    {
        // If the account is not found, oabusyname and oabusyuserdept stay empty.
        string oabusyusersql = "select name,userdept from userinf where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConn cnn = new DbConn();
        DataSet ds = cnn.GetDataSet(oabusyusersql, "menuTable");
        DataTable dt1 = ds.Tables["menuTable"];   //获取table1
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            this.oabusyname = dt1.Rows[0]["name"].ToString();
            this.oabusyuserdept = dt1.Rows[0]["userdept"].ToString();
        }
    }
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// One template field and the zero-based column its value is read from.
    /// </summary>
    class fieldInf
    {
        public string field_id { get; set; }
        public int colindex { get; set; }
        public fieldInf(string field_id, int colindex)
        {
            this.field_id = field_id;
            this.colindex = colindex;
        }
    }
}
