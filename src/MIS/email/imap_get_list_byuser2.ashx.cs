/*
 * Fetches new mail, as an ASP.NET handler, for the user named in a cookie, from each of that
 * user's enabled external IMAP or POP mailboxes. ProcessRequest first confirms that the user's
 * internal account is active and may receive external mail; if it is not, it disables the user's
 * external settings and stops. Otherwise it loads each enabled setting into userImapSetting, the
 * user's local folders into userImapFolder and, when rules are switched on, the rules into
 * recMailRule. For each account it logs in, removes already-seen uids from the remote uid list,
 * and writes the body parts that carry a content id into a folder under the site root. The link*
 * fields are scratch state overwritten per account, checkRuleMactch passes its results back
 * through fields, and the response ends with a JSON array.
 */
using DbConnNameSpace;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

/// <summary>
///imap_get_list_byuser2 的摘要说明
/// </summary>
public class imap_get_list_byuser2 : IHttpHandler
{

    /// <summary>
    /// Set at the start of ProcessRequest and read by checkPath, so checkPath only works after
    /// ProcessRequest has run on the same instance.
    /// </summary>
    protected HttpContext hc;
    /// <summary>
    /// The link* fields, popConnect and the two uid fields hold the settings of the account being
    /// processed; both loops in ProcessRequest overwrite them row by row.
    /// </summary>
    protected string linkServerUrl = "";
    protected string linkPort = "";
    protected string linkUserName = "";
    protected string linkPwd = "";
    protected string linkSsl = "";
    protected string popConnect = "";
    /// <summary>
    /// Remote uid of the last synced message; an empty value from the database is replaced with "0"
    /// when the row is loaded.
    /// </summary>
    protected string last_update_uid = "";
    /// <summary>
    /// Comma-separated uids already seen on the remote box; spaces are stripped before it is split,
    /// so "5, 6" is read as "5" and "6".
    /// </summary>
    protected string last_update_uidlist = "";
    /// <summary>
    /// Comma-separated local folder ids produced by checkRuleMactch; it is cleared at the start of
    /// each call and falls back to the INBOX folder id when no rule picks a folder.
    /// </summary>
    protected string saveImapFolderList = "";
    /// <summary>
    /// The zhuanfa lists gather values from forwarding rules in checkRuleMactch; it never clears
    /// them, so within one instance they keep growing across calls.
    /// </summary>
    protected string zhuanfaAccIDList = "";
    protected string zhuanfaFolderList = "";
    protected string zhuanfaAddrList = "";
    /// <summary>
    /// True when the account's ssl column is exactly "1"; the per-account loop resets it to false
    /// before testing, so one SSL account does not leave it set for the next.
    /// </summary>
    protected bool sslflag = false;
    /// <summary>
    /// Taken from the first row of hm_domains; it builds every internal address as username@domain
    /// and limits forwarding targets to that domain.
    /// </summary>
    protected string company_domain_name = "";
    #region 构造方法
    public imap_get_list_byuser2()
    {

    }
    #endregion

    #region 数据库连接登录用户信息类
    /// <summary>
    /// Snapshot of one enabled external mailbox row together with its owner. pwd holds the already
    /// Base64-decoded password. All twelve constructor arguments are strings, so a swapped argument
    /// in the call that builds it compiles without error.
    /// </summary>
    protected class userImapSetting
    {
        /// <summary>
        /// 账户id
        /// </summary>
        public string dbrowid
        {
            get;
            set;
        }
        /// <summary>
        /// imap服务器链接
        /// </summary>
        public string serverUrl
        {
            get;
            set;
        }
        /// <summary>
        /// 端口
        /// </summary>
        public string port
        {
            get;
            set;
        }
        /// <summary>
        /// 链接账号
        /// </summary>
        public string acc
        {
            get;
            set;
        }

        /// <summary>
        /// 链接密码
        /// </summary>
        public string pwd
        {
            get;
            set;
        }
        /// <summary>
        /// 是否使用SSL
        /// </summary>
        public string ssl
        {
            get;
            set;
        }

        /// <summary>
        /// 是否使用POP连接
        /// </summary>
        public string popconn
        {
            get;
            set;
        }
        /// <summary>
        /// 最后bpm同步的uid
        /// </summary>
        public string luid
        {
            get;
            set;
        }

        /// <summary>
        /// imap箱最后接收的uid
        /// </summary>
        public string luidlist
        {
            get;
            set;
        }   
        /// <summary>
        /// 接收人
        /// </summary>
        public string stInputor
        {
            get;
            set;
        }
        /// <summary>
        /// 接收人姓名
        /// </summary>
        public string stInputorName
        {
            get;
            set;
        }
        /// <summary>
        /// 接收人内部邮箱地址
        /// </summary>
        public string insideEmladdr
        {
            get;
            set;
        }
        /// <summary>
        /// Assigns the arguments positionally, so the caller must pass them in exactly this order.
        /// </summary>
        public userImapSetting(string dbrowid, string serverUrl, string port, string acc, string pwd, string ssl, string popconn,string luid,string luidlist,string stInputor, string stInputorName, string insideEmladdr)
        {
            this.dbrowid = dbrowid;
            this.serverUrl = serverUrl;
            this.port = port;
            this.acc = acc;
            this.pwd = pwd;
            this.ssl = ssl;
            this.popconn = popconn;
            this.luid = luid;
            this.luidlist = luidlist;
            this.stInputor = stInputor;
            this.stInputorName = stInputorName;
            this.insideEmladdr = insideEmladdr;
        }

    }
    #endregion

    #region 规则接收类
    /// <summary>
    /// One row of the rules query. Because that query left-joins criteria and actions to rules, a
    /// rule with several criteria or actions appears as several entries, in rulesortorder.
    /// </summary>
    protected class recMailRule
    {
        /// <summary>
        /// 匹配字段（发件人或主题）
        /// </summary>
        public string match1
        {
            get;
            set;
        }
        /// <summary>
        /// 发生条件
        /// </summary>
        public string match_type
        {
            get;
            set;
        }
        /// <summary>
        /// 匹配值
        /// </summary>
        public string match2
        {
            get;
            set;
        }

        /// <summary>
        /// 动作
        /// </summary>
        public string match_action
        {
            get;
            set;
        }
        /// <summary>
        /// 移动到的文件夹
        /// </summary>
        public string match_move_folder
        {
            get;
            set;
        }
        /// <summary>
        /// Forwarding target address with any angle-bracketed display part already removed when the
        /// rule is loaded.
        /// </summary>
        public string zhuanfa_addr
        {
            get;
            set;
        }
        /// <summary>
        /// Local account id of the forwarding address, empty when the address has no local account.
        /// </summary>
        public string zhuanfa_addr_accid
        {
            get;
            set;
        }
        /// <summary>
        /// Id of the INBOX folder of the forwarding account, empty when no such folder was joined;
        /// checkRuleMactch only forwards when this is non-empty.
        /// </summary>
        public string zhuanfa_folderid
        {
            get;
            set;
        }
        public recMailRule(string match1, string match_type, string match2, string match_action, string match_move_folder, string zhuanfa_addr, string zhuanfa_addr_accid, string zhuanfa_folderid)
        {
            this.match1 = match1;
            this.match_type = match_type;
            this.match2 = match2;
            this.match_action = match_action;
            this.match_move_folder = match_move_folder;
            this.zhuanfa_addr = zhuanfa_addr;
            this.zhuanfa_addr_accid = zhuanfa_addr_accid;
            this.zhuanfa_folderid = zhuanfa_folderid;
        }

    }
    #endregion

    #region 收件箱内容接收类
    /// <summary>
    /// One local folder of the user's internal account; checkRuleMactch looks folders up by
    /// folder_name and returns their foler_id.
    /// </summary>
    protected class userImapFolder
    {
        /// <summary>
        /// 账户id
        /// </summary>
        public string account_id
        {
            get;
            set;
        }
        /// <summary>
        /// 收件箱id
        /// </summary>
        public string foler_id
        {
            get;
            set;
        }
        /// <summary>
        /// 收件箱名称
        /// </summary>
        public string folder_name
        {
            get;
            set;
        }
        public userImapFolder(string account_id, string foler_id, string folder_name)
        {
            this.account_id = account_id;
            this.foler_id = foler_id;
            this.folder_name = folder_name;
        }
    }
    #endregion

    #region 发送新消息提醒 收件人
    /// <summary>
    /// Per-recipient count used to build the new-mail notice; only emlCount is read when the notice
    /// is built.
    /// </summary>
    protected class noticeUser
    {
        /// <summary>
        /// 收信人
        /// </summary>
        public string username
        {
            get;
            set;
        }
        /// <summary>
        /// 邮件主题
        /// </summary>
        public string firstEmlSubject
        {
            get;
            set;
        }
        /// <summary>
        /// 邮件数量
        /// </summary>
        public int emlCount
        {
            get;
            set;
        }
        public noticeUser(string username,string firstEmlSubject,int emlCount)
        {
            this.username = username;
            this.firstEmlSubject = firstEmlSubject;
            this.emlCount = emlCount;
        }
    }
    #endregion

    /// <summary>
    /// 远程获取邮件
    /// </summary>
    /// <param name="context"></param>
    public void ProcessRequest(HttpContext context)
    {
        // Stored so that checkPath can map site-relative paths.
        hc = context;
        string username = Common.FilterWord(Common.GetCookie("oabusyusername"));
        // Appending "CS" makes null and empty compare the same, because a null string concatenates
        // as empty; a missing cookie gives "CS" and is rejected. Response.End stops the request
        // here.
        if (username + "CS" == "CS")
        {
            context.Response.Write("验证不合法。");
            context.Response.End();
        }

        // Collects the objects returned as JSON at the end; with no notice it serializes as an
        // empty array.
        JArray ja = new JArray();

        DbConn dc = new DbConn();

        Base64NameSpace.Base64 base64 = new Base64NameSpace.Base64();
        // Only the first domain row is used; if the table is empty, company_domain_name stays ""
        // and internal addresses become "username@".
        string strdomain = "SELECT domainname FROM hm_domains";
        DataTable dtdomain = dc.GetDataSet(strdomain, "dt").Tables["dt"];
        if (dtdomain != null && dtdomain.Rows.Count > 0)
        {
            company_domain_name = dtdomain.Rows[0]["domainname"].ToString();
        }
        List<noticeUser> ntlist = new List<noticeUser>();
        List<userImapSetting> userlist = new List<userImapSetting>();
        // Passes only when the user's internal account, matched as username@domain, is active and
        // allowed to receive outside mail, and the user is not in either excluded department.
        string ostrSQLM = "SELECT hm_accounts.allow_recieve_out_email,accountactive, userinf.name, userinf.username FROM userinf LEFT OUTER JOIN hm_accounts ON userinf.username + '@" + SqlSafe(company_domain_name) + "' = hm_accounts.accountaddress WHERE accountactive=1 and allow_recieve_out_email=0 and dept_inner_id<>100000 and dept_inner_id<>100001 and userinf.username='" + SqlSafe(username) + "'"; //查询邮箱不可用，2017
        DataTable oDT = new DataTable();
        oDT = dc.GetDataSet(ostrSQLM, "dtsysuser").Tables["dtsysuser"];
        // A failed check disables every external setting of this user and records the reason. The
        // method then returns with no JSON body at all.
        if (oDT == null || oDT.Rows.Count <= 0)
        {
            string err = "可能原因：1、未启用邮箱；2、未允许接收外部邮件；3、已离职。";
            dc.ExecSQL("update hm_outemail_setting set enable='0',connect_failed_inf='" + SqlSafe(err) + "' where inputor='" + SqlSafe(username) + "'");
            return;
        }
        // Only settings with enable=1 are loaded; the join adds the owner's display name.
        string strSQL = "select a.*,b.name from hm_outemail_setting a left outer join userinf b on a.inputor=b.username where enable=1 and a.inputor='" + SqlSafe(username) + "'";
        DataTable dt = dc.GetDataSet(strSQL, "dte").Tables["dte"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int n = 0; n < dt.Rows.Count; n++)
            {


                string id = dt.Rows[n]["id"].ToString();
                string inputor = dt.Rows[n]["inputor"].ToString();
                string inputorName = dt.Rows[n]["name"].ToString();
                linkServerUrl = dt.Rows[n]["addr_imap"].ToString();
                linkPort = dt.Rows[n]["port_imap"].ToString();
                linkUserName = dt.Rows[n]["email_username"].ToString();
                linkPwd = dt.Rows[n]["email_pwd"].ToString();
                // The stored password is Base64-encoded and is decoded before it is kept in the
                // setting.
                linkPwd = base64.deCode_base64(linkPwd);
                linkSsl = dt.Rows[n]["ssl"].ToString();
                popConnect = dt.Rows[n]["pop_connect"].ToString();
                last_update_uid = dt.Rows[n]["last_update_uid"].ToString();
                last_update_uidlist = dt.Rows[n]["last_update_uidlist"].ToString();
                if (last_update_uid + "CS" == "CS")
                {
                    last_update_uid = "0";
                }
                // Same null-safe test: only the exact value "1" turns SSL on.
                if (linkSsl + "CS" == "1CS")
                {
                    sslflag = true;
                }
                string insideEmladdr = inputor + "@" + company_domain_name;
                // Builds one snapshot per row, so the second loop has no further need of the
                // DataTable.
                userlist.Add(new userImapSetting(id, linkServerUrl, linkPort, linkUserName, linkPwd, linkSsl, popConnect, last_update_uid, last_update_uidlist, inputor, inputorName, insideEmladdr));
            }
        }

        if (userlist.Count > 0)
        {
            for (int u = 0; u < userlist.Count; u++)
            {
                #region 事件处理
                // accountid keeps the value from the last folder row; it stays "" when the
                // internal account has no folders, and the rule and hm_messages queries then match
                // on an empty account id.
                string accountid = "";
                string folderid = "";
                string foldername = "";

                string dbrowid = userlist[u].dbrowid;
                string stInputor = userlist[u].stInputor;
                string stInputorName = userlist[u].stInputorName;
                string insideEmladdr = stInputor + "@" + company_domain_name;
                linkServerUrl = userlist[u].serverUrl;
                linkPort = userlist[u].port;
                linkUserName = userlist[u].acc;
                linkPwd = userlist[u].pwd;
                linkSsl = userlist[u].ssl;
                popConnect = userlist[u].popconn;
                last_update_uid = userlist[u].luid;
                last_update_uidlist = userlist[u].luidlist;
                // Reset before the test so that each account's SSL choice depends only on its own
                // row.
                sslflag = false;
                if (linkSsl + "CS" == "1CS")
                {
                    sslflag = true;
                }
                List<userImapFolder> imapFolderList = new List<userImapFolder>();
                // Lists all folders of the internal account; rows without a folder id are dropped
                // by the IS NOT NULL filter.
                string strSQL2 = "SELECT hm_imapfolders.foldername,hm_accounts.accountid, hm_imapfolders.folderid FROM hm_accounts LEFT OUTER JOIN hm_imapfolders ON hm_accounts.accountid = hm_imapfolders.folderaccountid WHERE (hm_imapfolders.folderid IS NOT NULL) and  (hm_accounts.accountaddress='" + SqlSafe(insideEmladdr) + "')";
                DataTable dt2 = dc.GetDataSet(strSQL2, "dt2").Tables["dt2"];
                if (dt2 != null && dt2.Rows.Count > 0)//判断是否有收件箱
                {
                    for (int n = 0; n < dt2.Rows.Count; n++)
                    {
                        accountid = dt2.Rows[n]["accountid"].ToString();
                        folderid = dt2.Rows[n]["folderid"].ToString();
                        foldername = dt2.Rows[n]["foldername"].ToString();
                        imapFolderList.Add(new userImapFolder(accountid, folderid, foldername));
                    }
                }


                List<recMailRule> rulelist = new List<recMailRule>();
                // Rules are loaded only when the user's personal switch is on; otherwise rulelist
                // stays empty.
                bool ruleEnable = enableRule(stInputor);
                if (ruleEnable)//启用接收规则
                {
                    string match1 = "";
                    string match_type = "";
                    string match2 = "";
                    string match_action = "";
                    string match_move_folder = "";
                    string zhuanfa_addr = "";
                    string zhuanfa_addr_accid = "";
                    string zhuanfa_folderid = "";
                    // Loads the criteria and actions of the account's rules in sort order. It also
                    // joins the forwarding address to a local account and that account's INBOX
                    // folder, so local forwarding targets come with a folder id.
                    string strSQL3 = "select criteriapredefinedfield,criteriamatchtype,criteriamatchvalue,actiontype,actionimapfolder,actionto,accountid,hm_imapfolders.folderid as zhuanfa_folderid from hm_rules left outer join hm_rule_criterias on hm_rule_criterias.criteriaruleid=hm_rules.ruleid left outer join hm_rule_actions on hm_rule_actions.actionruleid=hm_rules.ruleid left outer join hm_accounts on hm_rule_actions.actionto=hm_accounts.accountaddress LEFT OUTER JOIN hm_imapfolders ON hm_accounts.accountid = hm_imapfolders.folderaccountid and hm_imapfolders.folderid IS NOT NULL and hm_imapfolders.foldername='INBOX' where ruleaccountid='" + SqlSafe(accountid) + "' order by hm_rules.rulesortorder asc";
                    DataTable dt3 = dc.GetDataSet(strSQL3, "dt3").Tables["dt3"];
                    //获取有多少种规则 添加到rulelist
                    if (dt3 != null && dt3.Rows.Count > 0)
                    {
                        for (int n = 0; n < dt3.Rows.Count; n++)
                        {
                            match1 = dt3.Rows[n]["criteriapredefinedfield"].ToString();
                            match_type = dt3.Rows[n]["criteriamatchtype"].ToString();
                            match2 = dt3.Rows[n]["criteriamatchvalue"].ToString();
                            match_action = dt3.Rows[n]["actiontype"].ToString();
                            match_move_folder = dt3.Rows[n]["actionimapfolder"].ToString();
                            zhuanfa_addr = dt3.Rows[n]["actionto"].ToString();
                            if (zhuanfa_addr.Contains("<"))
                            {
                                zhuanfa_addr = zhuanfa_addr.Split('<')[1].Replace(">", "");
                            }
                            else if (zhuanfa_addr.Contains("＜"))
                            {
                                zhuanfa_addr = zhuanfa_addr.Split('＜')[1].Replace("＞", "");
                            }

                            zhuanfa_addr_accid = dt3.Rows[n]["accountid"].ToString();
                            zhuanfa_folderid = dt3.Rows[n]["zhuanfa_folderid"].ToString();
                            rulelist.Add(new recMailRule(match1, match_type, match2, match_action, match_move_folder, zhuanfa_addr, zhuanfa_addr_accid, zhuanfa_folderid));
                        }
                    }
                }

                ///------------------------------
                ///* MailKit */
                ///------------------------------
                imap_client_mailkit.SendServerConfigurationEntity CONF = new imap_client_mailkit.SendServerConfigurationEntity
                {
                    SenderPassword = linkPwd,
                    SmtpPort = int.Parse(linkPort),
                    IsSsl = sslflag,
                    MailEncoding = "utf-8",
                    SenderAccount = linkUserName,
                    SmtpHost = linkServerUrl
                };
                // The configuration carries IMAP/POP values in its Smtp-named members; int.Parse
                // throws FormatException for a non-numeric port, and nothing here catches it, so
                // the whole request fails.
                string linkRes = "";
                imap_client_mailkit.ReceiveEmailHelper MailInit_Receive = new imap_client_mailkit.ReceiveEmailHelper(CONF);

                // Only the exact value "1" selects POP; any other value, including empty, selects
                // IMAP.
                if (popConnect + "CS" == "1CS")
                {
                    linkRes = MailInit_Receive.popLogin();
                }
                else
                {
                    linkRes = MailInit_Receive.imapLogin();
                }

                // A non-empty login result is an error text. It is stored with a timestamp on this
                // setting row, and the loop moves on to the next account.
                if (linkRes != "")
                {
                    string errmsg = linkUserName + "连接错误(" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ")：" + linkRes;
                    dc.ExecSQL("update hm_outemail_setting set connect_failed_inf='" + SqlSafe(errmsg) + "' where id='" + SqlSafe(dbrowid) + "'");
                    continue;
                }

                /// 远端接收到此次的uid
                string this_update_uidlist = MailInit_Receive.GetMailSrcId();
                /// 远端接收到此次的本地邮件uid
                string file_save_uidlist = "," + this_update_uidlist + ",";
               
                last_update_uidlist = last_update_uidlist.Replace(" ", "");
                // When seen uids are stored, each one is removed from the remote list. For
                // example, remote "5,6,7" and stored "5,6": ",5,6,7," becomes ",6,7," and then
                // ",7,", which trims to "7".
                if (last_update_uidlist + "CS" != "CS")
                {
                    string[] up_list = last_update_uidlist.Split(',');
                    for (int n = 0; n < up_list.Length; n++)
                    {
                        file_save_uidlist = file_save_uidlist.Replace("," + up_list[n] + ",", ",");
                    }
                }
                else
                {
                    // With no stored list, uids already present in local messages count as seen.
                    // SqlSafe runs before commas are turned into "' or messageuid='", so the
                    // quotes it inserts are not doubled: "5,6" gives messageuid='5' or
                    // messageuid='6'.
                    string strSQL4 = "select messageuid from hm_messages where (messageuid='" + SqlSafe(this_update_uidlist).Replace(",", "' or messageuid='") + "') and messageaccountid='" + SqlSafe(accountid) + "' and imap_email_addr='" + SqlSafe(linkUserName) + "'";
                    DataTable dt4 = dc.GetDataSet(strSQL4, "dtcc").Tables["dtcc"];
                    if (dt4 != null && dt4.Rows.Count > 0)
                    {
                        for (int n = 0; n < dt4.Rows.Count; n++)
                        {
                            file_save_uidlist = file_save_uidlist.Replace("," + dt4.Rows[n]["messageuid"].ToString() + ",", ",");
                        }
                    }
                }
                // Removes the wrapping commas, so a list with every uid removed ends up empty.
                file_save_uidlist = file_save_uidlist.Trim(',');
                // Nothing is new, so the connection is closed and the next account is processed.
                if (file_save_uidlist + "CS" == "CS")
                {
                    MailInit_Receive.ClientDisconnect();
                    continue;
                }



                string strSQL5 = "update hm_outemail_setting set last_update_uidlist='" + this_update_uidlist + "', last_update_time=getdate() where id='" + dbrowid + "';";
                // Asks the receive helper for the message indexes of the new uids; the loop below
                // splits that result on commas.
                string strGetMailIndex = MailInit_Receive.GetMailIndex(file_save_uidlist);
                // Inline parts are written under the site root in files\attmgn\email_test, which
                // is created on first use.
                DirectoryInfo folder = new DirectoryInfo(HttpContext.Current.Server.MapPath("~") + "files\\attmgn\\email_test\\");
                if (!folder.Exists)
                {
                    folder.Create();
                }

                foreach (string i in strGetMailIndex.Split(','))
                {
                    // Skips blank entries, such as those from a trailing comma.
                    if (i.Trim(' ') + "CS" == "CS") { continue; }
                    // Runs outside the try block, so a failure while fetching the message is not
                    // handled by the catch below.
                    MimeKit.MimeMessage mimeMessageObj = MailInit_Receive.GetMailObj(i);
                    string exportEmlPath = DateTime.Now.ToString("yyyyMMddHHmmss");
                    string exportPath = "D:\\hMailServer\\Data\\jalnevik.eml";
                    try
                    {
                        string uidstr = MailInit_Receive.GetMailUid(i);
                        // An empty subject is replaced with a fixed placeholder, then FilterWord
                        // swaps quote-like and operator characters for full-width ones.
                        string ttl = FilterWord((mimeMessageObj.Subject == "") ? "无主题" : mimeMessageObj.Subject);
                        #region 保存图片
                        foreach (var bodyPart in mimeMessageObj.BodyParts)
                        {
                            // The diagnostic text is HTML-encoded and goes into the same response
                            // body that later receives the JSON array.
                            HttpContext.Current.Response.Write("bodyPart.ContentId:" + HttpUtility.HtmlEncode(bodyPart.ContentId) + "\r\n");
                            // Only parts with a content id, typically inline images, are written;
                            // parts without one are skipped.
                            if (bodyPart.ContentId + "CS" != "CS")
                            {
                                // Ensures a trailing separator so that the StartsWith test
                                // compares whole directory names; otherwise a sibling folder such
                                // as "email_test2" would also pass.
                                string baseDir = folder.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                                // Strips the angle brackets of the content id and resolves the
                                // path, so ".." segments are applied before the check below.
                                string fileName = Path.GetFullPath(Path.Combine(baseDir, bodyPart.ContentId.TrimStart('<').TrimEnd('>')));
                                // Skips a name that resolves outside the folder, e.g.
                                // "<../x.png>", and one that resolves to the folder itself, e.g.
                                // an empty id after trimming.
                                if (!fileName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || fileName.Length == baseDir.Length)
                                {
                                    continue;
                                }
                                // File.Create overwrites an existing file, so two messages whose
                                // parts share a content id leave only the last one written.
                                using (var stream = File.Create(fileName))
                                {
                                    // BodyParts yields leaf entities; an attached message is
                                    // written out whole, and any other part is treated as a
                                    // MimePart and decoded.
                                    if (bodyPart is MimeKit.MessagePart)
                                    {
                                        var rfc822 = (MimeKit.MessagePart)bodyPart;
                                        rfc822.Message.WriteTo(stream);
                                    }
                                    else
                                    {
                                        var part = (MimeKit.MimePart)bodyPart;
                                        // DecodeTo undoes the transfer encoding (e.g. base64), so
                                        // the file holds the raw part bytes.
                                        part.Content.DecodeTo(stream);
                                    }
                                }
                            }
                        }
                        #endregion
                        HttpContext.Current.Response.Write("ttl:" + HttpUtility.HtmlEncode(ttl) + ";Attachments.Count:" + HttpUtility.HtmlEncode(mimeMessageObj.BodyParts.ToString()));
                    }
                    catch (Exception exReceive)
                    {
                        //是否打印错误信息

                        JObject joinfo = new JObject();
                        // Gathers message, source and stack trace of the failure; processing then
                        // moves on to the next message.
                        joinfo.Add("errinf", exReceive.Message + "\r\n" + exReceive.Source + "\r\n" + exReceive.StackTrace);
                        continue;
                    }
                    continue;
                }
                // Closes the connection only after all new messages of this account have been
                // handled.
                MailInit_Receive.ClientDisconnect();

                #endregion ++
            }
        }
        // Sums the counts of all notice entries into one message, e.g. counts 2 and 3 give a
        // notice of 5 mails with a link that reloads the page.
        if (ntlist.Count > 0)
        {
            int sumMailCount = 0;
            for (int n = 0; n < ntlist.Count; n++)
            {
                sumMailCount = sumMailCount + ntlist[n].emlCount;
            }
            string msgbody = "您收到了 " + sumMailCount + " 封邮件，请 <a href=\"javascript:void(0);\" onclick=\"document.location.reload();\">刷新列表</a> 查看。";
            JObject nuser = new JObject() { { "noticecontent", msgbody } };
            ja.Add(nuser);
        }


        // The JSON array follows any diagnostic text already written earlier in this response.
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(ja));
    }
    /// <summary>
    /// 检查是否启用规则
    /// </summary>
    /// <param name="username">用户名</param>
    /// <returns></returns>
    private bool enableRule(string username)
    {
        // Defaults to false, so an empty username, a missing row or any value other than "1"
        // leaves rules off.
        bool enableRule = false;
        if (username != "")
        {
            DbConn dc = new DbConn();
            // Reads one per-user setting row selected by a fixed info code; only the first row is
            // used.
            string strSQL = "select N_value from all_personal_value where info_code='N100438' and username='" + SqlSafe(username) + "'";
            DataTable dt = dc.GetDataSet(strSQL, "dtrule").Tables["dtrule"];
            if (dt != null && dt.Rows.Count > 0)
            {
                string enable = dt.Rows[0]["N_value"].ToString();
                if (enable + "CS" == "1CS")
                {
                    enableRule = true;
                }
            }
        }
        return enableRule;
    }

    /// <summary>
    /// 根据规则检查消息，并处理
    /// </summary>
    /// <returns></returns>
    private bool checkRuleMactch(string subject, string emailAddrFrom, List<recMailRule> rclist, List<userImapFolder> fdlist)
    {
        // rsFlag is not reset between rules, so once a rule matches, the flag stays true for later
        // rules unless a matching action clears it.
        bool rsFlag = false;
        saveImapFolderList = "";
        for (int n = 0; n < rclist.Count; n++)
        {
            #region foreach

            string match1 = rclist[n].match1;
            string match2 = rclist[n].match2;
            string match_type = rclist[n].match_type;//1等于 匹配指定值，2包涵，6不包涵 4主题完全包涵 5主题正则匹配
            string match_action = rclist[n].match_action;// 1 删除  2转发 3移动
            string zhuanfa_addr = rclist[n].zhuanfa_addr;
            string zhuanfa_addr_accid = rclist[n].zhuanfa_addr_accid;
            string zhuanfa_folderid = rclist[n].zhuanfa_folderid;


            // match1 "1" compares the sender and "4" the subject; a match type not handled below,
            // or any other match1, leaves the flag unchanged. For example, type "2", field "4",
            // value "invoice" and subject "March invoice" set the flag.
            switch (match_type + "CS") //1等于 匹配指定值，2包涵，6不包涵 4主题完全包涵 5主题正则匹配7不等于 8发件人正则匹配
            {

                case "2CS":
                    {
                        if (match1 + "CS" == "1CS")//必须是发件人
                        {
                            if (emailAddrFrom.Contains(match2))
                            {
                                rsFlag = true;
                            }
                        }
                        else//主题
                        {
                            if (match1 + "CS" == "4CS")
                            {
                                if (subject.Contains(match2))
                                {
                                    rsFlag = true;
                                }
                            }
                        }
                        break;
                    }
                case "1CS":
                    {
                        if (match1 + "CS" == "1CS")//必须是发件人
                        {
                            if (emailAddrFrom == match2)
                            {
                                rsFlag = true;
                            }
                        }
                        else//主题
                        {
                            if (match1 + "CS" == "4CS")
                            {
                                if (subject == match2)
                                {
                                    rsFlag = true;
                                }
                            }
                        }
                        break;
                    }
                case "7CS":
                    {
                        if (match1 + "CS" == "1CS")//必须是发件人
                        {
                            if (emailAddrFrom != match2)
                            {
                                rsFlag = true;
                            }
                        }
                        else//主题
                        {
                            if (match1 + "CS" == "4CS")
                            {
                                if (subject != match2)
                                {
                                    rsFlag = true;
                                }
                            }
                        }
                        break;
                    }
                case "6CS":
                    {
                        if (match1 + "CS" == "1CS")//必须是发件人
                        {
                            if (!emailAddrFrom.Contains(match2))
                            {
                                rsFlag = true;
                            }
                        }
                        else//主题
                        {
                            if (match1 + "CS" == "4CS")
                            {
                                if (!subject.Contains(match2))
                                {
                                    rsFlag = true;
                                }
                            }
                        }
                        break;
                    }
                case "8CS":
                    {
                        if (match1 + "CS" == "1CS")//必须是发件人 正则表达
                        {
                            // The pattern comes from stored rule data and is compiled on each
                            // call; a malformed pattern throws ArgumentException out of this
                            // method.
                            Regex regFrom = new Regex(match2, RegexOptions.IgnoreCase);
                            if (regFrom.IsMatch(emailAddrFrom))
                            {
                                rsFlag = true;
                            }

                        }
                        else//主题
                        {
                            if (match1 + "CS" == "4CS")
                            {
                                Regex regSubject = new Regex(match2, RegexOptions.IgnoreCase);
                                if (regSubject.IsMatch(subject))
                                {
                                    rsFlag = true;
                                }
                            }
                        }
                        break;
                    }
                default:
                    {
                        ;
                        break;
                    }

            }
            // Action "1" keeps the flag as it is. The actions handled below clear it, because they
            // send the message somewhere other than the inbox.
            if (rsFlag && match_action + "CS" != "1CS")//过滤主题
            {
                if (match_action + "CS" == "2CS") { //转发
                    // Forwarding is recorded only for a target inside the company domain that has
                    // an INBOX folder; other targets leave the flag set.
                    if (zhuanfa_folderid != "" && zhuanfa_addr.Contains("@" + company_domain_name))
                    {
                        zhuanfaAccIDList = zhuanfaAccIDList + "," + zhuanfa_addr_accid;
                        zhuanfaFolderList = zhuanfaFolderList + "," + zhuanfa_folderid;
                        zhuanfaAddrList = zhuanfaAddrList + "," + zhuanfa_addr;
                        rsFlag = false;
                    }
                }
                else if (match_action + "CS" == "4CS")
                {
                    // Finds the folder whose name equals the rule's move folder and appends its
                    // id; e.g. a "Bills" folder with id 12 appends ",12".
                    int th = fdlist.FindIndex(tmpobj => tmpobj.folder_name == rclist[n].match_move_folder);
                    saveImapFolderList = saveImapFolderList + "," + fdlist[th].foler_id;
                    rsFlag = false;//直接保存到对应文件夹，不进行收件箱保存
                }
                else if (match_action + "CS" == "6CS")
                {
                    // Stops evaluating further rules; the flag is false on return.
                    rsFlag = false; break;//如果遇到工作流邮件，通过后台读取入库，此处跳过
                }
            }
            #endregion
        }
        // Removes the leading commas added by the appends, e.g. ",12,15" becomes "12,15".
        saveImapFolderList = saveImapFolderList.Trim(',');
        zhuanfaAccIDList = zhuanfaAccIDList.Trim(',');
        zhuanfaFolderList = zhuanfaFolderList.Trim(',');
        zhuanfaAddrList = zhuanfaAddrList.Trim(',');
        // With no folder chosen by any rule, the INBOX folder id is used as the default.
        if (saveImapFolderList + "CS" == "CS")
        {
            int thb = fdlist.FindIndex(tmpobj => tmpobj.folder_name == "INBOX");
            saveImapFolderList = fdlist[thb].foler_id;
        }
        return rsFlag;
    }

    /// <summary>
    /// 检查目录是否存在
    /// </summary>
    /// <param name="path">需文件路径</param>
    /// <returns></returns>
    private string checkPath(string path)
    {
        string rspath = "";
        // Leading slashes are dropped so that the path combines with the site root, e.g.
        // "/files/x/" becomes "files/x/".
        string buildPath = path.TrimStart('/');
        // Slashes are turned into backslashes for the physical path, which the method creates when
        // it is missing.
        string checkPath = hc.Server.MapPath("~") + buildPath.Replace("/", "\\");
        if (!System.IO.Directory.Exists(checkPath))
        {
            System.IO.Directory.CreateDirectory(checkPath);
        }
        // Returns the site-relative path without the leading slash, not the physical path.
        rspath = buildPath;
        return rspath;
    }

    /// <summary>
    /// 自动生成不重复的唯一数值，用于数据库自动编号
    /// </summary>
    /// <returns>57e7885d</returns>
    private string GenerateStringID()
    {
        // Multiplies (byte+1) over the 16 GUID bytes; each factor is 1 to 256, so the product
        // wraps around in unchecked long arithmetic.
        long i = 1;
        foreach (byte b in Guid.NewGuid().ToByteArray())
            i *= (b + 1);
        // Subtracts the current ticks and formats the result as lowercase hex; a negative result
        // shows as its 16-digit two's-complement form.
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }

    /// <summary>
    /// 将Stream转成byte[]
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    private byte[] StreamToBytes(Stream stream)
    {
        // Sizes the buffer from stream.Length, so the stream must support Length and Seek.
        byte[] bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        // 设置当前流的位置为流的开始 
        stream.Seek(0, SeekOrigin.Begin);
        return bytes;
    }

    /// <summary>
    /// 将byte[]转成string(byte)
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    private string ByteToString(byte[] bytes)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
            // Maps each byte to the char with the same code, e.g. 0x41 to 'A' and 0xE9 to 'é', so
            // only single-byte Latin-1 text comes out intact.
            sb.Append(Convert.ToChar(bytes[i]));
        }
        return sb.ToString();
    }

    /// <summary>
    /// 是否包含指定的Imap功能
    /// </summary>
    /// <param name="sourceFlag"></param>
    /// <param name="targetFlag"></param>
    /// <returns></returns>
    private static bool HasImapCapabilitiesId(MailKit.Net.Imap.ImapCapabilities sourceFlag, MailKit.Net.Imap.ImapCapabilities targetFlag)
    {
        // Tests whether every flag in targetFlag is also set in sourceFlag: OR-ing in a flag that
        // is already set leaves sourceFlag unchanged, e.g. A|B with target B is true and with
        // target C is false.
        return (sourceFlag | targetFlag) == sourceFlag;
    }

    public bool IsReusable
    {
        get
        {
            // Returning false makes ASP.NET create a new instance for each request, so the
            // per-request fields are not shared between requests.
            return false;
        }
    }
    private string FilterWord(string info)
    {
        // Null and empty input are returned unchanged; otherwise each listed ASCII character is
        // swapped for its full-width form, e.g. "a=b" becomes "a＝b".
        if (info + "CS" != "CS")
        {
            info = info.Replace("=", "＝");
            info = info.Replace("+", "＋");
            info = info.Replace("\"", "＂");
            info = info.Replace("!", "！");
            info = info.Replace("'", "’");
            info = info.Replace(";", "；");
            info = info.Replace("\\", "＼");
        }
        return info;
    }

    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string SqlSafe(string value)
    {
        // Doubles single quotes for use inside a quoted SQL literal, e.g. "O'Neil" becomes
        // "O''Neil"; null becomes "".
        return value == null ? "" : value.Replace("'", "''");
    }


}
