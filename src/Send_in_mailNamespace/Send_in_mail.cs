/*
 * Turns a comma-separated address list into internal messages: each address ending in "@" plus a
 * configured suffix becomes a msg row sent by admin. The matching userinf rows get their
 * new-message flags set in the same ExecSQL batch, and a push notice follows when a setting reads
 * 1. A private helper reads the N100270 value, or seeds it with 0.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using System.Data;
using System.Net.Mail;



namespace Send_in_mailNamespace
{
    public class Send_in_mail
    {
        protected DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
        #region 构造函数
        public Send_in_mail()
        {

        }
        #endregion
        //发信息
        public int Send_mail(string email, string subject, string content)
        {
            int c = 0;
            // Appending CS makes a null email compare like an empty one, so both skip all work and
            // return 0.
            if (email + "CS" != "CS")
            {
                AllAroundinfoNameSpace.AllAroundinfo fgf = new AllAroundinfoNameSpace.AllAroundinfo();
                string _Pum_email = fgf.Get_allaroundinfo(100022, 0);//邮箱后缀
                email = email.Trim(',');
                string sql1 = "";
                string email2 = "";

                // Quotes are doubled once here because the same content is pasted into every
                // insert statement.
                content = content.Replace("'", "''");

                string[] emails = email.Split(',');

                for (int i = 0; i < emails.Length; i++)
                {
                    // Only addresses whose tail matches "@" plus the suffix are kept, and that
                    // tail is stripped to leave the user name.
                    if (Common.Right("CSCSCSCSCSCSCSCSCSCSCSCS" + emails[i], _Pum_email.Length + 1) == ("@" + _Pum_email))
                    {
                        string users = emails[i].Replace("@" + _Pum_email, "");
                        sql1 += "insert into msg (Send,Receive,content) values ('admin','" + users.Replace("'", "''") + "','" + content + "');";
                        email2 += "," + users;
                    }
                }
                if (email2 != "")
                {
                    email2 = email2.Trim(',');
                    // Joined names become an OR chain: "amy,bob" gives where username='amy' or
                    // username='bob'.
                    connf.ExecSQL(sql1 + "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username='" + (email2).Replace("'", "''").Replace(",", "' or username='") + "';");

                    AllAroundinfoNameSpace.AllAroundinfo Pum_AllAroundinfo = new AllAroundinfoNameSpace.AllAroundinfo();
                    string _app_Msg = Pum_AllAroundinfo.Get_allaroundinfo(100241, 2);

                    if (_app_Msg + "CS" == "1CS")
                    {
                        // A failing push is ignored, so the messages and flags already written
                        // stay in place.
                        try
                        {
                            Send_getuiNamespace.Send_getui Sendfg = new Send_getuiNamespace.Send_getui();
                            Sendfg.send_notice(email2, subject);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }

            return c;
        }

        private int getN100270()
        {
            int Loc_Int = 0;

            String sql = "SELECT N_value FROM all_personal_value where info_code='N100270'";
            System.Data.DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];

            if (dt != null && dt.Rows.Count > 0)
            {
                // int.Parse throws if the stored value is not an integer.
                Loc_Int = int.Parse(dt.Rows[0]["N_value"].ToString());
            }
            else
            {
                // When no row exists, one is inserted with value 0, which matches the 0 returned.
                sql = "insert into all_personal_value (info_code,N_value,D_value,username) values ('N100270',0,getdate(),'jalnevik')";
                connf.ExecSQL(sql);
            }
            return Loc_Int;
        }

    }
}
