/*
 * Saves a user's PC IP address and fixed-IP flag to the userinf table, replying with "save_ok" or
 * "save_error" as the whole response body. Each request value is passed through FilterWord first.
 * The user's token name and hardware identifier must then pass VerifyUserHardware before any SQL
 * runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using DbConnNameSpace;
using FilterWordNameSpace;
using VerifyUserHardwareNamespace;

public partial class MIS_pc_desk_save_user_ip : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
       
        String mes = "save_error";

        //filterword

        FilterWord filterWord = new FilterWord();
        string token_user_login = filterWord.GetFilterWord(Request["tokenusername"] ?? "");
        string ip_hardware = filterWord.GetFilterWord(Request["hardware"] ?? "");       
        string fixed_ip_flag = filterWord.GetFilterWord(Request["fixed_ip_flag"] ?? "");         
        string user_ip = filterWord.GetFilterWord(Request["user_ip"] ?? "");
        
        // Stays 0 unless both token name and hardware are non-empty (x + "CS" != "CS" holds only
        // when x is non-empty), the name is at most 25 characters, and the hardware check returns
        // exactly 1.
        Int32 verify_result = 0;

        //token
        
        if ((token_user_login + "CS" != "CS") && (ip_hardware + "CS" != "CS") && (token_user_login.Length <= 25))
        {            
            VerifyUserHardware verifyUserHardware = new VerifyUserHardware();
            Int32 verifyTokenHardware = verifyUserHardware.GetVerifyUserHardware(token_user_login, ip_hardware);
            if (verifyTokenHardware == 1)
            {
                verify_result = 1;
            }
        }

        if (verify_result == 1)
        {
            DbConn dc = new DbConn();            
            String str1 = "";
            // Each column is added only if it is absent, so this can run on every request; it must
            // come before the update, which writes both columns.
            str1 = "IF NOT EXISTS (SELECT syscolumns.name FROM syscolumns RIGHT OUTER JOIN sysobjects ON syscolumns.id = sysobjects.id WHERE (sysobjects.name='userinf') AND (syscolumns.name='pc_user_ip')) ALTER TABLE userinf ADD pc_user_ip nvarchar(100);IF NOT EXISTS (SELECT syscolumns.name FROM syscolumns RIGHT OUTER JOIN sysobjects ON syscolumns.id = sysobjects.id WHERE (sysobjects.name='userinf') AND (syscolumns.name='fixed_ip_flag')) ALTER TABLE userinf ADD fixed_ip_flag tinyint DEFAULT 0;";
            dc.ExecSQL(str1);

            Int32 fixed_ip_flag_value = 0;
            // TryParse leaves 0 on failure, so "1" gives 1 while "" or "yes" gives 0.
            Int32.TryParse(fixed_ip_flag, out fixed_ip_flag_value);

            // Single quotes are doubled so the values stay inside their SQL literals. The row is
            // matched by the verified token user name.
            str1 = "update userinf set pc_user_ip='" + user_ip.Replace("'", "''") + "',fixed_ip_flag=" + fixed_ip_flag_value + " where username='" + token_user_login.Replace("'", "''") + "';";                              
            dc.ExecSQL(str1);


            // Set without checking whether any row matched the user name.
            mes = "save_ok";
        }
        Response.Write(mes);
    }
}
