using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using UserEfficacyNameSpace;
using DbConnNameSpace;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class MIS_capital_assets_assets_add_excel_in : System.Web.UI.Page
{
    /// <summary>
    /// Filled by get_user_info from the userinf row of the cookie user. oabusyname becomes the
    /// inputor written on every imported row. Both stay "" when no row matches.
    /// </summary>
    protected string oabusyname = "", oabusyuserdept = "";
    /// <summary>
    /// Read once from the cookie when the page object is built. It is the account looked up in
    /// get_user_info and recorded in the error log text.
    /// </summary>
    protected string oabusyusername = Common.GetCookie("oabusyusername");
    protected string testreadstr = "";
    /// <summary>
    /// Message for the client. It is set on each failure path and on success, but on success
    /// Page_Load replies "save_ok" and does not send it.
    /// </summary>
    protected string upload_result = "";
    /// <summary>
    /// Holds "row,column" for the failing cell. The row is the index in the posted JSON array,
    /// where the header is 0. The column is the DataTable column index. It is set to "" when the
    /// failure is not tied to one cell.
    /// </summary>
    protected string errcell_index = "";//返回单元格位置
    

    /// <summary>
    /// Runs the user check and loads the current user's name and department before anything else,
    /// because AddDataToSQL reads oabusyname as the inputor.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacy bbyUserEfficacy = new UserEfficacy();
        bbyUserEfficacy.GetUserEfficacy();

        get_user_info(oabusyusername);

        // Appending "CS" folds a null parameter into the empty case. Only the exact value "yes"
        // triggers an import; otherwise the page renders normally.
        if (Request["save"] + "CS" == "yesCS")
        {
            //获取前台读取的excel数据
            string excelData = Request.Form["excel_data"];
            //JSON数据转为JArray
            JArray o = (JArray)JsonConvert.DeserializeObject(excelData);
            //新建一个datatable，用来接收Ojects
            DataTable tb = new DataTable();
            //读取表头
            int columnNum = o[0].Count();
            // The posted array must hold at least the header row, because o[0] is read without a
            // check. Every data row must have at least as many cells as the header. Extra cells
            // are ignored.
            int rowNum = o.Count();
            for (int i = 0; i < columnNum; i++)
            {
                // Header texts become column names, so duplicate headers make Columns.Add throw.
                // AddDataToSQL later reads columns by these exact Chinese header names, except the
                // asset code, which it reads by position.
                tb.Columns.Add(o[0][i].ToString(),typeof(string));    
            }
            //读取表数据
            for (int i = 1; i < rowNum; i++)
            {
                   // Data row i of the JSON becomes DataTable row i-1. That offset is why
                   // AddDataToSQL reports i+1 as the JSON row and i+2 as the spreadsheet row.
                   DataRow dr= tb.Rows.Add();

                   for (int j = 0; j < columnNum;j++)
                   {
                       dr[j] = o[i][j].ToString();
                   }
            }
            //执行导入数据
            bool save_ok = AddDataToSQL(tb);
            // On success the plain token "save_ok" is returned. On failure the reply is the
            // message and the cell position joined by "|", for example "...|3,1" for JSON row 3,
            // column 1. Response.End stops the rest of the page from rendering.
            if (save_ok)
            {
                Response.Write("save_ok");
            }
            else
            {
                Response.Write(this.upload_result + "|" + errcell_index);
            }
            Response.End();
        }            

    }

    #region 固定资产类
    /// <summary>
    /// Holds one distinct user account from the import along with the three placeholders that stand
    /// for that account in the SQL. Here username holds the name placeholder, while user holds the
    /// account itself.
    /// </summary>
    private class oaUser
    {
        public string username
        {
            get;
            set;
        }

        public string userDept
        {
            get;
            set;
        }

        public string user
        {
            get;
            set;
        }

        public string userDeptInnerId
        {
            get;
            set;
        }

        public oaUser(string username, string userDept, string user, string userDeptInnerId)
        {
            this.username = username;
            this.userDept = userDept;
            this.user = user;
            this.userDeptInnerId = userDeptInnerId;
        }
    }

    /// <summary>
    /// Pairs a department name from the import with the $gdept_...$ placeholder that is later
    /// replaced by the department's inner_id.
    /// </summary>
    private class gDept
    {
        public string gdept_name
        {
            get;
            set;
        }

        public string gdept
        {
            get;
            set;
        }

        public gDept(string gdept_name, string gdept)
        {
            this.gdept_name = gdept_name;
            this.gdept = gdept;
        }
    }

    /// <summary>
    /// Holds one asset category: its sort-table id, code prefix and numbering rule. It also holds
    /// the latest flow year, month and number, taken from the newest asset of that category or,
    /// failing that, from the sort row.
    /// </summary>
    private class gType
    {
        public string db_id
        {
            get;
            set;
        }

        public string sort_name
        {
            get;
            set;
        }

        public string sort_code
        {
            get;
            set;
        }

        public string flow_year
        {
            get;
            set;
        }

        public string flow_month
        {
            get;
            set;
        }

        public string flow_rule
        {
            get;
            set;
        }

        public string flow_num
        {
            get;
            set;
        }

        public gType(string db_id, string sort_name, string sort_code, string flow_year, string flow_month, string flow_rule, string flow_num)
        {
            this.db_id = db_id;
            this.sort_name = sort_name;
            this.sort_code = sort_code;
            this.flow_year = flow_year;
            this.flow_month = flow_month;
            this.flow_rule = flow_rule;
            this.flow_num = flow_num;
        }
    }

    /// <summary>
    /// Holds the code, year, month and number placeholders for one row whose asset code was left
    /// blank and must be generated.
    /// </summary>
    private class autoCode
    {
        public string sort_name
        {
            get;
            set;
        }

        public string pattern
        {
            get;
            set;
        }

        public string patternFlowYear
        {
            get;
            set;
        }

        public string patternFlowMonth
        {
            get;
            set;
        }

        public string patternFlowNum
        {
            get;
            set;
        }

        public autoCode(string sort_name, string pattern, string patternFlowYear, string patternFlowMonth, string patternFlowNum)
        {
            this.sort_name = sort_name;
            this.pattern = pattern;
            this.patternFlowYear = patternFlowYear;
            this.patternFlowMonth = patternFlowMonth;
            this.patternFlowNum = patternFlowNum;
        }
    }

    /// <summary>
    /// Runs in four phases. It loads the category numbering state, then validates every row and
    /// appends two inserts per row, stopping at the first bad cell. Next it swaps department and
    /// user placeholders for looked-up values and rejects asset codes that already exist. Finally
    /// it generates the missing codes, updates the category counters and executes the batch. It
    /// returns false with upload_result set on any failure, including an empty table.
    /// </summary>
    private bool AddDataToSQL(DataTable pds)
    {
        DbConn myConn = new DbConn();
        DataTable myDt = pds;
        bool result = true;
        if (myDt != null && myDt.Rows.Count > 0)
        {
            List<string> codeCheckList = new List<string>();
            List<string> autoCheckList = new List<string>();
            List<string> usernameList = new List<string>();
            List<gDept> deptList = new List<gDept>();
            List<oaUser> userList = new List<oaUser>();
            List<gType> gTypeList = new List<gType>();
            List<autoCode> autoList = new List<autoCode>();
            // This is also reused as scratch for parsing dates and reading the current year and
            // month. dt_str captures the import time first, so every row gets the same input_time.
            DateTime datetime_d = System.DateTime.Now;
            string dt_str = datetime_d.ToString("yyyy-MM-dd HH:mm:ss");
            string inputor = oabusyname.Replace("'", "''");
            string sql = "";
            string sqlType = "select * from mis_capital_assets_sort order by sort asc";
            // The category list is read in its sort column order. That order is also the order in
            // which codes are generated category by category.
            DataTable tempTable_t = myConn.GetDataSet(sqlType, "dt1").Tables["dt1"];
            if (tempTable_t != null && tempTable_t.Rows.Count > 0)
            {
                for (int i2 = 0; i2 < tempTable_t.Rows.Count; i2++)
                {
                    autoCheckList.Add(tempTable_t.Rows[i2]["sort_name"].ToString());
                    // The newest asset of this category that uses the same flow_rule supplies the
                    // last used year, month and number, so numbering carries on from it. When no
                    // such asset exists, the values stored on the sort row are used instead.
                    DataTable tempTable_tt = myConn.GetDataSet("select top 1 flow_year,flow_month,flow_num from mis_capital_assets where gtype='"
                        + tempTable_t.Rows[i2]["sort_name"].ToString().Replace("'", "''") + "' and flow_rule='"
                        + tempTable_t.Rows[i2]["flow_rule"].ToString().Replace("'", "''") + "' order by id desc", "dt2").Tables["dt2"];
                    if (tempTable_tt != null && tempTable_tt.Rows.Count > 0)
                    {
                        gTypeList.Add(new gType(tempTable_t.Rows[i2]["id"].ToString(), tempTable_t.Rows[i2]["sort_name"].ToString(),
                            tempTable_t.Rows[i2]["sort_code"].ToString(), tempTable_tt.Rows[0]["flow_year"].ToString(),
                            tempTable_tt.Rows[0]["flow_month"].ToString(), tempTable_t.Rows[i2]["flow_rule"].ToString(),
                            tempTable_tt.Rows[0]["flow_num"].ToString()));
                    }
                    else
                    {
                        gTypeList.Add(new gType(tempTable_t.Rows[i2]["id"].ToString(), tempTable_t.Rows[i2]["sort_name"].ToString(),
                            tempTable_t.Rows[i2]["sort_code"].ToString(), tempTable_t.Rows[i2]["flow_year"].ToString(),
                            tempTable_t.Rows[i2]["flow_month"].ToString(), tempTable_t.Rows[i2]["flow_rule"].ToString(),
                            tempTable_t.Rows[i2]["flow_num"].ToString()));
                    }
                    tempTable_tt.Clear();
                }
            }
            for (int i = 0; i < myDt.Rows.Count; i++)
            {
                // Required, at most 10 characters, and it must exactly match a sort_name from the
                // category table.
                string gtype = myDt.Rows[i]["资产类别"].ToString();
                if (!CheckStrLength(gtype, 10, true))
                {
                    // i+2 is the spreadsheet row, counting the header as row 1. For the first data
                    // row (i=0) the message says row 2 and errcell_index is "1,<column>".
                    this.upload_result = "【资产类别】：第" + (i + 2).ToString() + "行值过长或为空";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产类别");
                    return false;

                }
                else if (!autoCheckList.Exists(t => t == gtype))
                {
                    this.upload_result = "【资产类别】：第" + (i + 2).ToString() + "行值不存在于OA的现有资产类别中";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产类别");
                    return false;
                }
                gtype = gtype.Replace("'", "''");

                // Read by position, so the asset code must be the second column whatever its
                // header says. The error messages still look up the column index by the header
                // 资产编码.
                string code = myDt.Rows[i][1].ToString(); ;
                // Placeholder for a generated code, built from the category and row index, for
                // example "$code_waitrp_A3$" for category A at row 3. The closing $ stops row 1's
                // placeholder from matching inside row 12's.
                string autoCodeField = "$code_waitrp_" + gtype + i + "$";
                int autoCodeFieldindex = gTypeList.FindIndex(t => t.sort_name == gtype);
                string sortcode = gTypeList[autoCodeFieldindex].sort_code;
                string flow_rule = gTypeList[autoCodeFieldindex].flow_rule;

                string flowYearField = "$flow_year_waitrp_" + gtype + i + "$";
                string flowMonthField = "$flow_month_waitrp_" + gtype + i + "$";
                string flowNumField = "$flow_num_waitrp_" + gtype + i + "$";

                // The code is optional and at most 50 characters. A code given in the sheet must
                // not repeat within the file. Codes given here are checked against the database
                // after the row loop.
                if (!CheckStrLength(code, 50, false))
                {
                    this.upload_result = "【资产编码】：第" + (i + 2).ToString() + "行值过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产编码");
                    return false;

                }
                else if (code + "CS" != "CS")
                {
                    if (codeCheckList.Exists(t => t == code))
                    {
                        this.upload_result = "【资产编码】：第" + (i + 2).ToString() + "行重复";
                        this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产编码");
                        return false;
                    }
                    else
                    {
                        codeCheckList.Add(code);
                        // A code typed into the sheet uses no sequence number, so its flow columns
                        // are stored empty.
                        flowYearField = "";
                        flowMonthField = "";
                        flowNumField = "";
                    }
                }
                else
                {
                    // A blank code becomes the placeholder, and the row is queued so the numbering
                    // phase can replace its code, year, month and number placeholders.
                    code = autoCodeField;
                    autoList.Add(new autoCode(gtype, code, flowYearField, flowMonthField, flowNumField));
                }
                code = code.Replace("'", "''");

                string gname = myDt.Rows[i]["资产名称"].ToString();
                if (!CheckStrLength(gname, 50, true))
                {
                    this.upload_result = "【资产名称】：第" + (i + 2).ToString() + "行值为空或过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产名称");
                    return false;
                }
                gname = gname.Replace("'", "''");

                string indata = myDt.Rows[i]["购买日期"].ToString();
                // Optional. When present it must pass Common.IsDate and is then rewritten as
                // yyyy-MM-dd. The start and end dates below follow the same rule.
                if (indata + "CS" != "CS")
                {
                    if (!Common.IsDate(indata))
                    {
                        this.upload_result = "【购买日期】：第" + (i + 2).ToString() + "行日期格式不合法";
                        this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("购买日期");
                        return false;
                    }
                    else
                    {
                        datetime_d = System.DateTime.Parse(indata);
                        indata = datetime_d.ToString("yyyy-MM-dd");
                    }
                }

                string useyear = myDt.Rows[i]["使用年限"].ToString();
                // Optional, up to 6 characters, and it must parse as a double when given. The
                // original text, not the parsed number, goes into the insert.
                if (!CheckStrLength(useyear, 6, false))
                {
                    this.upload_result = "【使用年限】：第" + (i + 2).ToString() + "行数字过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("使用年限");
                    return false;
                }
                else if (useyear + "CS" != "CS")
                {
                    double useyear_d=0;
                    if (!double.TryParse(useyear, out useyear_d))
                    {
                        this.upload_result = "【使用年限】：第" + (i + 2).ToString() + "行数字格式不合法";
                        this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("使用年限");
                        return false;
                    }
                }

                string gcompany = myDt.Rows[i]["生产厂家"].ToString();
                if (!CheckStrLength(gcompany, 50, false))
                {
                    this.upload_result = "【生产厂家】：第" + (i + 2).ToString() + "行值过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("生产厂家");
                    return false;
                }
                gcompany = gcompany.Replace("'", "''");

                string gspec = myDt.Rows[i]["资产规格"].ToString();
                if (!CheckStrLength(gspec, 50, false))
                {
                    this.upload_result = "【资产规格】：第" + (i + 2).ToString() + "行值过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产规格");
                    return false;
                }
                gspec = gspec.Replace("'", "''");

                string gaddress = myDt.Rows[i]["存放地点"].ToString();
                if (!CheckStrLength(gaddress, 50, false))
                {
                    this.upload_result = "【存放地点】：第" + (i + 2).ToString() + "行值过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("存放地点");
                    return false;
                }
                gaddress = gaddress.Replace("'", "''");

                // The value column is optional, up to 12 characters, and must be numeric when
                // given. Its text is inserted into gnum.
                string gnum_d = myDt.Rows[i]["资产价值"].ToString();
                if (!CheckStrLength(gnum_d, 12, false))
                {
                    this.upload_result = "【资产价值】：第" + (i + 2).ToString() + "行值过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产价值");
                    return false;
                }
                else if (gnum_d + "CS" != "CS")
                {
                    double gnum = 0;
                    if (!double.TryParse(gnum_d, out gnum))
                    {
                        this.upload_result = "【资产价值】：第" + (i + 2).ToString() + "行数字格式不合法";
                        this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产价值");
                        return false;
                    }
                }

                // The quantity column is required, up to 12 characters, and must be numeric. Its
                // text is inserted into gprice.
                string gprice_d = myDt.Rows[i]["资产数量"].ToString();
                if (!CheckStrLength(gprice_d, 12, true))
                {
                    this.upload_result = "【资产数量】：第" + (i + 2).ToString() + "行值为空或过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产数量");
                    return false;
                }
                else
                {
                    double gprice = 0;
                    if (!double.TryParse(gprice_d, out gprice))
                    {
                        this.upload_result = "【资产数量】：第" + (i + 2).ToString() + "行数字格式不合法";
                        this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("资产数量");
                        return false;
                    }
                }

                string gdept_name = myDt.Rows[i]["归属部门(完整简称)"].ToString();
                // The department placeholder is built from the raw name with quotes doubled. Each
                // distinct name is kept once in deptList, so one lookup later resolves every row
                // that names it.
                string gdept = "$gdept_" + gdept_name.Replace("'", "''") + "$";
                if (!CheckStrLength(gdept_name, 50, true))
                {
                    this.upload_result = "【归属部门(完整简称)】：第" + (i + 2).ToString() + "行值为空或过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("归属部门(完整简称)");
                    return false;
                }
                else
                {
                    if (!deptList.Exists(t => t.gdept_name == gdept_name))
                    {
                        var dept1 = new gDept(gdept_name,gdept);
                        deptList.Add(dept1);
                    }
                }
                gdept_name = gdept_name.Replace("'", "''");


                string guser = myDt.Rows[i]["使用人账号名"].ToString(); ;
                // Three placeholders per account stand for the user's department, display name and
                // department inner id. They are replaced after the userinf lookup. A blank account
                // clears all three, so those columns are stored empty.
                string userDept = "$userdept_" + guser.Replace("'", "''") + "$";
                string userDeptName = "$name_" + guser.Replace("'", "''") + "$";
                string userDeptInnerId = "$userdeptinnerid_" + guser.Replace("'", "''") + "$";
                if (!CheckStrLength(guser, 25, false))
                {
                    this.upload_result = "【使用人账号名】：第" + (i + 2).ToString() + "行值过长";
                    this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("使用人账号名");
                    return false;
                }
                else if (guser + "CS" != "CS")
                {
                    //判断原来查询重复是否存在集合中
                    if (!usernameList.Exists(t => t == guser))
                    {
                        // usernameList and userList grow together with the same accounts in the
                        // same order, one entry per distinct account.
                        usernameList.Add(guser);
                        var user1 = new oaUser(userDeptName, userDept,guser,userDeptInnerId); ;
                        userList.Add(user1);
                    }
                    guser = guser.Replace("'", "''");
                }
                else
                {
                    guser = "";
                    userDept = "";
                    userDeptName = "";
                    userDeptInnerId = "";
                }

                string ustartdate = myDt.Rows[i]["开始时间"].ToString();
                if (ustartdate + "CS" != "CS")
                {
                    if (!Common.IsDate(ustartdate))
                    {
                        this.upload_result = "【开始时间】：第" + (i + 2).ToString() + "行日期格式不合法";
                        this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("开始时间");
                        return false;
                    }
                    else
                    {
                        datetime_d = System.DateTime.Parse(ustartdate);
                        ustartdate = datetime_d.ToString("yyyy-MM-dd");
                    }
                }

                string uenddate = myDt.Rows[i]["结束时间"].ToString();
                if (uenddate + "CS" != "CS")
                {
                    if (!Common.IsDate(uenddate))
                    {
                        this.upload_result = "【结束时间】：第" + (i + 2).ToString() + "行日期格式不合法";
                        this.errcell_index = (i + 1).ToString() + "," + myDt.Columns.IndexOf("结束时间");
                        return false;
                    }
                    else
                    {
                        datetime_d = System.DateTime.Parse(uenddate);
                        uenddate = datetime_d.ToString("yyyy-MM-dd");
                    }
                }

                // The remark has no length or required check. Its quotes are doubled only.
                string ginfo = myDt.Rows[i]["备注"].ToString();
                ginfo = ginfo.Replace("'", "''");


                // Each row adds two statements to one growing batch: the asset row, with status
                // 使用中, and a matching usage row in mis_capital_assets_users. Both carry the same
                // code, user and unit placeholders, so later replacements fill them together.
                sql += "insert into mis_capital_assets(code,sort_code,flow_year,flow_month,flow_num,flow_rule,guser,gname,gspec,gtype,gcompany,useyear,gaddress,gudept,gstat,indate,gdept,gusername,gprice,gnum,ginfo,ustartdate,uenddate,input_time,inputor,gunit)" +
                    "values('" + code + "','" + sortcode + "','" + flowYearField + "','" + flowMonthField + "','" + flowNumField + "','" + flow_rule + "','" + guser + "','" + gname + "','" + gspec + "','" + gtype + "','" + gcompany + "','" + useyear + "','" + gaddress + "','" + userDept + "','使用中','" + indata + "','" + gdept + "','" + userDeptName + "','" + gprice_d + "','" + gnum_d + "','" + ginfo + "','" + ustartdate + "','" + uenddate + "','" + dt_str + "','" + inputor + "','" + userDeptInnerId + "');" +
                    "insert into mis_capital_assets_users(code,guser,gusername,gudept,ustartdate,uenddate,input_time,inputor,gunit)" +
                    "values('" + code + "','" + guser + "','" + userDeptName + "','" + userDept + "','" + ustartdate + "','" + uenddate + "','" + dt_str + "','" + inputor + "','" + userDeptInnerId + "');";

            }

            if (deptList.Count > 0)
            {
                List<string> deptnameList = new List<string>();
                List<string> deptRight = new List<string>();
                for (int i = 0; i < deptList.Count; i++)
                {
                    deptnameList.Add(deptList[i].gdept_name);
                }
                // Builds one OR chain. For names A and B the query becomes "where dept='A' or
                // dept='B'".
                var deptnameListStr = string.Join("' or dept='", deptnameList.Select(s => s.Replace("'", "''"))).ToString();


                string sql3 = "select dept,inner_id from dept where dept='" + deptnameListStr + "'";
                DataTable myDt3 = myConn.GetDataSet(sql3, "depttb").Tables["depttb"];
                if (myDt3 != null && myDt3.Rows.Count > 0)
                {
                    for (int j = 0; j < myDt3.Rows.Count; j++)
                    {
                        string gdept_inner_id = myDt3.Rows[j]["inner_id"].ToString().Replace("'", "''");
                        string dept_i = myDt3.Rows[j]["dept"].ToString();

                        //存在交集RIGHT JOIN
                        deptRight.Add(dept_i);

                        int deptIndex = deptList.FindIndex(t => t.gdept_name == dept_i);
                        if (deptIndex > -1)
                        {
                            string gdept = deptList[deptIndex].gdept;
                            // String.Replace swaps every occurrence, so every row that names this
                            // department gets the inner_id in one step.
                            sql = sql.Replace(gdept, gdept_inner_id);
                        }
                    }
                }

                //不存在交集返回错误LEFT JOIN
                if (myDt3.Rows.Count != deptnameList.Count)
                {
                    // Reached when the number of matched department rows differs from the number
                    // of distinct names. The first name with no match ends the import, and no cell
                    // position is given because the name may occur on several rows.
                    for (int k = 0; k < deptnameList.Count; k++)
                    {
                        if (!deptRight.Exists(t => t == deptnameList[k]))
                        {
                            this.upload_result = "【归属部门(完整简称)】：" + deptnameList[k] + " 在OA中不存在";
                            this.errcell_index = "";
                            return false;
                        }
                    }
                }

            }

            List<string> userTest = new List<string>();
            if (usernameList.Count > 0)
            {
                // Same OR-chain lookup as for departments, against userinf.username.
                var usernameListStr = string.Join("' or username='", usernameList.Select(s => s.Replace("'", "''"))).ToString();
                string sql2 = "select username,name,userdept,dept_inner_id from userinf where username='" + usernameListStr + "'";
                DataTable myDt2 = myConn.GetDataSet(sql2, "userinftb").Tables["userinftb"];
                if (myDt2 != null && myDt2.Rows.Count > 0)
                {
                    for (int j = 0; j < myDt2.Rows.Count; j++)
                    {
                        string user_i = myDt2.Rows[j]["username"].ToString();

                        //存在交集RIGHT JOIN
                        userTest.Add(user_i);

                        string gusername = myDt2.Rows[j]["name"].ToString().Replace("'", "''");
                        string gudept = myDt2.Rows[j]["userdept"].ToString().Replace("'", "''");
                        string gudept_inner_id = myDt2.Rows[j]["dept_inner_id"].ToString().Replace("'", "''");

                        int userIndex = userList.FindIndex(t => t.user == user_i);
                        if (userIndex > -1)
                        {
                            string userDept = userList[userIndex].userDept;
                            string userDeptName = userList[userIndex].username;
                            string userDeptInnerId = userList[userIndex].userDeptInnerId;

                            // Fills the department, display name and department inner id from
                            // userinf into both inserts of every row that used this account.
                            sql = sql.Replace(userDept, gudept);
                            sql = sql.Replace(userDeptName, gusername);
                            sql = sql.Replace(userDeptInnerId, gudept_inner_id);
                        }
                    }
                }

                //不存在交集返回错误LEFT JOIN
                if (myDt2.Rows.Count != usernameList.Count)
                {
                    // The first account with no userinf row ends the import, naming the account.
                    for (int k = 0; k < usernameList.Count; k++)
                    {
                        if (!userTest.Exists(t => t == usernameList[k]))
                        {
                            this.upload_result = "【使用人账号名】：" + usernameList[k] + " 在OA中不存在";
                            this.errcell_index = "";
                            return false;
                        }
                    }
                }
            }

            List<string> codeCheckListDb = new List<string>();
            if (codeCheckList.Count > 0)
            {
                var codeListStr = string.Join("' or code='", codeCheckList.Select(s => s.Replace("'", "''"))).ToString();
                // Only codes typed into the sheet are checked. Generated codes are not in
                // codeCheckList. Any match lists all clashing codes joined by 、 and aborts before
                // any counter or insert is written.
                string sqlCheckCode = "select code from mis_capital_assets where code='" + codeListStr + "'";
                DataTable tempTable_r = myConn.GetDataSet(sqlCheckCode, "codeinftb").Tables["codeinftb"];
                if (tempTable_r != null && tempTable_r.Rows.Count > 0)
                {
                    for (int j = 0; j < tempTable_r.Rows.Count; j++)
                    {
                        string codeStr = tempTable_r.Rows[j]["code"].ToString();
                        codeCheckListDb.Add(codeStr);
                    }
                    this.upload_result = "【资产编码】：" + string.Join("、", codeCheckListDb).ToString() + " 在数据库中出现重复";
                    this.errcell_index = "";
                    return false;
                }
            }

            // Runs only when at least one row needs a generated code. Inside, the counter update
            // below is issued for every category found in gTypeList, including categories with no
            // blank-code rows in this import.
            if (autoCheckList.Count > 0 && autoList.Count > 0)
            {
                for (int i = 0; i < autoCheckList.Count; i++)
                {
                    string autoPattern_1 = "";
                    int gTypeIndex = -1;
                    string item = autoCheckList[i];
                    gTypeIndex = gTypeList.FindIndex(t => t.sort_name == item);
                    if (gTypeIndex > -1)
                    {
                        

                        string sort_code = gTypeList[gTypeIndex].sort_code;
                        string dbId = gTypeList[gTypeIndex].db_id;
                        string flow_rule = gTypeList[gTypeIndex].flow_rule;
                        string flow_month = gTypeList[gTypeIndex].flow_month;
                        string flow_month_1 = "";
                        string flow_year = gTypeList[gTypeIndex].flow_year;
                        string flow_year_1 = "";
                        int flow_num = 0;
                        // A flow_num that does not parse as a number starts from 0.
                        int.TryParse(gTypeList[gTypeIndex].flow_num, out flow_num);

                        // The flow_rule is read as digits. The first character "1" puts a
                        // two-digit year in the code, the second character "1" puts a two-digit
                        // month in it, and the last character gives the width of the sequence
                        // number. Appending "CSS" keeps Left and Right from running short on a
                        // short rule.
                        if (Common.Left(flow_rule + "CSS", 1) == "1")
                        {
                            datetime_d = System.DateTime.Now;

                            int year1 = datetime_d.Year;
                            string currentYear = year1.ToString();
                            // When the stored year differs from the current two-digit year,
                            // numbering restarts at 0 for the new year. The month check below
                            // resets it the same way.
                            if (flow_year + "CS" != Common.Right(currentYear, 2) + "CS")
                            {
                                flow_year = Common.Right(currentYear, 2);
                                flow_num = 0;
                            }

                            flow_year_1 = flow_year;
                        }
                        else
                        {
                            // With the year part off, the code gets no year and the sort row is
                            // written with the literal "10". The month branch writes "01" the same
                            // way.
                            flow_year_1 = "10";
                            flow_year = "";
                        }

                        if (Common.Right(Common.Left(flow_rule + "CSS", 2), 1) == "1")
                        {
                            datetime_d = System.DateTime.Now;

                            int month1 = datetime_d.Month;
                            string currentMonth = month1.ToString();
                            if (flow_month + "CS" != Common.Right("0" + currentMonth, 2) + "CS")
                            {
                                flow_month = Common.Right("0" + currentMonth, 2);
                                flow_num = 0;
                            }

                            flow_month_1 = flow_month;
                        }
                        else
                        {
                            flow_month_1 = "01";
                            flow_month = "";
                        }

                        int flNum = 0;
                        // Width of the padded sequence number, taken from the rule's last
                        // character. A rule ending in 4 gives a width of 4.
                        int.TryParse(Common.Right(flow_rule, 1), out flNum);
                        for (int j = 0; j < autoList.Count; j++)
                        {
                            if (autoList[j].sort_name == item)
                            {
                                // The placeholders contain $, which is a regex anchor, so they are
                                // escaped to match literally. Each queued row of this category
                                // takes the next number in row order.
                                string pattern = Regex.Escape(autoList[j].pattern);
                                string patternFlowYear = Regex.Escape(autoList[j].patternFlowYear);
                                string patternFlowMonth = Regex.Escape(autoList[j].patternFlowMonth);
                                string patternFlowNum = Regex.Escape(autoList[j].patternFlowNum);

                                flow_num = flow_num + 1;
                                // Pads by prepending zeros and keeping the rightmost flNum
                                // characters. With flow_num 7 incremented to 8 and a width of 4,
                                // the result is "0008".
                                string d_flow_num = Common.Right("0000000000000000" + flow_num, flNum);

                                // With sort_code "pc" and rule "004" (no year, no month, width 4),
                                // the generated code is "PC0008".
                                autoPattern_1 = sort_code.ToUpper() + flow_year + flow_month + d_flow_num;

                                Regex reg1 = new Regex(pattern);
                                sql = reg1.Replace(sql, autoPattern_1);

                                Regex reg2 = new Regex(patternFlowYear);
                                sql = reg2.Replace(sql, flow_year);

                                Regex reg3 = new Regex(patternFlowMonth);
                                sql = reg3.Replace(sql, flow_month);

                                Regex reg4 = new Regex(patternFlowNum);
                                // The flow_num column gets the unpadded number, for example 8,
                                // while the code carries the padded form.
                                sql = reg4.Replace(sql, flow_num.ToString());
                            }
                        }

                        // Stores the last number used, with the current year and month or the
                        // fixed defaults, on the sort row. This happens before the insert batch is
                        // executed.
                        myConn.ExecSQL("update mis_capital_assets_sort set flow_year='" + flow_year_1 + "',flow_month='" + flow_month_1 + "',flow_num=" + flow_num + " where id='" + dbId + "'");

                    }
                }
            }



            this.upload_result = "";
            string err_msg = "";
            // Every insert for the whole file runs in one ExecSQL call. A return of 0 is treated
            // as success, and any other value reports err_msg to the client.
            int execResult = myConn.ExecSQL(sql, ref err_msg);

            if (execResult == 0)
            {
                // This message is set, but Page_Load sends "save_ok" for a true result.
                this.upload_result = "<span style=\"color:green\">导入成功！请刷新列表查看。</span>";
            }
            else
            {
                // Uses Common.GetIP only when both the HTTP_VIA and X-Forwarded-For headers are
                // present, and otherwise the direct REMOTE_ADDR.
                string remoteAddr = Request.ServerVariables["HTTP_VIA"] != null && Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null ? Common.GetIP() : Request.ServerVariables["REMOTE_ADDR"].ToString();
                string sqlLogs = "insert mis_action_log (user_dept,source_sort,source_id,identify_info1,inputor,input_time,user_IP,description) Values ('" + oabusyuserdept + "','批量导入固定资产','" + inputor + "','" + oabusyusername + "','" + oabusyusername + "','" + DateTime.Now + "','" + remoteAddr + "','用户 " + inputor + " 批量导入固定资产出错！执行语句：" + sql.Replace("'", "''") + "')";
                this.upload_result = "数据格式有误！错误信息：" + err_msg;
                return false;
            }

        }
        else
        {
            // An empty table, with a header but no data rows, fails with this message before any
            // database work.
            this.upload_result = "导入数据为空。";
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Returns false when a non-empty value exceeds maxLength, or when the value is null or empty
    /// and mustInput is set. For example, ("", 10, true) gives false, ("", 50, false) gives true,
    /// and an 11-character value with maxLength 10 gives false. Whitespace counts as input.
    /// </summary>
    private bool CheckStrLength(string str, int maxLength, bool mustInput)
    {
        bool result = true;
        if (str + "CS" != "CS")
        {
            if (str.Length > maxLength)
            {
                result = false;
            }
        }
        else
        {
            if (mustInput)
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Compares the whole lowercased string against ".xls" and ".xlsx", so it expects just the
    /// extension. ".XLSX" gives true and "a.xls" gives false.
    /// </summary>
    private bool Isxls(string str)
    {
        bool is_result = false;
        string check_type = str.ToLower();
        string[] file_f_array = { ".xls", ".xlsx" };

        for (int i = 0; i < file_f_array.Length; i++)
        {
            if (check_type == file_f_array[i])
            {
                is_result = true;
                break;
            }
        }

        return is_result;
    }

    #endregion
    #region 用户信息
    /// <summary>
    /// Looks up the display name and department of the given account. When no row matches,
    /// oabusyname and oabusyuserdept keep their "" defaults, and imports are then recorded with an
    /// empty inputor.
    /// </summary>
    private void get_user_info(string username)
    {
        string sql = "select name,userdept from userinf where username='" + (username + "").Replace("'", "''") + "'";
        DbConn dbconn_db = new DbConn();
        DataSet tempDS_ds = dbconn_db.GetDataSet(sql, "menuTable");
        DataTable tempTable_dt = tempDS_ds.Tables["menuTable"];
        if (tempTable_dt != null && tempTable_dt.Rows.Count > 0)
        {
            oabusyname = tempTable_dt.Rows[0]["name"].ToString();
            oabusyuserdept = tempTable_dt.Rows[0]["userdept"].ToString();
        }
    }
    #endregion
}
