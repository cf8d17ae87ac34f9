/*
 * Checks a mobile login for an office portal reached from WeChat or WeChat Work. Page_Load first
 * decodes the query string and splits it on "csun"; six or more parts go to wx_login, which checks
 * the password or an existing binding, binds the openid, saves cookies and redirects. Otherwise it
 * reads plain query parameters, reuses or refreshes a cached access token and JS-API ticket to
 * build a signature, and sets allowEnter from a recent sendlog row with that signature. Unless
 * check is "self", it then runs checkpw against empinf, which fills password, login_check_result,
 * allowEnter, needchange_pwd and loginbeyond; chkEmpLoginFail gives the lockout value after
 * repeated failures.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;//数据库用 

public partial class MIS_weixin_oa_login_check_user : System.Web.UI.Page
{
    /// <summary>
    /// Stored empinf pwd, filled by checkpw; Page_Load compares it with the initial password only
    /// after checkpw has run.
    /// </summary>
    string password;
    protected string oa_url;
    protected void Page_Load(object sender, EventArgs e)
    {
        _SQLAccessor sa = new _SQLAccessor();
        //the login forms (WeChat Work login_check_company and login_client, WeChat login_client, Quavovex_login_client) send Base64 parts (the two WeChat Work ones through Common.HtmlToText) joined by "csun" (WeChat login_client: "fenvalia" before curpg): username, password, openid, allaroundcode, state, curpg[, check]
        string[] packed = Common.TextToHtml(HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request.RawUrl.Substring(Request.RawUrl.IndexOf('?') + 1)))).Replace("fenvalia", "csun").Split(new string[] { "csun" }, StringSplitOptions.None);
        // A plain query such as state=a&curpg=b has no "csun", so it splits into one part and
        // falls through; the packed form has at least six parts (username to curpg).
        if (packed.Length > 5)
        {
            wx_login(packed);
            return;
        }

        string SYM_HStitle;
        state = Request.QueryString["state"];
        // Execution goes on after the redirect script is written for a 非職員 row, so the rest of
        // Page_Load still runs for that user.
        SYM_HStitle = sa.SQLReader("SELECT state FROM empinf where am_id = '" + SqlText(state) + "' ").ToString();
        if (SYM_HStitle == "非職員")
        {
            Response.Write("<script>window.location='http://hs.portal.example/Login.asp'</script>");
        }

        openid = Request.QueryString["openid"];
        state = Request.QueryString["state"];
        curpg = Request.QueryString["curpg"];
        check = Request.QueryString["check"];
        // Missing optional parameters become empty strings, so later comparisons and SQL
        // concatenation never receive null.
        if (check == null)
        {
            check = "";
        }
        allaroundcode = Request.QueryString["allaroundcode"];
        if (allaroundcode == null)
        {
            allaroundcode = "";
        }

        chevent = Request.QueryString["chevent"];
        if (chevent == null)
        {
            chevent = "";
        }
        chparameter1 = Request.QueryString["chparameter1"];
        if (chparameter1 == null)
        {
            chparameter1 = "";
        }
        chparameter2 = Request.QueryString["chparameter2"];
        if (chparameter2 == null)
        {
            chparameter2 = "";
        }
        chparameter3 = Request.QueryString["chparameter3"];
        if (chparameter3 == null)
        {
            chparameter3 = "";
        }

        //公共号企业发送id及名称
        app_id = "YOUR_APP_ID";
        app_secret = "YOUR_APP_SECRET";
        // Whatever Get_Refresh_Token returns is passed to HashEncoding with the ticket and app_id,
        // so the signature changes with it.
        Random_code = Get_Refresh_Token();
        hd_id = "YOUR_AGENT_ID";
        hd_name = "示例网络科技有限公司";
        hd_corpsecret = "YOUR_CORP_SECRET";
        hd_app_secret = "YOUR_APP_SECRET";
        hd_corpid = "YOUR_APP_ID";
        hd_app_id = "YOUR_APP_ID";
        // savetime acts as an expiry: a row counts only while savetime is not yet past, and the
        // newest such row wins.
        access_token = sa.SQLReader("select top 1 value from hkqy_access_token where savetime>=getdate() order by ID desc").ToString();//查询是否已存在可用的access_token
        string ticket = sa.SQLReader("select top 1 ticket from jsapi_ticket where savetime>=getdate() order by ID desc").ToString();//用于微信JS接口的临时票据
        // The token is fetched only inside this branch and only when no unexpired one was cached,
        // so a cached ticket means no remote calls at all.
        if (String.IsNullOrEmpty(ticket))//如果JSapi_ticket过期,则重新获取
        {
            //获取账户access_token
            if (String.IsNullOrEmpty(access_token))
            {
                access_token = get_ac_token(hd_corpid, hd_corpsecret);
            }
            get_ticket = get_jsapi_ticket(access_token);
            if (!String.IsNullOrEmpty(get_ticket))//如果JSapi_ticket过期,则重新获取
            {
                // The fetched ticket is stored with the current time as savetime and is used for
                // this request's signature.
                sa.SQLExcute("insert into jsapi_ticket(ticket,savetime) values('" + SqlText(get_ticket) + "','" + System.DateTime.Now + "')");
                ticket = get_ticket;

            }
            else
            {
                ticket = get_ticket;
            }
        }
        string signature = HashEncoding(ticket, app_id, Random_code);

        //get_now_time 验证时间是否超过2分钟
        string JSAPI_exist_time = sa.SQLReader("select top 1 savetime from sendlog where ID > 60000000 and signInfo_signature = '" + SqlText(signature) + "'and msgno = '" + SqlText(curpg) + "'and openid = '" + SqlText(state) + "'and datediff(mi,savetime,getDate()) < 5 order by ID desc").ToString();

        // The SQL already limits matches to rows under 5 minutes old; get_now_time then narrows
        // that to 120, giving allowEnter 2, else 0; with no matching row allowEnter keeps its
        // earlier value.
        if (!String.IsNullOrEmpty(JSAPI_exist_time))
        {
            if (get_now_time(JSAPI_exist_time) <= 120)
            {
                allowEnter = 2;
            }
            else
            {
                allowEnter = 0;
            }

        }

        // With check "self" no password check runs here, and form_url is "." whatever openid
        // holds.
        if (check == "self")
        {
            if (openid == "yes")
            {
                form_url = ".";
            }
            else
            {
                form_url = ".";
            }
        }
        else
        {
            einf_ts = sa.SQLReader("SELECT einf_ts FROM empinf WHERE am_id = '" + SqlText(state) + "'").ToString();

            arn100144_prototype = System.Configuration.ConfigurationManager.ConnectionStrings["arnie_DB"].ConnectionString;
            // einf_ts from empinf is kept only when the arnie_DB connection string starts with
            // that prefix; otherwise it becomes "0", so checkpw looks up rows whose einf_ts is
            // '0'.
            if (arn100144_prototype.IndexOf("http://qy.portal.example/") == 0)
            {
            }
            else
            {
                einf_ts = "0";
            }
            checkpw();
            // Greater than 3, so a count of 4 or more shows the wait message and reads the lockout
            // value from chkEmpLoginFail.
            if (loginbeyond > 3)//输入密码错误超过三次
            {
                login_check_result = 0;
                login_cancel_until = chkEmpLoginFail();
                Response.Write("<script>alert('密码错误次数过多，请10分钟后再试')</script>");
            }
            // A first login with the initial password while the flag is "0" sets the flag to "1"
            // and needchange_pwd to "0"; in every other case any value other than "1" is
            // normalised to "0".
            if (SYM_Getcondition(state, "不需要修改初始密码") == "0" && password == "<INITIAL_PASSWORD>")//不需要修改初始密码
            {
                SYM_Setcondition(state, "不需要修改初始密码", "1", "1");//修改标志
                needchange_pwd = "0";
            }
            else
            {
                if (needchange_pwd != "1") needchange_pwd = "0";
            }            
        }
    }
    //packed login: the password (CSHash, as userinf keeps it) or an existing binding lets the user in; binds the openid, sets the WeChat cookies and goes on to curpg
    private void wx_login(string[] packed)
    {
        _SQLAccessor sa = new _SQLAccessor();
        Base64NameSpace.Base64 b = new Base64NameSpace.Base64();
        // packed[3] and packed[4] (allaroundcode, state) and any check part are not read here.
        string username = b.deCode_base64(packed[0]), pwd = b.deCode_base64(packed[1]), wx_openid = b.deCode_base64(packed[2]);
        curpg = b.deCode_base64(packed[5]);
        // The binding row records which platform the request came through, taken from the request
        // path.
        string platform = Request.Path.ToLower().Contains("weixin_oa_qiye") ? "weixin_qiye" : "weixin";
        string wx_id = sa.SQLReader("select top 1 id from userinf_weixin where username='" + SqlText(username) + "' and openid='" + SqlText(wx_openid) + "'").ToString();
        // With a binding and an empty pwd the password query is skipped; if pwd is given it must
        // match the CSHash stored for an unforbidden user even when a binding exists.
        if ((wx_id == "" || pwd != "") && sa.SQLReader("select top 1 id from userinf where username='" + SqlText(username) + "' and password='" + SqlText(new CSHashNamespace.CSHash().GetCSHash(pwd)) + "' and forbid='no'").ToString() == "")
        {
            Response.Write("<script>alert('密码错误')</script>");
            return;
        }
        // The insert happens only when this username/openid pair has no row yet, so repeat logins
        // add no duplicates.
        if (wx_id == "")
        {
            sa.SQLExcute("insert into userinf_weixin(username,openid,platform) values('" + SqlText(username) + "','" + SqlText(wx_openid) + "','" + platform + "')");
        }
        Common.SaveCookie("oabusyusername", username);
        Common.SaveCookie("oabusywxopenid", wx_openid);
        // curpg "home" goes to /MIS/weixin_oa/index_home.aspx, while "index_home" is used as is.
        Response.Redirect("/MIS/weixin_oa/" + (curpg.StartsWith("index_") ? "" : "index_") + curpg + ".aspx");
    }
    private static string SqlText(string value)
    {
        // Doubles single quotes so the value can sit inside a '...' SQL literal; null is returned
        // unchanged.
        return value == null ? null : value.Replace("'", "''");
    }
    private void checkpw()
    {
        _SQLAccessor sa = new _SQLAccessor();
        // Both lookups key on einf_ts and state, so einf_ts must be set by Page_Load before this
        // runs.
        password = sa.SQLReader("SELECT pwd FROM empinf where einf_ts = '" + SqlText(einf_ts) + "' and am_id = '" + SqlText(state) + "' ").ToString();

        oa_url = System.Configuration.ConfigurationManager.ConnectionStrings["arnie_DB"].ConnectionString;
        // A 离职 status stops the check here with login_check_result 0, before any password
        // comparison.
        if (sa.SQLReader("SELECT status FROM empinf where  einf_ts = '" + SqlText(einf_ts) + "' and am_id = '" + SqlText(state) + "' ").ToString() == "离职")
        {
            login_check_result = 0;
            Response.Write("<script>alert('该员工状态已离职，禁止登录，请联系管理员')</script>");
        }
        else
        {
           
            // info_pw is compared with the stored pwd as plain strings.
            string info = info_pw;
            if (info == password)
            {
                // On a match, pwhistory records "1"; failed attempts further down record "0".
                VKeepVaild();

                pwhistory(state, info_pw, "1", "");
                // A hasVisitJurisdiction result of 1 denies login even though the password
                // matched.
                if (hasVisitJurisdiction(state, "登入") == 1)
                {
                    login_check_result = 0;
                    Response.Write("<script>alert('该员工未开放权限登录，请联系管理员')</script>");
                }
                else
                {
                    // Both branches set allowEnter 1 and flag the initial password; only
                    // login_check_result differs, 1 for self and 2 otherwise.
                    if (check == "self")
                    {
                        allowEnter = 1;
                        login_check_result = 1;
                        if (info_pw == "<INITIAL_PASSWORD>")
                        {
                            needchange_pwd = "1";
                        }

                    }
                    
                    else
                    {
                        allowEnter = 1;
                        login_check_result = 2;
                        if (info_pw == "<INITIAL_PASSWORD>")
                        {
                            needchange_pwd = "1";
                        }

                    }

                }
            }
            else
            {
                if (check != "self")
                {
                    // A mismatch is still accepted once with the initial password while the flag
                    // is "0"; the flag then becomes "1", so a second such attempt takes the error
                    // path.
                    if (SYM_Getcondition(state, "不需要修改初始密码") == "0" && info_pw == "<INITIAL_PASSWORD>")//不需要修改初始密码
                    {
                        login_check_result = 2;
                        SYM_Setcondition(state, "不需要修改初始密码", "1", "1");//修改标志
                        needchange_pwd = "0";
                    }
                    else
                    {
                        // Each failure adds one to loginbeyond, which Page_Load checks against 3.
                        pwhistory(state, info_pw, "0", "");
                        Response.Write("<script>alert('密码错误')</script>");
                        loginbeyond = loginbeyond + 1;
                        login_check_result = 0;
                    }
                }
                else
                {
                    if (SYM_Getcondition(state, "不需要修改初始密码") == "0" && info_pw == "<INITIAL_PASSWORD>")//不需要修改初始密码
                    {
                        login_check_result = 1;
                        SYM_Setcondition(state, "不需要修改初始密码", "1", "1");//修改标志
                        needchange_pwd = "0";
                    }
                    else
                    {
                        pwhistory(state, info_pw, "0", "");
                        Response.Write("<script>alert('密码错误')</script>");
                        loginbeyond = loginbeyond + 1;
                        login_check_result = 0;
                    }

                }
            }
        }
    }
    private int chkEmpLoginFail()
    {
        _SQLAccessor sa = new _SQLAccessor();

        string SQLString;
        SQLString = sa.SQLReader("SELECT lastlogtime FROM empinf WHERE am_id = '" + SqlText(state) + "'").ToString();
        // With lastlogtime 09:00, at 09:15 the limit 09:10 has passed and lastlogtime is reset to
        // now; at 09:05 it stays unchanged.
        if (Convert.ToDateTime(SQLString).AddMinutes(10) < DateTime.Now)
        {
            SQLString = "update empinf set lastlogtime = '" + DateTime.Now + "' where am_id = '" + SqlText(state) + "'";
            sa.SQLExcute(SQLString);
        }

        SQLString = sa.SQLReader("select loginDefend from empinf where  am_id = '" + SqlText(state) + "'").ToString();

        // loginDefend is returned as an int; Convert.ToInt32 throws FormatException when the value
        // is not numeric text, including an empty string.
        return Convert.ToInt32(SQLString);
    }
}
