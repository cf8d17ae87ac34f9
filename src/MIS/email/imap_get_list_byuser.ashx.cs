/*
 * Fetches new mail from the current user's external mail accounts over IMAP or POP and records
 * each new message as rows in hm_messages, routed by the user's mail rules. ProcessRequest checks
 * the session, finds the company domain and confirms the user has an active local account. It then
 * loads each enabled external setting, and for each one loads the local folders and rules, logs in
 * through ReceiveEmailHelper and works out which server UIDs are new. For each new message it
 * calls checkRuleMactch, which fills the shared saveImapFolderList and zhuanfa* fields that
 * ProcessRequest turns into INSERT statements. On success the response is a JSON array with at
 * most one notice; on failure it is a JSON object with errinf.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using DbConnNameSpace;
using UserEfficacyNameSpace;
using System.Web.SessionState;
using System.IO;
using Base64NameSpace;
using System.Data;
using System.Text.RegularExpressions;
using System.Text;
using MimeKit;
using imap_client_mailkit;
using MailKit.Net.Imap;
using MailKit;

/// <summary>
/// IsReusable returns false, so each request gets its own instance and the protected fields below
/// never carry values between requests.
/// </summary>
public class imap_get_list_byuser : IHttpHandler
{
    /// <summary>
    /// Connection fields are overwritten for each external account in turn and describe only the
    /// account being processed at that moment.
    /// </summary>
    protected string linkServerUrl = "";
    protected string linkPort = "";
    protected string linkUserName = "";
    protected string linkPwd = "";
    protected string linkSsl = "";
    protected string popConnect = "";
    /// <summary>
    /// last_update_uid becomes "0" when empty. last_update_uidlist is the comma-separated list of
    /// every UID that was on the server at the last fetch that found new mail.
    /// </summary>
    protected string last_update_uid = "";
    protected string last_update_uidlist = "";
    /// <summary>
    /// Comma-separated local folder ids that checkRuleMactch picks for the user's own copy of the
    /// current message.
    /// </summary>
    protected string saveImapFolderList = "";
    /// <summary>
    /// Three parallel comma lists filled together by checkRuleMactch, so the k-th entries of each
    /// describe one forwarding target (account id, INBOX folder id, address).
    /// </summary>
    protected string zhuanfaAccIDList = "";
    protected string zhuanfaFolderList = "";
    protected string zhuanfaAddrList = "";
    protected string company_domain_name = "";
    /// <summary>
    /// Holds the last error text; it is only written to the response when a step fails.
    /// </summary>
    protected string errinf = "";

    protected HttpContext hc;

    /// <summary>
    /// Snapshot of one hm_outemail_setting row, built with the password already base64-decoded, so
    /// the second loop no longer needs the DataTable.
    /// </summary>
    protected class userImapSetting
    {
        public userImapSetting(string dbrowid, string serverUrl, string port, string acc, string pwd, string ssl, string popconn, string luid, string luidlist, string stInputor, string stInputorName, string insideEmladdr)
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
        public string dbrowid { get; set; }
        public string serverUrl { get; set; }
        public string port { get; set; }
        public string acc { get; set; }
        public string pwd { get; set; }
        public string ssl { get; set; }
        public string popconn { get; set; }
        public string luid { get; set; }
        public string luidlist { get; set; }
        public string stInputor { get; set; }
        public string stInputorName { get; set; }
        public string insideEmladdr { get; set; }
    }

    /// <summary>
    /// One row of the rule query. checkRuleMactch reads match1 as the field ("1" sender, "4"
    /// subject), match_type as the comparison and match_action as the action code.
    /// </summary>
    protected class recMailRule
    {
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
        public string match1 { get; set; }
        public string match_type { get; set; }
        public string match2 { get; set; }
        public string match_action { get; set; }
        public string match_move_folder { get; set; }
        public string zhuanfa_addr { get; set; }
        public string zhuanfa_addr_accid { get; set; }
        public string zhuanfa_folderid { get; set; }
    }

    /// <summary>
    /// A local folder of the user's internal account; the property keeps the spelling foler_id.
    /// </summary>
    protected class userImapFolder
    {
        public userImapFolder(string account_id, string foler_id, string folder_name)
        {
            this.account_id = account_id;
            this.foler_id = foler_id;
            this.folder_name = folder_name;           
        }
        public string account_id { get; set; }
        public string foler_id { get; set; }
        public string folder_name { get; set; }
    }

    /// <summary>
    /// Tally of stored messages for one user, used only to build the final count notice.
    /// </summary>
    protected class noticeUser
    {
        public noticeUser(string username, string firstEmlSubject, int emlCount)
        {
            this.username = username;
            this.firstEmlSubject = firstEmlSubject;
            this.emlCount = emlCount;
        }
        public string username { get; set; }
        public string firstEmlSubject { get; set; }
        public int emlCount { get; set; }
    }

    /// <summary>
    /// Reset to false for each account before it is read, so an SSL setting does not carry over to
    /// the next account.
    /// </summary>
    protected bool sslflag = false;

    protected JArray jarray;

    /// <summary>
    /// Flow: session check, domain lookup, local-account check, load settings, then per account
    /// fetch and store. Any failure writes errinf and returns at once, so later accounts are
    /// skipped for that request.
    /// </summary>
    public void ProcessRequest(HttpContext context)
    {
        hc = context;

        //用户效验
        UserEfficacyNameSpace.UserEfficacy UserEfficacy = new UserEfficacyNameSpace.UserEfficacy();
        // A result greater than zero means the session check failed; the caller receives a JSON
        // errinf object and nothing else runs.
        int returnVal_int = UserEfficacy.mbapp_GetUserEfficacy();
        if (returnVal_int > 0)
        {
            //用户效验失败
            string errinf = "身份验证信息失效，请重新登录。";

            JObject jo = new JObject();
            jo.Add("errinf", errinf);

            hc.Response.Write(JsonConvert.SerializeObject(jo));
            return;
        }

        //取得当前用户名
        string stInputor = Common.FilterWord(Common.GetCookie("oabusyusername"));//返回当前用户的用户名
        // Appending "CS" and comparing with "CS" is true for both null and "" (null + "CS" is
        // "CS"); the same idiom is used throughout for empty tests. Response.End stops the request
        // here.
        if ((stInputor + "CS") == "CS")
        {
            errinf = "验证不合法。";
            context.Response.Write(errinf);
            context.Response.End();
        }
        JArray jarray_return = new JArray(); //返回值jarray数组

        DbConn ObjConn = new DbConn();
        Base64 base64 = new Base64NameSpace.Base64();

        //取得公司域名
        string cCompanyDomainNameSQL = "SELECT domainname FROM hm_domains";
        // Only the first domain row is used. With no rows company_domain_name stays "", and
        // internal addresses below become "user@".
        DataTable dt_cCompanyDomainName = ObjConn.GetDataSet(cCompanyDomainNameSQL, "dt").Tables["dt"];
        if (dt_cCompanyDomainName != null && dt_cCompanyDomainName.Rows.Count > 0)
        {
            company_domain_name = dt_cCompanyDomainName.Rows[0]["domainname"].ToString();
        }

        List<noticeUser> userMailcountDitc = new List<noticeUser>();
        List<userImapSetting> userImapSettingList = new List<userImapSetting>();
        // The user qualifies only if username + "@" + domain matches an hm_accounts row with
        // accountactive=1 and allow_recieve_out_email=0, outside dept_inner_id '100001'.
        string findImapSetting = "SELECT hm_accounts.allow_recieve_out_email,accountactive, userinf.name, userinf.username FROM userinf LEFT OUTER JOIN hm_accounts ON userinf.username + '@"+ SqlQuote(company_domain_name) + "' = hm_accounts.accountaddress WHERE dept_inner_id<>'100001' and accountactive=1 and allow_recieve_out_email=0 and userinf.username='" + SqlQuote(stInputor) + "'";
        DataTable dtsysuser = ObjConn.GetDataSet(findImapSetting, "dtsysuser").Tables["dtsysuser"];
        // When the user does not qualify, every external setting of that user is disabled and the
        // message listing the possible reasons is stored as the failure text.
        if (dtsysuser == null || dtsysuser.Rows.Count <= 0) {
            String errinfopstr = "可能原因：1、未启用邮箱；2、未允许接收外部邮件；3、已离职。";
            errinf = errinfopstr;

            ObjConn.ExecSQL("update hm_outemail_setting set enable='0',connect_failed_inf='" + errinfopstr + "' where inputor='" + SqlQuote(stInputor) + "'");

            JObject jo = new JObject();
            jo.Add("errinf", errinf);
            hc.Response.Write(JsonConvert.SerializeObject(jo));
            return;

        }
        // Loads every enabled external setting of this user; name comes from the userinf join and
        // may be empty when no row matches.
        string outEmailSetsql = "select a.*,b.name from hm_outemail_setting a left outer join userinf b on a.inputor=b.username where enable=1 and a.inputor='"+ SqlQuote(stInputor) + "'";
        DataTable dte = ObjConn.GetDataSet(outEmailSetsql, "dte").Tables["dte"];
        if (dte != null && dte.Rows.Count > 0)
        {
            for (int i = 0; i < dte.Rows.Count; i++)
            {
                string dbrowid = dte.Rows[i]["id"].ToString();
                string inputor = dte.Rows[i]["inputor"].ToString();
                string inputorname = dte.Rows[i]["name"].ToString();
                linkServerUrl = dte.Rows[i]["addr_imap"].ToString(); //服务器地址
                linkPort = dte.Rows[i]["port_imap"].ToString(); //端口
                linkUserName = dte.Rows[i]["email_username"].ToString(); //账号
                linkPwd = dte.Rows[i]["email_pwd"].ToString(); //密码
                // Passwords are stored base64-encoded and are decoded once here.
                linkPwd = base64.deCode_base64(linkPwd);//base64解码              
                linkSsl = dte.Rows[i]["ssl"].ToString(); //是否ssl
                popConnect = dte.Rows[i]["pop_connect"].ToString(); //是否pop连接
                last_update_uid = dte.Rows[i]["last_update_uid"].ToString();
                last_update_uidlist = dte.Rows[i]["last_update_uidlist"].ToString();
                if ((last_update_uid + "CS") == "CS")
                {
                    last_update_uid = "0";
                }
                if ((linkSsl + "CS") == "1CS") {
                    sslflag = true;
                }
                string inputorEmladdr = inputor + "@" + company_domain_name;
                userImapSettingList.Add(new userImapSetting(dbrowid, linkServerUrl, linkPort, linkUserName, linkPwd, linkSsl, popConnect, last_update_uid, last_update_uidlist, inputor, inputorname, inputorEmladdr));

            }

        }
        #region 查询收信帐户
        // Each account is handled fully (folders, rules, login, fetch, store, disconnect) before
        // the next one starts.
        if (userImapSettingList.Count > 0)
        {
            for (int i = 0; i < userImapSettingList.Count; i++)
            {
                string linkAccountId = "";
                string folder_id = "";
                string folder_name = "";
                string dbrowid = userImapSettingList[i].dbrowid;
                string inputor = userImapSettingList[i].stInputor;
                string inputorname = userImapSettingList[i].stInputorName;
                string inputorEmladdr = inputor + "@" + company_domain_name;
                linkServerUrl = userImapSettingList[i].serverUrl;
                linkPort = userImapSettingList[i].port;
                linkUserName = userImapSettingList[i].acc;
                linkPwd = userImapSettingList[i].pwd;
                linkSsl = userImapSettingList[i].ssl;
                popConnect = userImapSettingList[i].popconn;
                last_update_uid = userImapSettingList[i].luid;
                last_update_uidlist = userImapSettingList[i].luidlist;
                sslflag = false;
                if ((linkSsl + "CS") == "1CS")
                {
                    sslflag = true;
                }

                List<userImapFolder> l_userImapFolder = new List<userImapFolder>();

                // Loads the user's local folders. linkAccountId ends up as the account id from the
                // last row, and stays "" when the account has no folders. In that case the rule
                // query and the inserts below use "".
                String findImapfolderSql = "SELECT hm_imapfolders.foldername,hm_accounts.accountid, hm_imapfolders.folderid FROM hm_accounts LEFT OUTER JOIN hm_imapfolders ON hm_accounts.accountid = hm_imapfolders.folderaccountid WHERE (hm_imapfolders.folderid IS NOT NULL) and  (hm_accounts.accountaddress='" + SqlQuote(inputorEmladdr) + "')";
                DataTable dtmailfolder = ObjConn.GetDataSet(findImapfolderSql, "dt2").Tables["dt2"];
                //存原有自定义文件夹         
                if (dtmailfolder != null && dtmailfolder.Rows.Count > 0)
                {
                    for (int z = 0; z < dtmailfolder.Rows.Count; z++)
                    {
                        linkAccountId = dtmailfolder.Rows[z]["accountid"].ToString();
                        folder_id = dtmailfolder.Rows[z]["folderid"].ToString();
                        folder_name = dtmailfolder.Rows[z]["foldername"].ToString();
                        l_userImapFolder.Add(new userImapFolder(linkAccountId, folder_id, folder_name));
                    }
                }

                List<recMailRule> recMailRuleList = new List<recMailRule>();

                // Rules are loaded only when the user's personal rule switch is on; otherwise
                // recMailRuleList stays empty, so checkRuleMactch just picks INBOX.
                bool userRecRule = enableRule(inputor);

                if (userRecRule == true)
                {
                    String ruleMatch1 = "";
                    String ruleMatch2 = "";
                    String ruleMatchType = "";
                    String ruleMatchAction = "";
                    String ruleMatchActionImapFolder = "";
                    String zhuanfa_addr = "";
                    String zhuanfa_addr_accid = "";
                    String zhuanfa_folderid = "";

                    //直接获取account表中转发邮件地址对应的id和默认文件夹
                    string findRuleSql = "select rulesortorder,criteriapredefinedfield,criteriamatchtype,criteriamatchvalue,actiontype,actionimapfolder,actionto1,accountid,hm_imapfolders.folderid as zhuanfa_folderid from (select rulesortorder,criteriapredefinedfield,criteriamatchtype,criteriamatchvalue,actiontype,actionimapfolder,case when CHARINDEX('＜', hm_rule_actions.actionto)>0 THEN REPLACE(SUBSTRING(hm_rule_actions.actionto, CHARINDEX('＜', hm_rule_actions.actionto)+1, LEN(hm_rule_actions.actionto) - 1),'＞','') ELSE hm_rule_actions.actionto END as actionto1 from hm_rules left outer join hm_rule_criterias on hm_rule_criterias.criteriaruleid=hm_rules.ruleid left outer join hm_rule_actions on hm_rule_actions.actionruleid=hm_rules.ruleid where ruleaccountid='" + SqlQuote(linkAccountId) + "')ruletb left outer join hm_accounts on actionto1=hm_accounts.accountaddress LEFT OUTER JOIN hm_imapfolders ON hm_accounts.accountid = hm_imapfolders.folderaccountid and hm_imapfolders.folderid IS NOT NULL and hm_imapfolders.foldername='INBOX' order by ruletb.rulesortorder asc";
                    DataTable dtmailrule = ObjConn.GetDataSet(findRuleSql, "dt3").Tables["dt3"];
                    if (dtmailrule != null && dtmailrule.Rows.Count > 0)
                    {
                        for (int m = 0; m < dtmailrule.Rows.Count; m++)
                        {
                            ruleMatch1 = dtmailrule.Rows[m]["criteriapredefinedfield"].ToString();
                            ruleMatchType = dtmailrule.Rows[m]["criteriamatchtype"].ToString();
                            ruleMatch2 = dtmailrule.Rows[m]["criteriamatchvalue"].ToString();
                            ruleMatchAction = dtmailrule.Rows[m]["actiontype"].ToString();
                            ruleMatchActionImapFolder = dtmailrule.Rows[m]["actionimapfolder"].ToString();

                            zhuanfa_addr = dtmailrule.Rows[m]["actionto1"].ToString();

                            if (zhuanfa_addr.Contains("<"))
                            {
                                zhuanfa_addr = zhuanfa_addr.Split('<')[1].Replace(">", "");
                            }
                            else if (zhuanfa_addr.Contains("＜"))
                            {
                                zhuanfa_addr = zhuanfa_addr.Split('＜')[1].Replace("＞", "");
                            }
                            zhuanfa_addr_accid= dtmailrule.Rows[m]["accountid"].ToString();

                            zhuanfa_folderid = dtmailrule.Rows[m]["zhuanfa_folderid"].ToString();

                            recMailRuleList.Add(new recMailRule(ruleMatch1, ruleMatchType, ruleMatch2, ruleMatchAction, ruleMatchActionImapFolder, zhuanfa_addr, zhuanfa_addr_accid, zhuanfa_folderid));
                        }
                    }
                }

                //开始收信逻辑            
                string changeTask = "";
                // The Smtp* properties carry the IMAP or POP host and port. linkPort must be
                // numeric; otherwise int.Parse throws and the request ends with an unhandled
                // exception.
                SendServerConfigurationEntity cereateImapSetting = new SendServerConfigurationEntity
                {
                    SenderPassword = linkPwd,
                    SmtpPort = int.Parse(linkPort),
                    IsSsl = sslflag, //ssl
                    MailEncoding = "utf-8",
                    SenderAccount = linkUserName,
                    SmtpHost = linkServerUrl
                };
                string loginResult = "";
                ReceiveEmailHelper receOperationHelper = new ReceiveEmailHelper(cereateImapSetting);

                // pop_connect "1" selects POP, and any other value selects IMAP.
                if (popConnect + "CS" == "1CS")
                {
                    loginResult = receOperationHelper.popLogin();
                }
                else
                {
                    loginResult = receOperationHelper.imapLogin();
                }
                // A non-empty login result is the error text. It is saved with a timestamp in
                // connect_failed_inf for this setting row, and the request stops.
                if (loginResult != "")
                {
                    string errinfopstr = linkUserName + "连接错误(" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ")：" + loginResult;
                    errinf = errinfopstr;

                    ObjConn.ExecSQL("update hm_outemail_setting set connect_failed_inf='" + SqlQuote(errinfopstr) + "' where id='" + SqlQuote(dbrowid) + "'");
                    JObject jo = new JObject();
                    jo.Add("errinf", errinf);
                    hc.Response.Write(JsonConvert.SerializeObject(jo));
                    return;
                }
                // Comma-separated UIDs of the messages currently on the server.
                String serverMessageUidStrList = receOperationHelper.GetMailSrcId();

                //信件去重
                //服务器上有此uid才进行认证，没有的话认为是删除的邮件不需要存
                String uidslist = "," + serverMessageUidStrList + ",";
                last_update_uidlist = last_update_uidlist.Replace(" ","");
                if ((last_update_uidlist + "CS") != "CS")
                {
                    String[] uidlistarr = last_update_uidlist.Split(',');
                    for (int tmp_i = 0; tmp_i < uidlistarr.Length; tmp_i++)
                    {
                        uidslist = uidslist.Replace(("," + uidlistarr[tmp_i] + ","), ",");
                    }
                }
                else
                {
                    // With no stored UID list, the UIDs already saved in hm_messages for this
                    // account and external address are removed instead. The OR chain is built by
                    // replacing each comma with "' or messageuid='".
                    String ss = "select messageuid from hm_messages where (messageuid='" + SqlQuote(serverMessageUidStrList).Replace(",", "' or messageuid='") + "') and messageaccountid='" + SqlQuote(linkAccountId) + "' and imap_email_addr='"+SqlQuote(linkUserName)+"'";
                    DataTable dtmsgcheckrepeat = ObjConn.GetDataSet(ss, "dtcc").Tables["dtcc"];
                    if (dtmsgcheckrepeat != null && dtmsgcheckrepeat.Rows.Count > 0)
                    {
                        for (int mm = 0; mm < dtmsgcheckrepeat.Rows.Count; mm++)
                        {
                            uidslist = uidslist.Replace("," + dtmsgcheckrepeat.Rows[mm]["messageuid"].ToString() + ",", ",");
                        }
                    }
                }

                // After trimming, an empty list means nothing is new: the client disconnects and
                // the stored UID list is left unchanged.
                uidslist = uidslist.Trim(',');
                if ((uidslist + "CS") == "CS")
                {
                    receOperationHelper.ClientDisconnect();
                }
                else 
                {
                    //更新当前用户状态，保存本次获取的全部uid和更新时间
                    string exesql = "update hm_outemail_setting set last_update_uidlist='" + SqlQuote(serverMessageUidStrList) + "', last_update_time=getdate() where id='" + SqlQuote(dbrowid)+"';";
                    ObjConn.ExecSQL(exesql);
                    //最后，分拣去重后的uid
                    String m_index = receOperationHelper.GetMailIndex(uidslist);

                    // Advanced by 1 ms per message so that messages without a usable date still
                    // get distinct, ordered fallback times.
                    DateTime tmpnowdate = DateTime.Now;

                    String[] m_indexarr = m_index.Split(',');

                    foreach (string m_index_item in m_indexarr)
                    {
                        // Skips blank entries, e.g. from a trailing comma in m_index.
                        if ((m_index_item.Trim(' ') + "CS") == "CS")
                        {
                            continue;
                        }
                        MimeMessage m1 = receOperationHelper.GetMailObj(m_index_item);

                        string e_head_subject = "";
                        string save_path_name = "";
                        string nowTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                        // Every stored row gets this same fixed path as messagefilename.
                        String pathpath = "D:\\hMailServer\\Data\\jalnevik.eml";
                        save_path_name = pathpath;
                        string fileName = save_path_name;
                        try
                        {
                            //INBOX解析邮件，存入数据库
                            string uid = "";
                            string subject = "";
                            string from = "";
                            string inbox_from_email = "";
                            string inbox_from_name = "";
                            string tmpTime = "";

                            uid = receOperationHelper.GetMailUid(m_index_item);
                            e_head_subject = (m1.Subject==null?"":m1.Subject);
                            e_head_subject = e_head_subject.Trim(' ');
                            // A blank subject is replaced by a fixed placeholder; FilterWord then
                            // swaps quote and operator characters for fullwidth ones.
                            e_head_subject = FilterWord((e_head_subject + "CS") == "CS" ? "无主题" : e_head_subject);
                            subject = e_head_subject;
                            from = m1.From.ToString();

                            string[] tmpfromarr = from.Split('<');
                            if (tmpfromarr.Length > 1)
                            {
                                inbox_from_name = FilterWord(tmpfromarr[0].TrimEnd().Trim('"'));
                                inbox_from_email = FilterWord(tmpfromarr[1].TrimEnd('>'));
                                // One specific sender address always gets a fixed display name,
                                // whatever name the header gives.
                                if (inbox_from_email.ToLower().Contains("10000@exmail.weixin.qq.com"))
                                {
                                    inbox_from_name = "点晴企业邮箱";
                                }
                            }
                            else
                            {
                                inbox_from_email = from.Replace("\"", "").Replace(" ", "").Replace("<", "").Replace(">", "");
                                inbox_from_name = inbox_from_email;

                            }

                            tmpTime = "";
                            tmpnowdate = tmpnowdate.AddMilliseconds(1);
                            try
                            {
                                // Dates in or before 1970 count as missing and use the fallback
                                // time. Any exception while formatting also falls back to that
                                // time.
                                if (m1.Date.Year > 1970)
                                {
                                    tmpTime = m1.Date.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                }
                                else
                                {
                                    tmpTime = tmpnowdate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                }

                                tmpTime = FilterWord(tmpTime);
                            }
                            catch (Exception)
                            {
                                tmpTime = tmpnowdate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                            }

                            // Reset before each message because checkRuleMactch appends to the
                            // forwarding lists and only resets saveImapFolderList itself.
                            zhuanfaAccIDList = "";
                            saveImapFolderList = "";//default folder
                            zhuanfaFolderList = "";
                            zhuanfaAddrList = "";
                            bool checkReturn = checkRuleMactch(subject, from, recMailRuleList, l_userImapFolder);
                            // checkRuleMactch returns true only when the last matching rule it
                            // processed had an action other than 2, 4 or 6. Such messages are
                            // neither stored nor counted.
                            if (checkReturn == false) {
                                //不满足条件，保存邮件内容                       
                                int noticeIndex = userMailcountDitc.FindIndex(tmpstr => tmpstr.username == inputor);
                                if (noticeIndex > -1) {
                                    //找到了
                                    userMailcountDitc[noticeIndex].emlCount += 1;
                                }
                                else
                                {
                                    //没找到
                                    userMailcountDitc.Add(new noticeUser(inputor, subject, 1));
                                }

                                // One INSERT per local folder id, with imap_flag 2 and the
                                // external address in imap_email_addr.
                                if (saveImapFolderList != "")
                                {
                                    foreach (string j in saveImapFolderList.Split(','))
                                    {
                                        string sql = "insert into hm_messages (messageaccountid,messagefolderid,messagefilename,messagetype,messagefrom,messagesize,messagecurnooftries,messagenexttrytime,messageflags,messagecreatetime,messagelocked,messageuid,update_Message,Message_Subject,Message_From,receiver_to,receiver_cc,Message_content,Attachments,cs_remark,email_code,rec_times,return_mail_c_flow_id,return_mail_address,return_mail_status,total_clickmail_times,cCompany,client_flow_id,email_template_name,receiver_to_name,attached_folder,attached_name,cs_email_flag,imap_flag,imap_email_addr,imapsmtp_settid) values ('" + SqlQuote(linkAccountId) + "','" + SqlQuote(j) + "','" + SqlQuote(fileName) + "',2,'" + SqlQuote(inbox_from_email) + "',0,0,'" + SqlQuote(tmpTime) + "',0,getdate(),0,'" + SqlQuote(uid) + "',1,N'" + SqlQuote(subject) + "','" + SqlQuote(inbox_from_name) + "','','','',0,'','',0,'','',0,0,'','','','','','',1,2,'" + SqlQuote(linkUserName) + "','" + SqlQuote(dbrowid) + "');";
                                        changeTask += sql;

                                        JObject temmpWindowShow = new JObject();
                                        temmpWindowShow.Add("emailSubject", subject);
                                        temmpWindowShow.Add("emailDate", tmpTime);
                                        temmpWindowShow.Add("folderId", j);
                                    }
                                }
                                // The k-th entries of the three lists belong together because
                                // checkRuleMactch appends to all three at once. Forwarded copies
                                // get a prefixed subject, use the user's internal address and name
                                // as sender, and have imap_flag 3.
                                if (zhuanfaAccIDList != "")
                                {
                                    subject = "转发：" + subject;
                                    string[] zhuanfaAccIDArr = zhuanfaAccIDList.Split(',');
                                    string[] zhuanfaFolderArr = zhuanfaFolderList.Split(',');
                                    string[] zhuanfaAddrArr = zhuanfaAddrList.Split(',');
                                    for (int k = 0; k < zhuanfaAccIDArr.Length; k++)
                                    {
                                        string rs = zhuanfaAccIDArr[k];
                                        string rs2 = zhuanfaFolderArr[k];
                                        string rs3 = zhuanfaAddrArr[k];
                                        string sql = "insert into hm_messages (messageaccountid,messagefolderid,messagefilename,messagetype,messagefrom,messagesize,messagecurnooftries,messagenexttrytime,messageflags,messagecreatetime,messagelocked,messageuid,update_Message,Message_Subject,Message_From,receiver_to,receiver_cc,Message_content,Attachments,cs_remark,email_code,rec_times,return_mail_c_flow_id,return_mail_address,return_mail_status,total_clickmail_times,cCompany,client_flow_id,email_template_name,receiver_to_name,attached_folder,attached_name,cs_email_flag,imap_flag,imap_email_addr,imapsmtp_settid,zhuanfa_username) values ('" + SqlQuote(rs) + "','" + SqlQuote(rs2) + "','" + SqlQuote(fileName) + "',2,'" + SqlQuote(inputorEmladdr) + "',0,0,'" + SqlQuote(tmpTime) + "',0,getdate(),0,'" + SqlQuote(uid) + "',1,N'" + SqlQuote(subject) + "','" + SqlQuote(inputorname) + "','','','',0,'','',0,'','',0,0,'','','','','','',1,3,'" + SqlQuote(rs3) + "','" + SqlQuote(dbrowid) + "','" + SqlQuote(inputor) + "');";
                                        changeTask += sql;

                                        JObject temmpWindowShow = new JObject();
                                        temmpWindowShow.Add("emailSubject", subject);
                                        temmpWindowShow.Add("emailDate", tmpTime);
                                        temmpWindowShow.Add("folderId", "INBOX");
                                    }

                                }
                            }

                            // All INSERTs for one message run as a single batch, then changeTask
                            // is cleared so the next message starts empty.
                            if (changeTask != "") {
                                ObjConn.ExecSQL(changeTask);
                                changeTask = "";
                            }
                        
                        }
                        catch (Exception mkitMessageException)
                        {
                            //解析出现问题
                            ObjConn.ExecSQL("update hm_outemail_setting set last_update_uidlist='' where id=@id", new string[,] { { "id", dbrowid } });
                            errinf = linkUserName + "解析内容错误(" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ")：" + mkitMessageException.StackTrace;
                            JObject jo = new JObject();
                            jo.Add("errinf", errinf);
                            hc.Response.Write(JsonConvert.SerializeObject(jo));
                            return;
                        }            

                    }

                    // Reached only after every new message of this account has been stored.
                    receOperationHelper.ClientDisconnect();
                }
            }
        }
        #endregion 查询收信帐户

        // All users' counts are summed into one notice whose HTML link reloads the page.
        if (userMailcountDitc.Count > 0)
        {
            int emlTotal = 0;
            for (int k = 0; k < userMailcountDitc.Count; k++)
            {
                emlTotal += userMailcountDitc[k].emlCount;
            }
            string noticeContent = "您收到了 " + emlTotal + " 封邮件，请 <a href=\"javascript:void(0);\" onclick=\"document.location.reload();\">刷新列表</a> 查看。";
            JObject noticeJo = new JObject();
            noticeJo.Add("noticecontent", noticeContent);
            jarray_return.Add(noticeJo);
        }
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(jarray_return));
    }

    /// <summary>
    /// True when every bit of targetFlag is already set in sourceFlag. Example: source 0b0110 and
    /// target 0b0100 give 0b0110 == source, so true.
    /// </summary>
    private static bool HasImapCapabilitiesId(MailKit.Net.Imap.ImapCapabilities sourceFlag, MailKit.Net.Imap.ImapCapabilities targetFlag) {
        return ((sourceFlag | targetFlag) == sourceFlag);
    }

    /// <summary>
    /// Walks the rules in order against the message, filling saveImapFolderList and the forwarding
    /// lists as side effects. The return value is true only when the last matching rule processed
    /// had an action other than 2, 4 or 6. If no folder was chosen, the INBOX folder id becomes the
    /// default.
    /// </summary>
    bool checkRuleMactch(string subject, string emailAddrFrom, List<recMailRule> rclist, List<userImapFolder> fdlist)
    {
        bool checkReturn = false;
        saveImapFolderList = "";//默认inbox
        for (int t = 0; t < rclist.Count; t++)
        {
            // A rule that does not match restores the earlier result, so non-matching rules never
            // change the outcome.
            bool keepReturn = checkReturn;
            checkReturn = false;
            string ruleMatch1 = rclist[t].match1;
            string ruleMatch2 = rclist[t].match2;
            string ruleMatchType = rclist[t].match_type;
            string ruleMatchAction = rclist[t].match_action;
            string ruleMatchActionImapFolder = rclist[t].match_move_folder;
            string zhuanfa_addr = rclist[t].zhuanfa_addr;
            string zhuanfa_addr_accid = rclist[t].zhuanfa_addr_accid;
            string zhuanfa_folderid = rclist[t].zhuanfa_folderid;
            switch (ruleMatchType + "CS")
            {
                case "2CS":
                    if ((ruleMatch1 + "CS") == "1CS")
                    {
                        if (emailAddrFrom.Contains(ruleMatch2)) {
                            checkReturn = true;
                        }
                    }
                    else if ((ruleMatch1 + "CS") == "4CS")
                    {
                        if (subject.Contains(ruleMatch2)) {
                            checkReturn = true;
                        }
                    }
                    break;
                case "1CS":
                    if ((ruleMatch1 + "CS") == "1CS")
                    {
                        if (emailAddrFrom == ruleMatch2) { checkReturn = true; }
                    }
                    else if ((ruleMatch1 + "CS") == "4CS")
                    {
                        if (subject == ruleMatch2) { checkReturn = true; }
                    }
                    break;
                case "7CS":
                    if ((ruleMatch1 + "CS") == "1CS")
                    {
                        if (emailAddrFrom != ruleMatch2) { checkReturn = true; }
                    }
                    else if ((ruleMatch1 + "CS") == "4CS")
                    {
                        if (subject != ruleMatch2) { checkReturn = true; }
                    }
                    break;
                case "6CS":
                    if ((ruleMatch1 + "CS") == "1CS")
                    {
                        if (!emailAddrFrom.Contains(ruleMatch2)) { checkReturn = true; }
                    }
                    else if ((ruleMatch1 + "CS") == "4CS")
                    {
                        if (!subject.Contains(ruleMatch2)) { checkReturn = true; }
                    }
                    break;
                case "8CS":
                    if ((ruleMatch1 + "CS") == "1CS")
                    {
                        // The stored pattern is compiled for each message. An invalid pattern
                        // throws, which the caller's catch turns into an error response.
                        Regex regex = new Regex(ruleMatch2, RegexOptions.IgnoreCase);
                        if (regex.IsMatch(emailAddrFrom)) {
                            checkReturn = true;
                        }
                    }
                    else if ((ruleMatch1 + "CS") == "4CS")
                    {
                        Regex regex = new Regex(ruleMatch2, RegexOptions.IgnoreCase);
                        if (regex.IsMatch(subject)){
                            checkReturn = true;
                        }
                    }
                    break;
                default:
                    break;
            }

            if (checkReturn == false)
            {
                checkReturn = keepReturn;
                continue;
            }

            // Action 1 skips this block and leaves the result true. Actions 2, 4 and 6 set it to
            // false.
            if (checkReturn == true && (ruleMatchAction + "CS") != "1CS") {
                if ((ruleMatchAction + "CS") == "2CS")
                {
                    //获取对应账户的folderaccountid和folderid，移动到收件箱
                    if (zhuanfa_folderid != "" && zhuanfa_addr.Contains("@" + company_domain_name) )
                    {                                
                        zhuanfaAccIDList = zhuanfaAccIDList + "," + zhuanfa_addr_accid;
                        zhuanfaFolderList = zhuanfaFolderList + "," + zhuanfa_folderid;
                        zhuanfaAddrList = zhuanfaAddrList + "," + zhuanfa_addr;
                    }
                    checkReturn = false;
                }
                else if ((ruleMatchAction + "CS") == "4CS")
                {
                    // The move target can be given either by folder name or by folder id; an
                    // unknown target adds nothing.
                    if (fdlist.FindIndex(tmpobj => (tmpobj.folder_name == ruleMatchActionImapFolder || tmpobj.foler_id == ruleMatchActionImapFolder)) > -1)
                    {
                        saveImapFolderList = saveImapFolderList + "," + fdlist[fdlist.FindIndex(tmpobj => (tmpobj.folder_name == ruleMatchActionImapFolder || tmpobj.foler_id == ruleMatchActionImapFolder))].foler_id;
                    }
                    checkReturn = false;
                }
                else if ((ruleMatchAction + "CS") == "6CS")
                {
                    // Action 6 stops rule processing, so later rules are never evaluated for this
                    // message.
                    checkReturn = false;
                    break;
                }
            }
        }


        // Each append above starts with a comma, e.g. ",12,15", so trimming gives "12,15".
        saveImapFolderList = saveImapFolderList.Trim(',');
        zhuanfaAccIDList = zhuanfaAccIDList.Trim(',');
        zhuanfaFolderList = zhuanfaFolderList.Trim(',');
        zhuanfaAddrList = zhuanfaAddrList.Trim(',');
        // With no folder from the rules, INBOX is used. If the account has no INBOX folder the
        // list stays empty and the caller stores no own copy.
        if ((saveImapFolderList + "CS") == "CS") { 
            //没有获取到，则默认存储为收件箱
            int inboxIndex = fdlist.FindIndex(tmpobj => tmpobj.folder_name == "INBOX");
            if (inboxIndex > -1)
            {
                saveImapFolderList = fdlist[inboxIndex].foler_id;
            }
        }
        return checkReturn;
    }

    /// <summary>
    /// Maps a site-relative path to a physical folder under the application root, creating it if
    /// missing, and returns the path without its leading '/'.
    /// </summary>
    private string checkPath(string path) {
        String retpath = "";
        string savefilepath = path.TrimStart('/');//去掉左边的/
            string savefolder = hc.Server.MapPath("~") + savefilepath.Replace("/", "\\");
            if (!Directory.Exists(savefolder))
            {
                Directory.CreateDirectory(savefolder);
            }
            retpath= savefilepath;
        return retpath;
    }

    /// <summary>
    /// Multiplies (byte + 1) over all 16 GUID bytes in a long. The product wraps around in the
    /// default unchecked context. The current tick count is subtracted and the result is formatted
    /// as lowercase hex.
    /// </summary>
    private String GenerateStringID()
    {
        long i = 1;
        Guid g = Guid.NewGuid();
        foreach (byte b in g.ToByteArray())
            i *= (b + 1);
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }
    /// <summary>
    /// Needs a seekable stream, because it reads Length and Seek. It rewinds to the start
    /// afterwards so the caller can read the stream again.
    /// </summary>
    private byte[] StreamToBytes(Stream stream)
    {
        byte[] bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        // 设置当前流的位置为流的开始 
        stream.Seek(0, SeekOrigin.Begin);
        return bytes;
    }
    /// <summary>
    /// Maps each byte straight to the char with the same code (0–255), so multi-byte UTF-8 text is
    /// not decoded into single characters.
    /// </summary>
    private string ByteToString(byte[] bytes)
    {
        StringBuilder str = new StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
            str.Append(Convert.ToChar(bytes[i]));
        }
        return str.ToString();
    }

    /// <summary>
    /// The rule switch is on only when the user's personal value for this info_code is exactly "1".
    /// An empty username or a missing row gives false.
    /// </summary>
    private bool enableRule(string username)
    {
        bool enableUserRule = false; ;
        if (username != "")
        {
            DbConn ObjConn = new DbConn();

            //邮件自动转发规则开关
            DataTable userRuleStatus = ObjConn.GetDataSet("select N_value from all_personal_value where info_code='N100438' and username='" + SqlQuote(username) + "'", "dtrule").Tables["dtrule"];
            if (userRuleStatus != null && userRuleStatus.Rows.Count > 0)
            {
                string str_leader = userRuleStatus.Rows[0]["N_value"].ToString();
                if (str_leader + "CS" == "1CS")
                {
                    enableUserRule = true;
                }
            }
        }
        return enableUserRule;
    }

    /// <summary>
    /// Each request gets a new handler instance because the fields hold per-request state.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Swaps =, +, ", !, ', ; and backslash for fullwidth look-alikes, e.g. "a=b'c" gives "a＝b’c";
    /// null and "" are returned unchanged.
    /// </summary>
    string FilterWord(string info)
    {
        if ((info + "CS") != "CS")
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
    /// Doubles single quotes for use inside a SQL string literal, e.g. "it's" gives "it''s"; null
    /// becomes "".
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
}
