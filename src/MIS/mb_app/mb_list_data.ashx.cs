/*
 * Serves business-card data to the signed-in user as one HTTP handler. It checks the cookie user
 * first, then writes either a JSON object for a single card or an HTML list fragment of that
 * user's cards, 20 per page. ProcessRequest must set the hc and username fields before either
 * helper runs, because both read them. IsReusable returns false, so ASP.NET builds a new instance
 * for each request and these fields start fresh every time.
 */
using System;
using System.Data;
using System.Web;

public class mb_list_data : System.Web.IHttpHandler
{
    public void ProcessRequest(System.Web.HttpContext context)
    {
        hc = context;
        int txt_yz = 1;
        (new UserEfficacyNameSpace.UserEfficacy()).AppXxt_GetUserEfficacy();//校验cookie
        username = Common.GetCookie("oabusyusername");
        // Appending "CS" before comparing lets a null cookie count as empty, since null + "CS"
        // equals "CS". The check also rejects the literal texts "undefined" and "null".
        if ((username + "CS" == "CS") || (username + "CS" == "undefinedCS") || (username + "CS" == "nullCS"))
        {
            txt_yz = 0;
            hc.Response.Write("info_error");
            hc.Response.End();
        }
        if (username.Length > 40)
        {
            txt_yz = 0;
            hc.Response.Write("info_error");
            hc.Response.End();
        }

        if (txt_yz == 1)
        {
            // Looks up the user's row in userinf_view and stores its ID in user_id.
            get_user_info(username);
            // Only sort=detail selects the single-card JSON. Any other value, or a missing sort,
            // gets the list.
            if (hc.Request["sort"] + "CS" == "detailCS")
            {
                getDetailData();
            }
            else {
                getListData();
            }
        }
        else
        {
            hc.Response.Write("{\"state\":\"验证未通过，请尝试重新打开本页面或重新登录\"}");
        }
    }

    private void getDetailData()
    {
        // A missing id becomes "", which the next check turns into the parameter-missing message.
        string detail_sn = Common.FilterWord(hc.Request["id"] ?? "");
        if (detail_sn + "CS" == "CS")
        {
            hc.Response.Write("{\"state\":\"参数遗失\"}");
            return;
        }

        string r_json = "";
        string json_detail = "";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();

        // The inputor condition limits the match to the current user's cards, so another user's id
        // gives the not-found message. Single quotes are doubled inside each SQL literal.
        DataTable dt = db.GetDataSet("select * from business_card_inf where inputor='"+ username.Replace("'", "''") + "' and id='"+ detail_sn.Replace("'", "''") + "'", "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // Every pair starts with a comma. Column names are mapped to the client's keys, for
            // example cname to NAME, cposition to TITLE and cpostcode to PC.
            json_detail = json_detail + ",\"imgurl\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["imgurl"].ToString()) + "\"";
            json_detail = json_detail + ",\"save_module\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["save_module"].ToString()) + "\"";
            json_detail = json_detail + ",\"inputor\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["inputor"].ToString()) + "\"";
            json_detail = json_detail + ",\"input_time\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["input_time"].ToString()) + "\"";
            json_detail = json_detail + ",\"NAME\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["cname"].ToString()) + "\"";
            json_detail = json_detail + ",\"ADDR\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["caddr"].ToString()) + "\"";
            json_detail = json_detail + ",\"TEL\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["ctel"].ToString()) + "\"";
            json_detail = json_detail + ",\"MOBILE\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["cmobile"].ToString()) + "\"";
            json_detail = json_detail + ",\"COMPANY\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["ccompany"].ToString()) + "\"";
            json_detail = json_detail + ",\"FAX\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["cfax"].ToString()) + "\"";
            json_detail = json_detail + ",\"TITLE\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["cposition"].ToString()) + "\"";
            json_detail = json_detail + ",\"PC\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["cpostcode"].ToString()) + "\"";
            json_detail = json_detail + ",\"URL\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[0]["curl"].ToString()) + "\"";
            json_detail = json_detail + ",\"state\":\"get_ok\"";
        }
        else
        {
            json_detail = json_detail + ",\"state\":\"该名片信息不存在或已被删除\"";
        }
        // Removes the leading comma of the first pair: ",\"state\":\"get_ok\"" becomes
        // "\"state\":\"get_ok\"". The last pair always ends in a quote, so nothing else is
        // trimmed.
        json_detail = json_detail.Trim(new Char[] { ',' });
        r_json = "{" + json_detail + "}";
        hc.Response.Write(r_json);
    }

    private void getListData()
    {
        string ajax_page = hc.Request["ajax_page"];
        // An empty or missing page number means page 1.
        if (ajax_page + "CS" == "CS") ajax_page = "1";
        int _pageno = 0;
        int PageSize = 20;
        int pagenum = int.Parse(ajax_page);
        // For page 3: offset (3-1)*20 = 40, and the SQL takes the top 3*20 = 60 rows.
        // GetDataSetPage is then called with offset 40 and page size 20.
        _pageno = ((pagenum - 1) * PageSize);
        int _pagesize_all = pagenum * PageSize;
        string q_title = hc.Request["title"];
        if (q_title + "CS" != "CS") q_title = HttpUtility.UrlDecode(q_title);
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();

        DataTable dt = db.GetDataSetPage("select top " + _pagesize_all + " id,cname,ccompany,input_time from business_card_inf where inputor='" + username.Replace("'", "''") + "' order by id desc", _pageno, PageSize, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            // One of the two colours is picked once per request, so every row in a response shares
            // the same circle colour.
            string[] AryCircle = new String[] { "#4683CA", "#1AAD19" };
            Random rd = new Random();
            int site_color = rd.Next(2);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                String card_id = dt.Rows[i]["id"].ToString();
                String dt_time = dt.Rows[i]["input_time"].ToString();
                if (dt_time + "CS" != "CS")
                {
                    dt_time = DateStringFromNow(Convert.ToDateTime(dt_time));
                }
                String tmp_company = dt.Rows[i]["ccompany"].ToString();
                // The display text is the name plus the company, trimmed of spaces, so a card with
                // no company shows just the name.
                String card_nc = (dt.Rows[i]["cname"].ToString() + " " + tmp_company).Trim(' ');
                String site_color_bc = AryCircle[site_color];
                // Builds the avatar text. A Chinese first character stays alone. A non-Chinese one
                // is uppercased, and if the second character is also non-Chinese both are shown.
                // "john Acme" gives "Jo", while "张三" gives "张".
                String card_nc2 = Common.Left(card_nc, 1);
                if (Common.CheckChinese(card_nc2) == false)
                {
                    card_nc2 = card_nc2.ToUpper();
                    if (card_nc.Length >= 2)
                    {
                        String tmp_2 = Common.Left(card_nc, 2);
                        if (Common.CheckChinese(tmp_2.Substring(1)) == false)
                        {
                            card_nc2 = tmp_2.Substring(0, 1).ToUpper() + tmp_2.Substring(1);
                        }
                    }
                }
                // The id is JavaScript-escaped for the quoted argument, then attribute-encoded
                // because it sits inside the onclick attribute.
                page_content += "<a href=\"#page_lv2\" class=\"weui-cell weui-cell_access\" style=\"min-height:2.8em;\" onclick=\"open_business_card_content('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(card_id)) + "')\">";
                page_content += "<div class=\"weui-cell__hd\"><div class=\"circle2_4-out\" style=\"margin-right:0.8em;border-color:" + site_color_bc + ";\"><div class=\"circle2_4-content\" style=\"color:" + site_color_bc + "\">" + HttpUtility.HtmlEncode(card_nc2) + "</div></div></div>";
                page_content += "<div class=\"weui-cell__bd\"><p style=\"line-height:1.2\">" + HttpUtility.HtmlEncode(card_nc) + "</p><ul style=\"color:#999999;line-height:1.2;margin-top:0.2em;font-size:0.9em;\"><li class=\"weui-media-box__info__meta\"></li><li class=\"weui-media-box__info__meta\">" + HttpUtility.HtmlEncode(dt_time) + "</li></ul></div>";
                page_content += "</a>";
            }
        }
        // If no rows are found, page_content is still "" and an empty body is written.
        hc.Response.Write(page_content);
    }


    #region SetInfo
    /// <summary>
    /// Returns 0 and writes a script that alerts and redirects to the re-login page when
    /// wx_GetUserEfficacy returns anything but 0. Otherwise it returns 1. Either way it sets
    /// username from the cookie.
    /// </summary>
    private int checkCookie()
    {
        int r_val = 1;
        int yz = (new UserEfficacyNameSpace.UserEfficacy()).wx_GetUserEfficacy();//校验cookie            
        username = Common.GetCookie("oabusyusername");
        string rloin_page = (new DDCommon()).getReLoginIndex();
        if (yz != 0)
        {
            r_val = 0;
            hc.Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + rloin_page + "'</script>");
        }
        return r_val;
    }

    protected string user_id = "";
    private void get_user_info(string username)
    {
        string sql_member = "select ID,name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + username.Replace("'", "''") + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataSet ds = db.GetDataSet(sql_member, "menuTable");
        DataTable table2 = ds.Tables["menuTable"];
        if (table2 != null && table2.Rows.Count > 0)
        {
            user_id = table2.Rows[0]["ID"].ToString();
        }
    }
    #endregion

    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
    // 根据与当前时间的时间差返回描述性的字符串
    private string DateStringFromNow(DateTime dt)
    {
        // Thresholds are checked from the largest unit down, and each count is floored. 2.5 days
        // gives "2天前", and 5 days gives the calendar date. Exactly one hour is not more than 1, so
        // it gives "60分钟前".
        TimeSpan span = DateTime.Now - dt;
        if (span.TotalDays > 4)
        {
            return dt.Year + "年" + dt.Month + "月" + dt.Day + "日";
        }
        else if (span.TotalDays > 1)
        {
            return string.Format("{0}天前", (int)System.Math.Floor(span.TotalDays));
        }
        else if (span.TotalHours > 1)
        {
            return string.Format("{0}小时前", (int)System.Math.Floor(span.TotalHours));
        }
        else if (span.TotalMinutes > 1)
        {
            return string.Format("{0}分钟前", (int)System.Math.Floor(span.TotalMinutes));
        }
        else if (span.TotalSeconds >= 1)
        {
            return string.Format("{0}秒前", (int)System.Math.Floor(span.TotalSeconds));
        }
        else
        {
            // Spans under one second, including a timestamp in the future (a negative span), all
            // show as one second ago.
            return "1秒前";
        }
    }
    #region                    //变量定义   
    /// <summary>
    /// Set at the start of ProcessRequest and used by every helper to read the request and write
    /// the response.
    /// </summary>
    protected HttpContext hc;
    protected string username = "";
    protected string title = "";
    protected string business_card_type = "";
    protected string sendusername = "";
    protected string all_popedom = "";
    protected string page_sn = "";
    /// <summary>
    /// Accumulates the list HTML across loop iterations and is written once at the end of
    /// getListData.
    /// </summary>
    protected string page_content = "";
    protected string min_id = "";
    protected string state = "";
    #endregion
}
