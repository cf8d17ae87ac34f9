/*
 * Writes per-user rows from a comma-separated list of user names. One method logs a file view for
 * each listed name. The other stores an app message for each listed name that has an active
 * userinf_app row. Both strip one leading and one trailing comma, then collect all INSERT
 * statements in one string and run it with a single ExecSQL call. Values pass through SqlEscape,
 * which doubles single quotes, before going into quoted literals.
 */
using System;
using System.Web;
using System.Data;
using DbConnNameSpace;

namespace Save_app_messageNamespace
{
    public class Save_app_message
    {
        public Save_app_message()
        {
        }

        //记录文件资料浏览记录的日志，
        public int Insert_crm_file_brower_log(string file_sort, string file_id, string audit_usernames)
        {
            int result = 0;

            // Only one comma is removed at each end: ",,a" becomes ",a", which splits into an
            // empty name and "a", and each gets a row.
            if (audit_usernames + "CS" != "CS" && this.Left(audit_usernames, 1) == ",")
            {
                audit_usernames = this.Right(audit_usernames, audit_usernames.Length - 1);
            }
            if (audit_usernames + "CS" != "CS" && this.Right(audit_usernames, 1) == ",")
            {
                audit_usernames = this.Left(audit_usernames, audit_usernames.Length - 1);
            }
            if (audit_usernames + "CS" != "CS")
            {
                string int_value = "";
                DbConn conn = new DbConn();
                char[] splitChars = { ',' };
                // Every piece, including repeats, gets its own row, stamped with the local time at
                // the moment its statement is built.
                foreach (string ph_username in audit_usernames.Split(splitChars))
                {
                    string sql = "insert crm_file_brower_log (file_sort, file_id, username, input_time) values ('" + SqlEscape(file_sort) + "', '" + SqlEscape(file_id) + "', '" + SqlEscape(ph_username) + "', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "');";
                    int_value = int_value + sql;
                }
                if (int_value + "CS" != "CS")
                {
                    conn.ExecSQL(int_value);
                }
                // A result of 1 means the trimmed list was non-empty, not that any row was
                // written; 0 means nothing was attempted.
                result = 1;
            }
            return result;
        }
        public int Insert_app_message(string mould_sort, string mould_sub_sort, string message_id, string message_order_id, string audit_usernames, string send_name, string creat_time, string content_subject, string info_1, string info_2, string info_3, string info_4, string info_5, string info_6, string info_7, string info_8, string info_9)
        {
            int result = 0;

            if (audit_usernames + "CS" != "CS" && this.Left(audit_usernames, 1) == ",")
            {
                audit_usernames = this.Right(audit_usernames, audit_usernames.Length - 1);
            }
            if (audit_usernames + "CS" != "CS" && this.Right(audit_usernames, 1) == ",")
            {
                audit_usernames = this.Left(audit_usernames, audit_usernames.Length - 1);
            }
            if (audit_usernames + "CS" != "CS")
            {
                // This turns "a,b" into a' or username='b, so inside username='...' it reads
                // username='a' or username='b'.
                string sly_usernames = SqlEscape(audit_usernames).Replace(",", "' or username='");
                string int_value = "";
                string sql = "";
                DbConn conn = new DbConn();

                //获得android用户列表
                string sql_android = "SELECT username FROM userinf_app WHERE app_status='1' and (phone_sn is not null or phone_sn<>'') and (username='" + sly_usernames + "')";
                DataSet dataset_android = conn.GetDataSet(sql_android, "androidTable");
                DataTable dtable_android = dataset_android.Tables["androidTable"];
                if (dtable_android != null && dtable_android.Rows.Count > 0)
                {
                    for (int i = 0; i < dtable_android.Rows.Count; i++)
                    {
                        string ph_username = dtable_android.Rows[i]["username"].ToString();

                        string sql_save_message = "insert app_message (mould_sort, mould_sub_sort, message_id, message_order_id, send_name, creat_time, content_subject, username, info_1, info_2, info_3, info_4, info_5, info_6, info_7, info_8, info_9) values ('" + SqlEscape(mould_sort) + "', '" + SqlEscape(mould_sub_sort) + "', '" + SqlEscape(message_id) + "', '" + SqlEscape(message_order_id) + "', '" + SqlEscape(send_name) + "', '" + SqlEscape(creat_time) + "', '" + SqlEscape(content_subject) + "', '" + SqlEscape(ph_username) + "', '" + SqlEscape(info_1) + "', '" + SqlEscape(info_2) + "', '" + SqlEscape(info_3) + "', '" + SqlEscape(info_4) + "', '" + SqlEscape(info_5) + "', '" + SqlEscape(info_6) + "', '" + SqlEscape(info_7) + "', '" + SqlEscape(info_8) + "', '" + SqlEscape(info_9) + "');";
                        int_value = int_value + sql_save_message;
                    }
                }
                // When no listed user qualifies, no SQL runs, but the method still returns 1.
                if (int_value + "CS" != "CS")
                {
                    conn.ExecSQL(int_value);
                }
                result = 1;
            }
            return result;
        }
        /// <summary>
        /// Left and Right return empty for an empty string and otherwise call Substring directly,
        /// so length must fit within the string.
        /// </summary>
        string Left(string param, int length)
        {
            string result = "";
            if (param.Length > 0)
            {
                result = param.Substring(0, length);
            }
            return result;
        }
        string Right(string param, int length)
        {
            string result = "";
            if (param.Length > 0)
            {
                result = param.Substring(param.Length - length, length);
            }
            return result;
        }
        /// <summary>
        /// Null becomes empty through the concatenation, then each single quote is doubled.
        /// </summary>
        string SqlEscape(string value)
        {
            return (value + "").Replace("'", "''");
        }
    }
}
