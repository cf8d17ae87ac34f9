/*
 * Serves a mobile user-picker page. Each request names a user and a page serial number; the pair
 * is checked against the database, the caller's own record is loaded, and then one of two modes
 * answers. "getslcitem=yes" returns department options with the caller's department preselected.
 * "getdeptuser=yes" returns enabled users, either as an encoded object list or as checkbox markup.
 * The caller's fields filled by get_user_info feed both modes, so that lookup must run before
 * either of them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// Keeps per-request state in instance fields. This is workable only because IsReusable returns
/// false, so ASP.NET does not hand one instance to several requests.
/// </summary>
public class select_user : System.Web.IHttpHandler
{
    protected HttpContext hc = null;

    public void ProcessRequest(HttpContext context)
    {
        // Stored so that later steps can read the request and write the response through the
        // shared field.
        hc = context;
        hc.Response.ContentType = "text/plain";

        username = Common.FilterWord(hc.Request["username"]);
        string page_sn = Common.FilterWord(hc.Request["page_sn"]);

        // Appending "CS" makes null and "" compare alike: null + "CS" and "" + "CS" both give
        // "CS". A missing parameter and an empty one are therefore both rejected.
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            hc.Response.Write("参数错误"); return;
        }

        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        int is_validsn = 1;


        CheckAppPagesnNamespace.CheckAppPagesn chkm = new CheckAppPagesnNamespace.CheckAppPagesn();
        // Only a return value of exactly 1 lets the request continue; any other value stops with a
        // timestamped message.
        is_validsn = chkm.check_pagesn_db(username, page_sn);
        if (is_validsn != 1)
        {
            hc.Response.Write("验证未通过，请重新登录后再试。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return;
        }

        // Runs before either mode because user_dept and user_dept_all_code are read below. If no
        // row matches, those fields keep their initial values.
        get_user_info(username);
        if (hc.Request["getslcitem"] + "CS" == "yesCS")
        {


            string strResult = "";
            string strSQL = "";
            {

                // Ordering by dept_all_code lists the departments in code order, and the option
                // list below is built in that order.
                strSQL = "SELECT dept as userdept,dept_all_code,dept_level,dept_short_name FROM dept where dept.label<6 ORDER BY dept_all_code ASC";
            }
            DataSet dsset = conn.GetDataSet(strSQL, "datatb");
            DataTable resultTable = dsset.Tables["datatb"];

            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    string otherstr = "";
                    // The "0" prefix lets an empty dept_level parse as 0, which adds no indent.
                    // For level 3 the loop runs for i_o = 1 and 2, giving two three-space groups,
                    // or six spaces.
                    for (int i_o = 1; i_o < Convert.ToInt16("0" + resultTable.Rows[i]["dept_level"].ToString()); i_o++)
                    {
                        otherstr = otherstr + "   ";
                    }

                    strResult = strResult + "<option value=\"" + resultTable.Rows[i]["dept_all_code"].ToString() + "\" ";
                    // The option is marked selected when its department name equals the caller's
                    // user_dept. The name is compared, not the code.
                    if (user_dept + "CS" == resultTable.Rows[i]["userdept"].ToString() + "CS") { strResult = strResult + "selected"; }
                    strResult = strResult + ">";
                    strResult = strResult + otherstr + resultTable.Rows[i]["dept_short_name"].ToString();
                    strResult = strResult + "</option>";

                }
            }
            hc.Response.Write(strResult);

            return;
        }
        
        

        if (hc.Request["getdeptuser"] + "CS" == "yesCS")
        {
            string pstr = hc.Request["usernamelist"];
            pstr = Common.getCheckValue("usernamelist", pstr, "text", 9999, 0);
            string parentid = hc.Request["returnobj"];
            // In list mode with no usernames supplied, the response ends with an empty body.
            if (parentid + "CS" == "yesCS" && pstr + "CS" == "CS")
            {
                hc.Response.End(); return;
            }
            string parentcode = hc.Request["dept_all_code"];
            parentcode = Common.getCheckValue("dept_all_code", parentcode, "text", 9999, 0);
            string strResult = "";
            string strWhere = "";

            string firstload = hc.Request["firstload"];
            // On first load the users are limited to the caller's own department subtree, matched
            // by the dept_all_code prefix.
            if (firstload + "CS" == "yesCS")
            {
                strWhere = "and dept_all_code like '" + (user_dept_all_code + "").Replace("'", "''") + "%'";
            }
            // This assignment runs after the first-load filter, so an explicit dept_all_code
            // replaces it rather than adding to it.
            if (parentcode + "CS" != "CS")
            {
                strWhere = "and dept_all_code like '" + parentcode.Replace("'", "''") + "%'";
            }
            string strSQL = "select id,name,username,userdept,userlevel,dept_all_code,post_name,class_name,pri,email from userinf_view where forbid='no' " + strWhere + "  order by dept_all_code,pri,class_name asc,username ASC";
            // A username list replaces the whole query, so any department filter built above is
            // dropped.
            if (pstr + "CS" != "CS")
            {
                // Worked example: " ,alice, bob," loses its spaces to become ",alice,bob,".
                // Trimming the edge commas gives "alice,bob", and the result is " and
                // (username='alice' or username='bob')". Quotes are doubled before the commas are
                // expanded.
                pstr = pstr.Replace(" ", "");
                pstr = pstr.Replace("'", "''");
                if (Common.Left(pstr, 1) == ",") { pstr = Common.Right(pstr, (pstr.Length - 1)); }
                if (Common.Right(pstr, 1) == ",") { pstr = Common.Left(pstr, (pstr.Length - 1)); }
                pstr = pstr.Replace(",", "' or username='");
                pstr = " and (username='" + pstr + "')";
                strSQL = "select id,name,username,userdept,userlevel,dept_all_code,post_name,class_name,pri,email from userinf_view where forbid='no' " + pstr + "  order by dept_all_code,pri,class_name asc,username ASC";
            }
            DataSet dsset = conn.GetDataSet(strSQL, "datast");
            DataTable resultTable = dsset.Tables["datast"];

            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                // "returnobj=yes" selects the object-list output; any other value produces
                // checkbox markup. When no rows match, neither format writes anything.
                if (parentid + "CS" == "yesCS")
                {
                    for (int i = 0; i < resultTable.Rows.Count; i++)
                    {
                        string d_id = resultTable.Rows[i]["id"].ToString();
                        string d_name = resultTable.Rows[i]["name"].ToString();
                        string d_username = resultTable.Rows[i]["username"].ToString();
                        string d_userdept = resultTable.Rows[i]["userdept"].ToString();
                        string d_post_name = resultTable.Rows[i]["post_name"].ToString();
                        string d_email = resultTable.Rows[i]["email"].ToString();

                        strResult = strResult + "," + "{name:\"" + d_name + "\",username:\"" + d_username + "\",dept:\"" + d_userdept + "\",email:\"" + d_email + "\"}";

                    }
                    // Each item is written with a leading comma, so only the first comma has to be
                    // removed before the brackets are added.
                    if (Common.Left(strResult, 1) == ",") { strResult = Common.Right(strResult, (strResult.Length - 1)); }
                    strResult = "[" + strResult + "]";
                    // The text is HTML-encoded first and then URL-encoded. A client must therefore
                    // URL-decode and then HTML-decode it before parsing.
                    strResult = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(strResult));
                    hc.Response.Write(strResult);
                    return;
                }
                else//小图标样式
                {
                    for (int i = 0; i < resultTable.Rows.Count; i++)
                    {
                        string d_id = resultTable.Rows[i]["id"].ToString();
                        string d_name = resultTable.Rows[i]["name"].ToString();
                        string d_username = resultTable.Rows[i]["username"].ToString();
                        string d_userdept = resultTable.Rows[i]["userdept"].ToString();
                        string d_post_name = resultTable.Rows[i]["post_name"].ToString();
                        string d_email = resultTable.Rows[i]["email"].ToString();

                        // The label's for attribute and the checkbox id share the prefix
                        // select_list_user plus the row id, which ties each label to its box.
                        strResult = strResult + "<label class=\"weui-cell weui-check__label\" for=\"select_list_user" + HttpUtility.HtmlEncode(d_id) + "\">";
                        strResult = strResult + "    <div class=\"weui-cell__bd\">";
                        strResult = strResult + "        <p>" + HttpUtility.HtmlEncode(d_name) + " &nbsp; " + HttpUtility.HtmlEncode(d_post_name) + "</p>";
                        strResult = strResult + "    </div>";
                        strResult = strResult + "    <div class=\"weui-cell__hd\">";
                        // Each argument to the onclick handler is JavaScript-string-encoded for
                        // the quoted literal and then HTML-encoded for the attribute that holds
                        // it. The username and email are also kept as custom attributes on the
                        // checkbox.
                        strResult = strResult + "        <input type=\"checkbox\" class=\"weui-check\" name=\"select_list_user\" id=\"select_list_user" + HttpUtility.HtmlEncode(d_id) + "\" cbxval_username=\"" + HttpUtility.HtmlEncode(d_username) + "\" cbxval_email=\"" + HttpUtility.HtmlEncode(d_email) + "\" onclick=\"select_list_user_checkval('" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(d_name)) + "','" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(d_username)) + "','" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(d_userdept)) + "',this,'" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(d_email)) + "')\">";
                        strResult = strResult + "        <i class=\"weui-icon-checked\"></i>";
                        strResult = strResult + "    </div>";
                        strResult = strResult + "</label>";
                    }
                    hc.Response.Write(strResult);
                }

            }
        }






    }

    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// This literal is the starting value and is also restored by get_user_info whenever the stored
    /// value is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_dept_all_code = "";
    protected string user_position = "";

    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected string username = "";
    protected string chat_username = "";
    protected string park_url = "";

    //获取用户信息
    private void get_user_info(string str1)
    {
        string strSQL = "";
        {
            // Single quotes in the username are doubled before the username is placed into the
            // quoted literal. A null argument becomes "" through the + "" append.
            strSQL = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel,dept_all_code from userinf_view where username='" + (str1 + "").Replace("'", "''") + "'";
            DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
            DataSet dsset = conn.GetDataSet(strSQL, "menuTable");
            DataTable resultTable = dsset.Tables["menuTable"];

            // Only the first matching row is used. When nothing matches, every field keeps its
            // previous value.
            if (resultTable != null && resultTable.Rows.Count > 0)
            {
                user_name = resultTable.Rows[0]["name"].ToString();
                user_dept = resultTable.Rows[0]["userdept"].ToString();
                user_position_all_code = resultTable.Rows[0]["position_all_code"].ToString();
                user_assist_position_all_code = resultTable.Rows[0]["assist_position_all_code"].ToString();
                // An empty or null column value falls back to the same literal used as the field's
                // initial value.
                if (user_assist_position_all_code + "CS" == "CS") { user_assist_position_all_code = "jalnevik2015"; }
                user_dept_all_code = resultTable.Rows[0]["dept_all_code"].ToString();
            }
        }
    }

    /// <summary>
    /// Returning false makes ASP.NET use a separate handler instance for each request, so the
    /// fields above hold only that request's data.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
