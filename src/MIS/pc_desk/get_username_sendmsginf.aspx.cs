/*
 * Looks up one user by the filtered "username" request value and writes back a URL-encoded string:
 * "sendmsg|name|username|inner_id|userdept|post_name", or "error" if the value is empty, over 25
 * characters, or matches no row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

public partial class MIS_pc_desk_get_username_sendmsginf : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FilterWordNameSpace.FilterWord filterword = new FilterWordNameSpace.FilterWord();
        string responseResult = "error";
        string username = filterword.GetFilterWord(Request["username"] + "");
        // Appending "CS" and comparing to "CS" is true only when the filtered username is
        // non-empty, so "" yields "error".
        if (
                username + "CS" != "CS"
                && username.Length <= 25
           )
        {
            DbConnNameSpace.DbConn myconn=new DbConnNameSpace.DbConn();
            string strSql="SELECT username,name,post_name,inner_id,userdept FROM userinf WHERE username = '"+username.Replace("'", "''")+"'";
            DataSet user_ds = myconn.GetDataSet(strSql,"user_infTable");
            DataTable user_inf = user_ds.Tables["user_infTable"];;
            int user_Rows = user_inf.Rows.Count;
            if (user_inf != null && user_Rows > 0)
            {
                // Only the first matching row is used; callers split on "|" in this fixed field
                // order.
                responseResult = "sendmsg" + "|" + user_inf.Rows[0]["name"].ToString() + "|" + user_inf.Rows[0]["username"].ToString() + "|" + user_inf.Rows[0]["inner_id"].ToString() + "|" + user_inf.Rows[0]["userdept"].ToString() + "|" + user_inf.Rows[0]["post_name"].ToString();
            }
        }
        // Pipes are encoded as %7C, so the caller must URL-decode before splitting.
        Response.Write(HttpUtility.UrlEncode(responseResult,Encoding.UTF8));
    }
}
