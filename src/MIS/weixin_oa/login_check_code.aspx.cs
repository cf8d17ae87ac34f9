/*
 * Answers a JSONP check of a login code: the callback parameter names the reply function and,
 * through Common.Right, also yields the code looked up in weixin_login_ajaxcheck; a found row is
 * deleted and reported as check_ok, anything else as check_false.
 */
using System;

public partial class MIS_weixin_oa_login_check_code : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string callback = Common.FilterWord(Request["callback"]);
        string strtemp = "check_false";

        string pwd = "";
        // A null or empty callback makes this "CS", so the lookup is skipped.
        if (callback + "CS" != "CS")
        {
            pwd = Common.Right(callback, callback.Length - 1);
            DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();

            //自動清除30小時未使用的記錄
            string sqlcmd = "delete from weixin_login_ajaxcheck where datediff(hh,input_time,getdate())>30";
            dbconn.ExecSQL(sqlcmd);

            // Doubling single quotes keeps the code inside the SQL literal.
            sqlcmd = "select id from weixin_login_ajaxcheck where pwd='" + pwd.Replace("'", "''") + "'";
            System.Data.DataTable dt = dbconn.GetDataSet(sqlcmd, "dt").Tables["dt"];
            if (dt !=null && dt.Rows.Count > 0)
            {
                strtemp = "check_ok";
                string strid=dt.Rows[0]["id"].ToString();
                // Deleting the matched row means the same code fails its next check.
                string sqlcmd1 = "delete from weixin_login_ajaxcheck where id="+strid;
                dbconn.ExecSQL(sqlcmd1);
            }
        }
        // For a callback cb this writes cb('check_ok') or cb('check_false').
        strtemp = callback + "("+"'"+strtemp+"'"+")";
        
        Response.ContentType = "application/javascript";
        Response.AddHeader("X-Content-Type-Options", "nosniff");
        Response.Write(strtemp);
    }
}
