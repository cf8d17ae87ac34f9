/*
 * Returns one line of text for the requested username: "IP" followed by a stored address, or the
 * default string when nothing matches. It first adds two columns to userinf if they are missing.
 * It then looks for a fixed address for a user active within the last six minutes. Only if no such
 * row exists does it read a control flag, which may allow the user's login address to be returned
 * instead.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_pc_desk_get_user_ip : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FilterWordNameSpace.FilterWord fil = new FilterWordNameSpace.FilterWord();
        string username = fil.GetFilterWord(Request["username"] ?? "");
        string retuser_ip = "jalnevik";
        string obdb_ipcontrol_flag = "0";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();

        // Appending "CS" and comparing to "CS" is true only for a non-empty name, so empty or
        // over-25-character names return the default.
        if (username + "CS" != "CS" && username.Length <= 25)
        {
            string sql = "";
            sql = "IF NOT EXISTS (SELECT syscolumns.name FROM syscolumns RIGHT OUTER JOIN sysobjects ON syscolumns.id = sysobjects.id WHERE (sysobjects.name='userinf') AND (syscolumns.name='pc_user_ip')) ALTER TABLE userinf ADD pc_user_ip nvarchar(100);" +
                "IF NOT EXISTS (SELECT syscolumns.name FROM syscolumns RIGHT OUTER JOIN sysobjects ON syscolumns.id = sysobjects.id WHERE (sysobjects.name='userinf') AND (syscolumns.name='fixed_ip_flag')) ALTER TABLE userinf ADD fixed_ip_flag tinyint DEFAULT 0;";
            // This runs on every request and is safe to repeat, because each ALTER runs only when
            // the column is missing; the queries below need both columns.
            db.ExecSQL(sql);

            // Doubling single quotes keeps the name inside the SQL string literal, e.g. O'Neil
            // becomes O''Neil.
            string safeUsername = username.Replace("'", "''");
            sql = "SELECT pc_user_ip FROM userinf WHERE username='" + safeUsername + "' and fixed_ip_flag=1 and datediff(minute,pc_online_time,getdate())<6";
            DataSet objDataSet = db.GetDataSet(sql, "user_infTable");
            DataTable dt = objDataSet.Tables["user_infTable"];
            int i = dt.Rows.Count;
            // When a fixed-IP row exists but its address is empty, the default is kept and the
            // flag lookup below is skipped.
            if (dt != null && i > 0)
            {
                string user_ip = dt.Rows[0]["pc_user_ip"].ToString();
                if (user_ip + "CS" != "CS")
                {
                    retuser_ip = "IP" + user_ip;
                }
            }
            else
            {
                sql = "SELECT info_content_2 FROM all_around_information WHERE interid=100278";
                DataSet objDataSet2 = db.GetDataSet(sql, "user_infTable");
                DataTable dt2 = objDataSet2.Tables["user_infTable"];
                int i2 = dt2.Rows.Count;
                if (dt2 != null && i2 > 0)
                {
                    obdb_ipcontrol_flag = dt2.Rows[0]["info_content_2"].ToString();
                }

                // Any flag value other than "1" or "2", including the initial "0", skips the
                // login-address lookup.
                if (obdb_ipcontrol_flag + "CS" == "1CS" || obdb_ipcontrol_flag + "CS" == "2CS")
                {
                    sql = "SELECT pc_login_ip FROM userinf WHERE username='" + safeUsername + "' and datediff(minute,pc_online_time,getdate())<6";
                    DataSet objDataSet3 = db.GetDataSet(sql, "user_infTable");
                    DataTable dt3 = objDataSet3.Tables["user_infTable"];
                    int i3 = dt3.Rows.Count;
                    if (dt3 != null && i3 > 0)
                    {
                        string user_ip3 = dt3.Rows[0]["pc_login_ip"].ToString();
                        // With flag "2", any non-empty address is returned. Otherwise, only
                        // addresses starting "10.", "172." or "192.168." are returned. Padding
                        // keeps Left in range: "" padded to "CSCSCSCSCS" yields "CSCSCSCS" and
                        // matches none.
                        if (obdb_ipcontrol_flag + "CS" == "2CS" && user_ip3 + "CS" != "CS")
                        {
                            retuser_ip = "IP" + user_ip3;
                        }
                        else if (Left(user_ip3 + "CSCSCS", 3) == "10." || Left(user_ip3 + "CSCSCS", 4) == "172." || Left(user_ip3 + "CSCSCSCSCS", 8) == "192.168.")
                        {
                            retuser_ip = "IP" + user_ip3;
                        }
                    }
                }
            }
        }
        Response.Write(retuser_ip);
    }
    /// <summary>
    /// Substring throws when length exceeds the string, so callers pad their input first.
    /// </summary>
    public string Left(string param, int length)
    {
        return param.Substring(0, length);
    }
}
