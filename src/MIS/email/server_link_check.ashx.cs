/*
 * Tests whether a mail account can log in to its IMAP or POP server and, for IMAP, to its SMTP
 * server. The result is returned as a JSON status or as an HTML page that shows an alert. Settings
 * come from the request, or from an hm_outemail_setting row when create_check is "1" (the current
 * user's company account) or "2" (a row chosen by id). Every step writes its outcome to the
 * checkstr field, which stays "save_ok" only while nothing has failed. At the end that field picks
 * the reply and any database update. Each login check runs on a task with a 5-second wait.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using Microsoft.Win32; 

/// <summary>
/// IsReusable returns false, so ASP.NET does not reuse an instance, and these fields hold the state
/// of a single request.
/// </summary>
public class server_link_check : IHttpHandler
{
    protected string linkServerUrl = "";
    protected string linkPort = "";
    protected string linkUserName = "";
    protected string linkPwd = "";
    protected string ssl = "";
    /// <summary>
    /// Set to true only when the ssl value is exactly "1". It is passed as IsSsl to both the
    /// IMAP/POP check and the SMTP check.
    /// </summary>
    protected bool sslflag = false;
    protected string enable = "";
    protected string pop_connect = "";
    /// <summary>
    /// "save_ok" means success. Any failure replaces it with a message, and later steps test
    /// whether it still equals "save_ok".
    /// </summary>
    protected string checkstr = "save_ok";

    /// <summary>
    /// The create_check value. "1" and "2" load settings from the database and answer with HTML.
    /// Any other non-empty value answers early errors with HTML, and an empty value answers with
    /// JSON.
    /// </summary>
    protected string iframe_check = "";

    /// <summary>
    /// Id of the loaded settings row. The failure and success updates use it, and mode "2" also
    /// puts it in the parent page's button id.
    /// </summary>
    protected string ccid = "";
    public void ProcessRequest(HttpContext context)
    {
        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        ue.GetUserEfficacy();

        // The test x + "CS" == "1CS" used throughout treats null like an empty string. For null it
        // compares "CS", which is false; for "1" it compares "1CS", which is true.
        iframe_check = FilterWord(context.Request["create_check"]);

        linkServerUrl = FilterWord(context.Request["addr_imap"]);

        linkPort = FilterWord(context.Request["port_imap"]);

        linkUserName = FilterWord(context.Request["emailusername"]);

        // The password also passes through FilterWord, so characters such as '=' or '+' reach the
        // server as their full-width forms.
        linkPwd = FilterWord(context.Request["emailpwd"]);

        ssl = FilterWord(context.Request["ssl"]);
        pop_connect = FilterWord(context.Request["pop_connect"]);
        if (ssl + "CS" == "1CS")
        {
            sslflag=true;
        }
        enable = FilterWord(context.Request["enable"]);
        string addr_smtp = FilterWord(context.Request["addr_smtp"]);

        string port_smtp = FilterWord(context.Request["port_smtp"]);

        string check_net_version = FilterWord(context.Request["check_net_version"]);
        // With a highest registered version such as "4.8.04084" this is true. With "4.0.30319" it
        // is false, and checkstr becomes a message that IMAP/SMTP needs .NET above 4.5.
        Boolean b = GetDotNetVersion("4.5");

        if (!b)
        {
            checkstr = "当前.net版本低于4.5，无法使用IMAP/SMTP功能。";
        }
        // At this point checkstr can only differ from "save_ok" because of the version check
        // above.
        if (checkstr != "save_ok")
        {
            if (iframe_check + "CS" != "CS")
            {
                context.Response.ContentType = "text/html";
                context.Response.Write("<html><head><title>测试连接</title></head><body><script>alert('" + checkstr + "')</script></body></html>");
            }
            else
            {
                // The JSON reply is an array holding one object with status and key; key is empty
                // here.
                Newtonsoft.Json.Linq.JArray linescheck = new Newtonsoft.Json.Linq.JArray();
                Newtonsoft.Json.Linq.JObject jgscheck = new Newtonsoft.Json.Linq.JObject();
                jgscheck.Add("status", checkstr);
                jgscheck.Add("key", "");
                linescheck.Add(jgscheck);

                context.Response.ContentType = "application/json";
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(linescheck));
            }
            // Response.End stops the request here, so none of the code below runs.
            context.Response.End();
        }
        // check_net_version=yes only probes the version. A failed check has already ended the
        // request above, so the status sent here is "save_ok".
        if (check_net_version + "CS" == "yesCS")
        {
            Newtonsoft.Json.Linq.JArray netversionlines = new Newtonsoft.Json.Linq.JArray();
            Newtonsoft.Json.Linq.JObject netversionjgs = new Newtonsoft.Json.Linq.JObject();
            netversionjgs.Add("status", checkstr);
            netversionjgs.Add("key", "");
            netversionlines.Add(netversionjgs);

            context.Response.ContentType = "application/json";
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(netversionlines));
            context.Response.End();
        }
        if(iframe_check + "CS" == "1CS")
        {
            string inputor = Common.GetCookie("oabusyusername");
            DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
            // Loads the current user's enabled company mailbox. In modes "1" and "2", the
            // request's account fields and enable are overwritten or, with no row, enable is set
            // to "0".
            string sqlca = "select * from hm_outemail_setting where inputor='" + SqlEscape(inputor) + "' and is_cmp_emlacc='1' and enable='1'";
            DataTable dtca = conn.GetDataSet(sqlca, "dte").Tables["dte"];
            if (dtca != null && dtca.Rows.Count > 0)
            {
                ccid = dtca.Rows[0]["id"].ToString();
                linkServerUrl = dtca.Rows[0]["addr_imap"].ToString();

                linkPort = dtca.Rows[0]["port_imap"].ToString();

                linkUserName = dtca.Rows[0]["email_username"].ToString();

                Base64NameSpace.Base64 bb = new Base64NameSpace.Base64();
                // The stored email_pwd is base64; it is decoded to the plain password for the
                // login check.
                linkPwd = bb.deCode_base64(dtca.Rows[0]["email_pwd"].ToString());

                ssl = dtca.Rows[0]["ssl"].ToString();
                if (ssl + "CS" == "1CS")
                {
                    sslflag = true;
                }
                enable = "1";

                addr_smtp = dtca.Rows[0]["addr_smtp"].ToString();

                port_smtp = dtca.Rows[0]["port_smtp"].ToString();

                pop_connect = dtca.Rows[0]["pop_connect"].ToString();
            }
            else
            {
                enable = "0";
            }
        }
        if (iframe_check + "CS" == "2CS")
        {
            string inputor = Common.GetCookie("oabusyusername");
            string id = Common.FilterWord(context.Request["id"]);
            // When AppGet_userpopedom returns less than 1 for this key, the query is narrowed so a
            // user can only load rows whose inputor is themselves.
            int getmenuflag = new UserPopedomNameSpace.UserPopedom().AppGet_userpopedom(inputor, "00.100185");
            DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
            string sqlca = "select * from hm_outemail_setting where id='" + SqlEscape(id) + "'";
            if (getmenuflag < 1)
            {
                sqlca = sqlca + " and inputor='" + SqlEscape(inputor) + "'";
            }
            DataTable dtca = conn.GetDataSet(sqlca, "dte").Tables["dte"];
            if (dtca != null && dtca.Rows.Count > 0)
            {
                ccid = dtca.Rows[0]["id"].ToString();
                linkServerUrl = dtca.Rows[0]["addr_imap"].ToString();

                linkPort = dtca.Rows[0]["port_imap"].ToString();

                linkUserName = dtca.Rows[0]["email_username"].ToString();

                Base64NameSpace.Base64 bb = new Base64NameSpace.Base64();
                linkPwd = bb.deCode_base64(dtca.Rows[0]["email_pwd"].ToString());

                ssl = dtca.Rows[0]["ssl"].ToString();
                if (ssl + "CS" == "1CS")
                {
                    sslflag = true;
                }
                enable = "1";

                addr_smtp = dtca.Rows[0]["addr_smtp"].ToString();

                port_smtp = dtca.Rows[0]["port_smtp"].ToString();

                pop_connect = dtca.Rows[0]["pop_connect"].ToString();
            }
            else
            {
                enable = "0";
            }
        }
        // In modes "1" and "2", enable is "1" exactly when a settings row was found. Otherwise the
        // request's own enable value decides.
        if (enable + "CS" == "1CS")
        {
            System.Threading.Tasks.Task taskimap = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    // The IMAP/POP host and port go into the fields named SmtpHost and SmtpPort. A
                    // non-numeric port makes int.Parse throw inside the try, and the exception
                    // message becomes checkstr.
                    imap_client_mailkit.SendServerConfigurationEntity sendServerConfiguration = new imap_client_mailkit.SendServerConfigurationEntity
                    {
                        SenderPassword = linkPwd,
                        SmtpPort = int.Parse(linkPort),
                        IsSsl = sslflag,
                        MailEncoding = "utf-8",
                        SenderAccount = linkUserName,
                        SmtpHost = linkServerUrl
                    };
                    imap_client_mailkit.ReceiveEmailHelper receiveEmailHelper = new imap_client_mailkit.ReceiveEmailHelper(sendServerConfiguration);
                    string checkresultstr = "";
                    if (pop_connect + "CS" == "1CS")
                    {
                        checkresultstr = receiveEmailHelper.checkPopLogin();
                    }
                    else
                    {
                        checkresultstr = receiveEmailHelper.checkImapLogin();
                    }
                    // The helper's check methods return an empty string on success and a message
                    // otherwise.
                    if (checkresultstr != "")
                    {
                        checkstr = checkresultstr;
                    }
                }
                catch (Exception ex)
                {
                    checkstr = ex.Message;
                    
                }
            });
            taskimap.Start();
            
            // If the task has not finished in 5000 ms, checkstr is set to a timeout message naming
            // the server.
            if (!taskimap.Wait(5000))
            {
                checkstr = "连接" + linkServerUrl + "邮箱服务器超时，请检查连接信息是否正确。";
            }
            // The SMTP check runs only when the first check finished in time, succeeded, and was
            // not a POP check. A POP account therefore never tests SMTP, and an IMAP account can
            // take up to about 10 seconds in total.
            if (taskimap.IsCompleted && checkstr == "save_ok" && pop_connect + "CS" != "1CS")
            {
                System.Threading.Tasks.Task taskstmp = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        imap_client_mailkit.SendServerConfigurationEntity sendServerConfiguration = new imap_client_mailkit.SendServerConfigurationEntity
                        {
                            SenderPassword = linkPwd,
                            SmtpPort = int.Parse(port_smtp),
                            IsSsl = sslflag,
                            MailEncoding = "utf-8",
                            SenderAccount = linkUserName,
                            SmtpHost = addr_smtp
                        };
                        imap_client_mailkit.ReceiveEmailHelper receiveEmailHelper = new imap_client_mailkit.ReceiveEmailHelper(sendServerConfiguration);
                        string checkresultstr = receiveEmailHelper.checkSmtpLogin();
                        if (checkresultstr != "")
                        {
                            checkstr = checkresultstr;
                        }
                    }
                    catch (Exception ex)
                    {
                        checkstr = ex.Message;

                    }
                });
                taskstmp.Start();


                // Same 5-second limit, with the timeout message naming the SMTP host instead.
                if (!taskstmp.Wait(5000))
                {
                    checkstr = "连接" + addr_smtp + "邮箱服务器超时，请检查连接信息是否正确。";
                }
            }
        }
        else
        {
            // Sets a "not enabled" message. In mode "1" the response is ended with nothing
            // written, so that page gets an empty body.
            checkstr = "无法连接邮箱，因为未启用。";
            if(iframe_check+"CS" == "1CS")
            {
                context.Response.End();
            }
        }
        

        // Only on success does key carry the password re-encoded to base64, the same form the
        // settings table stores.
        if (checkstr == "save_ok")
        {
            Base64NameSpace.Base64 aa = new Base64NameSpace.Base64();
            linkPwd = aa.enCode_base64(linkPwd);
        }

        Newtonsoft.Json.Linq.JArray lines = new Newtonsoft.Json.Linq.JArray();
        Newtonsoft.Json.Linq.JObject jgs = new Newtonsoft.Json.Linq.JObject();
        jgs.Add("status", checkstr);
        jgs.Add("key", linkPwd);
        lines.Add(jgs);

        

        // In mode "1" a success writes nothing and the method ends with an empty body; only
        // failures produce output.
        if (iframe_check + "CS" == "1CS")
        {
            if (checkstr != "save_ok")
            {
                context.Response.ContentType = "text/html";
                // FilterWord turns any apostrophe in the message into ’, and the line breaks are
                // removed. The text then sits inside a single-quoted SQL value and, later, on one
                // line of the alert script.
                checkstr = FilterWord(checkstr);
                checkstr = checkstr.Replace("\r\n", "");
                checkstr = checkstr.Replace("\n", "");
                checkstr = checkstr.Replace("\r", "");
                DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
                // A failed company-mailbox check also disables the row (enable='0') and stores the
                // reason in connect_failed_inf.
                string sqlfail = "update hm_outemail_setting set enable='0',connect_failed_inf='" + checkstr + "' where id='" + SqlEscape(ccid) + "'";
                conn.ExecSQL(sqlfail);
                // Prefixes the error with text telling the user to contact an administrator to
                // check the mailbox login settings.
                checkstr = "外部邮箱连接错误，请联系管理员前往“邮件-员工邮箱管理”检查测试邮箱登录信息，错误：" + checkstr;
                context.Response.Write("<html><head><title>测试连接</title></head><body><script>alert('" + HttpUtility.JavaScriptStringEncode(checkstr) + "')</script></body></html>");
                return;
            }
        }
        else
        {
            // Mode "2" records the outcome without changing enable. Both branches re-enable the
            // parent page's checkbtn{ccid} button, so the test can be run again.
            if (iframe_check + "CS" == "2CS")
            {
                DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
                if (checkstr != "save_ok")
                {
                    context.Response.ContentType = "text/html";
                    checkstr = FilterWord(checkstr);
                    checkstr = checkstr.Replace("\r\n", "");
                    checkstr = checkstr.Replace("\n", "");
                    checkstr = checkstr.Replace("\r", "");

                    string sqlfail = "update hm_outemail_setting set connect_failed_inf='" + checkstr + "' where id='" + SqlEscape(ccid) + "'";
                    conn.ExecSQL(sqlfail);
                    checkstr = "外部邮箱连接错误，错误信息：" + checkstr;

                    context.Response.Write("<html><head><title>测试连接</title></head><body><script>alert('" + HttpUtility.JavaScriptStringEncode(checkstr) + "');try{window.parent.document.getElementById('checkbtn" + ccid + "').disabled='';}catch(err){}</script></body></html>");
                    return;
                }
                else
                {
                    // Success clears any earlier failure text for the row.
                    string sqlsucc = "update hm_outemail_setting set connect_failed_inf='' where id='" + SqlEscape(ccid) + "'";
                    conn.ExecSQL(sqlsucc);

                    context.Response.Write("<html><head><title>测试连接</title></head><body><script>alert('连接成功');try{window.parent.document.getElementById('checkbtn" + ccid + "').disabled='';}catch(err){}</script></body></html>");
                    return;
                }
                
            }
            else
            { 
                // With no create_check value, the array built above is sent as JSON.
                context.Response.ContentType = "application/json";
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(lines));
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal; "a'b" becomes
    /// "a''b". Null is returned unchanged.
    /// </summary>
    private static string SqlEscape(string value)
    {
        if (value == null)
        {
            return value;
        }
        return value.Replace("'", "''");
    }
    
    /// <summary>
    /// Finds the highest Version value registered under HKLM\SOFTWARE\Microsoft\NET Framework
    /// Setup\NDP. It returns true only when that value compares strictly greater than version.
    /// </summary>
    private static Boolean GetDotNetVersion(string version)
    {
        string netversion = "0";
        using (RegistryKey installed_versions = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
        {
            string[] versionNames = installed_versions.GetSubKeyNames();
            foreach (string versionName in versionNames)
            {
                if (versionName.StartsWith("v"))
                {
                    RegistryKey Registrykeys = installed_versions.OpenSubKey(versionName);
                    // A missing Version value reads as "", which never compares greater than the
                    // current best.
                    string version_ = (string)Registrykeys.GetValue("Version", "");
                    if (string.Compare(version_, netversion) > 0)
                    {
                        netversion = version_;
                    }
                    // Some version keys keep Version only in their subkeys, so those subkeys are
                    // read one level down.
                    if (version_ == "")
                    {
                        string[] subKeys = Registrykeys.GetSubKeyNames();
                        foreach (string subKey in subKeys)
                        {
                           
                            RegistryKey key = Registrykeys.OpenSubKey(subKey);
                             version_ = (string)key.GetValue("Version", "");
                            if (string.Compare(version_, netversion) > 0)
                            {
                                netversion = version_;
                            }
                        }
                    }
                }
            }
        }
        // An exact match also returns false. "4.5" against "4.5" gives 0, while "4.5.51209"
        // against "4.5" is greater and returns true.
        if (string.Compare(netversion, version) <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 类型：自定义 函数名：过滤特殊字符 功能：将info进行加工处理后返回
    /// </summary>
    /// <param name="info">需过滤的字符</param>
    /// <returns>过滤后的字符</returns>
    private string FilterWord(string info)
    {
        // Null and empty input are returned unchanged. Otherwise each listed ASCII character is
        // swapped for its full-width form, such as '=' to '＝' and '\'' to '’'.
        if (info + "CS" != "CS")
        {
            info = info.Replace("=", "＝");
            info = info.Replace("&", "＆");
            info = info.Replace("+", "＋");
            info = info.Replace("\"", "＂");
            info = info.Replace("!", "！");
            info = info.Replace("'", "’");
            info = info.Replace(";", "；");
            info = info.Replace("\\", "＼");
        }

        return info;
    }
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
