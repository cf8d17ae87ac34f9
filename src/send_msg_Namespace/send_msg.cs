/*
 * Records an in-app message for each listed user and can forward it to external push channels.
 * Send_mail builds one insert per non-blank username and executes them together with an update
 * that raises the users' new-message flags. When setting 100241 reads "1", it then passes the
 * cleaned username list to four push senders in turn.
 */
using System;
using DbConnNameSpace;
using AllAroundinfoNameSpace;
using Send_getuiNamespace;
using send_wx_sms_Namespace;
using send_dingding_sms_Namespace;

namespace send_msg_Namespace
{
    public class send_msg
    {
        protected DbConn connf = new DbConn();

        public send_msg() { }
        /// <summary>
        /// 系统消息
        /// </summary>
        public int Send_mail(string recmsg_username, string msgtitle, string msgcontent)
        {
            // The method returns 0 on every path, because success_count is never changed.
            int success_count = 0;
            if (recmsg_username+"CS" != "CS")
            {
                //获取接收人
                recmsg_username = recmsg_username.Trim(new char[] { ',' });
                //发送消息
                string sql_update = "";
                string send_username_list = "";
                //转换
                msgcontent = msgcontent.Replace("'", "''");
                foreach (var receive_username in recmsg_username.Split(','))
                {
                    string receive_username1 = receive_username.Trim(new char[] { ' ' });
                    // Example: "u1, ,u2," trims to "u1, ,u2" and the blank middle entry is
                    // skipped. That gives two inserts and the list "u1,u2".
                    if (receive_username1 + "CS" != "CS")
                    {
                        sql_update = sql_update + "insert into msg (Send,Receive,content) values ('admin','" + receive_username1.Replace("'", "''") + "','" + msgcontent + "');";
                        send_username_list = send_username_list + "," + receive_username1;
                    }
                }
                if (send_username_list != "")
                {
                    send_username_list = send_username_list.Trim(new char[] { ',' });
                    // All inserts and the flag update go in one ExecSQL call. The username list
                    // becomes a chain of OR comparisons on username.
                    connf.ExecSQL(sql_update + "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username='" + send_username_list.Replace("'", "''").Replace(",", "' or username='") + "';");

                    //开启了推送
                    string if_push = new AllAroundinfo().Get_allaroundinfo(100241, 2);
                    // Push runs only when the setting is exactly "1". Each sender has its own try
                    // block, so a failing channel does not stop the ones after it.
                    if (if_push + "CS" == "1CS")
                    {
                        //个推app推送
                        try
                        {
                            new Send_getui().send_notice(send_username_list, msgtitle);
                        }
                        catch(Exception)
                        {
                            //吞掉异常
                        }
                        //微信模板推送
                        try
                        {
                            new send_wx_sms().saveToPushlist("newmsg$@$" + msgtitle, send_username_list);
                        }
                        catch (Exception)
                        {
                            //吞掉异常
                        }
                        //钉钉模板推送
                        try
                        {
                            new send_dingding_sms().sendmsg(msgtitle, send_username_list);
                        }
                        catch (Exception)
                        {
                            //吞掉异常
                        }
                        //企业微信模板推送
                        try
                        {
                            // Constructing QiyeWeixinHelper reads the app settings from the
                            // database. Its sendmsg reaches only users bound on 'weixin_qiye', and
                            // at most 50 of them.
                            new QiyeWeixinHelperNameSpace.QiyeWeixinHelper().sendmsg(msgtitle, send_username_list);
                        }
                        catch (Exception)
                        {
                            //吞掉异常
                        }
                    }
                }
            }
            return success_count;
        }
    }
}
