/*
 * Back-office page for maintaining the loading time slots of one operating center, stored in
 * wxyy_load_goods_time. Page_Load reads the login name from the oabusyusername cookie, loads the
 * user's name and center from userinf, and checks the 24.102174 permission. It then binds the
 * center's active slots (time_state 0) to Repeater1 and, on postback, dispatches on the submit_str
 * form value to add, edit or void a slot. The user fields filled by get_user_info are shared state
 * that every query, insert and log line reads, so they must be loaded first. Each slot add, edit
 * or void for which ExecSQL returns 0 also inserts a row into mis_action_log and redirects back to
 * this page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class SELREVO_system_setup_load_goods_time : System.Web.UI.Page
{
    //fields of the Session login of this page
	public string tmp_astr, y, m, d, h, mi, actionType;
	/// <summary>
	/// Filled only by Session_Page_Load; the cookie-based flow uses user_username, user_name and
	/// the operating center fields instead.
	/// </summary>
	public string user_code,loginurl,user_emp_code,user_dept_code,user_dept_name,user_post_code,user_post_name,user_corporation_code,user_corporation_name,user_operating_center_code,user_is_customer,user_appoint_customer_code,user_appoint_transport_code,user_band_customer_code;
	public MyComFunction mcf = new MyComFunction(true);
	/// <summary>
	/// dbo, conn and cmd are assigned in Session_Page_Load; the slot methods create their own
	/// DbConn instances instead.
	/// </summary>
	public DBO dbo;
	SqlConnection conn;
	SqlCommand cmd;

    //页面控件
    protected Repeater Repeater1;
    protected HtmlInputText time_name;
    protected HtmlInputText max_car_number;
    protected HtmlInputText time_sort;
    protected HtmlInputText reserve_client_name;
    protected HtmlInputHidden reserve_client_code;
    protected HtmlInputText reserve_open_id;
    protected HtmlInputText reserve_car_no;
    /// <summary>
    /// Carries the id of the slot row that edit and void target; the server code reads it from
    /// Request.Form.
    /// </summary>
    protected HtmlInputHidden info_id;
    /// <summary>
    /// Set by searchOrders to the number of listed slots, e.g. "3" when three active rows exist.
    /// </summary>
    protected HtmlInputHidden tr_num;
    protected HtmlForm form1;

    //定义变量
    protected string user_username = "";
    /// <summary>
    /// Display name from userinf, used in inputor_name, editor_name and the log description.
    /// </summary>
    protected string user_name = "";
    protected string user_operating_center_name = "";//网点名称
    /// <summary>
    /// Empty until get_user_info runs; searchOrders and the inserts scope rows by this id.
    /// </summary>
    protected string user_operating_center_inner_id = "";//网点内部ID

    /// <summary>
    /// Order matters: user info must be loaded before the permission check and the list query. The
    /// list is bound before the postback action runs, so this request shows the rows as they were
    /// before the change, and the redirect after a successful write shows the new ones.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //初始化参数类CS
        FilterWordNameSpace.FilterWord FWCS = new FilterWordNameSpace.FilterWord();
        HtmEndNameSpace.HtmEnd HtmEndCS = new HtmEndNameSpace.HtmEnd();
        //获取用户名信息
        try
        {
            // When the cookie is absent the indexer returns null and .Value throws; the catch
            // turns that into an alert that sends the user to the login page.
            user_username = FWCS.GetFilterWord(HttpContext.Current.Request.Cookies["oabusyusername"].Value);
        }
        catch
        {
            HtmEndCS.GetAlertUrl("用户名信息丢失，请重新登陆！", "../index.aspx");		
        }

        //获取用户信息
        get_user_info(user_username);

        //API类声明CS
        UserPopedomNameSpace.UserPopedom UserPopedomCS = new UserPopedomNameSpace.UserPopedom();
        // Any result below 1 means the user lacks the right to open this page.
        int int_hashop = UserPopedomCS.Get_userpopedom("24.102174");//权限判断
        if (int_hashop < 1)
        {
            HtmEndCS.GetHtmEnd("无权限打开，请先开通24.102174参数设置权限！");		
        }

        //按照各种条件查询记录
        searchOrders();

        if (IsPostBack)
        {
            // Any other value, including null, matches none of the three branches and leaves only
            // the listing.
            string submit_str = FWCS.GetFilterWord(Request.Form["submit_str"]);
            //新增功能
            if (submit_str == "add")
            {
                save_info();
            }
            //编辑功能
            if (submit_str == "edit")
            {
                edit_info();
            }
            //作废功能
            if (submit_str == "delete")
            {
                delete_info();
            }
        }
    }
    //新增时段信息功能
    private void save_info()
    {
        //初始化参数类CS
        FilterWordNameSpace.FilterWord FWCS = new FilterWordNameSpace.FilterWord();
        // Adds a slot from the posted form fields, stamped with the user's center, login, name and
        // the current time.
        string time_name = FWCS.GetFilterWord(Request.Form["time_name"]);
        string max_car_number = FWCS.GetFilterWord(Request.Form["max_car_number"]);
        string time_sort = FWCS.GetFilterWord(Request.Form["time_sort"]);
        HtmEndNameSpace.HtmEnd HtmEndCS = new HtmEndNameSpace.HtmEnd();

        // Appending "CS" turns both null and "" into "CS", so each test catches a missing or empty
        // field; e.g. a blank time_sort gives "CS" == "CS" and rejects the save.
        if (time_name + "CS" == "CS" || max_car_number + "CS" == "CS" || time_sort + "CS" == "CS" )
        {
            HtmEndCS.GetHtmEnd("信息录入不完整，禁止保存！");		
        }
        
        //数据库链接
        DbConnNameSpace.DbConn DbConnCS = new DbConnNameSpace.DbConn();
        //保存数据进数据库连接
        string str_sql = "insert into wxyy_load_goods_time (operating_center_inner_id,time_name,max_car_number,time_sort,inputor,inputor_name,input_time) values ('" + SqlText(user_operating_center_inner_id) + "','" + SqlText(time_name) + "','" + SqlText(max_car_number) + "','" + SqlText(time_sort) + "','" + SqlText(user_username) + "','" + SqlText(user_name) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "');";
        // Logging and the redirect happen only when ExecSQL returns 0; any other result leaves the
        // page as already bound.
        int i = DbConnCS.ExecSQL(str_sql);
        if (i == 0)
        {
            // Common.GetIP is used only when both HTTP_VIA and HTTP_X_FORWARDED_FOR are present;
            // otherwise REMOTE_ADDR is logged.
            string strIP = Request.ServerVariables.Get("HTTP_VIA") != null && Request.ServerVariables.Get("HTTP_X_FORWARDED_FOR") != null ? Common.GetIP() : Request.ServerVariables.Get("REMOTE_ADDR").ToString();
            // The description joins the center name, user, slot name and maximum car count.
            string log_sql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('微信预约提货','后台操作','" + SqlText(user_name) + "(" + SqlText(user_username) + ")','','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(strIP) + "','" + SqlText(user_operating_center_name) + "：" + SqlText(user_name) + "新增装车时段：" + SqlText(time_name) + "，" + SqlText(max_car_number) + "')";
            DbConnCS.ExecSQL(log_sql);
            HtmEndCS.GetAlertUrl("信息保存成功！", "load_goods_time.aspx");		
        }
    }

    //编辑时段信息功能
    private void edit_info()
    {
        //初始化参数类CS
        FilterWordNameSpace.FilterWord FWCS = new FilterWordNameSpace.FilterWord();
        //数据库链接
        DbConnNameSpace.DbConn DbConnCS = new DbConnNameSpace.DbConn();

        // Updates the slot named by info_id and, when both a reservation client name and a car
        // number are posted, also adds a reservation for that slot.
        string time_name = FWCS.GetFilterWord(Request.Form["time_name"]);
        string max_car_number = FWCS.GetFilterWord(Request.Form["max_car_number"]);
        string time_sort = FWCS.GetFilterWord(Request.Form["time_sort"]);
        string info_id = FWCS.GetFilterWord(Request.Form["info_id"]);
        HtmEndNameSpace.HtmEnd HtmEndCS = new HtmEndNameSpace.HtmEnd();

        if (time_name+"CS" == "CS" || max_car_number+"CS" == "CS" || time_sort+"CS" == "CS")
        {
            HtmEndCS.GetHtmEnd("信息录入不完整，禁止保存！");		
        }

        //保存数据进数据库连接
        string str_sql = "update wxyy_load_goods_time set time_name='" + SqlText(time_name) + "',max_car_number='" + SqlText(max_car_number) + "',time_sort='" + SqlText(time_sort) + "',editor='" + SqlText(user_username) + "',editor_name='" + SqlText(user_name) + "',edit_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where  id='" + SqlText(info_id) + "';";
        int i = DbConnCS.ExecSQL(str_sql);

        //如果客户名和车牌号都不为空
        string reserve_client_code = FWCS.GetFilterWord(Request.Form["reserve_client_code"]);
        string reserve_client_name = FWCS.GetFilterWord(Request.Form["reserve_client_name"]);
        string reserve_car_no = FWCS.GetFilterWord(Request.Form["reserve_car_no"]);
        string reserve_open_id = FWCS.GetFilterWord(Request.Form["reserve_open_id"]);
        // The reservation step runs whatever ExecSQL returned for the update above, and it writes
        // no log row of its own.
        if (reserve_client_name + "CS" != "CS" && reserve_car_no + "CS" != "CS")
        {
            // A car number may hold only one reservation per slot: an existing row with the same
            // time_id and reserve_car_no blocks the insert and shows an alert instead.
            string sel_sql = "select id from wxyy_load_goods_time_reserve where time_id='" + SqlText(info_id) + "' and reserve_car_no='" + SqlText(reserve_car_no) + "'";
            DataSet ds = DbConnCS.GetDataSet(sel_sql, "menuTable");
            DataTable nTable = ds.Tables["menuTable"];
            if (nTable != null && nTable.Rows.Count > 0)
            {
                HtmEndCS.GetAlert("'"+reserve_car_no+"'已经被其他人员占用！");		
            }
            else
            {
                //插入微信预约提货记录
                string winok_sql = "insert into wxyy_load_goods_time_reserve (operating_center_inner_id,time_id,reserve_client_code,reserve_client_name,reserve_open_id,reserve_car_no,inputor,input_time,inputor_name) values ('" + SqlText(user_operating_center_inner_id) + "','" + SqlText(info_id) + "','" + SqlText(reserve_client_code) + "','" + SqlText(reserve_client_name) + "','" + SqlText(reserve_open_id) + "','" + SqlText(reserve_car_no) + "','" + SqlText(user_username) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(user_name) + "');";
                DbConnCS.ExecSQL(winok_sql);
            }
        }
        //编辑完成之后
        if (i == 0)
        {
            string strIP = Request.ServerVariables.Get("HTTP_VIA") != null && Request.ServerVariables.Get("HTTP_X_FORWARDED_FOR") != null ? Common.GetIP() : Request.ServerVariables.Get("REMOTE_ADDR").ToString();
            string log_sql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('微信预约提货','后台操作','" + SqlText(user_name) + "(" + SqlText(user_username) + ")','','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(strIP) + "','" + SqlText(user_operating_center_name) + "：" + SqlText(user_name) + "编辑装车时段：" + SqlText(time_name) + "，" + SqlText(max_car_number) + "')";
            DbConnCS.ExecSQL(log_sql);
            HtmEndCS.GetAlertUrl("信息编辑成功！","load_goods_time.aspx");
        }
    }
    //作废时段信息功能
    private void delete_info()
    {
        // Voiding reads info_id straight from the form, without GetFilterWord; SqlText still
        // doubles its quotes.
        string info_id = Request.Form["info_id"];
        int ss = 0;
        HtmEndNameSpace.HtmEnd HtmEndCS = new HtmEndNameSpace.HtmEnd();
        // For a null or empty id the string is "CS", length 2, so both tests pass and ss becomes
        // 1; any non-empty id fails the first test and goes on to the update.
        if (info_id + "CS" == "CS" && (info_id + "CS").Length < 20)
        {
            ss = 1;
            HtmEndCS.GetAlert("“" + info_id + "”不存在或参数传入错误！请重新修改。");
        }
        if (ss == 0)
        {
            // Voiding sets time_state to 4 instead of removing the row, so the row drops out of
            // searchOrders, which lists time_state 0 only.
            string str_sql = "update wxyy_load_goods_time set time_state=4 where id='" + SqlText(info_id) + "';";
            DbConnNameSpace.DbConn DbConnCS = new DbConnNameSpace.DbConn();
            int i = DbConnCS.ExecSQL(str_sql);
            if (i == 0)
            {
                string strIP = Request.ServerVariables.Get("HTTP_VIA") != null && Request.ServerVariables.Get("HTTP_X_FORWARDED_FOR") != null ? Common.GetIP() : Request.ServerVariables.Get("REMOTE_ADDR").ToString();
                // Unlike add and edit, the log text here takes the slot name and car count from
                // the page's input controls rather than from Request.Form.
                string log_sql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('微信预约提货','后台操作','" + SqlText(user_name) + "(" + SqlText(user_username) + ")','','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(strIP) + "','" + SqlText(user_operating_center_name) + "：" + SqlText(user_name) + "作废装车时段：" + SqlText(time_name.Value) + "，" + SqlText(max_car_number.Value) + "')";
                DbConnCS.ExecSQL(log_sql);
                HtmEndCS.GetAlertUrl("信息作废成功！","load_goods_time.aspx");		
            }
        }
    }

    //按照各种条件查询记录
    private void searchOrders()
    {
        //初始化参数类CS
        HtmEndNameSpace.HtmEnd HtmEndCS = new HtmEndNameSpace.HtmEnd();

        //数据库链接
        DbConnNameSpace.DbConn DbConnCS = new DbConnNameSpace.DbConn();

        //查询列表
        string str_sql = "select * from wxyy_load_goods_time where time_state=0 and operating_center_inner_id='" + SqlText(user_operating_center_inner_id) + "' order by time_sort asc";
        // Lists only this center's active slots in time_sort order; with an empty center id the
        // filter matches only rows whose center id is also empty.
        DataSet ds = DbConnCS.GetDataSet(str_sql, "menuTable");
        DataTable nTable = ds.Tables["menuTable"];
        tr_num.Value = nTable.Rows.Count.ToString();//记录数
        Repeater1.DataSource = nTable;
        Repeater1.DataBind();

    }
    //获取操作人信息子程序
    private void get_user_info(string username)
    {
        //初始化参数类CS
        HtmEndNameSpace.HtmEnd HtmEndCS = new HtmEndNameSpace.HtmEnd();
        // Looks up the display name and center id for the cookie login; when no row matches, both
        // fields stay empty and no alert is raised.
        string sql = "select name,operating_center_inner_id from userinf where username='" + SqlText(username) + "'";
        //数据库连接
        DbConnNameSpace.DbConn DbConnCS = new DbConnNameSpace.DbConn();
        DataSet ds = DbConnCS.GetDataSet(sql, "menuTable");
        DataTable nTable = ds.Tables["menuTable"];
        if (nTable != null && nTable.Rows.Count > 0)
        {
            user_name = nTable.Rows[0]["name"].ToString();//名称
            user_operating_center_inner_id = nTable.Rows[0]["operating_center_inner_id"].ToString();//组织架构
            // A user row without a center id is sent back to index.aspx, since every query on this
            // page is scoped by that id.
            if (user_operating_center_inner_id + "CS"!="CS")
            {
                user_operating_center_name = GetOpName(user_operating_center_inner_id);//获取网点信息
            }
            else
            {
                HtmEndCS.GetAlertUrl("用户名发货网点信息丢失，请重新登陆！", "index.aspx");		
            }
        }
    }
    private string GetOpName(string innerid)
    {
        string op_name = "";//网点名称
        SELREVOOperatingNamespace.SELREVOOperatingInf WXOPCS = new SELREVOOperatingNamespace.SELREVOOperatingInf();
        // return_arry yields a two-dimensional table; a cell equal to innerid is taken as a key
        // whose name sits in the next column.
        string[,] t = WXOPCS.return_arry();
        for (int i = 0; i < t.GetLength(0); i++)
        {
            for (int j = 0; j < t.GetLength(1); j++)
            {
                if (innerid + "CS" == t[i, j] + "CS")
                {
                    op_name = t[i, j + 1];
                    // break leaves only the inner loop, so a later matching row overwrites
                    // op_name; with no match the method returns an empty string.
                    break;
                }
            }
        }
        return op_name;
    }

    protected void Repeater1_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // Header, footer and separator items are skipped; only data rows reach FindControl.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            e.Item.FindControl("show_inputor_td");
        }
    }
     
    /// <summary>
    /// 获取字符串左边功能函数
    /// </summary>
    private string Left(string param, int length)
    {
        // Substring throws ArgumentOutOfRangeException when length exceeds param.Length; e.g.
        // Left("abc", 2) gives "ab".
        return param.Substring(0, length);
    }

    //右截取
    private string Right(string param, int length)
    {
        //start at the index based on the lenght of the sting minus
        //the specified lenght and assign it a variable
        return param.Substring(param.Length - length, length);
    }

    //Page_Load of the Session login (Session["user_code"] etc., set by no page of this site);
    //Page_Load above uses the cookie login (oabusyusername) of the rest of the site, so this is not called
    protected void Session_Page_Load(object sender, EventArgs e)
    {
		dbo = DBO.CreateInstance();
		conn = dbo.createconn();
		cmd = new SqlCommand();
		user_operating_center_name = Session["user_operating_center_name"] as String;
		user_code = Session["user_code"] as String;
		user_name = Session["user_name"] as String;
		user_emp_code = Session["user_emp_code"] as String;
		user_dept_code = Session["user_dept_code"] as String;
		user_dept_name = Session["user_dept_name"] as String;
		user_post_code = Session["user_post_code"] as String;
		user_post_name = Session["user_post_name"] as String;
		user_corporation_code = Session["user_corporation_code"] as String;
		user_corporation_name = Session["user_corporation_name"] as String;
		user_operating_center_code = Session["user_operating_center_code"] as String;
		user_is_customer = Session["user_is_customer"] as String;
		user_appoint_customer_code = Session["user_appoint_customer_code"] as String;
		user_appoint_transport_code = Session["user_appoint_transport_code"] as String;
		user_band_customer_code = Session["user_band_customer_code"] as String;
		// A login counts as missing when user_code is null, empty or a single space; the script
		// sends the parent frame to /login.aspx and Response.End stops the page.
		if(user_code==null || user_code=="" || user_code==" ")
		{	
			Response.Write("<script lanage=javascript>window.parent.location.href='/login.aspx';</script>");
			Response.End();
		}
	}

    //SQL字符串转义
    private string SqlText(string value)
    {
        // Doubling single quotes keeps a value inside its quoted SQL literal, e.g. it's becomes
        // it''s; null becomes an empty string.
        return (value ?? "").Replace("'", "''");
    }
}
