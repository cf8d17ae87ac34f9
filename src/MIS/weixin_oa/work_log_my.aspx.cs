/*
 * Validates the caller's login cookie, then works out whose records to show, for which month, and
 * that user's display name, storing each in a protected field. Page_Load picks one of two
 * validation checks. The query step runs only when that check returns 1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using DbConnNameSpace;
using UserEfficacyNameSpace;

public class MIS_weixin_oa_work_log_my : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected string username = "";
    
    protected string target = "";
    
    protected string search_date = "";
    
    protected string viewdate = "";
    
    protected string target_name = "";
    
    protected int checkresult = 1;
    
    protected void Page_Load(object sender, System.EventArgs e) {
        // A non-empty verify-code cookie selects the AppXxt check; otherwise the wx check runs.
        if(Common.GetCookie("oabusyappverifycode") != "") {
            checkresult = checkXxtCookie();
        } else {
            checkresult = checkCookie();
        }

        if (checkresult == 1) {
            get_notice_list();
        }
    }

    private int checkXxtCookie() {
        int result = 1;
        UserEfficacy ue = new UserEfficacy();
        int status_code = ue.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        // Any non-zero status is a failure. Unlike checkCookie, this only shows an alert and does
        // not redirect.
        if(status_code != 0) {
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return result;
    }
    
    private int checkCookie() {
        int result = 1;
        UserEfficacy ue = new UserEfficacy();
        int status_code = ue.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        DDCommon dd = new DDCommon();
        string reloginindex = dd.getReLoginIndex();
        if(status_code != 0) {
            result = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='"+ reloginindex +"'</script>");
        }
        return result;
    }
    
    private void get_notice_list() {
        target = (Request["target"] ?? "");
        viewdate = (Request["viewdate"] ?? "");
        
        int searchmonth = DateTime.Now.Month;
        // Appending "CS" makes this true only when the parameter is non-empty, because null + "CS"
        // is "CS".
        if ((Request["mymonth"] + "CS") != "CS")
        {
            searchmonth = Convert.ToInt32(Request["mymonth"] ?? "");
        }

        int searchyear = DateTime.Now.Year;
        if ((Request["myyear"] + "CS") != "CS")
        {
            searchyear = Convert.ToInt32(Request["myyear"] ?? "");
        }

        // Month 3 of year Y becomes "Y-03".
        search_date = searchyear.ToString() + "-" + searchmonth.ToString().PadLeft(2,'0');

        username = Common.GetCookie("oabusyusername");

        // With no target given, the page shows the logged-in user's own records.
        if(target + "CS" == "CS") {
            target = username;
        }

        DbConn dc = new DbConn();
        // Single quotes are doubled before the value is put into the SQL literal.
        string strsql = "select name from userinf where username='" + target.Replace("'", "''") + "'";
        System.Data.DataTable dt_userinf = dc.GetDataSet(strsql, "dt_userinf").Tables["dt_userinf"];
        // If no row matches, target_name stays empty.
        if (dt_userinf != null && dt_userinf.Rows.Count > 0)
        {
           target_name = dt_userinf.Rows[0]["name"].ToString();
        }
    }
}
