/*
 * Queues a push message for listed users. It reads a company number from all_around_information,
 * then finds openid values for listed users whose userinf row has forbid 'no' and a dept_inner_id
 * other than 100001. It inserts one weixin_sms_push_list row per openid, capped at 50, all in one
 * ExecSQL call.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using DbConnNameSpace;

namespace send_wx_sms_Namespace
{
    public class send_wx_sms
    {
        public send_wx_sms()
        {
        }
        public void saveToPushlist(string push_title, string receive_userlist)
        {
            DbConn conn = new DbConn();
            string conpanySn = "";
            string sql = "";
            DateTime sysTime = DateTime.Now;
            // The time is built without zero padding, so hour 9, minute 5, second 3 gives "9:5:3".
            string inputTime = sysTime.Year + "-" + sysTime.Month + "-" + sysTime.Day + " " + sysTime.Hour + ":" + sysTime.Minute + ":" + sysTime.Second;
            if (Common.Left(receive_userlist, 1) == ",")
            {
                receive_userlist = Common.Right(receive_userlist, receive_userlist.Length - 1);
            }
            if (Common.Right(receive_userlist, 1) == ",")
            {
                receive_userlist = Common.Left(receive_userlist, receive_userlist.Length - 1);
            }
            // This uses the same or-chain as elsewhere: "a,b" becomes a' or a.username='b inside
            // the quoted test.
            receive_userlist = SqlEscape(receive_userlist).Replace(",", "' or a.username='");

            //获得企业编号
            string sql_company_sn = "select info_content_1 from all_around_information where interid=100024";
            DataSet dataset_company_sn = conn.GetDataSet(sql_company_sn, "dt");
            DataTable table_company_sn = dataset_company_sn.Tables["dt"];
            if (table_company_sn != null && table_company_sn.Rows.Count > 0)
            {
                // If the setting row is missing, company_sn is stored as an empty string.
                conpanySn = table_company_sn.Rows[0]["info_content_1"].ToString();
            }

            string sql_openid = "select openid from userinf_weixin a left outer join userinf b on a.username=b.username where b.forbid='no' and b.dept_inner_id<>100001 and (a.username='" + receive_userlist + "')";
            DataSet dataset_openid = conn.GetDataSet(sql_openid, "dt2");
            DataTable table_openid = dataset_openid.Tables["dt2"];
            if (table_openid != null && table_openid.Rows.Count > 0)
            {
                // Only the first 50 openid rows are queued; with 120 matches, 50 rows are inserted
                // and the rest are dropped.
                int max_push = 50;
                if (table_openid.Rows.Count < max_push)
                {
                    max_push = table_openid.Rows.Count;
                }
                for (int i = 0; i < max_push; i++)
                {
                    string push_openid = table_openid.Rows[i]["openid"].ToString();
                    sql = sql + "insert into weixin_sms_push_list (company_sn,push_openid,push_content,input_time) values ('" + SqlEscape(conpanySn) + "','" + SqlEscape(push_openid) + "','" + SqlEscape(push_title) + "','" + inputTime + "');";
                }
                // This runs only when at least one openid was found; with none, the method ends
                // after the lookups without writing.
                conn.ExecSQL(sql);
            }

        }
        string SqlEscape(string value)
        {
            return (value + "").Replace("'", "''");
        }
    }
}
