/*
 * Runs a WeChat-style client login page that identifies the caller by openid and state and
 * forwards them to login_check_user.aspx. A request missing either value goes to
 * QuavovexWeixinRedirect.aspx instead, and a postback forwards the entered credentials. The
 * weixin_client table links an openid to a username. checkOpenid reads that link, del_login_log
 * removes the active one when clinf asks for a fresh login, and saveClientSendInfo writes it after
 * a credential match. Every helper reads the openid field, so Page_Load sets it first. Both
 * forwards pack their values with enCode_base64 and join them with "csun".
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
using System.Data.SqlClient;
using System.Data.OleDb;
using DbConnNameSpace;


public partial class MIS_weixin_oa_Quavovex_login_client : System.Web.UI.Page
{
    protected int user_pri = 0, allowEnter = 0;
    /// <summary>
    /// Filled in Page_Load and read by every database helper below.
    /// </summary>
    protected string openid = "";
    protected string state = "";
    protected string curpg = "";
    protected string clinf = "";
    protected int login_check_result;

    protected void Page_Load(object sender, EventArgs e)
    {
        openid = Request["now_openid"] ?? "";
        // The x + "CS" == "CS" test is true only for an empty string, so the plain openid
        // parameter is used only when now_openid is missing or empty.
        if (openid + "CS" == "CS")
        {
            openid = Request["openid"] ?? "";
        }

        openid = Common.getCheckValue("openid", openid, "text", 255, 0);

        state = Request["state"] ?? "";
        curpg = Request["curpg"] ?? "";

        clinf = Request["clinf"] ?? ""; //用于判断是否重新登录，yes：需要，空值：不需要
        // Runs before checkOpenid so that a requested re-login removes the active binding and the
        // lookup below then finds none.
        if (clinf + "CS" == "yesCS")
        {
            del_login_log();
        }

        // Response.Redirect ends the response, so when checkOpenid forwards, nothing after this
        // runs.
        if (openid + "CS" != "CS" && state + "CS" != "CS")
        {
            checkOpenid("self");
        }

        // Each known curpg maps to its own redirect state, and an unknown or empty curpg falls
        // back to the news target. This redirect also ends the response, so the postback branch is
        // reached only when both openid and state are present.
        if (openid + "CS" == "CS" || state + "CS" == "CS")
        {
            string qs = "";
            if (curpg == "index_mydesk")
            {
                qs = "weixin_mydesk_redirect";
            }
            else if (curpg == "index_email")
            {
                qs = "weixin_email_redirect";
            }
            else if (curpg == "index_newmsg")
            {
                qs = "weixin_news_redirect";
            }
            else if (curpg == "index_chatlist")
            {
                qs = "weixin_chat_redirect";
            }
            else if (curpg == "index_setting")
            {
                qs = "weixin_setup_redirect";
            }
            else
            {
                qs = "weixin_news_redirect";
            }
            Response.Redirect("QuavovexWeixinRedirect.aspx?state=" + qs);
        }

        if (IsPostBack)
        {
            string username = Request.Form["username"] ?? "";
            string password = Request.Form["password"] ?? "";
            string allaroundcode = Request.Form["allaroundcode"] ?? "";
            string check_type = "self";

            string xusername = new Base64NameSpace.Base64().enCode_base64(username);
            string xpassword = new Base64NameSpace.Base64().enCode_base64(password);
            string xopenid = new Base64NameSpace.Base64().enCode_base64(openid);
            string xallaroundcode = new Base64NameSpace.Base64().enCode_base64(allaroundcode);
            string xstate = new Base64NameSpace.Base64().enCode_base64(state);
            string xcurpg = new Base64NameSpace.Base64().enCode_base64(curpg);
            string xcheck_type = new Base64NameSpace.Base64().enCode_base64(check_type);

            // Seven fields in a fixed order separated by "csun": username, password, openid,
            // allaroundcode, state, curpg, check_type.
            string qryStr = xusername + "csun" + xpassword + "csun" + xopenid + "csun" + xallaroundcode + "csun" + xstate + "csun" + xcurpg + "csun" + xcheck_type;
            // The whole encoded string becomes the raw query string, with no parameter name.
            qryStr = HttpUtility.HtmlEncode(qryStr);
            qryStr = HttpUtility.UrlEncode(qryStr);
            string url = "login_check_user.aspx?" + qryStr;

            // The binding is saved only when the username and hashed password match a row with
            // forbid='no'. The forward below happens whether or not a row matched.
            if (new DbConn().GetDataSet("select id from userinf where username=@username and password=@password and forbid='no'", "dt", new string[,] { { "username", username }, { "password", new CSHashNamespace.CSHash().GetCSHash(password) } }).Tables["dt"].Rows.Count > 0)
            {
                saveClientSendInfo(username);
            }
            Response.Redirect(url);
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, and turns null into
    /// "". For example, a'b becomes a''b.
    /// </summary>
    private static string SqlText(string value)
    {
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }

    private void checkOpenid(string check_type)
    {
        // Only rows with status=0 count as an active binding.
        string qry = "select top 1 * from weixin_client where openid='" + SqlText(openid) + "' and status=0";
        DbConn MyConn = new DbConn();
        DataTable dt = MyConn.GetDataSet(qry, "dt").Tables["dt"];
        if (dt.Rows.Count > 0)
        {
            string c_id = dt.Rows[0]["id"].ToString();
            string oa_url = dt.Rows[0]["oa_url"].ToString();
            string oa_website = dt.Rows[0]["oa_website"].ToString();

            string xusername = new Base64NameSpace.Base64().enCode_base64(dt.Rows[0]["username"].ToString());
            string lus = Request["lus"];
            if (oa_website + "CS" != "CS" && Common.Right(oa_website, 1) == "/")
            {
                oa_website = Common.Left(oa_website, oa_website.Length - 1);
            }

            string xopenid = new Base64NameSpace.Base64().enCode_base64(dt.Rows[0]["openid"].ToString());
            string xstate = new Base64NameSpace.Base64().enCode_base64(state);
            string xcurpg = new Base64NameSpace.Base64().enCode_base64(curpg);
            string xcheck_type = new Base64NameSpace.Base64().enCode_base64(check_type);
            // The doubled separators leave the password and allaroundcode slots empty, keeping the
            // same seven-field layout as the postback string.
            string qryStr = xusername + "csuncsun" + xopenid + "csuncsun" + xstate + "csun" + xcurpg + "csun" + xcheck_type;
            qryStr = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(qryStr));

            // Forwards only when the row has a non-empty oa_website. Otherwise the method returns
            // and Page_Load carries on.
            if (oa_website + "CS" != "CS")
            {
                string url = "login_check_user.aspx?" + qryStr;
                Response.Redirect(url);
            }
        }
    }

    /// <summary>
    /// Returns the username stored for a matching mac, or an empty string when no row matches. When
    /// the stored username is empty, it returns ID_Card itself.
    /// </summary>
    private string get_username(string ID_Card)
    {
        string strUsername = "";
        DbConn MyConn = new DbConn();
        string strSql = "";
        strSql = "SELECT username FROM user_login_mac_table WHERE mac = '" + SqlText(ID_Card) + "'";
        DataSet myDataset = MyConn.GetDataSet(strSql, "menuTable");
        DataTable myTable = myDataset.Tables["menuTable"];
        if (myTable != null && myTable.Rows.Count > 0)
        {
            strUsername = myTable.Rows[0]["username"].ToString();
            if (strUsername + "CS" == "CS")
            {
                strUsername = ID_Card;
            }
        }

        return strUsername;
    }

    private void del_login_log()
    {
        string qry = "select top 1 * from weixin_client where openid='" + SqlText(openid) + "' and status=0";
        DbConn MyConn = new DbConn();
        DataTable dt = MyConn.GetDataSet(qry, "dt").Tables["dt"];
        if (dt.Rows.Count > 0)
        {
            string id = dt.Rows[0]["id"].ToString();

            // Deleting by id removes only the single row found above.
            MyConn.ExecSQL("delete from weixin_client where id='" + SqlText(id) + "'");
        }
    }

    private void saveClientSendInfo(string username)
    {
        string company_all_name = "";
        string oa_name = "";
        DbConn MyConn = new DbConn();
        // There is no status filter here, so blocked rows are found as well.
        string qry = "select top 1 id,status from weixin_client where openid='" + SqlText(openid) + "'";
        DataTable dt = MyConn.GetDataSet(qry, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string c_id = dt.Rows[0]["id"].ToString();
            string iStatus= dt.Rows[0]["status"].ToString();
            // A status of 1 writes a message, and Response.End stops the request before Page_Load
            // can redirect.
            if (iStatus + "CS" == "1CS")
            {
                Response.Write("该账号已被封禁。");
                Response.End();
            }
            // company_all_name and oa_name are always empty here, so saved rows get empty oa_url
            // and oa_website. input_time is the server's local time as a string.
            string strSql = "update weixin_client set username='" + SqlText(username) + "',company_all_name='" + company_all_name + "',oa_url='" + oa_name + "',oa_website='" + oa_name + "',input_time='" + System.DateTime.Now.ToString() + "' where id='" + SqlText(c_id) + "'";
            MyConn.ExecSQL(strSql);
        }
        else
        {
            // A new row sets no status or input_time values.
            string qry2 = "insert into weixin_client(openid,username,company_all_name,oa_url,oa_website)values('" + SqlText(openid) + "','" + SqlText(username) + "','" + company_all_name + "','" + oa_name + "','" + oa_name + "')";
            MyConn.ExecSQL(qry2);
        }
    }
}
