/*
 * Serves one mobile-app request for a user identified by the username query parameter, answering
 * either with a short status word or by filling the protected fields that the page markup reads.
 * Page_Load rejects the request unless username and page_sn are both given and the page serial
 * passes check_pagesn_db, then takes one of three paths: a ck7 status check, an updt_push write of
 * the push client id, or a full load. The full load reads permission 00.100185 and the host, then
 * calls get_user_info, get_getui_cid and online_time in that order. get_user_info builds its image
 * URLs from park_url, so park_url must be set before it runs.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;

using System.Data;
using System.Net;
using System.IO;

using DbConnNameSpace;
using UserPopedomNameSpace;
using AppCellPopedomNamespace;
using AllAroundinfoNameSpace;
using CheckAppPagesnNamespace;

public partial class MIS_app_msg_main_sett : System.Web.UI.Page, IRequiresSessionState
{
    protected string user_id = "";
    protected string user_username = "";    
    protected string user_name = "";
    protected string username = "";
    protected string user_dept = "";
    
    /// <summary>
    /// This default is put back by get_user_info whenever the database column is empty, so the
    /// field is never left blank once a user row is found.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_post_name = "";

    protected string all_popedom = "";

    protected string send_content = "";
    protected string user_menber_id = "";
    protected string userpic = "";
    protected string userpic_error = "";
    protected string icon_go_act = "";

    /// <summary>
    /// Set to 1 on every rejected path in Page_Load, so the markup can tell a refused request from
    /// a loaded one.
    /// </summary>
    protected int passFlag = 0;
    protected string park_url = "";
    /// <summary>
    /// Becomes "yes" only in get_getui_cid, and only when the stored client id is usable.
    /// </summary>
    protected string enable_getui_push = "";

    protected string arninfo100241 = "";
    protected string arninfo100241txt = "";
    protected string arninfo100241detail = "";

    protected string getui_cid_v2 = "";
    protected int popedom100185 = 0;
    protected string teststr = "";
    protected string gourl = "";
    protected string wpnvc_app = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Appending "CS" and comparing to "CS" below is a null-or-empty test: null + "CS" and "" +
        // "CS" both give "CS".
        username         = Common.FilterWord(Request["username"] ?? "");
        string page_sn   = Common.FilterWord(Request["page_sn"] ?? "");        
        wpnvc_app = Common.FilterWord(Request["wpnvc_app"] ?? "");

        user_username = username;
      
        string check_ok = Request["ck7"];
        string ck_push = Request["ck_push"];
        string updt_push = Request["updt_push"];
        
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("参数错误");
            passFlag = 1;
            Response.End();
            return;
        }

        DbConn MyOAConn = new DbConn();
    
        //验证页面编号
        int page_sn_any = 1;
        CheckAppPagesn check_propedom = new CheckAppPagesn();
        // check_pagesn_db must return exactly 1; any other value ends the response with a message
        // stamped with the server time.
        page_sn_any = check_propedom.check_pagesn_db(username, page_sn);
        if (page_sn_any != 1)
        {
            Response.Write("验证未通过，请重新登录后再试。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            passFlag = 1;
            Response.End();
            return;
        }

        
        AppCellPopedomNamespace.AppCellPopedom TheAppCellSysPopedom = new AppCellPopedomNamespace.AppCellPopedom();
        // A positive result means registration is refused. The ck7 branch reports this itself, and
        // the full load rejects on it further down.
        int cell_check_sys = TheAppCellSysPopedom.GetCell("100177", username);

        // This status check ends the response in both cases. Only when the check passes does it
        // write "check_ok" and refresh the online timestamps.
        if (check_ok + "CS" == "yesCS")
        {
            if (cell_check_sys > 0)
            {
                Response.Write("注册码过期或者超出人数");
                passFlag = 1;                
            }
            else
            {
                Response.Write("check_ok");
                online_time(username);
            }
            Response.End();
            return;
        }


        if (updt_push + "CS" == "yesCS")
        {
            update_getui_cid();
            Response.End();
            return;
        }
        
        if (cell_check_sys > 0)
        {
            Response.Write("注册码过期或者超出人数");
            passFlag = 1;
            Response.End();
            return;
        }

        //权限开始
        
        popedom100185 = new UserPopedom().AppGet_userpopedom(username, "00.100185");
        park_url = new AllAroundinfo().Get_allaroundinfo(100204, 0);
        // An empty setting falls back to the Host header of the current request. get_user_info
        // then uses this value as the host in the user's image URLs.
        if (park_url + "CS" == "CS")
        {
            park_url = HttpContext.Current.Request.ServerVariables["http_host"];
        }
        
        get_user_info(username);
        get_getui_cid();        
        online_time(username);
    }

    
    private string getCompanySn()
    {
        string info_content_1 = "";

        DbConn MyOAConn = new DbConn();
        // Returns "" when no row has interid 100024. Only the first row is read.
        string mysql = "select info_content_1 from all_around_information where interid=100024";
        DataTable MyTab = MyOAConn.GetDataSet(mysql, "dt").Tables["dt"];
        if (MyTab != null && MyTab.Rows.Count > 0)
        {
            info_content_1 = MyTab.Rows[0]["info_content_1"].ToString();
        }

        return info_content_1;
    }

    private static string sql_quote(string value)
    {
        // Doubles each single quote so a value stays inside its SQL string literal, for example
        // O'Neil becomes O''Neil. A null value gives "".
        return value == null ? "" : value.Replace("'", "''");
    }

    private void get_getui_cid()
    {
        DbConn MyOAConn = new DbConn();
        string phone_sn = Common.FilterWord(Request["phone_sn"] ?? "");
        string clientid = Common.FilterWord(Request["clientid"] ?? "");

        // Only an active (app_status '1') binding of this user and device is read, and if several
        // match, the first row wins.
        string mysql = "SELECT getui_cid_v2 from userinf_app where username='" + sql_quote(username) + "' and phone_sn='" + sql_quote(phone_sn) + "' and app_status='1'";
        DataSet ds = MyOAConn.GetDataSet(mysql, "user_infTable");
        DataTable MyTable = ds.Tables["user_infTable"];

        if (MyTable != null && MyTable.Rows.Count > 0)
        {
            getui_cid_v2 = MyTable.Rows[0]["getui_cid_v2"].ToString();

            // Empty, "undefined" and "nopush" all count as no push id, leaving enable_getui_push
            // at "".
            if (getui_cid_v2 + "CS" != "CS" && getui_cid_v2 + "CS" != "undefinedCS" && getui_cid_v2 + "CS" != "nopushCS")
            {
                enable_getui_push = "yes";
            }
        }
    }

    private void update_getui_cid()
    {
        DbConn MyOAConn = new DbConn();
        string phone_sn = Common.FilterWord(Request["phone_sn"] ?? "");
        string clientid = Common.FilterWord(Request["clientid"] ?? "");

        // Finds the active binding by username and phone_sn, then updates it by its id. With no
        // match, the response is "no_user_error".
        string mysql = "SELECT id from userinf_app where username='" + sql_quote(username) + "' and phone_sn='" + sql_quote(phone_sn) + "' and app_status='1'";
        DataSet ds = MyOAConn.GetDataSet(mysql, "user_infTable");
        DataTable MyTable = ds.Tables["user_infTable"];

        if (MyTable != null && MyTable.Rows.Count > 0)
        {
            string id = MyTable.Rows[0]["id"].ToString();
            string mysqlu = "update userinf_app set getui_cid_v2='" + sql_quote(clientid) + "' where id='" + sql_quote(id) + "'";
            int u = MyOAConn.ExecSQL(mysqlu);

            // An ExecSQL return of 0 is reported as "info_ok", and any other value is reported as
            // "sql_error".
            if (u == 0)
            {
                Response.Write("info_ok");
            }
            else
            {
                Response.Write("sql_error");
            }
        }
        else
        {
            Response.Write("no_user_error");
        }
    }

    private void get_user_info(string username)
    {
        DbConn MyOAConn = new DbConn();
        // Setting 100144 gives the URL scheme, and "http" is used when it is empty.
        string http_header = new AllAroundinfo().Get_allaroundinfo(100144, 1);
        if (http_header + "CS" == "CS")
        {
            http_header = "http";
        }
        string menusql = "select ID,name,inner_id,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + sql_quote(username) + "'";
        DataSet ds = MyOAConn.GetDataSet(menusql, "menuTable");
        DataTable MyTable = ds.Tables["menuTable"];

        if (MyTable != null && MyTable.Rows.Count > 0)
        {
            user_id = MyTable.Rows[0]["ID"].ToString();
            user_name = MyTable.Rows[0]["name"].ToString();
            user_dept = MyTable.Rows[0]["userdept"].ToString();
            user_menber_id = MyTable.Rows[0]["inner_id"].ToString();
            user_position_all_code = MyTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = MyTable.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_post_name = MyTable.Rows[0]["post_name"].ToString();

            // The current time is added as a query string, so the URL changes on each load, at
            // most once per second. If the file is missing under the application root, the default
            // image is used instead.
            userpic = http_header + "://" + park_url + "/files/user_pic/" + user_menber_id + "_nEO_img.jpg?" + DateTime.Now.ToString("yyyyMMddHHmmss");
            if (File.Exists(Server.MapPath("~") + "files\\user_pic\\" + user_menber_id + "_nEO_img.jpg") == false)
            {
                userpic = http_header + "://" + park_url + "/mis/weixin_oa/images/online_user.jpg";
            }
            
            // The fallback and icon URLs are set only when a user row exists. Otherwise they stay
            // "".
            userpic_error = http_header + "://" + park_url + "/mis/weixin_oa/images/online_user.jpg";
            icon_go_act = http_header + "://" + park_url + "/mis/weixin_oa/images/icon-go-act.png";
        }
    }

    private void online_time(string username)
    {
        DbConn MyOAConn = new DbConn();
        string safe_username = sql_quote(username);
        // One batch of three updates stamps the server time (getdate) on the user, on the user's
        // app bindings, and on the user's white-list entries with ip_type 2.
        string mysql = "update userinf set app_online_time=getdate() where username='" + safe_username + "';update userinf_app set app_apply_time=getdate() where username='" + safe_username + "';update mis_white_list set input_time=getdate() where inputor='" + safe_username + "' and ip_type=2;";
        MyOAConn.ExecSQL(mysql);
    }

    /// <summary>
    /// Posts str as a form body encoded in GB2312, with a 3000 ms timeout, and returns the response
    /// text.
    /// </summary>
    private string rest(string url, string str)
    {
        Uri uri = new Uri(url);
        string result = "";
        HttpWebRequest req = HttpWebRequest.Create(uri) as HttpWebRequest;
        req.Method = "POST";
        req.ContentType = "application/x-www-form-urlencoded";
        req.Timeout = 3000;
        StringBuilder builder = new StringBuilder();
        builder.Append(str);
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("gb2312");
        byte[] data = enc.GetBytes(builder.ToString());
        req.ContentLength = data.Length;

        using (Stream reqStream = req.GetRequestStream())
        {
            reqStream.Write(data, 0, data.Length);
        }
        StreamReader sr;
        try
        {
            using (HttpWebResponse res = req.GetResponse() as HttpWebResponse)
            {
                sr = new StreamReader(res.GetResponseStream());
                result = sr.ReadToEnd();
            }
            return result;
        }
        catch (WebException e)
        {
            using (StreamReader sr1 = new StreamReader(e.Response.GetResponseStream()))
            {
                return sr1.ReadToEnd();
            }
        }
    }
}
