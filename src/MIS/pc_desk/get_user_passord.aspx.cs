/*
 * Writes ":OK:" plus the password column from userinf for the requested username, or ":error:"
 * otherwise. A result is written only when the supplied password matches info_content_0 on some
 * all_around_information row with interid 100276 and the username exists. Both inputs pass through
 * FilterWord, then single quotes are doubled inside the SQL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using FilterWordNameSpace;
using DbConnNameSpace;

public partial class MIS_pc_desk_get_user_passord : System.Web.UI.Page
{
    #region very_important
    protected void Page_Load(object sender, EventArgs e)
    {
        #region 
        
            FilterWord filterWord = new FilterWord();
            // A missing parameter becomes an empty string, which then fails the check below.
            string username = filterWord.GetFilterWord(Request["username"] ?? "");
            string password = filterWord.GetFilterWord(Request["password"] ?? "");
            string GetPassword = ":error:";
            // Appending "CS" equals "CS" only for an empty string, so this requires both values to
            // be non-empty; usernames longer than 25 characters are rejected.
            if (username + "CS" != "CS" && password + "CS" != "CS" && username.Length <= 25)
            {
                DbConn conn = new DbConn();
                string sSql = "";
                DataSet ds;
                DataTable dt;
                int rowCount=0;
                sSql = "SELECT id FROM all_around_information WHERE interid=100276 and info_content_0='" + password.Replace("'", "''") + "'";
                ds = conn.GetDataSet(sSql, "user_infTable");
                dt = ds.Tables["user_infTable"];
                rowCount = dt.Rows.Count;
                if (rowCount > 0)
                {
                    sSql = "SELECT password FROM userinf WHERE username='" + username.Replace("'", "''") + "'"; ;
                    ds = conn.GetDataSet(sSql, "user_infTable");
                    dt = ds.Tables["user_infTable"];
                    rowCount = dt.Rows.Count;
                    if (dt != null && rowCount > 0)
                    {
                        // If several rows share the username, only the first row's password is
                        // used.
                        GetPassword = ":OK:" + dt.Rows[0]["password"].ToString();
                    }

                }
            }
            Response.Write(GetPassword);
        
 
        #endregion

    }//private void Page_Load(object sender

    #endregion
}
