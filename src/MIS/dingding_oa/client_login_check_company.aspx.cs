/*
 * Checks a posted login (username, password, userid, a code and a state) and answers with a
 * plain-text line starting "pass{CS}", followed by a doubly encoded target address for
 * dd_login_check_user.aspx. Page_Load validates the input and, if it passes, calls goYanfaServer,
 * which builds a relative address. goClientWeb instead looks up the company's own OA site and
 * calls saveClientSendInfo before building an absolute address. goTryUseWeb builds the same
 * payload against a fixed trial host. The request values are copied into the page fields first,
 * and every builder reads them from there, so they must be filled before any builder runs.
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
using System.Data.OleDb;

public partial class MIS_dingding_oa_login_check_company : System.Web.UI.Page
{
    #region 变量集

    /// <summary>
    /// 页面上传的信息
    /// </summary>
    protected string username = "";
    protected string password = "";
    protected string company_name = "";
    protected string allaroundcode = "";
    protected string userid = "";
    protected string state = "";

    /// <summary>
    /// 页面传入-判断是否为远程访问
    /// </summary>
    protected string send = "";

    /// <summary>
    /// 钉钉OA地址
    /// </summary>
    protected string oa_url = "";

    /// <summary>
    /// 钉钉OA外网域名
    /// </summary>
    protected string oa_website = "";

    /// <summary>
    /// 是否试用的标识符
    /// </summary>
    protected string tryflag = "";
    /// <summary>
    /// Fixed to "newmsg" in Page_Load and sent as the last payload segment.
    /// </summary>
    protected string curpg = "";

    #endregion 变量集区

    #region 页面加载
    protected void Page_Load(object sender, EventArgs e)
    {
        //判断是否是远程访问
        send = Request["send"];

        string tryname = Request["username"] ?? "";
        string trypaw = Request["password"] ?? "";

        //用户名防灌值
        username = Common.FilterWord(tryname);

        //密码防灌值
        password = Common.FilterWord(trypaw);

        // Decoding runs URL first, then HTML, so an entity-encoded name arriving inside a
        // URL-encoded value ends up as plain text.
        company_name = System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(Request["company_name"] ?? ""));

        // The userid is taken only from the posted form, not the query string, and it is not
        // filtered.
        userid = Request.Form["userid"] ?? "";
        state = Common.FilterWord(Request.Form["state"] ?? "");
        curpg = "newmsg";

        allaroundcode = Request.Form["allaroundcode"] ?? "";

        bool flaged = true;

        // FilterWord's result is compared with the raw value, so any character the filter would
        // change or remove rejects the login instead of being silently stripped.
        if (trypaw != password || tryname != username)
        {
            Response.Write("用户名或密码存在特殊字符！");
            flaged = false;
        }
        // Appending "CS" and comparing to "CS" is true only for an empty string, and a null also
        // concatenates as empty. All three checks run, so several messages can be written in one
        // response.
        if (username + "CS" == "CS" || password + "CS" == "CS" || allaroundcode + "CS" == "CS")
        {
            Response.Write("请将表单补充完整。");
            flaged = false;
        }
        if (userid + "CS" == "CS")
        {
            Response.Write("参数丢失，请重新进入。");
            flaged = false;
        }

        if (flaged)
        {
            // Only this path is taken from Page_Load.
            goYanfaServer();
        }
    }
    #endregion 页面加载

    #region 内部服务器跳转
    /// <summary>
    /// 内部服务器跳转
    /// </summary>
    private void goYanfaServer()
    {
        // Each value is Base64-encoded separately, so "csun" can act as a separator.
        string username_e = new Base64NameSpace.Base64().enCode_base64(username);
        string password_e = new Base64NameSpace.Base64().enCode_base64(password);
        string userid_e = new Base64NameSpace.Base64().enCode_base64(userid);
        string allaroundcode_e = new Base64NameSpace.Base64().enCode_base64(allaroundcode);
        string state_e = new Base64NameSpace.Base64().enCode_base64(state);
        string curpg_e = new Base64NameSpace.Base64().enCode_base64(curpg);

        string developsend;
        string realsend;

        // The segment order is username, password, userid, allaroundcode, state, curpg, and the
        // receiving page has to split the string in that same order.
        developsend = username_e + "csun" + password_e + "csun" + userid_e + "csun" + allaroundcode_e + "csun" + state_e + "csun" + curpg_e;
        developsend = System.Web.HttpUtility.HtmlEncode(developsend);
        // The payload is encoded here, and then the whole address is encoded again below. For
        // example, a Base64 "+" becomes "%2b" here and "%252b" in the final output.
        developsend = System.Web.HttpUtility.UrlEncode(developsend);

        realsend = "dd_login_check_user.aspx?" + developsend;

        // The Replace turns any "+" that UrlEncode produced for a space into "%20".
        Response.Write("pass{CS}" + System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(realsend)).Replace("+", "%20"));
    }
    #endregion 内部服务器跳转

    #region 客户OA跳转
    /// <summary>
    /// 客户OA跳转
    /// </summary>
    private void goClientWeb()
    {
        DbconnPriverioNameSpace.DbconnPriverio gointo = new DbconnPriverioNameSpace.DbconnPriverio();

        // Only the first matching row is used if company_name has more than one entry.
        string sql_go2url = "select top 1 go2url,oa_website,over_time FROM customer_go2url WHERE company_name='" + SqlText(company_name) + "'";
        DataTable tb_go2url = gointo.GetDataSet(sql_go2url, "dt").Tables["dt"];

        if (tb_go2url != null && tb_go2url.Rows.Count > 0)
        {
            bool flaged = true;

            oa_url = tb_go2url.Rows[0]["go2url"].ToString();
            oa_website = tb_go2url.Rows[0]["oa_website"].ToString();
            string over_time = tb_go2url.Rows[0]["over_time"].ToString();

            if (oa_website == "")
            {
                Response.Write("该单位没有外网OA域名。");
                flaged = false;
            }

            // A positive Compare means the current time is past over_time, so the service is
            // treated as expired.
            if (System.DateTime.Compare(System.DateTime.Now, System.Convert.ToDateTime(over_time)) > 0)
            {
                Response.Write("该单位的服务已过期。");
                flaged = false;
            }

            if (flaged)
            {
                if (oa_website + "CS" != "CS")
                {
                    if (Common.Right(oa_website, 1) == "/")
                    {
                        oa_website = Common.Left(oa_website, oa_website.Length - 1);
                    }

                    // Contains, not StartsWith, is used here, so a scheme anywhere in the string
                    // counts.
                    if (!oa_website.Contains("http://") && !oa_website.Contains("https://"))
                    {
                        oa_website = "http://" + oa_website;
                    }
                }

                //保存钉钉传送账户信息
                saveClientSendInfo();

                string username_e = new Base64NameSpace.Base64().enCode_base64(username);
                string password_e = new Base64NameSpace.Base64().enCode_base64(password);
                string userid_e = new Base64NameSpace.Base64().enCode_base64(userid);
                string allaroundcode_e = new Base64NameSpace.Base64().enCode_base64(allaroundcode);
                string state_e = new Base64NameSpace.Base64().enCode_base64(state);
                string curpg_e = new Base64NameSpace.Base64().enCode_base64(curpg);

                string developsend;
                string realsend;

                developsend = username_e + "csun" + password_e + "csun" + userid_e + "csun" + allaroundcode_e + "csun" + state_e + "csun" + curpg_e;
                // Unlike the other two builders, this path also runs the payload through
                // Common.HtmlToText before encoding.
                developsend = Common.HtmlToText(developsend);
                developsend = System.Web.HttpUtility.HtmlEncode(developsend);
                developsend = System.Web.HttpUtility.UrlEncode(developsend);

                realsend = oa_website + "/mis/dingding_oa/dd_login_check_user.aspx?" + developsend;

                Response.Write("pass{CS}" + System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(realsend)).Replace("+", "%20"));
            }
        }
        else
        {
            // The character count is echoed so stray spaces or hidden characters in the name can
            // be noticed.
            Response.Write("“" + company_name + "”（字数:" + company_name.Length + "）您输入的单位名称未开通钉钉版OA，请联系客服开通。");
        }
    }

    #endregion 客户OA跳转

    #region 钉钉试用版跳转
    /// <summary>
    /// 钉钉试用版跳转
    /// </summary>
    private void goTryUseWeb()
    {
        string username_e = new Base64NameSpace.Base64().enCode_base64(username);
        string password_e = new Base64NameSpace.Base64().enCode_base64(password);
        string userid_e = new Base64NameSpace.Base64().enCode_base64(userid);
        string allaroundcode_e = new Base64NameSpace.Base64().enCode_base64(allaroundcode);
        string state_e = new Base64NameSpace.Base64().enCode_base64(state);
        string curpg_e = new Base64NameSpace.Base64().enCode_base64(curpg);

        string developsend;
        string realsend;

        developsend = username_e + "csun" + password_e + "csun" + userid_e + "csun" + allaroundcode_e + "csun" + state_e + "csun" + curpg_e;
        developsend = System.Web.HttpUtility.HtmlEncode(developsend);
        developsend = System.Web.HttpUtility.UrlEncode(developsend);

        // Same payload as goYanfaServer, but with an absolute address on the trial host.
        realsend = "https://www.oa-trial.example/mis/dingding_oa/dd_login_check_user.aspx?" + developsend;

        Response.Write("pass{CS}" + System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(realsend)).Replace("+", "%20"));
    }
    #endregion 钉钉试用版跳转

    #region 保存远程传过来的钉钉账户信息
    /// <summary>
    /// 保存远程传过来的钉钉账户信息
    /// </summary>
    private void saveClientSendInfo()
    {
        DbconnPriverioNameSpace.DbconnPriverio saveToml = new DbconnPriverioNameSpace.DbconnPriverio();
        // The record is matched by userid: an existing row is updated, and otherwise a new row is
        // inserted.
        string sql_check = "select top 1 id,status from dingding_client where userid='" + SqlText(userid) + "'";
        DataTable tb_check = saveToml.GetDataSet(sql_check, "dt").Tables["dt"];

        int res = 0;
        string lastsql = "";

        if (null != tb_check && tb_check.Rows.Count > 0)
        {
            string client_id = tb_check.Rows[0]["id"].ToString();
            string status = tb_check.Rows[0]["status"].ToString();

            // A status of "1" marks a banned account. Response.End stops the page, so no update
            // and no address follow.
            if (status + "CS" == "1CS")
            {
                Response.Write("该账号已被封禁。");
                Response.End();
            }

            // input_time is only set on update, and it uses the server's current culture format.
            string sql_update = "update dingding_client set username='" + SqlText(username) + "',company_all_name='" + SqlText(company_name) + "',oa_url='" + SqlText(oa_url) + "',input_time='" + System.DateTime.Now.ToString() + "' where id='" + SqlText(client_id) + "'";
            res = saveToml.ExecSQL(sql_update);
            lastsql = sql_update;
        }
        else
        {
            string sql_save = "insert into dingding_client(userid,username,company_all_name,oa_url)values('" + SqlText(userid) + "','" + SqlText(username) + "','" + SqlText(company_name) + "','" + SqlText(oa_url) + "')";
            res = saveToml.ExecSQL(sql_save);
            lastsql = sql_save;
        }

        // Any nonzero ExecSQL result takes this branch. The statement is logged and the response
        // is ended.
        if (res != 0)
        {
            DbconnPriverioNameSpace.DbconnPriverio log = new DbconnPriverioNameSpace.DbconnPriverio();
            // Quotes are doubled again so the already-built SQL text can be stored as a string
            // literal.
            lastsql = lastsql.Replace("'", "''");
            string sql_log = "insert into operation_log(module_name,return_info)values('钉钉OA：client_login_check_company.aspx','" + lastsql + "')";
            log.ExecSQL(sql_log);
            Response.Write("保存为自动登录时出错，请联系晨光客服。");
            Response.End();
        }
    }
    #endregion 保存远程传过来的钉钉账户信息

    /// <summary>
    /// SQL字符串转义
    /// </summary>
    private static string SqlText(string value)
    {
        // Doubles single quotes for use inside a '...' literal, for example O'Neil becomes
        // O''Neil. A null input returns null.
        return value == null ? null : value.Replace("'", "''");
    }
}
