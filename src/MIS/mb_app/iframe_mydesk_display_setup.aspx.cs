/*
 * Saves a user's desk display checkbox choices by writing two comma-separated query-string lists,
 * each trimmed of one edge comma, into the T_value and M_value columns of that user's T100182 row
 * in all_personal_value. Both updates go to ExecSQL as one batch, and nothing runs without the
 * username cookie.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_mb_app_iframe_mydesk_display_setup : System.Web.UI.Page
{

    /// <summary>
    /// Null when the oabusyusername cookie is absent, and Page_Load then does nothing.
    /// </summary>
    protected string user_username = HttpContext.Current.Request.Cookies["oabusyusername"] != null ? HttpContext.Current.Request.Cookies["oabusyusername"].Value : null;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        if (user_username == null)
        {
            return;
        }
        DbConnNameSpace.DbConn objDB = new DbConnNameSpace.DbConn();
        String Strsql = "";
        string NewList, OldList;
        NewList = Request.QueryString["save_checkbox_base"];
        // Appending "CS" makes null and empty both equal "CS", so this is true only for a
        // non-empty value.
        if (NewList + "CS" != "CS")
        {

            if (NewList + "CS" != "CS")
            {
                // Strips at most one comma from each end, so ",a,b," becomes "a,b". A lone ","
                // becomes "", skips the trailing check and still saves an empty value.
                if (Left(NewList, 1) == ",")
                {
                    NewList = Right(NewList, NewList.Length - 1);
                }
            }
            if (NewList + "CS" != "CS")
            {
                if (Right(NewList, 1) == ",")
                {
                    NewList = Left(NewList, NewList.Length - 1);
                }
            }

            // Statements are joined with semicolons so both updates run in one call.
            Strsql = Strsql + "update all_personal_value set T_value='" + SqlQuote(NewList) + "' where info_code='T100182' and username='" + SqlQuote(user_username) + "';";
        }
        OldList = Request.QueryString["save_old_checkbox_base"];
        if (OldList + "CS" != "CS")
        {
            if (OldList + "CS" != "CS")
            {
                if (Left(OldList, 1) == ",")
                {
                    OldList = Right(OldList, OldList.Length - 1);
                }
            }
            if (OldList + "CS" != "CS")
            {
                if (Right(OldList, 1) == ",")
                {
                    OldList = Left(OldList, OldList.Length - 1);
                }
            }
            Strsql = Strsql + "update all_personal_value set M_value='" + SqlQuote(OldList) + "' where info_code='T100182' and username='" + SqlQuote(user_username) + "';";
        }



        // Skips the database when neither parameter was supplied.
        if (Strsql + "CS" != "CS")
        {
            objDB.ExecSQL( Strsql);
        }


    }
    //left字串函數
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Returns "" for an empty string; a length above param.Length makes Substring throw.
            result = param.Substring(0, length);
        }
        return result;

    }
    //right 字串函數 
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;

    }

    private static string SqlQuote(string value)
    {
        // Doubles single quotes so the value stays inside the SQL string literal; null passes
        // through unchanged.
        return value == null ? value : value.Replace("'", "''");
    }
}
