/*
 * Checks the caller's login cookies, fills the page's hidden fields and works out whether the user
 * may edit a CRM record. Page_Load first checks the WeChat cookie, then the app cookie. It writes
 * an error token and ends the response if the matching efficacy check returns a positive count, or
 * if neither cookie is present. Otherwise it sets edit_popedom to 1 when the user holds permission
 * "19.101724", and falls back to an ownership check on the record id from the request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;

public class MIS_mb_app_crm_client_trace_follow_up_feedback_add : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected System.Web.UI.HtmlControls.HtmlInputHidden post_url;
    protected System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected System.Web.UI.HtmlControls.HtmlInputHidden login_type;
	 protected string rqid = "";
	 protected string user_username = "";
     protected int popedom101724;
    protected int popedom101748;
    protected int edit_popedom;
   protected void Page_Load(object sender, EventArgs e)
    {
        user_username = Common.GetCookie("oabusyusername");//获取当前登录用户账号
        // A null or empty cookie plus "CS" equals "CS", so this branch runs only when the cookie
        // has a value.
        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")
        {
            UserEfficacyNameSpace.UserEfficacy CeoMB = new UserEfficacyNameSpace.UserEfficacy();
            int count = 0;
            count = CeoMB.wx_GetUserEfficacy();
            // Any count above zero rejects the request; zero lets the page go on.
            if (count > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }
        else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
        {
            UserEfficacyNameSpace.UserEfficacy CeoMB = new UserEfficacyNameSpace.UserEfficacy();
            int count = 0;
            count = CeoMB.AppXxt_GetUserEfficacy();
            if (count > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {
            Response.Write("info_error");
            Response.End();
        }
        String phone_sn_value = user_username;
        String wfid = "";
        rqid = Request["id"];
        // The post_url field always receives the empty wfid.
        post_url.Value = wfid;
        username.Value = user_username;
        phone_sn.Value = phone_sn_value;
        //获取编辑权限
        UserPopedomNameSpace.UserPopedom CeoUP = new UserPopedomNameSpace.UserPopedom();
        popedom101724 = CeoUP.AppGet_userpopedom(user_username, "19.101724");//修改权限
        edit_popedom = 0;
        // With a permission value below 1, edit rights depend on owning the record.
        if(popedom101724<1)
        {
            edit_popedom = get_client_info_view_popedom(rqid);
            }
        else
        {
            edit_popedom =1;
            }
        
    }
	
		private int get_client_info_view_popedom(String record_innerid)
	{
	//判断是否有编辑或修改权限
    int edit_part_popedom =0;
	 DbConnNameSpace.DbConn Conn = new DbConnNameSpace.DbConn();
     // Single quotes are doubled to escape them. A row matches only for this id, owned by the
     // current user, with record_status 0.
     String sql2 = "select rid from CRM_records where rId='"+(record_innerid ?? "").Replace("'", "''")+"' and rusername='"+(user_username ?? "").Replace("'", "''")+"' and record_status=0";
                DataSet ds2 = Conn.GetDataSet(sql2, "menuTable");
                DataTable dt2 = ds2.Tables["menuTable"];
                // One or more rows grant edit (1); none leaves 0.
                if(dt2.Rows.Count > 0)
                {
                 edit_part_popedom =1;
                    }
return edit_part_popedom;
	}
}
