/*
 * Builds a mobile list of client follow-up plans for a user signed in through WeChat or the app.
 * Page_Load checks the login cookies and two permission codes, and on postback reads the chosen
 * time range and row cap into fields. It then calls searchOrders, which combines those fields with
 * request filters into one SQL query and renders each returned row as HTML into content_list. Rows
 * with status 1 or 4 only show an alert when tapped, and the others call finish_order with the
 * plan's rId.
 */
using System;
using System.Data;
using System.Web;
using System.Security.Policy;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_mb_app_crm_client_trace_plan_notice : System.Web.UI.Page
{
    /// <summary>
    /// Permission level for code 19.101731. Together with popedom101724, it decides whether the
    /// page is shown at all.
    /// </summary>
    protected int popedom101731;
    /// <summary>
    /// Permission level for code 19.101724. A value below 1 limits the query to unprotected clients
    /// or to records tied to the current user.
    /// </summary>
    protected int popedom101724;
    /// <summary>
    /// Read from the cookie when the page object is created, and used only in the row-visibility
    /// filter in searchOrders.
    /// </summary>
    protected string user_username = Common.GetCookie("oabusyusername");
    protected string top_count_type = "1";
    protected string history_time_type = "1";
    /// <summary>
    /// Passed straight into SELECT TOP. It stays 100 unless top_count_type is "5" (500) or "10"
    /// (1000).
    /// </summary>
    protected string top_number = "100";
    /// <summary>
    /// Lower bound for rDate. It defaults to one year before today, and history_time_type can widen
    /// it on postback.
    /// </summary>
    protected string history_time_start = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");


    /// <summary>
    /// The `x + "CS" != "CS"` tests here and below are true only when x is non-empty. A null value
    /// concatenates as empty, so it counts as missing too.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //判断是否登录微信并绑定账号
        if ((Common.GetCookie("oabusywxopenid") + "CS" != "CS"))
        {
            UserEfficacyNameSpace.UserEfficacy userefficacy111 = new UserEfficacyNameSpace.UserEfficacy();
            int wx_repair_eff = userefficacy111.wx_GetUserEfficacy();

            // A result above 0 means the bound-account check failed. The client gets an error code
            // instead of HTML, and Response.End stops the request.
            if (wx_repair_eff > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }

        }
        //判断是否登录APP并绑定账号
        else if ((Common.GetCookie("oabusyappverifycode") + "CS" != "CS"))
        {
            UserEfficacyNameSpace.UserEfficacy userefficacy111 = new UserEfficacyNameSpace.UserEfficacy();
            int app_repair_eff = userefficacy111.AppXxt_GetUserEfficacy();

            if (app_repair_eff > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {
            // Neither login cookie is present, so only the plain error code is written.
            Response.Write("info_error");
            Response.End();
        }

        UserPopedomNameSpace.UserPopedom userpopedom1 = new UserPopedomNameSpace.UserPopedom();
        popedom101731 = userpopedom1.Get_userpopedom("19.101731");
        popedom101724 = userpopedom1.Get_userpopedom("19.101724");

        HtmEndNameSpace.HtmEnd htmEnd = new HtmEndNameSpace.HtmEnd();
        // The page is refused only when the user holds neither permission. Holding either one is
        // enough to continue.
        if (popedom101731 < 1 && popedom101724 < 1)
        {
            htmEnd.GetHtmEnd("你未被授权访问本页面，如有需要请联系你的主管领导解决！19.101731");
        }
        if (!(IsPostBack))
        {
            // On the first load the status filter starts at 0, the open plans.
            this.rDone.Value = "0";//未结案
        }
        else
        {
            // A missing value becomes "". That matches none of the cases below, so the defaults of
            // one year and 100 rows stay in effect.
            top_count_type = Request["top_count_type"] ?? "";
            history_time_type = Request["history_time_type"] ?? "";
            if (history_time_type + "CS" == "2CS")
            {
                history_time_start = DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd");
            }
            if (history_time_type + "CS" == "5CS")
            {
                history_time_start = DateTime.Now.AddYears(-5).ToString("yyyy-MM-dd");
            }
            if (history_time_type + "CS" == "10CS")
            {
                // Value "10" switches from a relative range to a fixed start date.
                history_time_start = "2000-1-1";
            }
            if (top_count_type + "CS" == "5CS")
            {
                top_number = "500";
            }
            if (top_count_type + "CS" == "10CS")
            {
                top_number = "1000";
            }
        }

        searchOrders();
    }

    //刷新列表
    private void searchOrders()
    {
        FilterWordNameSpace.FilterWord filterword = new FilterWordNameSpace.FilterWord();
        //获取跳转页面传过来的值
        string in_client_flow_id = filterword.GetFilterWord(Request["client_flow_id"] ?? "");
        // client_flow_id and cid come from the query string or form of the page that linked here.
        // Both pass through the word filter before use.
        string in_cid = filterword.GetFilterWord(Request["cid"] ?? "");

        //获取传过来的值
        string client_name = filterword.GetFilterWord(Request.Form["client_name"] ?? "");
        string rUser = filterword.GetFilterWord(Request.Form["rUser"] ?? "");
        // The status value is not passed through the word filter. It is only quote-escaped when
        // the condition is built.
        string rDone = Request.Form["rDone"] ?? "";//未结案，已结案，作废

        //第一次是没有传过来的值
        if (!(IsPostBack)) {          
            // On the first load the form has not been posted, so the status is forced to 0 to
            // match the hidden field set in Page_Load.
            rDone = "0";
        }
        // The RIGHT OUTER JOIN keeps plans that have no matching CRM_client row. Their client
        // columns come back null, and the row still shows.
        string sql = "SELECT top " + top_number + " CRM_client.c_own_id,CRM_client.client_protect_status, CRM_client.cUsername, CRM_recordsPlan.rId,CRM_recordsPlan.client_flow_id, CRM_recordsPlan.client_name, CRM_recordsPlan.contact_flow_id_list, CRM_recordsPlan.contact_name_list, CRM_recordsPlan.rUsername, CRM_recordsPlan.rUser, CRM_recordsPlan.rDate, CRM_recordsPlan.rKind, CRM_recordsPlan.rType, CRM_recordsPlan.rContent, CRM_recordsPlan.rDay, CRM_recordsPlan.rDone, CRM_recordsPlan.input_time, CRM_recordsPlan.inputor, CRM_recordsPlan.inputor_name FROM CRM_client RIGHT OUTER JOIN CRM_recordsPlan ON CRM_client.c_flow_id = CRM_recordsPlan.client_flow_id";
        // Every condition starts with " and ". The date condition is always present, so strWhere
        // is never empty.
        string strWhere = " and CRM_recordsPlan.rDate>'" + history_time_start +"'";
        

        if ((in_cid + "CS" != "CS"))
            strWhere = strWhere + " and (CRM_recordsPlan.cid ='" + SqlText(in_cid) + "')";

        // A single search term matches either the plan's client_flow_id or the client's c_own_id.
        if (in_client_flow_id + "CS" != "CS")
            strWhere = strWhere + " and (CRM_recordsPlan.client_flow_id like '%" + SqlText(in_client_flow_id) + "%' or CRM_client.c_own_id like '%" + SqlText(in_client_flow_id) + "%')";

        if ((client_name + "CS" != "CS"))
            strWhere = strWhere + " and (CRM_recordsPlan.client_name like '%" + SqlText(client_name) + "%')";

        if ((rUser + "CS" != "CS"))
            strWhere = strWhere + " and (CRM_recordsPlan.rUser like '%" + SqlText(rUser) + "%')";

        if ((rDone + "CS" != "CS"))
            strWhere = strWhere + " and (rDone = '" + rDone.Replace("'", "''") + "')";

        
        if (popedom101724 < 1) { //没有查看全部记录的权限
            string safe_username = (user_username ?? "").Replace("'", "''");
            // Without full-view rights, a row is visible if the client is unprotected (status
            // '0'), or if the user is the client owner, the plan's rUsername or the plan's
            // inputor.
            strWhere = strWhere + " and (CRM_client.client_protect_status='0' or CRM_client.cUsername='" + safe_username + "' or CRM_recordsPlan.rUsername='" + safe_username + "' or CRM_recordsPlan.inputor='" + safe_username + "')";
        }

        // Right(strWhere, Length - 4) drops the first four characters, " and". For example, " and
        // x>1 and y=2" becomes " where  x>1 and y=2".
        if ((strWhere + "CS" != "CS"))
            strWhere = " where " + Right(strWhere, strWhere.Length - 4);
        // Ascending date order puts the earliest plans first, including overdue ones.
        sql = sql + strWhere + " order by CRM_recordsPlan.rDate asc";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        System.Data.DataSet objDataSet = conn.GetDataSet(sql, "menuTable");

        string content_list_html = "";
        // The row index i becomes both the element id itm{i} and the choose_tr argument, so the
        // ids follow the query order.
        for (int i = 0; i < objDataSet.Tables[0].Rows.Count; i++)
        {

            string rDate_tmp = objDataSet.Tables[0].Rows[i]["rDate"].ToString();
            DateTime convert_temp = DateTime.Parse(rDate_tmp);
            // Rows whose date falls in year 1900 show no date text, only the remaining-days part.
            string rDate_format = convert_temp.Year == 1900 ? "" : "计划日期" + DateTime.Parse(rDate_tmp).ToString("yyyy年MM月dd日") + "&nbsp;";

            // GetLeftDay returns whole days as a string, and Convert.ToInt32 below reads it back
            // to check the sign.
            string rDay_tmp = GetLeftDay(objDataSet.Tables[0].Rows[i]["rDate"].ToString());
            string left_date_ms = "剩余" + rDay_tmp + "天";
            if (Convert.ToInt32(rDay_tmp) < 0)
            {
                // Trimming the '-' shows an overdue count as a positive number. For example, "-3"
                // is shown as 3 days over plan.
                left_date_ms = "超出计划<span style=\"color:red\">" + rDay_tmp.Trim(new char[] { '-' }) + "</span>天";
            }
            // Statuses 1 and 4 override the day-count text, so closed or void plans never show as
            // overdue.
            if (objDataSet.Tables[0].Rows[i]["rDone"].ToString() + "CS" == "1CS")
            {
                left_date_ms = "<span style=\"color:green\">已结案</span>";
            }
            if (objDataSet.Tables[0].Rows[i]["rDone"].ToString() + "CS" == "4CS")
            {
                left_date_ms = "<span style=\"color:darkgrey\">已作废</span>";
            }
            //已结案的（作废的），不允许打开
            if (objDataSet.Tables[0].Rows[i]["rDone"].ToString() + "CS" == "1CS" || objDataSet.Tables[0].Rows[i]["rDone"].ToString() + "CS" == "4CS")
            {
                content_list_html = content_list_html + "<div id='itm" + i + "' style='width:100%;height:4em;border-bottom:1px solid #e5e5e5' onclick='javascript:choose_tr(" + i + ");alert(\"该计划已结案或作废。\")'>" +
                                                        "<div style='width:6%;float:left'>&nbsp;</div>" +
                                                        "<div style='position:relative;top:1em;'>" +
                                                            "<div style='float:left;width:16%;' >" +
                                                                "<div style='width: 2em;height: 2em;border-radius: 0.4em;overflow: hidden;'>" +
                                                                    "<img border='0' src='images/client6.jpg' style='width: 2em;height: 2.8em;margin-top: -0.4em;border-radius:0.3em;' align='absmiddle'>" +
                                                                "</div>" +
                                                            "</div>" +
                                                            "<div style='float:left;width:72%;' class='etc'>" +
                                                                "<font style='line-height: 120%'><font style='color:#333333;'>" + HttpUtility.HtmlEncode(objDataSet.Tables[0].Rows[i]["contact_name_list"].ToString()) +  "</font>&nbsp;<font style=\"color:#666666;font-size:0.9em\">" + HttpUtility.HtmlEncode(objDataSet.Tables[0].Rows[i]["client_name"].ToString()) + "<br/><font style=\"color: darkgrey;font-size: 0.76em\">" + rDate_format + "&nbsp;" + left_date_ms + "</font></font></font>" +
                                                            "</div>" +
                                                            "<div style='float:left;width:6%;margin-top:0.85em;' runat='server' >" +
                                                                "<img border='0' src='images/icon-go-act.png' style='width: 0.8em;height: 0.8em;' align='absmiddle'>" +
                                                            "</div>" +
                                                        "</div>" +
                                                    "</div>";
            }
            else
            {
                // rId is written unquoted into the JavaScript call, so it is expected to be
                // numeric.
                content_list_html = content_list_html + "<div id='itm" + i + "' style='width:100%;height:4em;border-bottom:1px solid #e5e5e5' onclick='javascript:choose_tr(" + i + ");finish_order(" + objDataSet.Tables[0].Rows[i]["rId"].ToString() + ");'>" +
                                                            "<div style='width:6%;float:left'>&nbsp;</div>" +
                                                            "<div style='position:relative;top:1em;'>" +
                                                                "<div style='float:left;width:16%;' >" +
                                                                    "<div style='width: 2em;height: 2em;border-radius: 0.4em;overflow: hidden;'>" +
                                                                        "<img border='0' src='images/client6.jpg' style='width: 2em;height: 2.8em;margin-top: -0.4em;border-radius:0.3em;' align='absmiddle'>" +
                                                                    "</div>" +
                                                                "</div>" +
                                                                "<div style='float:left;width:72%;' class='etc'>" +
                                                                    "<font style='line-height: 120%'><font style='color:#333333;'>" + HttpUtility.HtmlEncode(objDataSet.Tables[0].Rows[i]["contact_name_list"].ToString()) + "</font>&nbsp;<font style=\"color:#666666;font-size:0.9em\">" + HttpUtility.HtmlEncode(objDataSet.Tables[0].Rows[i]["client_name"].ToString()) + "<br/><font style=\"color: darkgrey;font-size: 0.76em\">" + rDate_format + "&nbsp;" + left_date_ms + "</font></font></font>" +
                                                                "</div>" +
                                                                "<div style='float:left;width:6%;margin-top:0.85em;' runat='server' >" +
                                                                    "<img border='0' src='images/icon-go-act.png' style='width: 0.8em;height: 0.8em;' align='absmiddle'>" +
                                                                "</div>" +
                                                            "</div>" +
                                                        "</div>";
            }
            
        }


        // The whole list replaces the container's content in one assignment. An empty result
        // leaves the container empty.
        content_list.InnerHtml = content_list_html;

    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal. Null becomes an
    /// empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    public static string Left(string param, int length)
    {

        // Substring throws if length is negative or longer than param.
        return param.Substring(0, length);
    }
    /// <summary>
    /// C#截取字符串右边字符方法
    /// </summary>
    /// <param name="param">待截取的字符串</param>
    /// <param name="length">截取长度</param>
    /// <returns></returns>
    public static string Right(string param, int length)
    {

        // Takes the last length characters of param. For example, Right("abcdef", 2) gives "ef".
        // It throws if length is out of range.
        return param.Substring(param.Length - length, length);
    }

    /// <summary>
    /// An empty or null input yields an em dash. Any other value is formatted by DateFormat.
    /// </summary>
    protected string GetDateFormatDay(string info_time)
    {
        if ((info_time + "CS" != "CS"))
        {
            DateFormatNameSpace.DateFormat dateformatclass = new DateFormatNameSpace.DateFormat();
            info_time = dateformatclass.GetDateFormat(info_time);
        }
        else
        {
            info_time = "—";
        }
        return info_time;
    }

    /// <summary>
    /// An empty input yields "0". Otherwise TimeSpan.Days truncates toward zero. For example, a
    /// plan dated tomorrow at 00:00 checked today at 15:00 is 9 hours away, giving 0. A plan dated
    /// yesterday at 00:00 gives -1.625 days, which becomes -1.
    /// </summary>
    protected string GetLeftDay(string info_time)
    {
        string dayinfo = "";
        int iday = 0;
        if ((info_time + "CS" != "CS"))
        {
            DateTime now = DateTime.Now;
            // Convert.ToDateTime throws on text that does not parse as a date.
            DateTime outValue = Convert.ToDateTime(info_time);
            iday = Convert.ToInt32((outValue - now).Days);

        }
        dayinfo = iday.ToString();
        return dayinfo;
    }

    /// <summary>
    /// Passes the stored text to HtmlToNtext.GetHtml and returns its result unchanged.
    /// </summary>
    protected string GetHtml(string info_ntext)
    {
        string htmlstr = "";

        HtmlToNtextNameSpace.HtmlToNtext htmltontext = new HtmlToNtextNameSpace.HtmlToNtext();
        htmlstr = htmltontext.GetHtml(info_ntext);

        return htmlstr;
    }
}
