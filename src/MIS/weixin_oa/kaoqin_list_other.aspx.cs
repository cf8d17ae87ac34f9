/*
 * On load, checks the UserEfficacy status and stores the cookie username. A nonzero status sends
 * an expired-login alert script that redirects to the re-login address, then ends the response.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Data.SqlClient;
using System.Web.Util;
public class MIS_weixin_oa_kaoqin_list_other : Page, System.Web.SessionState.IRequiresSessionState
{
	protected string username = "";

	protected void Page_Load(object sender, EventArgs e)
	{

		checkCookie();
	}
	private int checkCookie()
	{
		int checkout = 1;



		int sum = Convert.ToInt32((new UserEfficacyNameSpace.UserEfficacy()).wx_GetUserEfficacy());

		username = Common.GetCookie("oabusyusername");
		DDCommon ddc = new DDCommon();
		string loginIndex = ddc.getReLoginIndex();
		// Any nonzero status, such as 1, blocks the page; zero lets it render.
		if (sum != 0)
		{
			checkout = 0;
			Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + loginIndex + "'</script>");
			// Response.End aborts the request by throwing; swallowing that keeps it from surfacing
			// as an error.
			try { Response.End(); }
			catch (Exception) { }

		}
		return checkout;
	}
}
