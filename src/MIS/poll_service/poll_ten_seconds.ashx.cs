/*
 * Answers a periodic poll and, when the poll carries a valid hourly token, triggers several
 * outbound notifications. A token is the uppercase SHA-1 hex of "click" + the UTC hour as
 * yyyyMMddHH + the configured salt_value. The handler accepts the previous, current or next hour,
 * so a caller whose clock differs by up to about an hour still matches. Which notifications fire
 * depends on values read from the all_around_information table. Outgoing calls carry a token for
 * the current hour, built by the same formula, so the receiving handlers can check it the same
 * way.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using System.Text;
using System.Net;
using System.Security.Cryptography;

/// <summary>
/// A new instance serves each request because IsReusable is false, so no per-request state is
/// shared apart from the static salt_value.
/// </summary>
public class poll_ten_seconds : IHttpHandler {
    // one secret with abnormal_order_notice_post, which it calls: appSettings abnormal_notice_salt
    private static readonly string salt_value = System.Configuration.ConfigurationManager.AppSettings["abnormal_notice_salt"];

    /// <summary>
    /// Builds the three accepted tokens, checks the posted value against them, and runs the
    /// dispatch steps only on a match; otherwise it only echoes the value.
    /// </summary>
    public void ProcessRequest(HttpContext context) {
        context.Response.ContentType = "text/html";

        string post_password_previous_hour = "";
        string post_password = "";
        string post_password_next_hour = "";
        string post_password_temp = "";

        // AddHours crosses day and month boundaries, so at 00:xx UTC the previous-hour token is
        // built from 23 of the prior day.
        post_password_previous_hour = DateTime.UtcNow.AddHours(-1).ToString("yyyyMMddHH");
        post_password_previous_hour = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(("click" + post_password_previous_hour + salt_value), "SHA1");
        // The comparison below is ordinal, so a caller must send uppercase hex to match.
        post_password_previous_hour = post_password_previous_hour.ToUpper();

        post_password = DateTime.UtcNow.ToString("yyyyMMddHH");
        post_password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(("click" + post_password + salt_value), "SHA1");
        post_password = post_password.ToUpper();

        post_password_next_hour = DateTime.UtcNow.AddHours(1).ToString("yyyyMMddHH");
        post_password_next_hour = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(("click" + post_password_next_hour + salt_value), "SHA1");
        post_password_next_hour = post_password_next_hour.ToUpper();

        post_password_temp = Common.FilterWord(HttpContext.Current.Request["post_password"]);

        // Appending "CS" adds 2 characters, so any value over 42 characters ends the request here;
        // a 40-character SHA-1 hex token passes. Appending "CS" also means a null value
        // concatenates as "CS" instead of throwing.
        if (((post_password_temp + "CS").Length) > (22 * 2))
        {
            HttpContext.Current.Response.End();
        }

        HttpContext.Current.Response.Write((post_password_temp + "CS"));

        // Adding the same suffix to both sides leaves each test equivalent to a plain string
        // equality.
        if (((post_password_previous_hour + "CS") == (post_password_temp + "CS"))
            || ((post_password + "CS") == (post_password_temp + "CS"))
            || ((post_password_next_hour + "CS") == (post_password_temp + "CS")))
        {
            // send_wx swallows its own exceptions but send_pms does not, so a database or network
            // exception in send_pms skips send_mis_client_abnormal_log for this poll.
            send_wx();

            send_pms();
            send_mis_client_abnormal_log();
        }
    }


    /// <summary>
    /// Reads the first row for interid 100153 and, only when info_content_0 equals the literal
    /// below, posts an empty form body to the URL from appSettings; every exception, including a
    /// database failure, is ignored.
    /// </summary>
    private void send_wx()
    {
        try
        {
            string custom_client_website = "";

            DbConnNameSpace.DbConn p_db_conn = new DbConnNameSpace.DbConn();
            string strSQL = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100153'";
            System.Data.DataSet ds = p_db_conn.GetDataSet(strSQL, "urlTable");
            System.Data.DataTable urlTable = ds.Tables["urlTable"];
            if (urlTable != null
                && urlTable.Rows.Count > 0)
            {
                custom_client_website = urlTable.Rows[0]["info_content_0"].ToString();
                if (custom_client_website == "quavovex")
                {
                    String url = System.Configuration.ConfigurationManager.AppSettings["QuavovexWeixinSmsSendUrl"];
                    String param = "";
                    Encoding encode = System.Text.Encoding.UTF8;
                    this.PostWebRequest(url, param, encode);
                }
            }
        }
        catch (Exception ex)
        {
        }
    }




    /// <summary>
    /// Uses the same row lookup as send_wx but a different literal, then uploads one pending car
    /// number and notifies the receive_wai_message endpoint, in that order. Nothing here catches
    /// exceptions.
    /// </summary>
    private void send_pms()
    {
        string custom_client_website = "";

        DbConnNameSpace.DbConn p_db_conn = new DbConnNameSpace.DbConn();
        string strSQL = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100153'";
        System.Data.DataSet ds = p_db_conn.GetDataSet(strSQL, "urlTable");
        System.Data.DataTable urlTable = ds.Tables["urlTable"];
        if (urlTable != null
            && urlTable.Rows.Count > 0)
        {
            custom_client_website = urlTable.Rows[0]["info_content_0"].ToString();
            if (custom_client_website == "priretia")
            {
                send_car_number();

                receive_wai_message();
            }
        }
    }



    /// <summary>
    /// Sends at most one record per poll: the pending row with the lowest id, where upload_state is
    /// '0'. For example, with pending ids 7 and 9, this poll sends 7 and the next sends 9.
    /// </summary>
    private void send_car_number()
    {
        string new_car_number = "";
        string new_oa_website = "";

        DbConnNameSpace.DbConn p_db_conn = new DbConnNameSpace.DbConn();
        string strSQL = "select top 1 id,car_number,oa_website from ng_car_in_list where upload_state='0' order by id asc";
        System.Data.DataSet ds = p_db_conn.GetDataSet(strSQL, "news_infoTable");
        System.Data.DataTable news_infoTable = ds.Tables["news_infoTable"];
        if (news_infoTable != null
            && news_infoTable.Rows.Count > 0)
        {
            string temp_id = news_infoTable.Rows[0]["id"].ToString();
            new_car_number = news_infoTable.Rows[0]["car_number"].ToString();
            new_oa_website = news_infoTable.Rows[0]["oa_website"].ToString();

            // The row is marked uploaded only after HttpGet returns, so an exception from HttpGet
            // leaves it at '0' and it is picked again on the next poll.
            WeixinfuwuNameSpace.Weixinfuwu.HttpGet(System.Configuration.ConfigurationManager.AppSettings["PmsSaveCarNumberUrl"] + "?car_number=" + HttpContext.Current.Server.UrlEncode(new_car_number) + "&oa_website=" + new_oa_website, "");
            // Doubling single quotes keeps the id inside the SQL string literal.
            string temp_id_SQL = "update ng_car_in_list set upload_state='1',upload_time=getdate() where id='" + temp_id.Replace("'", "''") + "';";
            p_db_conn.ExecSQL(temp_id_SQL);
        }
    }




    /// <summary>
    /// Posts a current-hour token, made with the same salt and formula, to the
    /// abnormal_order_notice_post handler on the host stored under interid 100204, then writes the
    /// URL and body into this response.
    /// </summary>
    private void send_mis_client_abnormal_log()
    {
        string custom_client_website = get_100204();

        // Equivalent to testing that the host is non-empty; get_100204 returns "" when no row
        // exists.
        if ((custom_client_website+"CS") != ("CS"))
        {
            string post_password = DateTime.UtcNow.ToString("yyyyMMddHH");
            post_password = "click" + post_password + salt_value;
            post_password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(post_password, "SHA1");
            string url = "http://" + custom_client_website+"/mis/poll_service/abnormal_order_notice_post.ashx";
            string param = "post_password=" + post_password;
            this.PostDefault(url, param);

            HttpContext.Current.Response.Write(url + "?" + param);
        }
    }




    /// <summary>
    /// The key is URL-encoded as gb2312 and the body is sent as UTF-8, but the key and the hex
    /// token are plain ASCII, so both encodings give the same bytes.
    /// </summary>
    private void receive_wai_message()
    {
        string custom_client_website = get_100204();

        if ((custom_client_website + "CS") != ("CS"))
        {
            System.Random randomClass = new System.Random();
            string post_password = DateTime.UtcNow.ToString("yyyyMMddHH");
            post_password = "click" + post_password + salt_value;
            post_password = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(post_password, "SHA1");
            Encoding originalEncoding = Encoding.GetEncoding("gb2312");
            String url = "http://" + custom_client_website + "/pms/receive_wai_message.ashx";
            String param = HttpUtility.UrlEncode(("post_password"), originalEncoding) + "=" + HttpUtility.UrlEncode(post_password, originalEncoding);
            Encoding encode = System.Text.Encoding.UTF8;
            this.PostWebRequest(url, param, encode);

            HttpContext.Current.Response.Write(url + "?" + param);
        }
    }


    public bool IsReusable
    {
        get
        {
            return false;
        }
    }


    /// <summary>
    /// Sends paramData as a form POST and returns the response text decoded with Encoding.Default.
    /// ContentLength is set from the encoded byte count, which must match the bytes written. Any
    /// failure returns an empty string, which the callers here ignore.
    /// </summary>
    private string PostWebRequest(string postUrl, string paramData, Encoding dataEncode)
    {
        string ret = string.Empty;
        try
        {
            byte[] byteArray = dataEncode.GetBytes(paramData); //转化
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(new Uri(postUrl));
            webReq.Method = "POST";
            webReq.ContentType = "application/x-www-form-urlencoded";
            webReq.ContentLength = byteArray.Length;
            Stream newStream = webReq.GetRequestStream();
            newStream.Write(byteArray, 0, byteArray.Length);//写入参数
            newStream.Close();
            HttpWebResponse response = (HttpWebResponse)webReq.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.Default);
            ret = sr.ReadToEnd();
            sr.Close();
            response.Close();
            newStream.Close();
        }
        catch (Exception ex)
        {
        }
        return ret;
    }



    /// <summary>
    /// Works like PostWebRequest, but always encodes the body with Encoding.Default.
    /// </summary>
    private string PostDefault(string postUrl, string paramData)
    {
        string ret = string.Empty;
        try
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(new Uri(postUrl));
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            #region 添加Post 参数
            Encoding encoding = Encoding.Default;
            byte[] data = encoding.GetBytes(paramData);
            req.ContentLength = data.Length;
            Stream stream = req.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.Default);
            ret = reader.ReadToEnd();
            reader.Close();
            response.Close();
            stream.Close();
            #endregion
        }
        catch (Exception ex)
        {
        }
        return ret;
    }

    /// <summary>
    /// Returns info_content_0 from the first row whose interid is 100204, or "" when there is no
    /// row; it never returns null.
    /// </summary>
    private string get_100204()
    {
        string return_string = "";
        string custom_client_website = "";

        DbConnNameSpace.DbConn p_db_conn = new DbConnNameSpace.DbConn();
        string strSQL = "";
        strSQL = "select info_content_0 from all_around_information where interid='100204'";
        System.Data.DataSet ds = p_db_conn.GetDataSet(strSQL, "news_infoTable");
        System.Data.DataTable news_infoTable = ds.Tables["news_infoTable"];
        if (news_infoTable != null
            && news_infoTable.Rows.Count > 0)
        {
            custom_client_website = news_infoTable.Rows[0]["info_content_0"].ToString();
        }

        return_string = custom_client_website;

        return return_string;
    }

}
