/*
 * Adds or removes a name in the caller's favorites list, held as rows in Onlineuser_Favorites, and
 * writes one status word as the whole response. Each request value first passes through the word
 * filter. The caller is then checked by token username and hardware, and act_flag chooses between
 * add and delete. A failed check or any other flag leaves the reply as "save_error".
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_pc_desk_save_msg_favorite : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string save_error = "save_error";
        FilterWordNameSpace.FilterWord fil = new FilterWordNameSpace.FilterWord();
        string tokenusername = fil.GetFilterWord(Request["tokenusername"] ?? "");
        string hardware = fil.GetFilterWord(Request["hardware"] ?? "");
        string flag = fil.GetFilterWord(Request["act_flag"] ?? "");
        string username = fil.GetFilterWord(Request["act_username"] ?? "");

        int logined = 0;
        // Verification is tried only when both values are non-empty and the token username is at
        // most 25 characters; otherwise logined stays 0.
        if (tokenusername + "" != "" && hardware + "" != "" && tokenusername.Length <= 25)
        {
            VerifyUserHardwareNamespace.VerifyUserHardware vh = new VerifyUserHardwareNamespace.VerifyUserHardware();
            int outvereui = vh.GetVerifyUserHardware(tokenusername, hardware);
            if (outvereui == 1)
            {
                logined = 1;
            }
        }

        if (logined == 1 && flag == "add_favorite")
        {
            DbConnNameSpace.DbConn dbc1 = new DbConnNameSpace.DbConn();
            string sql1 = "select username from Onlineuser_Favorites where myname='" + SqlEscape(tokenusername) + "'"; ;
            DataSet ds = dbc1.GetDataSet(sql1, "user_infTable"); DataTable dtsa1 = ds.Tables["user_infTable"];
            int mydatarow = dtsa1.Rows.Count;
            // The cap counts existing rows: at 49 the insert still runs, bringing the total to 50,
            // while at 50 or more the reply is over_users_limited.
            if (mydatarow < 50)
            {
                string goadd = "y";
                // Each stored name is compared with the requested one, and a match blocks the
                // insert with already_exist.
                for (int i = 0; i < mydatarow; i++)
                {
                    if (dtsa1.Rows[i]["username"].ToString() + "" == username + "")
                    {
                        goadd = "n";
                        save_error = "already_exist";
                    }
                }
                if (goadd == "y")
                {
                    string sql2 = "Insert Into Onlineuser_Favorites (myname,username) Values('" + SqlEscape(tokenusername) + "','" + SqlEscape(username) + "');";
                    int ierror = dbc1.ExecSQL(sql2);
                    // Only a return of 0 from ExecSQL turns the reply into send_sucess; any other
                    // value leaves save_error.
                    if (ierror == 0)
                    {
                        save_error = "send_sucess";
                    }
                }
            }
            else
            {
                save_error = "over_users_limited";
            }
        }
        if (logined == 1 && flag == "del_favorite")
        {
            DbConnNameSpace.DbConn dbc1 = new DbConnNameSpace.DbConn();
            string sql2 = "delete from Onlineuser_Favorites where username='" + SqlEscape(username) + "' and myname='" + SqlEscape(tokenusername) + "';";
            int ierror = dbc1.ExecSQL(sql2);

            if (ierror == 0)
            {
                save_error = "send_sucess";
            }
        }
        Response.Write(save_error);
    }

    private static string SqlEscape(string value)
    {
        // Doubles single quotes so values fit inside the quoted SQL literals, and turns null into
        // an empty string.
        return (value ?? "").Replace("'", "''");
    }
}
