/*
 * Answers an app callback with the desk modules a user may show, written as a JSON array of
 * objects with y_interid and y_using fields. Page_Load checks that username, phone_sn and page_sn
 * are present and validates the page serial through CheckAppPagesn. It rejects the user when
 * AppCellPopedom returns a positive value for code 100177, and each failure writes a short error
 * token and ends the response. On success it stamps the user's online times and writes the output
 * of menu_show, which reads the user's saved module list from all_personal_value or builds a
 * default one. The username field carries the request value from Page_Load into menu_show.
 */
using System;
using System.Web;
using System.Web.SessionState;

public partial class MIS_app_callback_get_mydesk_module_info : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Filled from the request in Page_Load and read by menu_show, so it must be set before
    /// menu_show runs.
    /// </summary>
    protected string username = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        int reg_error = 0;

        // Appending "CS" turns both null and empty strings into exactly "CS", so this one test
        // catches a missing or empty parameter; for example a null phone_sn gives null + "CS" =
        // "CS".
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            // Response.End stops the page here, and reg_error also keeps the later blocks from
            // running, so only one error token is written.
            reg_error = 1;
            Response.Write("info_error");
            Response.End();
        }

        if (reg_error == 0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn pagesn_oa = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return value of exactly 1 counts as a valid serial; 0, a negative number or
            // any other value writes check_error.
            int pagesn_flag = pagesn_oa.check_pagesn(username, phone_sn, page_sn);
            if (pagesn_flag != 1)
            {
                Response.Write("check_error");
                reg_error = 1;
                Response.End();
            }
        }

        if (reg_error == 0)
        {
            AppCellPopedomNamespace.AppCellPopedom app_opedom = new AppCellPopedomNamespace.AppCellPopedom();
            // Any positive result rejects the request; zero or a negative value lets it continue.
            int havepopedom = app_opedom.GetCell("100177", username);
            if (havepopedom > 0)
            {
                Response.Write("getcell_error");
                reg_error = 1;
                Response.End();
            }
        }
        if (reg_error == 0)
        {
            // The timestamps are written before the menu is built, so they are updated even when
            // the module list comes back empty.
            online_time(username);
            string menu_show_arr = "";
            menu_show_arr = menu_show();
            // menu_show returns comma-joined objects with no outer brackets, so they are wrapped
            // here; an empty string gives "[]".
            Response.Write("[" + menu_show_arr + "]");
        }
    }
    /// <summary>
    /// Substring throws ArgumentOutOfRangeException when length is negative or longer than param,
    /// and a null param throws; callers here only pass 1 or Length - 1 on a non-empty string.
    /// </summary>
    public string Left(string param, int length)
    {
            //left函数，用于从字符串左侧起获取指定长度的字符

            string result = param.Substring(0, length);//截取字符
            return result;
    }
    public string Right(string param, int length)
    {
            //right函数，用于从字符串右侧起获取指定长度的字符

            //start从0开始，如果取右侧5个，则为length-5，如果取右侧7个，则为length-7
            string result = param.Substring(param.Length - length, length);//截取字符
            return result;
        }
    /// <summary>
    /// Doubles each single quote so the value stays inside the quoted SQL literal it is placed in,
    /// e.g. a'b becomes a''b; null is returned as null, which string concatenation then treats as
    /// empty.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    private string menu_show()
    {
        string menuData = "";
        string menu_Using = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        AppCellPopedomNamespace.AppCellPopedom app_opedom = new AppCellPopedomNamespace.AppCellPopedom();
        // Reads the user's saved module list, stored under info code T100182 as a comma-separated
        // list of module keys.
        string sql_check = "SELECT T_value FROM all_personal_value WHERE info_code='T100182' and username='" + SqlEscape(username) + "'";
        System.Data.DataSet ds_check = conn.GetDataSet(sql_check, "menu_checkTable");
        System.Data.DataTable dt_check = ds_check.Tables["menu_checkTable"];
        if (dt_check != null && dt_check.Rows.Count > 0)
        {
            menu_Using = dt_check.Rows[0]["T_value"].ToString();
        }
        else
        {
            // With no row yet, an empty row is created for the user; menu_Using stays empty, so
            // the default list below is used on this request.
            conn.ExecSQL("INSERT INTO all_personal_value(info_code,username,T_value) VALUES ('T100182','" + SqlEscape(username) + "','')");
        }

        // An empty or null stored value, whether just inserted or saved empty, falls back to the
        // full default list.
        if (menu_Using + "CS" == "CS")
        {
            //未设置时，将已有权限的模块全部开启
            menu_Using = "notice,kaoqin,workflow_management,work_liaison,day_work_report,work_report,personal_memo,contact_list,meeting,work_feedback,business_trace_mangement,overtrue_improving,car_management,booksource_management,web_file,article_management,bbs,web_file_share";
            int copopedomStatus = app_opedom.GetCell("100181", username);
            int superPopedomStatus = app_opedom.GetCell("100187", username);
            int cwPopedomStatus = app_opedom.GetCell("100183", username);
            int adminPopedomStatus = app_opedom.GetCell("100000", username);
            // The crm modules are added when any one of the four codes returns 0, not only when
            // all of them do.
            if (copopedomStatus == 0 || superPopedomStatus == 0 || cwPopedomStatus == 0 || adminPopedomStatus == 0)
            {
                menu_Using += ",crm_client,crm_order,crm_bi";
            }
        }
        // Wrapping in commas lets every IndexOf below match a whole key: ",work_report," is not
        // found inside ",day_work_report,", and the first and last keys also get a comma on both
        // sides.
        menu_Using = "," + menu_Using + ",";
        if (menu_Using.IndexOf(",crm_client,") > -1)
        {
            menuData += "{\"y_interid\":\"19.101722\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",crm_order,") > -1)
        {
            menuData += "{\"y_interid\":\"crm_order\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",crm_bi,") > -1)
        {
            menuData += "{\"y_interid\":\"crm_bi\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",notice,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100286\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",kaoqin,") > -1)
        {
            // This key adds two objects, the second with y_using set to 1.
            menuData += "{\"y_interid\":\"01.100298\",\"y_using\":\"0\"},{\"y_interid\":\"00.101895\",\"y_using\":\"1\"},";
        }
        if (menu_Using.IndexOf(",workflow_management,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100649\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",work_liaison,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100289\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",day_work_report,") > -1)
        {
            menuData += "{\"y_interid\":\"01.101627\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",work_report,") > -1)
        {
            menuData += "{\"y_interid\":\"work_report\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",personal_memo,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100291\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",contact_list,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100290\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",meeting,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100287\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",work_feedback,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100285\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",business_trace_mangement,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100678\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",overtrue_improving,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100284\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",car_management,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100297\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",booksource_management,") > -1)
        {
            menuData += "{\"y_interid\":\"booksource_management\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",web_file,") > -1)
        {
            menuData += "{\"y_interid\":\"web_file\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",article_management,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100288\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",bbs,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100280\",\"y_using\":\"0\"},";
        }
        if (menu_Using.IndexOf(",web_file_share,") > -1)
        {
            menuData += "{\"y_interid\":\"01.100312\",\"y_using\":\"0\"},";
        }
        // Every appended object starts with { and ends with a comma, so for non-empty menuData
        // only the trailing-comma step below removes a character; e.g. "{a},{b}," becomes
        // "{a},{b}".
        if (menuData + "CS" != "CS")
        {
            if (Left(menuData, 1) == ",")
            {
                //截取字符
                menuData = Right(menuData, menuData.Length - 1);
            }
        }
        // The empty check matters because Right on an empty string with length 1 would throw.
        if (menuData + "CS" != "CS")
        {
            if (Right(menuData, 1) == ",")
            {
                //截取字符
                menuData = Left(menuData, menuData.Length - 1);
            }
        }
        return menuData;
    }

    //用户权限和经理权限集合
    private string popedom_show(string username)
    {
        // Collects the popedom_user rows for y_interid 00.101895 that match the username or either
        // of the user's two position ids, in the same comma-joined object format menu_show uses,
        // with y_using taken from the popedom column.
        string popedomData = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        int position_inner_id = 0;
        int assist_position_inner_id = 0;
        string sql = "select position_inner_id,assist_position_inner_id from userinf where username='" + SqlEscape(username) + "'";
        System.Data.DataSet ds = conn.GetDataSet(sql, "popedomTable");
        System.Data.DataTable dt = ds.Tables["popedomTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // Convert.ToInt32 throws FormatException when the column is empty or not numeric; with
            // no userinf row both ids stay 0, and the query below then matches position id 0.
            position_inner_id = Convert.ToInt32(dt.Rows[0]["position_inner_id"].ToString());
            assist_position_inner_id = Convert.ToInt32(dt.Rows[0]["assist_position_inner_id"].ToString());
        }
        string userpopedomsql = "select popedom,y_interid from popedom_user where (username='" + SqlEscape(username) + "' or position_inner_id='" + position_inner_id + "' or position_inner_id='" + assist_position_inner_id + "') and (y_interid='00.101895')";
        System.Data.DataSet userpopedomds = conn.GetDataSet(userpopedomsql, "userpopedomTable");
        System.Data.DataTable userpopedomdt = userpopedomds.Tables["userpopedomTable"];
        if (userpopedomdt != null && userpopedomdt.Rows.Count > 0)
        {
            string popedom = "0";
            string y_interid = "";
            // Each matching row adds its own object, so the same y_interid can appear more than
            // once.
            for (int i = 0; i < userpopedomdt.Rows.Count; i++)
            {
                y_interid = userpopedomdt.Rows[i]["y_interid"].ToString();
                popedom = userpopedomdt.Rows[i]["popedom"].ToString();
                popedomData = popedomData + "{\"y_interid\":\"" + y_interid + "\",\"y_using\":\"" + popedom + "\"},";
            }
            if (popedomData + "CS" != "CS")
            {
                if (Left(popedomData, 1) == ",")
                {
                    //截取字符
                    popedomData = Right(popedomData, popedomData.Length - 1);
                }
            }
            if (popedomData + "CS" != "CS")
            {
                if (Right(popedomData, 1) == ",")
                {
                    //截取字符
                    popedomData = Left(popedomData, popedomData.Length - 1);
                }
            }

        }
        return popedomData;
    }
    //更新用户客户端在线时间
    private void online_time(string username)
    {
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        // Both updates run as one batch through ExecSQL, setting app_online_time in userinf and
        // app_apply_time in userinf_app to the current local time in yyyy-MM-dd HH:mm:ss form; a
        // user with no row in a table leaves that table unchanged.
        string sql = "update userinf set app_online_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + SqlEscape(username) + "';update userinf_app set app_apply_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + SqlEscape(username) + "';";
        conn.ExecSQL(sql);
    }
}
