using System;
using System.Collections.Generic;
using System.Data;
using DbConnNameSpace;

namespace send_dingding_sms_Namespace
{
    /// <summary>
    /// 钉钉工作通知：按用户名取出绑定的钉钉用户ID（userinf_weixin，platform='dingding'），通过 DDCommon 发送
    /// </summary>
    public class send_dingding_sms
    {
        public send_dingding_sms()
        {
        }

        /// <summary>
        /// 发送钉钉消息，返回接口的 errmsg（无 errmsg 时返回原始应答），没有接收人时返回""
        /// </summary>
        /// <param name="push_title">消息内容</param>
        /// <param name="receive_userlist">接收人用户名，逗号分隔</param>
        public string sendmsg(string push_title, string receive_userlist)
        {
            string result = "";
            List<string> user_list = new List<string>();
            foreach (string one_user in (receive_userlist ?? "").Split(','))
            {
                string user = one_user.Trim();
                if (user + "CS" != "CS" && !user_list.Contains(user))
                {
                    user_list.Add(user);
                }
            }
            if (user_list.Count == 0)
            {
                return result;
            }
            string[,] sql_params = new string[user_list.Count, 2];
            string in_list = "";
            for (int i = 0; i < user_list.Count; i++)
            {
                sql_params[i, 0] = "u" + i;
                sql_params[i, 1] = user_list[i];
                in_list = in_list + ",@u" + i;
            }
            in_list = in_list.Trim(',');
            DbConn db = new DbConn();
            string qry_list = "select a.openid from userinf_weixin a left outer join userinf b on a.username=b.username where b.forbid='no' and a.platform='dingding' and a.username in (" + in_list + ")";
            DataTable dt = db.GetDataSet(qry_list, "dt2", sql_params).Tables["dt2"];
            string dd_userid_list = "";
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string dd_userid = dt.Rows[i]["openid"].ToString();
                    if (dd_userid + "CS" != "CS")
                    {
                        dd_userid_list = dd_userid_list + "," + dd_userid;
                    }
                }
                dd_userid_list = dd_userid_list.Trim(',');
            }
            if (dd_userid_list != "")
            {
                string postreturn = new DDCommon().SendWorkMessage(dd_userid_list, push_title);
                if (postreturn.Contains("errmsg"))
                {
                    result = QiyeWeixinHelperNameSpace.QiyeWeixinHelper.GetJsonValue(postreturn, "errmsg");
                }
                else
                {
                    result = postreturn;
                }
            }
            return result;
        }
    }
}
