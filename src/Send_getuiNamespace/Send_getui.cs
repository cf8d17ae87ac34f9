using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;
using DbConnNameSpace;

namespace Send_getuiNamespace
{
    /// <summary>
    /// 个推APP推送：按用户名取出 userinf_app 中登记的个推 clientid（getui_cid_v2），
    /// 把通知标题推送到个推服务（地址取自 appSettings 的 GetuiPushUrl）
    /// </summary>
    public class Send_getui
    {
        public Send_getui()
        {
        }

        /// <summary>
        /// 发送APP通知
        /// </summary>
        /// <param name="usernames">接收人用户名，逗号分隔</param>
        /// <param name="title">通知内容</param>
        /// <returns>推送到的设备数，没有设备或推送失败时为0</returns>
        public int send_notice(string usernames, string title)
        {
            int send_count = 0;
            string push_url = System.Configuration.ConfigurationManager.AppSettings["GetuiPushUrl"] ?? "";
            if (push_url + "CS" == "CS" || usernames + "CS" == "CS")
            {
                return send_count;
            }
            //获取接收人
            List<string> user_list = new List<string>();
            foreach (string one_user in usernames.Split(','))
            {
                string user = one_user.Trim();
                if (user + "CS" != "CS" && !user_list.Contains(user))
                {
                    user_list.Add(user);
                }
            }
            if (user_list.Count == 0)
            {
                return send_count;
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
            //获取已登记的个推clientid
            DbConn conn = new DbConn();
            string sql = "select getui_cid_v2 from userinf_app where app_status='1' and username in (" + in_list + ")";
            DataTable dt = conn.GetDataSet(sql, "cidTable", sql_params).Tables["cidTable"];
            List<string> cid_list = new List<string>();
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string cid = dt.Rows[i]["getui_cid_v2"].ToString();
                    if (cid + "CS" != "CS" && cid + "CS" != "undefinedCS" && cid + "CS" != "nopushCS" && !cid_list.Contains(cid))
                    {
                        cid_list.Add(cid);
                    }
                }
            }
            if (cid_list.Count == 0)
            {
                return send_count;
            }
            //推送
            Dictionary<string, object> post_data = new Dictionary<string, object>();
            post_data.Add("cid", cid_list.ToArray());
            post_data.Add("title", "新消息提醒");
            post_data.Add("content", title ?? "");
            string json = new JavaScriptSerializer().Serialize(post_data);
            //推送接口失败时返回空串
            if (new QiyeWeixinHelperNameSpace.QiyeWeixinHelper().HttpPostJson(push_url, json) + "CS" != "CS")
            {
                send_count = cid_list.Count;
            }
            return send_count;
        }
    }
}
