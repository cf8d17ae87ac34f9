/*
 * Loads an official document's title and HTML body for display, but only after a login check.
 * Page_Load chooses the check by whether a verify-code cookie is set. Either check stores the user
 * name and returns 1 for success or 0 for failure, writing an alert script on failure. On success,
 * get_rs_content reads one row by id or out_order_id from one of two tables. It then passes the
 * content through deal_html, which strips some images and links and limits image width.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

public partial class MIS_weixin_oa_official_document_show : System.Web.UI.Page
{
	protected string username = "";
	protected string doc_title = "";
	protected string doc_content = "";
	/// <summary>
	/// 1 means the login check passed. 0 means it failed, and get_rs_content is then skipped.
	/// </summary>
	protected int checkresult = 1;
	
    protected void Page_Load(object sender, EventArgs e)
    {
		// A non-empty verify-code cookie selects the Xxt check; otherwise the wx check runs.
		if(Common.GetCookie("oabusyappverifycode")!="")
		{
            checkresult = checkXxtCookie();
        }else{
			checkresult = checkCookie();
        }
		
        if (checkresult == 1) {
			
			get_rs_content();
			
		}
    }
	
	
    private int checkXxtCookie()
    {
        int checkresult = 1;
		int rs = 0;
        UserEfficacyNameSpace.UserEfficacy myUserEfficacy = new UserEfficacyNameSpace.UserEfficacy();
		
		rs = myUserEfficacy.AppXxt_GetUserEfficacy();
		username = Common.GetCookie("oabusyusername");
        // Any nonzero result counts as failure. Unlike checkCookie, only an alert is written here,
        // with no redirect.
        if (rs != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return checkresult;
    }
	
	
	private void get_rs_content()
    {
        String doc_purpose = (Request["doc_purpose"] ?? "");
        String id = (Request["id"] ?? "");
        String out_order_id = (Request["out_order_id"] ?? "");
        
        // At least one of id or out_order_id is required; Response.End stops the request here.
        if (id == "" && out_order_id == "")
        {
            Response.Write("参数错误，禁止访问！");
            Response.End();
        }
        
        String strCom = "select * from mis_official_document where 1=1";
        if (doc_purpose != "")
        {
            doc_purpose = HttpUtility.UrlDecode(doc_purpose);
            // After URL decoding, the value "rec" switches to the receive table; any other value
            // keeps the default table.
            if (doc_purpose == "rec")
            {
                strCom = "select * from mis_official_document_receive where 1=1";
            }
        }
        
        if (id == "")
        {
            // out_order_id goes in as a quoted literal with single quotes doubled, e.g. a'b
            // becomes 'a''b'.
            strCom = strCom + " and out_order_id='" + out_order_id.Replace("'", "''") + "'";
        }
        else
        {
            long idValue;
            // A non-numeric id ends the response. Only the parsed long reaches the query, e.g.
            // "42" gives " and id=42".
            if (!long.TryParse(id, out idValue))
            {
                Response.Write("参数错误，禁止访问！");
                Response.End();
            }
            strCom = strCom + " and id=" + idValue + "";
        }
        
		DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
		DataTable dt = myconn.GetDataSet(strCom,"dt").Tables["dt"];
        // Only the first matching row is used. With no row, title and content stay empty.
        if (dt != null && dt.Rows.Count > 0)
        {
            doc_title = dt.Rows[0]["title"].ToString();
            doc_content = dt.Rows[0]["content"].ToString();

            if (doc_content != "")
            {
                doc_content = deal_html(doc_content);
            }
        }
    }	
	
    private int checkCookie()
    {
        int checkresult = 1;
		int rs = 0;
        UserEfficacyNameSpace.UserEfficacy myUserEfficacy = new UserEfficacyNameSpace.UserEfficacy();
		
		rs = myUserEfficacy.wx_GetUserEfficacy();
		username = Common.GetCookie("oabusyusername");
        string ReLoginIndex = new DDCommon().getReLoginIndex();
        if (rs != 0)
        {
            checkresult = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + ReLoginIndex + "'</script>");
        }
		return checkresult;
    }
	
	
    private string deal_html(string htmlcontent)
    {
        // The lazy match takes each img tag up to its first ">". Tags that reference open_book.gif
        // are removed from the content.
        Regex rg = new Regex("<img.*?>", RegexOptions.IgnoreCase);
        foreach (Match m in rg.Matches(htmlcontent))
        {
            string newurl = m.Value;
            if (newurl.IndexOf("images/open_book.gif") > -1)
            {
                htmlcontent = htmlcontent.Replace(newurl, "");
            }
        }

        // Links whose href starts with /mis/common/ are dropped, along with their text up to the
        // first closing </a>.
        Regex regex1 = new Regex("<a href=\"/mis/common/.*?</a>", RegexOptions.IgnoreCase);
        htmlcontent = regex1.Replace(htmlcontent, "");

        // Every remaining img tag gets max-width:100%, so images scale down to the width of their
        // container.
        Regex regex2 = new Regex("<img", RegexOptions.IgnoreCase);
        htmlcontent = regex2.Replace(htmlcontent, "<img style=\"max-width:100%;\"");
        return htmlcontent;
    }
}
