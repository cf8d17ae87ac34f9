using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class SELREVO_system_setup_load_goods_time : System.Web.UI.Page
{
	/// <summary>
	/// Page-wide fields are public so the .aspx markup can read them through &lt;%= %&gt; and
	/// data-binding expressions; the list's first column renders user_operating_center_name in
	/// every row.
	/// </summary>
	public string tmp_astr, y, m, d, h, mi, actionType,user_operating_center_name;
	public string user_code,user_name,loginurl,user_emp_code,user_dept_code,user_dept_name,user_post_code,user_post_name,user_corporation_code,user_corporation_name,user_operating_center_code,user_is_customer,user_appoint_customer_code,user_appoint_transport_code,user_band_customer_code;
	public MyComFunction mcf = new MyComFunction(true);
	public DBO dbo;
	SqlConnection conn;
	SqlCommand cmd;
	
    protected void Page_Load(object sender, EventArgs e)
    {
		dbo = DBO.CreateInstance();
		conn = dbo.createconn();
		cmd = new SqlCommand();
		user_operating_center_name = Session["user_operating_center_name"] as String;
		user_code = Session["user_code"] as String;
		user_name = Session["user_name"] as String;
		user_emp_code = Session["user_emp_code"] as String;
		user_dept_code = Session["user_dept_code"] as String;
		user_dept_name = Session["user_dept_name"] as String;
		user_post_code = Session["user_post_code"] as String;
		user_post_name = Session["user_post_name"] as String;
		user_corporation_code = Session["user_corporation_code"] as String;
		user_corporation_name = Session["user_corporation_name"] as String;
		user_operating_center_code = Session["user_operating_center_code"] as String;
		user_is_customer = Session["user_is_customer"] as String;
		user_appoint_customer_code = Session["user_appoint_customer_code"] as String;
		user_appoint_transport_code = Session["user_appoint_transport_code"] as String;
		user_band_customer_code = Session["user_band_customer_code"] as String;
		// Any missing, empty or single-space user_code counts as not signed in.
		if(user_code==null || user_code=="" || user_code==" ")
		{	
			// Redirects window.parent rather than the page itself so that, inside a frame, the
			// whole layout goes to login.
			Response.Write("<script lanage=javascript>window.parent.location.href='/login.aspx';</script>");
			// Response.End stops the request here, so no rendering follows for an anonymous user.
			Response.End();
		}
	}
}
