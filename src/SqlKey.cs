/*
 * Screens request values against case-insensitive keyword patterns, records intrusions, keeps an
 * IP block list and an access allow list, and logs unhandled server errors. The CheckRequest*
 * methods walk the query string, form, cookies or selected server variables and return the last
 * value that one of the static CheckKeyWord* methods matched, or an empty string when none
 * matched. saveSQLlog stores such a hit in mis_invade_record and may add the client IP to
 * mis_black_list and end the response with a block page. check_white_ip_sql admits a request by
 * private range, configured prefixes, a time-based hash token or mis_white_list rows, and
 * otherwise redirects. saveErrorInfo classifies an error, writes it to the abnormal log, and
 * passes suspicious cases to add_mis_invade_record and add_mis_black_list. Only the three
 * CheckRequest* methods for query, form and cookies read the request field; the other methods use
 * HttpContext.Current.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web.Security;

using System.Net.Sockets;

using DbConnNameSpace;

/// <总结>
///SqlKey 的摘要说明
///SQL注入攻击检测
/// </总结>
public class SqlKey
{
    /// <总结>
    /// 过滤特殊字符
    /// </总结>
    const string StrKeyWordQuery = "'|\\b(alert|confirm|prompt)\\b|<[^>]*?>|^\\+/v(8|9)|" +
        "\\bonmouse(over|move)=\\b|\\b(and|or)\\b.+?(>|<|=|\\bin\\b|\\blike\\b)|/\\*.+?\\*/|<\\s*script\\b|" +
        "\\bEXEC\\b|UNION.+?SELECT|UPDATE.+?SET|INSERT\\s+INTO.+?VALUES|(SELECT|DELETE).+?FROM|" +
        "(CREATE|ALTER|DROP|TRUNCATE)\\s+(TABLE|DATABASE)";

    /// <总结>
    /// 表单提交屏蔽
    /// </总结>
    const string StrKeyWordForm = "^\\+/v(8|9)|\\b(and|or)\\b.{1,6}?(=|>|<|\\bin\\b|\\blike\\b)|/\\*.+?\\*/|<\\s*script\\b|" +
        "\\bEXEC\\b|UNION.+?SELECT|UPDATE.+?SET|INSERT\\s+INTO.+?VALUES|(SELECT|DELETE).+?FROM|" +
        "(CREATE|ALTER|DROP|TRUNCATE)\\s+(TABLE|DATABASE)";

    /// <总结>
    /// COOKIE检测屏蔽
    /// </总结>
    const string StrKeyWordCookies = "\\b(and|or)\\b.{1,6}?(=|>|<|\\bin\\b|\\blike\\b)|/\\*.+?\\*/|<\\s*script\\b|" +
        "\\bEXEC\\b|UNION.+?SELECT|UPDATE.+?SET|INSERT\\s+INTO.+?VALUES|(SELECT|DELETE).+?FROM|" +
        "(CREATE|ALTER|DROP|TRUNCATE)\\s+(TABLE|DATABASE)";

    /// <总结>
    /// 检测服务器参数
    /// </总结>
    const string StrKeyWordServerVariables = "'|\\b(and|or)\\b.+?(>|<|=|\\bin\\b|\\blike\\b)|/\\*.+?\\*/|<\\s*script\\b|" +
        "\\bEXEC\\b|UNION.+?SELECT|UPDATE.+?SET|INSERT\\s+INTO.+?VALUES|\\b(SELECT|DELETE)\\b.+?FROM|" +
        "(CREATE|ALTER|DROP|TRUNCATE)\\s+(TABLE|DATABASE)";

    /// <summary>
    /// Set only by the one-argument constructor; CheckRequestQuery, CheckRequestForm and
    /// CheckRequestCookies dereference it, so on an instance built with the parameterless
    /// constructor they throw NullReferenceException.
    /// </summary>
    HttpRequest request;

    /// <总结>
    ///SqlKey 构造函数
    /// </总结>
    public SqlKey()
    {
    }

    /// <总结>
    ///SqlKey 的分解，系统获取类引用
    /// </总结>
    /// <参数名="_request"></参数>
    public SqlKey(HttpRequest _request)
    {
        request = _request;
    }

    /// <总结>
    ///获取 KeyWordQuery
    /// </总结>
    public static string KeyWordQuery
    {
        // The static CheckKeyWord* methods read the patterns through these properties, so callers
        // outside the class can reuse exactly the same expressions.
        get { return StrKeyWordQuery; }
    }

    /// <总结>
    ///获取 KeyWordForm
    /// </总结>
    public static string KeyWordForm
    {
        get { return StrKeyWordForm; }
    }

    /// <总结>
    ///获取 KeyWordCookies
    /// </总结>
    public static string KeyWordCookies
    {
        get { return StrKeyWordCookies; }
    }

    /// <总结>
    ///获取 KeyWordServerVariables
    /// </总结>
    public static string KeyWordServerVariables
    {
        get { return StrKeyWordServerVariables; }
    }

    /// <总结>
    ///检查查询字符串
    /// </总结>
    /// <返回值>匹配到的值</返回值>
    public string CheckRequestQuery()
    {
        // The loop does not stop at the first hit, so when two keys match, the value of the later
        // key in collection order is returned.
        string result = "";
        String strInfo = "";
        if (request.QueryString.Count != 0)
        {
            foreach (String key in request.QueryString)
            {
                // The ASP.NET view-state and event-validation fields are passed over, so their
                // encoded content is never tested.
                if (key != "__VIEWSTATE" && key != "__EVENTVALIDATION")
                {
                    if (CheckKeyWordQuery(request.QueryString[key].ToString()))
                    {
                        strInfo = request.QueryString[key].ToString();
                        result = strInfo;
                    }
                }
            }
        }
        return result;
    }

    /// <总结>
    ///检查表单
    /// </总结>
    /// <返回值>匹配到的值</返回值>
    public string CheckRequestForm()
    {
        string result = "";
        String strInfo = "";
        if (request.Form.Count > 0)
        {
            foreach (String key in request.Form)
            {
                if (key != "__VIEWSTATE" && key != "__EVENTVALIDATION")
                {
                    // The value is URL-decoded before matching, so "union%20select%20a%20from" is
                    // tested as "union select a from" and matches; the value stored as the result
                    // is the raw, undecoded form.
                    if (CheckKeyWordForm(HttpUtility.UrlDecode(request.Form[key].ToString())))
                    {
                        strInfo = request.Form[key].ToString();
                        result = strInfo;
                    }
                }
            }
        }
        return result;
    }

    /// <总结>
    ///检查Cookies
    /// </总结>
    /// <返回值>匹配到的值</返回值>
    public string CheckRequestCookies()
    {
        string result = "";
        String strInfo = "";
        if (request.Cookies.Count > 0)
        {
            foreach (String key in request.Cookies)
            {
                if (key != "__VIEWSTATE" && key != "__EVENTVALIDATION")
                {
                    // Cookie values are tested as they arrive, without decoding.
                    if (CheckKeyWordCookies(request.Cookies[key].Value))
                    {
                        strInfo = request.Cookies[key].Value;
                        result = strInfo;
                    }
                }
            }
        }
        return result;
    }

    /// <总结>
    ///检查服务器参数
    /// </总结>
    /// <返回值>匹配到的值</返回值>
    public string CheckRequestServerVariables()
    {
        string result = "";

        String strInfo = "";
        String tmp = "";

        // Reads HttpContext.Current rather than the request field, so this method also works on an
        // instance made with the parameterless constructor.
        string[] server_variables_name = System.Web.HttpContext.Current.Request.ServerVariables.AllKeys;

        //关键字集属性可以通过键和索引来访问。请求.ServerVariables没做封装，只能通过键迭代。
        for (int i = 0; i < server_variables_name.Length; i++)
        {
            if (server_variables_name[i] == "URL")
            {
                string[] strs = System.Web.HttpContext.Current.Request.ServerVariables.GetValues("URL");
                //考虑到多个值映射到同一个键的可能性，使用GetValues方法取得所有的值
                for (int s = 0; s < strs.Length; s++)
                {
                    // Matching runs on the HTML-encoded value, and the encoded form is also what
                    // gets returned.
                    tmp = System.Web.HttpContext.Current.Server.HtmlEncode(strs[s]);

                    if (CheckKeyWordServerVariables(tmp))
                    {
                        strInfo = tmp;
                        result = strInfo;
                        // This break leaves only the loop over this key's values; the outer loop
                        // goes on, so a match under a later key replaces this result.
                        break;
                    }
                }
            }
            if (server_variables_name[i] == "HTTP_HOST")
            {
                string[] strs = System.Web.HttpContext.Current.Request.ServerVariables.GetValues("HTTP_HOST");
                //考虑到多个值映射到同一个键的可能性，使用GetValues方法取得所有的值
                for (int s = 0; s < strs.Length; s++)
                {
                    tmp = System.Web.HttpContext.Current.Server.HtmlEncode(strs[s]);

                    if (CheckKeyWordServerVariables(tmp))
                    {
                        strInfo = tmp;
                        result = strInfo;
                        break;
                    }
                }
            }
            if (server_variables_name[i] == "SERVER_NAME")
            {
                string[] strs = System.Web.HttpContext.Current.Request.ServerVariables.GetValues("SERVER_NAME");
                //考虑到多个值映射到同一个键的可能性，使用GetValues方法取得所有的值
                for (int s = 0; s < strs.Length; s++)
                {
                    tmp = System.Web.HttpContext.Current.Server.HtmlEncode(strs[s]);

                    if (CheckKeyWordServerVariables(tmp))
                    {
                        strInfo = tmp;
                        result = strInfo;
                        break;
                    }
                }
            }
            if (server_variables_name[i] == "SCRIPT_NAME")
            {
                string[] strs = System.Web.HttpContext.Current.Request.ServerVariables.GetValues("SCRIPT_NAME");
                //考虑到多个值映射到同一个键的可能性，使用GetValues方法取得所有的值
                for (int s = 0; s < strs.Length; s++)
                {
                    tmp = System.Web.HttpContext.Current.Server.HtmlEncode(strs[s]);

                    if (CheckKeyWordServerVariables(tmp))
                    {
                        strInfo = tmp;
                        result = strInfo;
                        break;
                    }
                }
            }
            if (server_variables_name[i] == "HTTP_X_FORWARDED_FOR")
            {
                string[] strs = System.Web.HttpContext.Current.Request.ServerVariables.GetValues("HTTP_X_FORWARDED_FOR");
                //考虑到多个值映射到同一个键的可能性，使用GetValues方法取得所有的值
                for (int s = 0; s < strs.Length; s++)
                {
                    tmp = System.Web.HttpContext.Current.Server.HtmlEncode(strs[s]);

                    if (CheckKeyWordServerVariables(tmp))
                    {
                        strInfo = tmp;
                        result = strInfo;
                        break;
                    }
                }
            }
            if (server_variables_name[i] == "REMOTE_ADDR")
            {
                string[] strs = System.Web.HttpContext.Current.Request.ServerVariables.GetValues("REMOTE_ADDR");
                //考虑到多个值映射到同一个键的可能性，使用GetValues方法取得所有的值
                for (int s = 0; s < strs.Length; s++)
                {
                    tmp = System.Web.HttpContext.Current.Server.HtmlEncode(strs[s]);

                    if (CheckKeyWordServerVariables(tmp))
                    {
                        strInfo = tmp;
                        result = strInfo;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <总结>
    ///检查查询字符串
    /// </总结>
    /// <返回值>Boolean值</返回值>
    /// <参数名="_sWord">字符串</参数>
    public static bool CheckKeyWordQuery(string _sWord)
    {
        bool result = false;

        // The IndexOf tests below compare against lowercase literals, so the lowercase copy is
        // what makes them work regardless of the input's case.
        string tmp_sWord = _sWord.ToLower();

        // Markup exemption: text containing "<table", "<div" or "<p" (the last also hits "<pre" or
        // "<param") returns false without running the regex, unless it also holds one of the
        // listed words. For example "<p>hello</p>" returns false, while "<p>drop</p>" goes on to
        // the regex.
        if (tmp_sWord.IndexOf("<table") > -1 || tmp_sWord.IndexOf("<div") > -1 || tmp_sWord.IndexOf("<p") > -1)
        {
            if (tmp_sWord.IndexOf("script") < 0 && tmp_sWord.IndexOf("exec") < 0 && tmp_sWord.IndexOf("update") < 0 && tmp_sWord.IndexOf("insert") < 0 && tmp_sWord.IndexOf("delete") < 0 && tmp_sWord.IndexOf("creat") < 0 && tmp_sWord.IndexOf("alter") < 0 && tmp_sWord.IndexOf("drop") < 0)
            {
                return result;
            }
        }
        // A new Regex is built on every call; IgnoreCase is redundant for lowercased input but
        // harmless.
        Regex re = new Regex(KeyWordQuery, RegexOptions.IgnoreCase);
        result = re.IsMatch(tmp_sWord);

        return result;
    }

    /// <总结>
    ///检查表单
    /// </总结>
    /// <返回值>Boolean值</返回值>
    /// <参数名="_sWord">字符串</参数>
    public static bool CheckKeyWordForm(string _sWord)
    {
        bool result = false;

        string tmp_sWord = _sWord.ToLower();

        if (tmp_sWord.IndexOf("<table") > -1 || tmp_sWord.IndexOf("<div") > -1 || tmp_sWord.IndexOf("<p") > -1)
        {
            // Unlike the other three checks, the SQL words here need a trailing space.
            // "<p>dropdown</p>" therefore stays exempt here (no "drop "), whereas
            // CheckKeyWordQuery finds "drop" and runs the regex.
            if (tmp_sWord.IndexOf("script") < 0 && tmp_sWord.IndexOf("exec") < 0 && tmp_sWord.IndexOf("update ") < 0 && tmp_sWord.IndexOf("insert ") < 0 && tmp_sWord.IndexOf("delete ") < 0 && tmp_sWord.IndexOf("create ") < 0 && tmp_sWord.IndexOf("alter ") < 0 && tmp_sWord.IndexOf("drop ") < 0)
            {
                return result;
            }
        }
        Regex re = new Regex(KeyWordForm, RegexOptions.IgnoreCase);
        result = re.IsMatch(tmp_sWord);

        return result;
    }

    /// <总结>
    ///检查Cookies
    /// </总结>
    /// <返回值>Boolean值</返回值>
    /// <参数名="_sWord">字符串</参数>
    public static bool CheckKeyWordCookies(string _sWord)
    {
        bool result = false;

        string tmp_sWord = _sWord.ToLower();

        // Same exemption words as the query check, with no trailing spaces.
        if (tmp_sWord.IndexOf("<table") > -1 || tmp_sWord.IndexOf("<div") > -1 || tmp_sWord.IndexOf("<p") > -1)
        {
            if (tmp_sWord.IndexOf("script") < 0 && tmp_sWord.IndexOf("exec") < 0 && tmp_sWord.IndexOf("update") < 0 && tmp_sWord.IndexOf("insert") < 0 && tmp_sWord.IndexOf("delete") < 0 && tmp_sWord.IndexOf("creat") < 0 && tmp_sWord.IndexOf("alter") < 0 && tmp_sWord.IndexOf("drop") < 0)
            {
                return result;
            }
        }
        Regex re = new Regex(KeyWordCookies, RegexOptions.IgnoreCase);
        result = re.IsMatch(tmp_sWord);

        return result;
    }

    /// <总结>
    ///检查服务器参数
    /// </总结>
    /// <返回值>Boolean值</返回值>
    /// <参数名="_sWord">字符串</参数>
    public static bool CheckKeyWordServerVariables(string _sWord)
    {
        bool result = false;

        string tmp_sWord = _sWord.ToLower();

        // Same exemption test as the query check; server-variable values reach this already
        // HTML-encoded, so a literal "<table" rarely survives to it.
        if (tmp_sWord.IndexOf("<table") > -1 || tmp_sWord.IndexOf("<div") > -1 || tmp_sWord.IndexOf("<p") > -1)
        {
            if (tmp_sWord.IndexOf("script") < 0 && tmp_sWord.IndexOf("exec") < 0 && tmp_sWord.IndexOf("update") < 0 && tmp_sWord.IndexOf("insert") < 0 && tmp_sWord.IndexOf("delete") < 0 && tmp_sWord.IndexOf("creat") < 0 && tmp_sWord.IndexOf("alter") < 0 && tmp_sWord.IndexOf("drop") < 0)
            {
                return result;
            }
        }
        Regex re = new Regex(KeyWordServerVariables, RegexOptions.IgnoreCase);
        result = re.IsMatch(tmp_sWord);

        return result;
    }

    /// <总结>
    ///SQL字符串转义
    /// </总结>
    private static string SqlEscape(string value)
    {
        // Doubles single quotes so the value can sit inside a '...' SQL literal: "a'b" becomes
        // "a''b"; null becomes an empty string. The callers below always wrap the result in
        // quotes.
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <总结>
    ///存储数据
    /// </总结>
    public void saveSQLlog(string log_type, string log)
    {
        // log_type is stored as invade_type_id and log as invade_qstring; the insert uses named
        // parameters passed as name/value pairs.
        DbConn MyConn = new DbConn();
        // Common.GetIP supplies the address that is recorded and later inserted into
        // mis_black_list, while Common.GetIp below supplies the address used for exemptions and
        // the lookup; they are separate helpers.
        string login_ip_addr = Common.GetIP();
        string thisUrl = System.Web.HttpContext.Current.Request.ServerVariables["url"];
        string sSql = "insert into mis_invade_record (from_url,invade_ip,invade_type_id,invade_qstring) values (@from_url,@invade_ip,@invade_type_id,@invade_qstring);";
        string[,] para2 = {
				{"from_url",thisUrl},
				{"invade_ip",login_ip_addr},
				{"invade_type_id",log_type},
				{"invade_qstring",log}};
        MyConn.ExecSQL(sSql, para2);

        string loginip;
        string loginname;
        string black_list_ip;
        string black_list_time;
        string q_black_list;
        DataSet myR0;
        System.Data.DataTable dt0;

        loginip = Common.GetIp();
        loginname = Common.GetCookie("oabusyusername");
        black_list_ip = "";
        black_list_time = "15";
        // Row interid 100292 holds the comma-separated exempt IP list in info_content_0 and the
        // block-list retention in days in info_content_2_bak.
        q_black_list = "SELECT info_content_0,info_content_2,info_content_2_bak FROM all_around_information WHERE interid=100292";
        myR0 = MyConn.GetDataSet(q_black_list, "allaroundTable");
        dt0 = myR0.Tables["allaroundTable"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            black_list_ip = dt0.Rows[0]["info_content_0"].ToString();
            black_list_time = dt0.Rows[0]["info_content_2_bak"].ToString();
            // Appending "CS" makes a null read as empty, since null + "CS" is "CS"; an empty or
            // "0" retention falls back to 15 days.
            if (black_list_time + "CS" == "CS" || black_list_time + "CS" == "0CS")
            {
                black_list_time = "15";
            }
        }

        // Blocking goes ahead when the user is outside a built-in name list, or UserEfficacy
        // reports nonzero, and the IP is neither loopback, a second fixed address, nor on the
        // configured list. Wrapping the list in commas forces whole-entry matches: with list
        // "a.b.c.12" the search ",a.b.c.1," over ",a.b.c.12," finds nothing. An empty user name
        // searches for ",," and never hits the name list.
        if ((",admin,zhangsan,lisi,wangwu,".IndexOf("," + loginname + ",") < 0 || new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy() != 0) && loginip != "203.0.113.10" && loginip != "127.0.0.1" && ("," + black_list_ip + ",").IndexOf("," + loginip + ",") < 0)
        {
            // Removes entries whose banner_time is more days old than black_list_time; with 15, an
            // entry 16 days old is deleted.
            string d_list = "delete from mis_black_list where datediff(day,banner_time,getdate())>" + black_list_time;
            MyConn.ExecSQL(d_list);
            // Creates mis_black_list with the columns the insert below fills, only when no user
            // table of that name exists.
            string s_black_list_c = "if not exists (select * from dbo.sysobjects where id=object_id(N'[dbo].[mis_black_list]') and OBJECTPROPERTY(id, N'IsUserTable')=1) CREATE TABLE [dbo].[mis_black_list]([id] [int] IDENTITY(1,1) NOT NULL,[IP] [nvarchar](100),[invade_item] [nvarchar](100),[banner_name] [nvarchar](50),[banner_username] [nvarchar](50),[banner_type] [tinyint] DEFAULT ((0)),[banner_time] [datetime] DEFAULT (getdate()),CONSTRAINT [PK_mis_black_list] PRIMARY KEY CLUSTERED ([id] ASC)WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]) ON [PRIMARY];";
            MyConn.ExecSQL(s_black_list_c);

            string i_black_list;
            string[,] para1;

            // After inserting, every row except the lowest id for each IP is deleted, so an IP
            // keeps a single entry and its first banner_time; with rows 5 and 9 for one IP, row 9
            // goes.
            i_black_list = "insert into mis_black_list (IP,banner_name,banner_username) values (@IP,@banner_name,@banner_username);delete from mis_black_list where id not in (select min(id) from mis_black_list group by IP);";
            string[,] para0 = {
				{"IP",login_ip_addr},
				{"banner_name",Common.GetCookie("oabusyname") + "C"},
				{"banner_username",Common.GetCookie("oabusyusername")}};
            para1 = para0;
            MyConn.ExecSQL(i_black_list, para1);

            string q_black_list1;
            string q_black_list2;
            DataSet myR1;
            System.Data.DataTable dt1;

            // Looks up by the Common.GetIp address; a row found means the block page is written
            // and Response.End stops further processing of the request.
            q_black_list1 = "select id from mis_black_list where IP='" + SqlEscape(loginip) + "'";
            myR1 = MyConn.GetDataSet(q_black_list1, "blackTable");
            dt1 = myR1.Tables["blackTable"];
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                q_black_list2 = "<html><body bgcolor=\"#000000\"><p align=\"center\" style=\"font-size:10.5pt;color:#FFFFFF;font-weight:bold;\"><br><br><br><br><img src=\"/mis/images/network-error.png\" width=\"128\" height=\"128\" border=\"0\"><br><br>当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员NET。</p><script language=\"javascript\">alert('当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员.NET。');</script></body></html>";
                System.Web.HttpContext.Current.Response.Write(q_black_list2);
                System.Web.HttpContext.Current.Response.End();
            }
        }
        else
        {
            string q_black_list2 = "<html><body bgcolor=\"#000000\"><p align=\"center\" style=\"font-size:10.5pt;color:#FFFFFF;font-weight:bold;\"><br><br><br><br><img src=\"/mis/images/network-error.png\" width=\"128\" height=\"128\" border=\"0\"><br><br>当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员NET。</p><script language=\"javascript\">alert('当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员.NET。');</script></body></html>";
            System.Web.HttpContext.Current.Response.Write(q_black_list2);
            System.Web.HttpContext.Current.Response.End();
        }
    }

    /// <总结>
    ///存储数据
    /// </总结>
    public void saveSQLlog(string log_type, string log, int return_type)
    {
        // Performs the same logging and blocking steps as the two-argument overload, differing
        // only in how a listed IP is answered.
        DbConn MyConn = new DbConn();
        string login_ip_addr = Common.GetIP();
        string thisUrl = System.Web.HttpContext.Current.Request.ServerVariables["url"];
        string sSql = "insert into mis_invade_record (from_url,invade_ip,invade_type_id,invade_qstring) values (@from_url,@invade_ip,@invade_type_id,@invade_qstring);";
        string[,] para2 = {
				{"from_url",thisUrl},
				{"invade_ip",login_ip_addr},
				{"invade_type_id",log_type},
				{"invade_qstring",log}};
        MyConn.ExecSQL(sSql, para2);

        string loginip;
        string loginname;
        string black_list_ip;
        string black_list_time;
        string q_black_list;
        DataSet myR0;
        System.Data.DataTable dt0;

        loginip = Common.GetIp();
        loginname = Common.GetCookie("oabusyusername");
        black_list_ip = "";
        black_list_time = "15";
        q_black_list = "SELECT info_content_0,info_content_2,info_content_2_bak FROM all_around_information WHERE interid=100292";
        myR0 = MyConn.GetDataSet(q_black_list, "allaroundTable");
        dt0 = myR0.Tables["allaroundTable"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            black_list_ip = dt0.Rows[0]["info_content_0"].ToString();
            black_list_time = dt0.Rows[0]["info_content_2_bak"].ToString();
            if (black_list_time + "CS" == "CS" || black_list_time + "CS" == "0CS")
            {
                black_list_time = "15";
            }
        }

        if ((",admin,zhangsan,lisi,wangwu,".IndexOf("," + loginname + ",") < 0 || new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy() != 0) && loginip != "203.0.113.10" && loginip != "127.0.0.1" && ("," + black_list_ip + ",").IndexOf("," + loginip + ",") < 0)
        {
            string d_list = "delete from mis_black_list where datediff(day,banner_time,getdate())>" + black_list_time;
            MyConn.ExecSQL(d_list);
            string s_black_list_c = "if not exists (select * from dbo.sysobjects where id=object_id(N'[dbo].[mis_black_list]') and OBJECTPROPERTY(id, N'IsUserTable')=1) CREATE TABLE [dbo].[mis_black_list]([id] [int] IDENTITY(1,1) NOT NULL,[IP] [nvarchar](100),[invade_item] [nvarchar](100),[banner_name] [nvarchar](50),[banner_username] [nvarchar](50),[banner_type] [tinyint] DEFAULT ((0)),[banner_time] [datetime] DEFAULT (getdate()),CONSTRAINT [PK_mis_black_list] PRIMARY KEY CLUSTERED ([id] ASC)WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]) ON [PRIMARY];";
            MyConn.ExecSQL(s_black_list_c);

            string i_black_list;
            string[,] para1;

            i_black_list = "insert into mis_black_list (IP,banner_name,banner_username) values (@IP,@banner_name,@banner_username);delete from mis_black_list where id not in (select min(id) from mis_black_list group by IP);";
            string[,] para0 = {
				{"IP",login_ip_addr},
				{"banner_name",Common.GetCookie("oabusyname") + "C"},
				{"banner_username",Common.GetCookie("oabusyusername")}};
            para1 = para0;
            MyConn.ExecSQL(i_black_list, para1);

            string q_black_list1;
            string q_black_list2;
            DataSet myR1;
            System.Data.DataTable dt1;

            q_black_list1 = "select id from mis_black_list where IP='" + SqlEscape(loginip) + "'";
            myR1 = MyConn.GetDataSet(q_black_list1, "blackTable");
            dt1 = myR1.Tables["blackTable"];
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                // With return_type 0 the method returns without writing anything, leaving the
                // response to the caller; any other value writes the block page and ends it. When
                // the exemption test fails this overload simply returns.
                if (return_type == 0)
                {
                    return;
                }
                q_black_list2 = "<html><body bgcolor=\"#000000\"><p align=\"center\" style=\"font-size:10.5pt;color:#FFFFFF;font-weight:bold;\"><br><br><br><br><img src=\"/mis/images/network-error.png\" width=\"128\" height=\"128\" border=\"0\"><br><br>当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员NET。</p><script language=\"javascript\">alert('当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员.NET。');</script></body></html>";
                System.Web.HttpContext.Current.Response.Write(q_black_list2);
                System.Web.HttpContext.Current.Response.End();
            }
        }
    }
    /// <总结>
    ///判断IP白名单
    /// </总结>
    public void check_white_ip_sql()
    {
        // Outcome code: 1 means admitted, 3 means denied and 5 means sign in again; only 3 and 5
        // lead to a redirect at the end.
        string is_white_ip = "0";
        //chk_response错误页面处理会导致response对象为空，不能跳转URL
        string tmpUri = "";
        try
        {
            tmpUri = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.ToString();
        }
        catch (Exception ex)
        {

        }
        if (tmpUri != "")
        {
            // Requests whose absolute URL contains any of these fragments skip every check;
            // Contains is case-sensitive and matches anywhere, including inside the query string.
            if (tmpUri.Contains("/app_ywt_android/login_ywt.ashx") || tmpUri.Contains("/mis/mrp/dq_boe/app_login_boe.ashx") ||
                tmpUri.Contains("/app_callback/login.aspx") || tmpUri.Contains("/weixin_oa/login_check_user.aspx") ||
                tmpUri.Contains("/weixin_oa_qiye/") || tmpUri.Contains("/dingding_oa/") ||
                tmpUri.Contains("/mis/uploader/read.ashx") || tmpUri.Contains("/get_car_number.ashx") || tmpUri.Contains("/save_car_number.aspx") || tmpUri.Contains("/poll_service/"))
            {
                return;
            }
        }

        string careip = "";
        try
        {
            // When GetIp throws, careip stays empty and the checks continue with it.
            careip = Common.GetIp();
        }
        catch (Exception ex)
        {

        }

        if (careip + "CS" == "127.0.0.1CS")
        {
            is_white_ip = "1";//可以访问
            return;
        }

        // The first three octets form a /24 key, e.g. "w.x.y.z" gives "w.x.y"; any address that
        // does not split into exactly four parts keeps "0.0.0".
        string ip_range = "0.0.0";
        string[] check_ips = careip.Split('.');
        if (check_ips.Length == 4)
        {
            ip_range = check_ips[0] + "." + check_ips[1] + "." + check_ips[2];
        }

        DbConn MyConn = new DbConn();

        string black_list_ip;
        string black_list_time;
        black_list_ip = "";
        // Two-octet prefix used against the $-delimited lists; it indexes check_ips[1], so the
        // address must contain at least one dot.
        string sub_ip = check_ips[0] + "." + check_ips[1];
        // Each entry sits between "$" signs so a whole prefix must match: "$172.16$" is found for
        // 172.16.x.x, while 172.160 or 172.32 are not.
        black_list_ip = "$127.0$192.168$172.16$172.17$172.18$172.19$172.20$172.21$172.22$172.23$172.24$172.25$172.26$172.27$172.28$172.29$172.30$172.31$";
        // The "CSC" padding keeps the string at least three characters long before Left takes
        // three; any 10.x.x.x address is admitted here.
        if (Common.Left(careip + "CSC", 3) == "10." || black_list_ip.Contains("$" + sub_ip + "$"))
        {
            is_white_ip = "1";//可以访问
            return;
        }

        // With no configuration row the lists stay "$", which can never contain "$prefix$", so
        // nothing is admitted by this step.
        black_list_ip = "$";
        black_list_time = "$";

        // Row N100623 lists two-octet prefixes in info_msg0 and three-octet prefixes in info_msg5,
        // both $-delimited; a match admits the request.
        string q_black_list = "SELECT info_msg0,info_msg5 FROM all_personal_value WHERE info_code='N100623'";
        DataSet black_rec = MyConn.GetDataSet(q_black_list, "dtw");
        System.Data.DataTable black_recset = black_rec.Tables["dtw"];
        if (black_recset != null && black_recset.Rows.Count > 0)
        {
            black_list_ip = black_recset.Rows[0]["info_msg0"].ToString();
            black_list_time = black_recset.Rows[0]["info_msg5"].ToString();
        }
        if (black_list_ip.Contains("$" + sub_ip + "$") || black_list_time.Contains("$" + ip_range + "$"))
        {
            is_white_ip = "1";//可以访问
            return;
        }


        // Token path: both page_sn and username must be present; each ip_site stored for that user
        // with ip_type 2 or 6 is tried as the salt, and checkPagesn returning 0 admits the
        // request.
        string q_page_sn = Common.getReqValue("page_sn", "text", 50, 0);
        string q_userName = Common.getReqValue("username", "text", 50, 0);
        if (q_page_sn + "CS" != "CS" && q_userName + "CS" != "CS")
        {
            black_rec = MyConn.GetDataSet("SELECT ip_site FROM mis_white_list WHERE inputor='" + SqlEscape(q_userName) + "' and (ip_type=2 or ip_type=6)", "dtpsn");
            black_recset = black_rec.Tables["dtpsn"];
            if (black_recset != null && black_recset.Rows.Count > 0)
            {
                for (int i = 0; i < black_recset.Rows.Count; i++)
                {
                    if (checkPagesn(q_userName, q_page_sn, black_recset.Rows[i]["ip_site"].ToString()) == 0)
                    {
                        is_white_ip = "1";//可以访问
                        return;
                    }
                }
            }
        }

        // Verification codes from cookies: app (40 chars), messaging platform (40 chars),
        // third-party platform name (50) and another app code (67), as limits passed to
        // getReqValue.
        string toa_num = Common.getReqValue("oabusyappverifycode", "cookies", 40, 0);
        string toa_wx = Common.getReqValue("oabusywxverifycode", "cookies", 40, 0);
        string checkThird = Common.getReqValue("nowLoginThirdPlatform", "cookies", 50, 0);
        string toa_ywt = Common.getReqValue("oabusyywtverifycode", "cookies", 67, 0);
        // Base condition: an exact IP row with ip_type 0, or a /24 row with ip_type 1; values are
        // quote-escaped before being placed in the literals.
        string allowIP = "((ip='" + SqlEscape(careip) + "' and ip_type=0) or (ip_range='" + SqlEscape(ip_range) + "' and ip_type=1))";
        string allowWhere = "";
        // Each branch below replaces allowWhere instead of appending, so with several cookies only
        // the last applicable clause is used; with both the app and the ip_type 6 cookie present,
        // only the ip_type 6 clause remains.
        if (toa_num + "CS" != "CS")
        {
            allowWhere = " or (tmpvc='" + SqlEscape(toa_num) + "' and ip_type=2)";
        }
        if (toa_wx + "CS" != "CS")
        {
            // The platform cookie chooses ip_type 3, 4 or 5; any other value leaves allowWhere as
            // set by the app cookie, or empty.
            if (checkThird + "CS" == "weixinCS")
            {
                allowWhere = " or (ip_site='" + SqlEscape(toa_wx) + "' and ip_type=3)";
            }
            if (checkThird + "CS" == "weixin_qiyeCS")
            {
                allowWhere = " or (ip_site='" + SqlEscape(toa_wx) + "' and ip_type=4)";
            }
            if (checkThird + "CS" == "dingdingCS")
            {
                allowWhere = " or (ip_site='" + SqlEscape(toa_wx) + "' and ip_type=5)";
            }
        }
        if (toa_ywt + "CS" != "CS")
        {
            allowWhere = " or (tmpvc='" + SqlEscape(toa_ywt) + "' and ip_type=6)";
        }

        // Existence test only: TOP 1 id, and any row admits the request.
        DataSet myRc = MyConn.GetDataSet("SELECT top 1 id FROM mis_white_list WHERE (" + allowIP + allowWhere + ")", "dtcookie");
        System.Data.DataTable dtc = myRc.Tables["dtcookie"];
        if (dtc != null && dtc.Rows.Count > 0)
        {
            is_white_ip = "1";//可以访问
            return;
        }

        // Any verification cookie present turns a refusal into code 5 (sign in again); with none
        // the code is 3.
        if (toa_num + toa_wx + toa_ywt + "CS" != "CS")
        {
            is_white_ip = "5";//需要重新登录
        }
        else
        {
            is_white_ip = "3";//不能访问
        }
        // Exceptions raised while redirecting are swallowed, so this method never throws at this
        // point.
        try
        {
            if (is_white_ip + "CS" == "3CS")
            {
                System.Web.HttpContext.Current.Response.Redirect("/webvpn.html");
                System.Web.HttpContext.Current.Response.End();
            }
            if (is_white_ip + "CS" == "4CS")
            {
                System.Web.HttpContext.Current.Response.Redirect("/iperror.html");
                System.Web.HttpContext.Current.Response.End();
            }
            if (is_white_ip + "CS" == "5CS")
            {
                System.Web.HttpContext.Current.Response.Redirect("/mis/mb_app/error_relogin.html");
                System.Web.HttpContext.Current.Response.End();
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <总结>
    ///验证页面权限设置
    /// </总结>
    /// <返回值>Boolean值</返回值>
    /// <参数名="page_sn">必选参数，页面类型</参数名>
    /// <参数名="page_sn_zd">页面类型参数的补充字段</参数名>
    public int checkPagesn(string username, string page_sn, string phone_sn_zd)
    {
        // Accepts page_sn as the SHA-1 of username + salt + yyyyMMdd + HH for the previous,
        // current and next hour, in local time and in UTC, in uppercase or lowercase hex, which
        // gives twelve candidates. Returns 0 on a match and 2 otherwise; 1 survives only when
        // username or page_sn is empty and a candidate still matched.
        int result = 0;
        // This 1 is overwritten by 2 below whenever no candidate matches; an empty page_sn can
        // never equal a 40-character hash, so it always ends as 2.
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            result = 1;
        }
        string page_sn_zd = phone_sn_zd;
        string nowDate0 = DateTime.Now.ToString("yyyyMMdd");
        string nowHour0 = DateTime.Now.AddHours(-1).ToString("HH");
        string nowHour1 = DateTime.Now.ToString("HH");
        string nowHour2 = DateTime.Now.AddHours(1).ToString("HH");
        // Example: user "u", salt "k", local time 14:20 on day D gives the inputs "uk" + D + "13",
        // "uk" + D + "14" and "uk" + D + "15".
        string s = username + page_sn_zd + nowDate0 + nowHour0;
        string f1 = username + page_sn_zd + nowDate0 + nowHour1;
        string f2 = username + page_sn_zd + nowDate0 + nowHour2;
        // HashPasswordForStoringInConfigFile returns uppercase hex, so the lowercase copies below
        // let either case of token pass.
        string r0 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(s, "SHA1");
        string r1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(f1, "SHA1");
        string r2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(f2, "SHA1");
        string r0a = r0.ToLower();
        string r1a = r1.ToLower();
        string r2a = r2.ToLower();

        // The same three hours are rebuilt in UTC so a token made on a machine using UTC also
        // matches.
        nowDate0 = DateTime.UtcNow.ToString("yyyyMMdd");
        nowHour0 = DateTime.UtcNow.AddHours(-1).ToString("HH");
        nowHour1 = DateTime.UtcNow.ToString("HH");
        nowHour2 = DateTime.UtcNow.AddHours(1).ToString("HH");
        string u0 = username + page_sn_zd + nowDate0 + nowHour0;
        string u1 = username + page_sn_zd + nowDate0 + nowHour1;
        string u2 = username + page_sn_zd + nowDate0 + nowHour2;
        string u3 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(u0, "SHA1");
        string u4 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(u1, "SHA1");
        string u5 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(u2, "SHA1");
        string u3a = u3.ToLower();
        string u4a = u4.ToLower();
        string u5a = u5.ToLower();

        if (page_sn + "CS" != r0 + "CS" && page_sn + "CS" != r1 + "CS" && page_sn + "CS" != r2 + "CS" &&
            page_sn + "CS" != u3 + "CS" && page_sn + "CS" != u4 + "CS" && page_sn + "CS" != u5 + "CS" &&
            page_sn + "CS" != r0a + "CS" && page_sn + "CS" != r1a + "CS" && page_sn + "CS" != r2a + "CS" &&
            page_sn + "CS" != u3a + "CS" && page_sn + "CS" != u4a + "CS" && page_sn + "CS" != u5a + "CS")
        {
            result = 2;
        }
        return result;
    }

    /// <总结>
    ///判断黑名单的状态
    /// </总结>
    /// <返回值>0不需要处理,1禁止访问,4禁止管理员访问</返回值>
    public int check_black_ip_state(string check_black_ip, int return_type)
    {
        // Returns 0 when the IP is not listed; 1 when it is listed and return_type is nonzero; 4
        // when it is listed with return_type 0, or when it is loopback or covered by the exempt
        // list.
        int result = 0;

        DbConn MyConn = new DbConn();

        string loginname = Common.GetCookie("oabusyusername");
        string black_list_ip = "";
        string black_list_time = "15";
        string q_black_list = "SELECT info_content_0,info_content_2,info_content_2_bak FROM all_around_information WHERE interid=100292";
        DataSet myR = MyConn.GetDataSet(q_black_list, "allaroundTable");
        System.Data.DataTable dt = myR.Tables["allaroundTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            black_list_ip = dt.Rows[0]["info_content_0"].ToString();
            black_list_time = dt.Rows[0]["info_content_2_bak"].ToString();
            if (black_list_time + "CS" == "CS" || black_list_time + "CS" == "0CS")
            {
                black_list_time = "15";
            }
        }

        // The range carries a trailing dot, "w.x.y." for a four-part address and "." otherwise, so
        // an exempt-list entry "w.x.y." covers the whole /24: w.x.y.9 finds ",w.x.y.," and gets 4.
        string check_black_ip_range = "";
        string[] check_ips = check_black_ip.Split('.');
        if (check_ips.Length > 3)
        {
            check_black_ip_range = check_ips[0] + "." + check_ips[1] + "." + check_ips[2];
        }
        check_black_ip_range += ".";

        if (check_black_ip != "127.0.0.1" && ("," + black_list_ip + ",").IndexOf("," + check_black_ip + ",") < 0 && ("," + black_list_ip + ",").IndexOf("," + check_black_ip_range + ",") < 0)
        {
            // The IP is quote-escaped and matched exactly against mis_black_list.IP.
            string q_black_list1 = "select id from mis_black_list where IP='" + SqlEscape(check_black_ip) + "'";
            DataSet myR1 = MyConn.GetDataSet(q_black_list1, "blackTable");
            System.Data.DataTable dt1 = myR1.Tables["blackTable"];
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                if (return_type == 0)
                {
                    result = 4;
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                result = 0;
            }
        }
        else
        {
            result = 4;
        }
        return result;
    }

    /// <总结>
    ///错误处理
    /// </总结>
    /// <参数名="error_info">系统收集</参数名>
    /// <参数名="particular">错误信息</参数名>
    public void saveErrorInfo(string error_info, string particular)
    {
        // Request-validation failures are answered with 400 and the response ends here, before any
        // logging or block-list work.
        Exception ex = HttpContext.Current.Server.GetLastError();
        if (ex is HttpRequestValidationException)
        {
            System.Web.HttpContext.Current.Server.ClearError();
            System.Web.HttpContext.Current.Response.StatusCode = 400;
            System.Web.HttpContext.Current.Response.Write("请求包含非法字符，已被拒绝。");
            System.Web.HttpContext.Current.Response.End();
            return;
        }

        DbConn MyConn = new DbConn();
        AllAroundinfoNameSpace.AllAroundinfo cMain = new AllAroundinfoNameSpace.AllAroundinfo();

        int find_404_result = 0;
        string login_ip_addr = Common.GetIp();
        string login_ip_range = get_ip_address(login_ip_addr);

        // With return_type 1 a listed IP yields 1 and gets the block page; an exempt or loopback
        // IP yields 4 and logging goes on.
        int ipType = check_black_ip_state(login_ip_addr, 1);
        if (ipType == 1)
        {
            System.Web.HttpContext.Current.Response.Write("<html><body bgcolor=\"#000000\"><p align=\"center\" style=\"font-size:10.5pt;color:#FFFFFF;font-weight:bold;\"><br><br><br><br><img src=\"/mis/images/network-error.png\" width=\"128\" height=\"128\" border=\"0\"><br><br>当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员NET。</p><script language=\"javascript\">alert('当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员.NET。');</script></body></html>");
            System.Web.HttpContext.Current.Response.End();
        }

        string careinfo = cMain.Get_allaroundinfo(100024, 0);

        string url = HttpContext.Current.Request.Url.AbsoluteUri;
        if (url + "CS" != "CS")
        {
            url = Common.Left(url, 500);
        }
        int exception_url_type = 0;
        // A URL containing "/:" with a Request.Path message sets find_404_result to 4, which skips
        // the abnormal-log insert, the query-script check and the particular classification; the
        // repeated-error check further down still runs.
        if (url.IndexOf("/:") > -1 && particular.IndexOf("Request.Path") > -1)
        {
            find_404_result = 4;
        }

        string er_csVersion = getVersion();

        //读取服务器变量
        string er_allServerVariables = "";
        string[] server_variables_name = System.Web.HttpContext.Current.Request.ServerVariables.AllKeys;
        for (int i = 0; i < server_variables_name.Length; i++)
        {
            // ALL_HTTP holds every request header in one string; each value is HTML-encoded and
            // appended.
            if (server_variables_name[i] == "ALL_HTTP")
            {
                string[] strs = System.Web.HttpContext.Current.Request.ServerVariables.GetValues("ALL_HTTP");
                for (int s = 0; s < strs.Length; s++)
                {
                    er_allServerVariables += System.Web.HttpContext.Current.Server.HtmlEncode(strs[s]);
                }
            }
        }

        // Puts a line break and a coloured label before each known header name so the headers read
        // one per line in the message body.
        er_allServerVariables = er_allServerVariables.Replace("HTTP_CACHE_CONTROL:", "<br>\u3000<font color=#0080FF>HTTP_CACHE_CONTROL: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_CONNECTION:", "<br>\u3000<font color=#0080FF>HTTP_CONNECTION: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_ACCEPT:", "<br>\u3000<font color=#0080FF>HTTP_ACCEPT: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_ACCEPT_ENCODING:", "<br>\u3000<font color=#0080FF>HTTP_ACCEPT_ENCODING: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_ACCEPT_LANGUAGE:", "<br>\u3000<font color=#0080FF>HTTP_ACCEPT_LANGUAGE: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_COOKIE:", "<br>\u3000<font color=#0080FF>HTTP_COOKIE: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_HOST:", "<br>\u3000<font color=#0080FF>HTTP_HOST: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_REFERER:", "<br>\u3000<font color=#0080FF>HTTP_REFERER: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_USER_AGENT:", "<br>\u3000<font color=#0080FF>HTTP_USER_AGENT: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_ORIGIN:", "<br>\u3000<font color=#0080FF>HTTP_ORIGIN: </font>");
        er_allServerVariables = er_allServerVariables.Replace("HTTP_UPGRADE_INSECURE_REQUESTS:", "<br>\u3000<font color=#0080FF>HTTP_UPGRADE_INSECURE_REQUESTS: </font>");
        er_allServerVariables = er_allServerVariables.Replace("oabusyusername=", "<font color=green>oabusyusername=</font>");

        string er_get = System.Web.HttpContext.Current.Request.Url.Query;

        //读取FORM提交
        string er_form = "";
        // Form fields other than view state are listed with each value cut to 255 characters, and
        // the listing stops after 100 fields.
        int i_post = 0;
        string[] server_form_name = System.Web.HttpContext.Current.Request.Form.AllKeys;
        foreach (string key in server_form_name)
        {
            if (key != "__VIEWSTATE" && key != "__EVENTVALIDATION")
            {
                string tmpPostValue = System.Web.HttpContext.Current.Request.Form[key];
                if (tmpPostValue == null) tmpPostValue = "";
                if (tmpPostValue.Length > 255)
                {
                    tmpPostValue = Common.Left(tmpPostValue, 255);
                }
                er_form = er_form + "<font color=\"green\">" + key + "</font>=<font color=\"red\">" + tmpPostValue + "</font>｜";
                i_post++;
                if (i_post == 100)
                {
                    break;
                }
            }
        }

        string mail_content = "HTTP500 - 内部服务器错误。<br>";
        mail_content = mail_content + ".NET Time: <font color=\"#ff0000\">" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</font><br>";
        mail_content = mail_content + ".NET Local Addr: <font color=\"#ff0000\">" + login_ip_addr + "（" + login_ip_range + "）</font><br>";
        mail_content = mail_content + ".NET Company: <font color=\"#ff0000\">" + careinfo + "</font><br>";
        mail_content = mail_content + ".NET URL: <font color=\"#ff0000\">" + url + "</font><br>";
        mail_content = mail_content + ".NET Version: <font color=\"#ff0000\">" + er_csVersion + "</font><br>";
        mail_content = mail_content + ".NET Description: <font color=\"#ff0000\">" + error_info + "</font><br>";
        mail_content = mail_content + ".NET Server Variables: <font color=\"#ff0000\">" + er_allServerVariables + "</font><br>";
        mail_content = mail_content + ".NET QueryString: <font color=\"#ff0000\">" + er_get + "</font><br>";
        mail_content = mail_content + ".NET FormString: " + er_form + "<br>";
        mail_content = Common.HtmlToText(mail_content);

        if (find_404_result != 4)
        {
            // The full report is queued with post_flag 0 unless the error was classed as a "/:"
            // path error.
            string saveTmpMsg = "insert into mis_client_abnormal_log (abnormal_type,abnormal_content,input_time,post_flag) values ('星云MIS服务器报警',@abnormal_content,getdate(),0);";
            string[,] paraMsg = {
				{"abnormal_content",mail_content}};
            MyConn.ExecSQL(saveTmpMsg, paraMsg);
        }

        url = url.Replace("404;", "");
        url = url.Replace(":80/", "/");
        url = url.Replace(":443/", "/");
        url = url.Replace("'", "＇");
        url = url.Replace("\"", "＂");
        url = url.Replace("<", "＜");
        url = url.Replace(">", "＞");
        url = Common.Left(url, 500);
        string login_ip_range0 = "0.0.0";

        // Three-octet range stored as invade_ip_sort and IP_Range; it stays "0.0.0" for an address
        // without four parts.
        string[] check_ips = login_ip_addr.Split('.');
        if (check_ips.Length > 3)
        {
            login_ip_range0 = check_ips[0] + "." + check_ips[1] + "." + check_ips[2];
        }

        string jm_qry = "";
        if (er_get + "CS" != "CS" && find_404_result != 4)
        {
            // Lowercasing and percent-encoding the angle brackets lets literal and encoded closing
            // script tags both match: "?q=</script>" becomes "?q=%3c/script%3e". A hit sets type
            // 1, which blocklists the IP at the end.
            er_get = er_get.ToLower();
            er_get = er_get.Replace("<", "%3c");
            er_get = er_get.Replace(">", "%3e");
            if (exception_url_type == 0 && er_get.IndexOf("%3c/script%3e") > -1)
            {
                exception_url_type = 1;
                jm_qry = Common.HtmlToText(er_get);
                string tmp_url = url.Length > 500 ? Common.Left(url, 500) : url;
                add_mis_invade_record(login_ip_addr, login_ip_range0, login_ip_range, tmp_url, er_csVersion, "[.NET]Script脚本攻击：" + jm_qry);
            }
        }

        if (particular + "CS" != "CS" && find_404_result != 4)
        {
            string tmp_particular = Common.HtmlToText(particular).Length > 255 ? Common.Left(Common.HtmlToText(particular), 255) : Common.HtmlToText(particular);
            string tmp_url = url.Length > 500 ? Common.Left(url, 500) : url;
            if (exception_url_type == 0)
            {
                // Missing-file messages, in English or Chinese, and Request.Path errors are
                // classed as type 4: the URL runs through the 404 rules and the error is recorded.
                if ((particular.IndexOf("file") > -1 && particular.IndexOf("does not exist") > -1))
                {
                    exception_url_type = 4;
                    check_404_rule(login_ip_addr, login_ip_range0, login_ip_range, tmp_url);
                }
                else if ((particular.IndexOf("文件") > -1 && particular.IndexOf("不存在") > -1))
                {
                    exception_url_type = 4;
                    check_404_rule(login_ip_addr, login_ip_range0, login_ip_range, tmp_url);
                }
                else if (particular.IndexOf("Request.Path") > -1)
                {
                    exception_url_type = 4;
                    check_404_rule(login_ip_addr, login_ip_range0, login_ip_range, tmp_url);
                }
            }
            if (exception_url_type == 4)
            {
                add_mis_invade_record(login_ip_addr, login_ip_range0, login_ip_range, tmp_url, er_csVersion, "[.NET]" + tmp_particular);
            }
        }

        // Defaults: 5 errors within 30. Row T100539 info_msg1 may override both as "window|count",
        // e.g. "10|3"; each part is used only when checkDigit accepts it.
        int er_http500Second = 30;
        int er_http500Times = 5;
        string editor_q_msg = "SELECT info_msg1 FROM all_personal_value WHERE info_code='T100539'";
        DataSet editor_myR = MyConn.GetDataSet(editor_q_msg, "msgTable");
        System.Data.DataTable editor_dt = editor_myR.Tables["msgTable"];
        if (editor_dt != null && editor_dt.Rows.Count > 0)
        {
            string result_save_set = editor_dt.Rows[0]["info_msg1"].ToString();
            if (result_save_set.IndexOf("|") > -1)
            {
                string[] editor_search_set = result_save_set.Split('|');
                if (Common.checkDigit(editor_search_set[0]))
                {
                    er_http500Second = Convert.ToInt32(editor_search_set[0]);
                }
                if (Common.checkDigit(editor_search_set[1]))
                {
                    er_http500Times = Convert.ToInt32(editor_search_set[1]);
                }
            }
        }
        // The first number is passed as minutes; when the IP has that many or more http404/http500
        // records in the window, the error is treated as an attack.
        int small_404Times = getErrorTimes(login_ip_addr, er_http500Second);
        if (small_404Times >= er_http500Times)
        {
            exception_url_type = 1;
            jm_qry = "此IP最近" + er_http500Second + "分钟内出现了" + small_404Times + "次http500错误。";
            string tmp_url = url.Length > 500 ? Common.Left(url, 500) : url;
            add_mis_invade_record(login_ip_addr, login_ip_range0, login_ip_range, tmp_url, er_csVersion, "[.NET]短时间内大量异常：" + jm_qry);
        }
        // Type 1 comes from a script tag in the query or from the error-rate threshold; either
        // adds the IP to the block list with sort "0".
        if (exception_url_type == 1)
        {
            string tmpBlackDesc = "[.NET]自动增加黑名单IP封锁：" + login_ip_addr + "，URL：" + url + "，攻击参数：" + jm_qry;
            add_mis_black_list("0", login_ip_addr, login_ip_range0, login_ip_range, tmpBlackDesc);
        }
    }

    private string getVersion()
    {
        string result = "";
        DbConn MyConn = new DbConn();

        string q_version = "SELECT top 1 jalnevik_version,erp_version_num,pms_version_num FROM company_inf";
        DataSet myR0c = MyConn.GetDataSet(q_version, "allaroundTable");
        System.Data.DataTable dt0c = myR0c.Tables["allaroundTable"];
        if (dt0c != null && dt0c.Rows.Count > 0)
        {
            // Builds "OA：x；ERP：y；PMS：z；" and drops the ERP or PMS part when its value is exactly
            // 0; with no company_inf row the result is empty.
            result = "OA：" + dt0c.Rows[0]["jalnevik_version"].ToString() + "；ERP：" + dt0c.Rows[0]["erp_version_num"].ToString() + "；PMS：" + dt0c.Rows[0]["pms_version_num"].ToString() + "；";
            result = result.Replace("ERP：0；", "");
            result = result.Replace("PMS：0；", "");
        }

        return result;
    }

    private int getErrorTimes(string login_ip_addr, int last_minutes)
    {
        int result = 0;
        DbConn MyConn = new DbConn();

        // Counts rows for this IP whose invade_time is fewer than last_minutes minutes old
        // (datediff in minutes) and whose name is one of the two fixed attack names.
        string sSql = "SELECT id FROM mis_invade_record where datediff(n,invade_time,getdate())<" + last_minutes + " and invade_ip='" + SqlEscape(login_ip_addr) + "' and (invade_name='http404攻击' or invade_name='http500攻击')";
        DataSet myR0 = MyConn.GetDataSet(sSql, "allaroundTable");
        System.Data.DataTable dt0 = myR0.Tables["allaroundTable"];
        result = dt0.Rows.Count;
        return result;
    }

    public string get_ip_address(string login_ip_addr)
    {
        string address_result = "unkown";
        // Only a string of four numeric parts is parsed; anything else returns "unkown" unchanged.
        if (CheckIpResult(login_ip_addr) == 1)
        {
            string[] check_ips = login_ip_addr.Split('.');
            int itest0 = Convert.ToInt32(check_ips[0]);
            int itest1 = Convert.ToInt32(check_ips[1]);
            int itest2 = Convert.ToInt32(check_ips[2]);
            int itest3 = Convert.ToInt32(check_ips[3]);
            // Reserved when the first octet is 127 or above 223, or for 100 with second octet 64
            // to 127, or 198 with 18 or 19.
            if ((itest0 - 100 == 0 && itest1 > 63 && itest1 < 128) || (itest0 - 127 == 0) || (itest0 > 223) || (itest0 - 198 == 0 && itest1 > 17 && itest1 < 20))
            {
                address_result = "保留地址";
            }
            if (Common.Left(login_ip_addr, 8) == "192.168." || Common.Left(login_ip_addr, 3) == "10." || login_ip_addr == "127.0.0.1" || (Common.Left(login_ip_addr, 4) == "172." && itest1 > 15 && itest1 < 32))
            {
                address_result = "本地局域网";
            }
            if (address_result == "unkown")
            {
                DbConn MyConn = new DbConn();
                // Finds a range whose start is at or below the address and whose end is at or
                // above it, comparing octets in order; ORDER BY id DESC picks the newest such row.
                string sSql_where = "select top 1 address from china_ip_range where (ips0<" + itest0 + " or (ips0=" + itest0 + " and ips1<" + itest1 + ") or (ips0=" + itest0 + " and ips1=" + itest1 + " and ips2<" + itest2 + ") or (ips0=" + itest0 + " and ips1=" + itest1 + " and ips2=" + itest2 + " and ips3<=" + itest3 + ")) and (ipe0>" + itest0 + " or (ipe0=" + itest0 + " and ipe1>" + itest1 + ") or (ipe0=" + itest0 + " and ipe1=" + itest1 + " and ipe2>" + itest2 + ") or (ipe0=" + itest0 + " and ipe1=" + itest1 + " and ipe2=" + itest2 + " and ipe3>=" + itest3 + ")) order by id desc";
                DataSet myR0 = MyConn.GetDataSet(sSql_where, "allaroundTable");
                System.Data.DataTable dt0 = myR0.Tables["allaroundTable"];
                if (dt0 != null && dt0.Rows.Count > 0)
                {
                    address_result = dt0.Rows[0]["address"].ToString();
                }
                else
                {
                    // On a miss, a placeholder row for the whole /24 (x.y.z.0 to x.y.z.255) with
                    // address 'unknown' is added once, so later lookups in that /24 return
                    // "unknown".
                    string sSql_insert = "if not exists (select id from china_ip_range where ips0=" + itest0 + " and ips1=" + itest1 + " and ips2=" + itest2 + " and ips3=0 and ipe0=" + itest0 + " and ipe1=" + itest1 + " and ipe2=" + itest2 + " and ipe3=255) insert into china_ip_range (address,ips0,ips1,ips2,ips3,ipe0,ipe1,ipe2,ipe3,inputor,input_time) values ('unknown'," + itest0 + "," + itest1 + "," + itest2 + ",0," + itest0 + "," + itest1 + "," + itest2 + ",255,'admin',getdate());";
                    MyConn.ExecSQL(sSql_insert);
                }
            }
        }
        return address_result;
    }

    private int CheckIpResult(string login_ip_addr)
    {
        int result = 0;
        if (login_ip_addr + "CS" != "CS")
        {
            string[] check_ips = login_ip_addr.Split('.');
            if (check_ips.Length == 4)
            {
                result = 1;
                for (int i = 0; i < check_ips.Length; i++)
                {
                    string check_n = check_ips[i];
                    // Each part must be at most three characters and pass checkDigit; values are
                    // not range-checked here, so "999" passes.
                    if (!(check_n.Length <= 3 && Common.checkDigit(check_n)))
                    {
                        result = 0;
                        break;
                    }
                }
            }
        }
        return result;
    }

    private void check_404_rule(string login_ip, string login_ip_range0, string IP_Site, string thisUrl)
    {
        // The URL is lowercased, so all list entries below are compared against lowercase text.
        thisUrl = thisUrl.ToLower();
        string[] check_name = thisUrl.Split('/');
        string check_s_name = check_name[check_name.Length - 1].ToString();

        DbConn MyConn = new DbConn();
        int is_error_inc = 0;
        string exclude_url = "/mis/app_ywt_android/;/ueditor/asp/controller.asp;/mis/mrp/materiel_into_stock_order_pre_add_excel.asp;";
        DataSet myR0;
        System.Data.DataTable dt0;
        string q_all_personal_value0 = "select M_value from all_personal_value where info_code='M100567'";
        myR0 = MyConn.GetDataSet(q_all_personal_value0, "allaroundTable");
        dt0 = myR0.Tables["allaroundTable"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            // Row M100567 holds semicolon-separated URL fragments that are never blocklisted; when
            // the row is missing the built-in defaults are seeded into it.
            exclude_url = dt0.Rows[0]["M_value"].ToString();
        }
        else
        {
            MyConn.ExecSQL("insert into all_personal_value(info_code, username, M_value, D_value) values('M100567', 'jalnevik', '" + exclude_url + "', getdate());");
        }
        exclude_url = exclude_url.Trim(';');
        string[] check_exc = exclude_url.Split(';');
        // A matching fragment marks the URL as excluded; an empty entry, as from ";;", matches
        // every URL because IndexOf of an empty string returns 0.
        for (int i = 0; i < check_exc.Length; i++)
        {
            if (thisUrl.IndexOf(check_exc[i]) > -1)
            {
                is_error_inc = 1;
                break;
            }
        }

        string custom_code0 = "";
        string q_all_personal_value = "select * from all_personal_value where info_code='T100538'";
        myR0 = MyConn.GetDataSet(q_all_personal_value, "allaroundTable");
        dt0 = myR0.Tables["allaroundTable"];
        if (dt0 != null && dt0.Rows.Count > 0)
        {
            // Row T100538 info_msg7 adds pipe-separated exclusions on top of the semicolon list.
            custom_code0 = dt0.Rows[0]["info_msg7"].ToString();
            custom_code0 = Common.TextToHtml(custom_code0);
        }
        if (custom_code0 + "CS" != "CS")
        {
            custom_code0 = custom_code0.Trim('|');
            string[] check_exc0 = custom_code0.Split('|');
            for (int i = 0; i < check_exc0.Length; i++)
            {
                if (thisUrl.IndexOf(check_exc0[i]) > -1)
                {
                    is_error_inc = 1;
                    break;
                }
            }
        }

        int add_outer = 0;
        string add_black_list = "";

        if (is_error_inc == 0 && thisUrl.IndexOf("/") > -1)
        {
            // This list is always appended to the file-name list below, even when configuration
            // replaces the rest of it.
            string exc_list0 = "i18n.ashx|City_ajax.aspx|DialogHandler.aspx|passwd|login.aspx|debug.ashx|syncserver.asmx|install.aspx|CrGkn8MHEE.aspx|OData.svc|change_password.php|YDL5rohIvi.aspx|registration.aspx|a.aspx|%7C~.aspx";

            string exc_list = "controller.ashx|UploadResourcePic.ashx|City_ajax.aspx|upload.aspx|upfile.aspx|manager.aspx|webshell.aspx|shell.aspx|upgrade.aspx|start.aspx|localstart.aspx|base.aspx|menu.aspx|admin.aspx|Login.aspx|register.aspx|signup.aspx|indice.aspx|home.aspx|main.aspx|success.aspx|ooxx.aspx|aspxspy.aspx|aspcms_collectfun.asp|index.php|sendsms.php|auth.owa|xmlrpc.php|rated.php|#5dp8gh.asp|vote_settingfun.asp|aspcms_advjs.asp|attachment.php|aspcms_config.asp|hack.asp|nohack.asp|hacker.asp|hacked.asp|cmds.exe|admin.asp|manage.asp|52hacker.asp|wp-login.php|sqlout.asp|concon.asp|junior.asp|admin_login.asp|admin3.asp|musicfeel.asp|123.asp|dama.asp|js-yy.asp|myup.asp|inker.asp|hacker888.asp|jedy.asp|cmd.asp|userlogin.asp|indexs.asp|luangtuan.asp|sdcms_seach.asp|end.asp|520.asp|md5.asp|tts.asp|leishang.asp|newsoug.asp|soojoy.asp|admin2.asp|heike.asp|hackjie.asp|longchen.asp|zhdian.asp|hackmyth.asp|badgod.asp|diispostmaster.asp|xenon.asp|chumeng.asp|xiaoming.asp|madman.asp|fish.asp|weki.asp|11m.asp|kangzai.asp|zhuangbi.asp|shaomiao.asp|zc.asp|#aspcms252.asp|confings.asp|";

            string exc_str = "|web.config|etc/passwd|/upload/|/manager/|/portal/|SetupWizard.aspx|/admin/|/auth/|/eWebEditorNet/|/tplus/|/km.asmx/|DialogHandler.aspx|/editor/|/eWebEditorNet/|/webmanage/|/services/|jndi:ldap:|/CMSPages/|/CMSInstall/|/Install/|/php/|microsoft.exchange.ediscovery.exporttool.application|___fckpd___0quot|string.fromcharcode|my.php?item|...[..w-|fckeditor|/seeyon/|primitiveurl|index.php|phpmyadmin|/admin/|editblackandwhitelist|explicit_not_exist_path|nmapuppercheck|nmaplowercheck|/data/admin/allowurl.txt|/HNAP1/|/owa/|/config|/zongg/daima.asp|/autodiscover/|/#data.asp|Telerik.Web.UI.WebResource.axd|shell?cd|/program/|jira-webapp-dist/pom.properties|/tools/regester/|remote/login|web_shell_cmd.gch|actuator/health|xxx.com|modifycomment|com3.indexlx.asp|eval(|/aws/|/.aws|tools/wegester/|5Dp8Gh.asp|.cgi?|.php?|/webuploader/|/backup/|GponForm/diag_Form|/api/|";
            DataSet qAllData;
            System.Data.DataTable qAllRes;
            // Row M100626 replaces both built-in lists: M_value becomes the file-name list and
            // info_msg0 the string list.
            qAllData = MyConn.GetDataSet("select M_value,info_msg0 from all_personal_value where info_code='M100626'", "dtb");
            qAllRes = qAllData.Tables["dtb"];
            if (qAllRes != null && qAllRes.Rows.Count > 0)
            {
                exc_list = qAllRes.Rows[0]["M_value"].ToString();
                exc_str = qAllRes.Rows[0]["info_msg0"].ToString();
            }

            exc_list = exc_list.Trim('|') + "|" + exc_list0;

            string q_all_personal_value1 = "select * from all_personal_value where info_code='T100539'";
            // Only the file-name list is lowercased here; the string list is used as configured,
            // apart from the custom suffix added below.
            exc_list = exc_list.ToLower();
            myR0 = MyConn.GetDataSet(q_all_personal_value1, "allaroundTable");
            dt0 = myR0.Tables["allaroundTable"];
            if (dt0 != null && dt0.Rows.Count > 0)
            {
                string custom_code1 = dt0.Rows[0]["info_msg7"].ToString();
                string custom_code2 = dt0.Rows[0]["info_msg8"].ToString();
                // The custom suffixes from T100539 (info_msg7 for file names, info_msg8 for
                // strings) are added only when info_msg7 is non-empty.
                if (custom_code1 + "CS" != "CS")
                {
                    custom_code1 = custom_code1.Trim('|');
                    custom_code1 = Common.TextToHtml(custom_code1);
                    exc_list = exc_list.Trim('|') + "|" + custom_code1.ToLower();

                    custom_code2 = custom_code2.Trim('|');
                    custom_code2 = Common.TextToHtml(custom_code2);
                    exc_str = exc_str.Trim('|') + "|" + custom_code2.ToLower();
                }
            }

            exc_list = exc_list.Trim('|');
            exc_str = exc_str.Trim('|');

            // The file-name list is tried first; the first match blocklists the IP and stops, and
            // the string list is consulted only when no file name matched.
            if (add_outer == 0)
            {
                string[] check_ex = exc_list.Split('|');
                for (int i = 0; i < check_ex.Length; i++)
                {
                    if (thisUrl.IndexOf(check_ex[i]) > -1)
                    {
                        add_outer = 1;

                        add_black_list = "NET-黑名单指定文件名称：" + check_ex[i] + "，url：" + thisUrl;
                        add_mis_black_list("0", login_ip, login_ip_range0, IP_Site, add_black_list);
                        break;
                    }
                }
            }

            if (add_outer == 0)
            {
                string[] check_str = exc_str.Split('|');
                for (int i = 0; i < check_str.Length; i++)
                {
                    if (thisUrl.IndexOf(check_str[i]) > -1)
                    {
                        add_outer = 1;

                        add_black_list = "NET-黑名单指定字符串：" + check_str[i] + "，url：" + thisUrl;
                        add_mis_black_list("0", login_ip, login_ip_range0, IP_Site, add_black_list);
                        break;
                    }
                }
            }
        }
    }

    private void add_mis_invade_record(string login_ip, string login_ip_range0, string IP_Site, string thisUrl, string csVersion, string tmp_description)
    {
        // Quotes in the description become full-width characters before it is stored.
        tmp_description = tmp_description.Replace("'", "＇");
        tmp_description = tmp_description.Replace("\"", "＂");
        DbConn MyConn = new DbConn();
        // Records older than 31 days are purged on every call.
        MyConn.ExecSQL("delete from mis_invade_record where invade_time<'" + DateTime.Now.AddDays(-31).ToString("yyyy-MM-dd") + "';");

        string u_invade_record;
        string[,] para0;
        // Update-then-insert keyed on IP, URL and the fixed name: the first call updates nothing
        // and inserts with invade_times 1, and a second call raises it to 2 while the insert is
        // skipped.
        u_invade_record = "update mis_invade_record set invade_time=getdate(),invade_item=@IP_Site,invade_times=invade_times+1 where invade_ip=@login_ip and invade_url=@thisUrl and invade_name='http500攻击';";
        string[,] para1 = {
				{"IP_Site",IP_Site },
				{"login_ip",login_ip },
				{"thisUrl",thisUrl}};
        para0 = para1;
        MyConn.ExecSQL(u_invade_record, para0);

        string i_invade_record;
        string[,] para2;
        i_invade_record = "if not exists (select id from mis_invade_record where invade_ip=@login_ip and invade_url=@thisUrl and invade_name='http500攻击') insert into mis_invade_record (invade_name,invade_type_id,invade_url,from_url,CS_version,invade_item,invade_qstring,invade_ip,invade_ip_sort,invade_times,invade_time,input_time) values ('http500攻击',0,@thisUrl,@thisUrl,@csVersion,@IP_Site,@tmp_description,@login_ip,@login_ip_range0,1,getdate(),getdate());";
        string[,] para3 = {
				{"login_ip",login_ip },
				{"thisUrl",thisUrl},
				{"csVersion",csVersion},
				{"IP_Site",IP_Site },
				{"tmp_description",tmp_description},
				{"login_ip_range0",login_ip_range0}};
        para2 = para3;
        MyConn.ExecSQL(i_invade_record, para2);
    }

    public void add_mis_black_list(string IPSort, string login_ip, string login_ip_range, string IP_Site, string tmp_description)
    {
        // The description is converted to text, cut to 500 characters and quote-escaped; all
        // values below are concatenated into SQL literals after SqlEscape.
        tmp_description = Common.HtmToTxt(tmp_description);
        tmp_description = Common.Left(tmp_description, 500);
        tmp_description = SqlEscape(tmp_description);
        login_ip_range = SqlEscape(login_ip_range);
        IP_Site = SqlEscape(IP_Site);
        DbConn MyConn = new DbConn();
        string tmp_login_ip = SqlEscape(login_ip);
        // With sort "1", per-address entries in the range are removed while the "range.*" wildcard
        // entry is kept.
        if (IPSort + "CS" == "1CS")
        {
            MyConn.ExecSQL("delete from mis_black_list where IP like '" + login_ip_range + ".%' and IP<>'" + login_ip_range + ".*';");
        }
        // Clears T100601 markers older than 3 minutes and block-list entries unseen for 31 days,
        // then refreshes last_time for this IP.
        MyConn.ExecSQL("delete from all_personal_value where info_code='T100601' and datediff(minute,input_time,getdate())>3;" +
            "delete from mis_black_list where last_time<'" + DateTime.Now.AddDays(-31).ToString("yyyy-MM-dd") + "';" +
            "update mis_black_list set last_time=getdate() where IP='" + tmp_login_ip + "';");
        // Adds the marker and the block-list row only when absent, and writes an action-log entry
        // unless the same description appears among the 50 newest log ids.
        MyConn.ExecSQL("if not exists (select id from all_personal_value where info_code='T100601' and T_value='" + tmp_login_ip + "') insert into all_personal_value (info_code,T_value,input_time) values ('T100601','" + tmp_login_ip + "',getdate());" +
            "if not exists (select id from mis_black_list where IP='" + tmp_login_ip + "') insert into mis_black_list (IP,IP_Range,banner_name,invade_item,banner_time,last_time) values ('" + tmp_login_ip + "','" + login_ip_range + "','http500攻击','" + IP_Site + "',getdate(),getdate());" +
            "if not exists (select id from mis_action_log where description='" + tmp_description + "' and id in (select top 50 id from mis_action_log order by id desc)) insert into mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values ('系统维护设置','" + IP_Site + "','admin','网管',getdate(),'127.0.0.1','" + tmp_description + "');");
    }
}
