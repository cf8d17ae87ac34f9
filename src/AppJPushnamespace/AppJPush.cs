using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace AppJPushnamespace
{
    /// <summary>
    /// 极光推送：按用户名（别名）推送通知。
    /// 推送地址取自 appSettings 的 JPushApiUrl，身份取自 JPushAppKey、JPushMasterSecret（HTTP Basic）。
    /// </summary>
    public class AppJPush
    {
        public AppJPush()
        {
        }

        /// <summary>
        /// 推送通知给用户列表，返回推送服务的应答，未配置或失败返回""
        /// </summary>
        /// <param name="usernames">接收人用户名，逗号分隔</param>
        /// <param name="content">通知内容</param>
        public string SendMessageToList(string usernames, string content)
        {
            string push_url = System.Configuration.ConfigurationManager.AppSettings["JPushApiUrl"] ?? "";
            string app_key = System.Configuration.ConfigurationManager.AppSettings["JPushAppKey"] ?? "";
            string master_secret = System.Configuration.ConfigurationManager.AppSettings["JPushMasterSecret"] ?? "";
            if (push_url + "CS" == "CS" || usernames + "CS" == "CS")
            {
                return "";
            }
            List<string> alias = new List<string>();
            foreach (string one_user in usernames.Split(','))
            {
                string user = one_user.Trim();
                if (user + "CS" != "CS" && !alias.Contains(user))
                {
                    alias.Add(user);
                }
            }
            if (alias.Count == 0)
            {
                return "";
            }
            Dictionary<string, object> audience = new Dictionary<string, object>();
            audience.Add("alias", alias.ToArray());
            Dictionary<string, object> notification = new Dictionary<string, object>();
            notification.Add("alert", content ?? "");
            Dictionary<string, object> post = new Dictionary<string, object>();
            post.Add("platform", "all");
            post.Add("audience", audience);
            post.Add("notification", notification);
            string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(post);
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(json);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(push_url);
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(app_key + ":" + master_secret));
                request.Timeout = 10000;
                request.ContentLength = data.Length;
                using (Stream outstream = request.GetRequestStream())
                {
                    outstream.Write(data, 0, data.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
