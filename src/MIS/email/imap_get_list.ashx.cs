/*
 * Polls external IMAP mailboxes for enabled users, copies the headers of new messages into the
 * local message table, and returns a JSON array describing what was stored. ProcessRequest first
 * collects the settings rows whose owner still has an active local account and disables the rest.
 * For each remaining user it loads the local folders and the ordered filter rules, connects,
 * searches the last 30 days of INBOX, drops UIDs already seen, and fetches only the remaining
 * headers. Each header goes through checkRuleMactch, which fills the instance fields
 * saveImapFolderList and the three zhuanfa lists that the fetch callback turns into batched insert
 * statements. The inserts run only after the fetch and the UID bookkeeping update succeed, and
 * each user with a stored message receives one notification at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LumiSoft.Net.IMAP.Client;
using LumiSoft.Net.IMAP;
using LumiSoft.Net.Mail;
using System.IO;
using send_msg_Namespace;
using DbConnNameSpace;
using System.Data;
using Base64NameSpace;
using System.Text.RegularExpressions;

//IMAP外部邮件收取
public class imap_get_list : IHttpHandler {

    /// <summary>
    /// Request context captured at the start of ProcessRequest; checkPath maps its paths through
    /// it.
    /// </summary>
    protected HttpContext hc;
    /// <summary>
    /// Connection values for the mailbox being processed. Both loops in ProcessRequest overwrite
    /// them row by row, so they hold only one user's values at a time.
    /// </summary>
    protected string linkServerUrl = "";
    protected string linkPort = "";
    protected string linkUserName = "";
    protected string linkPwd = "";
    protected string linkSsl = "";
    /// <summary>
    /// Highest UID recorded for the current settings row; an empty column is read as "0".
    /// </summary>
    protected string last_update_uid = "";

    //规则
    protected class recMailRule
    {
        /// <summary>
        /// Field selector. checkRuleMactch tests "1" against the sender text and "4" against the
        /// subject; any other value matches nothing.
        /// </summary>
        public string match1 { get; set; }
        /// <summary>
        /// Comparison code: 1 equals, 2 contains, 6 does not contain, 7 does not equal, 8 is a
        /// case-insensitive regular expression.
        /// </summary>
        public string match_type { get; set; }
        public string match2 { get; set; }
        /// <summary>
        /// Action code: 2 forwards, 4 files the message into the folder named by match_move_folder,
        /// 6 stops evaluating later rules.
        /// </summary>
        public string match_action { get; set; }
        public string match_move_folder { get; set; }
        /// <summary>
        /// Forward target address with any angle-bracket wrapper already stripped. The accid and
        /// folderid carry that target's local account id and INBOX folder id from the rule query.
        /// </summary>
        public string zhuanfa_addr { get; set; }
        public string zhuanfa_addr_accid { get; set; }
        public string zhuanfa_folderid { get; set; }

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

    //用户imap配置
    protected class userImapSetting
    {
        /// <summary>
        /// Primary key of the settings row, used in every update of that row's status and UID
        /// bookkeeping.
        /// </summary>
        public string dbrowid { get; set; }
        public string serverUrl { get; set; }
        public string port { get; set; }
        public string acc { get; set; }
        /// <summary>
        /// Holds the password after deCode_base64, so it can go to Login directly.
        /// </summary>
        public string pwd { get; set; }
        public string ssl { get; set; }
        /// <summary>
        /// luid is the stored highest UID; luidlist is the comma list of UIDs seen on the previous
        /// run, which drives de-duplication.
        /// </summary>
        public string luid { get; set; }
        public string luidlist { get; set; }
        public string stInputor { get; set; }//数据来源用户账号
        public string stInputorName { get; set; }
        public string insideEmladdr { get; set; }//内部邮件地址

        public userImapSetting(string dbrowid, string serverUrl, string port, string acc, string pwd, string ssl, string luid, string luidlist, string stInputor, string stInputorName, string insideEmladdr)
        {
            this.dbrowid=dbrowid;
            this.serverUrl=serverUrl;
            this.port=port;
            this.acc=acc;
            this.pwd=pwd;
            this.ssl=ssl;
            this.luid=luid;
            this.luidlist=luidlist;
            this.stInputor=stInputor;
            this.stInputorName=stInputorName;
            this.insideEmladdr=insideEmladdr;
        }
    }

    //用户imapfolder
    protected class userImapFolder
    {
        public string account_id { get; set; }
        /// <summary>
        /// Local folder id written to messagefolderid. checkRuleMactch looks folders up by
        /// folder_name and uses "INBOX" as the fallback target.
        /// </summary>
        public string foler_id { get; set; }
        public string folder_name { get; set; }

        public userImapFolder(string account_id, string foler_id, string folder_name)
        {
            this.account_id = account_id;
            this.foler_id = foler_id;
            this.folder_name = folder_name;
            
        }
    }


    
    /// <summary>
    /// Reset for each user from the ssl column. Only the text "1" turns TLS on in Connect.
    /// </summary>
    protected bool sslflag = false;
    /// <summary>
    /// Comma list of local folder ids that the current message is stored in; rebuilt by
    /// checkRuleMactch for every fetched message.
    /// </summary>
    protected string saveImapFolderList = "";


    /// <summary>
    /// Runs the whole polling pass for one request. It writes an error text and ends the response
    /// when the listimap parameter is not exactly "yes".
    /// </summary>
    public void ProcessRequest(HttpContext context)
    {
        hc = context;
        string listimap = hc.Request["listimap"];

        // Appending "CS" to both sides makes a null parameter compare like an empty string, so a
        // missing value also fails the check without throwing.
        if (listimap + "CS" != "yesCS")
        {
            context.Response.Write("参数丢失。");
            context.Response.End();
        }

     
        JArray json_arr = new JArray();//反馈的json
        // One connection helper serves every query and update in the pass, except enableRule,
        // which creates its own.
        DbConn dbc = new DbConn();
        Base64 myb64 = new Base64();


        //根据主营域名，获得所有员工的域名
        string sql_domain = "SELECT domainname FROM hm_domains";
        // Only the first row of hm_domains is used. Its name forms every local address as
        // username@domain, and it stays empty when the table has no rows.
        DataTable dt_domain = dbc.GetDataSet(sql_domain, "dt").Tables["dt"];
        if (dt_domain != null && dt_domain.Rows.Count > 0)
        {
            company_domain_name = dt_domain.Rows[0]["domainname"].ToString();
        }

        //2018-12-11用于消息通知的用户list
        List<noticeUser> noticeUserList = new List<noticeUser>();


        //检查WYJ外部邮箱设置表,没有开启的用户，略去（去掉那些已经离职的，没有改外部邮箱开关的。）
      
      //2018-1-30,只侦测这个表里已经取得外部邮箱密码的用户，离职的，取消外部邮箱的用户，都不侦测了
        List<userImapSetting> userImapSettingList = new List<userImapSetting>();


        // The left join keeps settings rows whose inputor has no userinf match; the name column is
        // then empty.
        string sql_outimap = "select a.*,b.name from hm_outemail_setting a left outer join userinf b on a.inputor=b.username where enable=1";
        DataTable dte = dbc.GetDataSet(sql_outimap, "dte").Tables["dte"];

      
        
        if (dte != null && dte.Rows.Count > 0)
        {
            for (int i = 0; i < dte.Rows.Count; i++)
            {
                string first_rowid = dte.Rows[i]["id"].ToString();
                string first_username = dte.Rows[i]["inputor"].ToString();
                string first_name = dte.Rows[i]["name"].ToString();

                //每一轮，先判断是否已经激活，并且是OK状态，否则设置enbale为0
                string sql_sys_user = "SELECT hm_accounts.allow_recieve_out_email,accountactive, userinf.name, userinf.username FROM userinf LEFT OUTER JOIN hm_accounts ON userinf.username + '@" + SqlText(company_domain_name) + "' = hm_accounts.accountaddress WHERE accountactive=1 and allow_recieve_out_email=0 and dept_inner_id<>100000 and dept_inner_id<>100001 and userinf.username='" + SqlText(first_username) + "'";
                // The query needs an active local account for the user under the company domain,
                // with allow_recieve_out_email equal to 0 and a dept_inner_id other than the two
                // excluded values. With no row, the settings row is disabled with a reason text
                // and skipped.
                DataTable dtsysuser = dbc.GetDataSet(sql_sys_user, "dtsysuser").Tables["dtsysuser"];
                if (dtsysuser == null || dtsysuser.Rows.Count <= 0)
                {
                    //没有找到有效的sql帐号
                    string connect_failed_inf_for_first_user = "可能原因：1、未启用邮箱；2、未开启接收外部邮件；3、已离职。";
                    string sql_for_update_for_first_user = "update hm_outemail_setting set enable='0',connect_failed_inf='" + connect_failed_inf_for_first_user + "' where id='" + SqlText(first_rowid) + "'";
                    dbc.ExecSQL(sql_for_update_for_first_user);
                }
                else
                {
                    // The external server, port, login and ssl flag come straight from the
                    // settings row.
                    linkServerUrl = dte.Rows[i]["addr_imap"].ToString();
                    linkPort = dte.Rows[i]["port_imap"].ToString();
                    linkUserName = dte.Rows[i]["email_username"].ToString();
                    linkPwd = dte.Rows[i]["email_pwd"].ToString();
                    // The stored password column is base64 text. It is decoded once here, and the
                    // plain value is carried in the settings object.
                    linkPwd = myb64.deCode_base64(linkPwd);
                    linkSsl = dte.Rows[i]["ssl"].ToString();
                    last_update_uid = dte.Rows[i]["last_update_uid"].ToString();
                    last_update_uidlist = dte.Rows[i]["last_update_uidlist"].ToString();
                    
                    // An empty last_update_uid becomes "0".
                    if (last_update_uid + "CS" == "CS")
                    {
                        last_update_uid = "0";
                    }

                    //先将数据带入到表内
                    string this_emladdr = first_username + "@" + company_domain_name;
                    // Settings are collected first and connections are made in a second loop, so
                    // every eligibility check and disabling update finishes before any IMAP
                    // traffic starts.
                    userImapSettingList.Add(new userImapSetting(first_rowid, linkServerUrl, linkPort, linkUserName, linkPwd, linkSsl, last_update_uid, last_update_uidlist, first_username, first_name, this_emladdr));

                   
                }

            }


        }
        if (userImapSettingList.Count > 0)
        {
            for (int j = 0; j < userImapSettingList.Count; j++)
            {
                string rowid = userImapSettingList[j].dbrowid;
                string username_i = userImapSettingList[j].stInputor;
                string user_cn_name = userImapSettingList[j].stInputorName;
                //数据来自用户账户+域名
                string temp_email = username_i + "@" + company_domain_name;
                // Copies this user's values back into the shared fields. checkRuleMactch and the
                // fetch callback read last_update_uidlist and company_domain_name from instance
                // state, not from parameters.
                linkServerUrl = userImapSettingList[j].serverUrl;
                linkPort = userImapSettingList[j].port;
                linkUserName = userImapSettingList[j].acc;
                linkPwd = userImapSettingList[j].pwd;
                linkSsl = userImapSettingList[j].ssl;
                last_update_uid = userImapSettingList[j].luid;
                last_update_uidlist = userImapSettingList[j].luidlist;
                sslflag = false;
                // sslflag is reset above for every user, so one user's TLS choice never carries
                // over to the next.
                if (linkSsl + "CS" == "1CS")
                {
                    sslflag = true;
                }

                //当前所有有用的实体邮箱accountid，还有相关的文件夹列表
                List<userImapFolder> imapFolderList = new List<userImapFolder>();


                string accountid="";
                string folderid = "";
                string foldername = "";
                // Lists every folder of the local account whose address equals username@domain;
                // the IS NOT NULL test drops accounts that have no folder rows.
                string sql_folder = @"SELECT hm_imapfolders.foldername,hm_accounts.accountid, hm_imapfolders.folderid FROM hm_accounts LEFT OUTER JOIN hm_imapfolders ON hm_accounts.accountid = hm_imapfolders.folderaccountid WHERE (hm_imapfolders.folderid IS NOT NULL) and  (hm_accounts.accountaddress='" + SqlText(temp_email) + "')";

                DataTable dt2 = dbc.GetDataSet(sql_folder, "dt2").Tables["dt2"];
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    for (int t = 0; t < dt2.Rows.Count; t++)
                    {
                        // accountid is overwritten on each row, so after the loop it holds the
                        // last row's value. All rows come from one accountaddress, and with no
                        // rows accountid stays empty.
                        accountid = dt2.Rows[t]["accountid"].ToString();
                        folderid = dt2.Rows[t]["folderid"].ToString();
                        foldername = dt2.Rows[t]["foldername"].ToString();
                        imapFolderList.Add(new userImapFolder(accountid, folderid, foldername));
                    }
                }


                //开始设置过滤规则
                List<recMailRule> rcList = new List<recMailRule>();



                //先要判断，这个username，是否使用了规则功能
                bool check_user_rule_enable=enableRule(username_i);


                // Rules load only when enableRule returns true. Otherwise rcList stays empty and
                // checkRuleMactch sends every message to INBOX.
                if (check_user_rule_enable)
                {
                    //给予缺省值
                    string match1 = "";
                    string match_type = "";
                    string match2 = "";
                    string match_action = "";
                    string match_zhuanfa_to = "";
                    string match_move_folder = "";


                    string sql_rule = "select criteriapredefinedfield,criteriamatchtype,criteriamatchvalue,actiontype,actionimapfolder,actionto,accountid,hm_imapfolders.folderid as zhuanfa_folderid from hm_rules left outer join hm_rule_criterias on hm_rule_criterias.criteriaruleid=hm_rules.ruleid left outer join hm_rule_actions on hm_rule_actions.actionruleid=hm_rules.ruleid left outer join hm_accounts on hm_rule_actions.actionto=hm_accounts.accountaddress LEFT OUTER JOIN hm_imapfolders ON hm_accounts.accountid = hm_imapfolders.folderaccountid and hm_imapfolders.folderid IS NOT NULL and hm_imapfolders.foldername='INBOX' where ruleaccountid='" + SqlText(accountid) + "' order by hm_rules.rulesortorder asc";

                    // Rules come back in ascending rulesortorder. Through the outer joins, a rule
                    // with several criteria or actions yields one row per combination, and the
                    // forward target's INBOX folder id is joined in by its address.
                    DataTable dt3 = dbc.GetDataSet(sql_rule, "dt3").Tables["dt3"];
                    if (dt3 != null && dt3.Rows.Count > 0)
                    {
                        for (int k = 0; k < dt3.Rows.Count; k++)
                        {
                            match1 = dt3.Rows[k]["criteriapredefinedfield"].ToString();
                            match_type = dt3.Rows[k]["criteriamatchtype"].ToString();
                            match2 = dt3.Rows[k]["criteriamatchvalue"].ToString();
                            match_action = dt3.Rows[k]["actiontype"].ToString();
                            match_move_folder = dt3.Rows[k]["actionimapfolder"].ToString();
                            match_zhuanfa_to = dt3.Rows[k]["actionto"].ToString();
                            //只取尖括号内的地址
                            if (match_zhuanfa_to.Contains("<"))
                            {
                                // Keeps only the text after the first '<' with any '>' removed, so
                                // "Name <user@host>" becomes "user@host". The next branch does the
                                // same for full-width brackets.
                                match_zhuanfa_to = match_zhuanfa_to.Split('<')[1].Replace(">", "");
                            }
                            else if (match_zhuanfa_to.Contains("＜"))
                            {
                                match_zhuanfa_to = match_zhuanfa_to.Split('＜')[1].Replace("＞", "");
                            }
                            string match_zhuanfa_to_accid = dt3.Rows[k]["accountid"].ToString();
                            string match_zhuanfa_to_folderid = dt3.Rows[k]["zhuanfa_folderid"].ToString();

                            // Each row becomes one recMailRule, kept in query order, so evaluation
                            // follows rulesortorder.
                            rcList.Add(new recMailRule(match1, match_type, match2, match_action, match_move_folder, match_zhuanfa_to, match_zhuanfa_to_accid, match_zhuanfa_to_folderid));
                        }
                    }




                }



                // Accumulates every insert statement for this user so they run as one batch after
                // the fetch; it is cleared if the fetch throws.
                string newmailsql = "";

                //取得emailDB里的UID，然后到imap服务器里查看尚未获取邮件的uid，取得文件夹下的邮件uid列表后，然后排重，得出现在应该要读入的邮件列表
                IMAP_Client c = new IMAP_Client();

                try
                {
                    // The port text goes through Int32.Parse, so a non-numeric port lands in the
                    // catch below like any connect or login failure.
                    c.Connect(linkServerUrl, Int32.Parse(linkPort), sslflag);
                    c.Login(linkUserName, linkPwd);



                    // Only INBOX on the external server is searched and fetched.
                    c.SelectFolder("INBOX");

                    
                    
                    //更新connect_failed_inf，要不然会出现这个一开始检查说可能连接错误，而邮箱实际上已经没有问题的情况
                    string sql_for_update_temp = "update hm_outemail_setting set connect_failed_inf='' where id='" + SqlText(rowid) + "'";
                    // A successful connection clears any failure text left from earlier runs.
                    dbc.ExecSQL(sql_for_update_temp);
                   
                   
                }
                catch (Exception ex)
                {
                    //说明连接有问题，禁用这个外部邮箱功能。
                    string connect_failed_inf = (linkUserName+" 连接错误：" + ex.Message).Replace("'", "''");
                    // Any failure in connect, login or folder selection disables the settings row
                    // and records the message with its quotes doubled, then moves to the next
                    // user.
                    string sql_for_update = "update hm_outemail_setting set enable='0',connect_failed_inf='" + connect_failed_inf + "' where id='" + SqlText(rowid) + "'";
                    dbc.ExecSQL(sql_for_update);
                    continue;
                }



                //接着上回，获得最近30天的接收情况
                int thisnewuid = 0;
                // Comma list of UIDs to fetch. It is assigned before Fetch so the callback can
                // count it for notifications.
                string emailUidStrSep = "";

                // Fetch calls this once per untagged response. It parses the header, applies the
                // rules, and appends insert statements and JSON items. An exception for one
                // message becomes an errinf item and does not leave the handler.
                EventHandler<LumiSoft.Net.EventArgs<IMAP_r_u>> fetchHandler = (sender, e) =>
                {
                    try
                    {
                        // The cast uses as, so a response that is not a fetch gives null; the next
                        // line then throws into the catch and produces an errinf entry.
                        IMAP_r_u_Fetch fetchResponse = e.Value as IMAP_r_u_Fetch;



                        // The header stream is rewound before parsing and closed right after.
                        fetchResponse.Rfc822Header.Stream.Position = 0;
                        Mail_Message message = Mail_Message.ParseFromStream(fetchResponse.Rfc822Header.Stream);
                        fetchResponse.Rfc822Header.Stream.Close();


                        
                        // The UID is passed through FilterWord and later goes into the insert
                        // statements as an unquoted number.
                        string uid = FilterWord(fetchResponse.UID.UID.ToString());

                        // An empty subject is replaced with a fixed placeholder text before
                        // filtering.
                        string subject = FilterWord((message.Subject == "" ? "无主题" : message.Subject));
                        string emailAddrFrom = message.From.ToString();
                        string[] emailAddrFrom_arr = emailAddrFrom.Split('<');
                        string email_from_name = "";
                        string email_from_addr = "";
                        // With a display name, "\"Name\" <user@host>" splits into the name Name
                        // (trailing spaces and quotes trimmed) and the address user@host.
                        if (emailAddrFrom_arr.Length > 1)
                        {
                            email_from_name = FilterWord(emailAddrFrom_arr[0].TrimEnd().Trim('"'));//去掉左边空格和右边双引号

                            email_from_addr = FilterWord(emailAddrFrom_arr[1].TrimEnd('>'));//去掉右边尖括号
                        }
                        else
                        {

                            // Without a '<', the whole text, stripped of quotes, spaces and
                            // brackets, serves as both the name and the address.
                            string transfer_no_regular = FilterWord(emailAddrFrom.Replace("\"", "").Replace(" ", "").Replace("<", "").Replace(">", ""));
                            email_from_name = transfer_no_regular;
                            email_from_addr = transfer_no_regular;


                        }

                        string receiveTime = "";
                        try
                        {
                            // A date in or before 1970, or any exception while reading the date,
                            // falls back to the current local time.
                            receiveTime = FilterWord((message.Date.Year <= 1970 ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : message.Date.ToString("yyyy-MM-dd HH:mm:ss")));
                        }
                        catch (Exception e1)
                        {
                            receiveTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }

                        //记录转发所有的相关accountid列表和folderid列表，指向性是一一对应的（为了一个邮件可以发送到多个accountid去的情况）
                        zhuanfaAccIDList = "";
                        // All four lists are reset before each message, because checkRuleMactch
                        // appends to the forward lists without clearing them.
                        zhuanfaAddrList = "";
                        saveImapFolderList = "";
                        zhuanfaFolderList = "";
                        // A false result means the message is stored. When a matched rule leaves
                        // the flag set, nothing is stored or forwarded for this message.
                        if (!checkRuleMactch(subject, emailAddrFrom, rcList, imapFolderList))
                        {
                            // This is an alias of noticeUserList, not a copy.
                            List<noticeUser> noticeUserListTemp = noticeUserList;

                            int noticeUserExitsIndex = noticeUserListTemp.FindIndex(tmpstr => tmpstr.username == username_i);
                            //用户只有第一封邮件需要通知，剩下在list里的用户有更多的邮件也不需要通知
                            if (noticeUserExitsIndex <= -1)
                            {

                                // Only the first stored message for each user adds a notice. It
                                // carries that message's subject and the number of UIDs in
                                // emailUidStrSep; for example, "7,9" gives 2.
                                noticeUserList.Add(new noticeUser(username_i, subject, emailUidStrSep.Split(',').Length));
                            }




                            // After checkRuleMactch returns, the list holds at least the INBOX id
                            // when no rule filed the message, so each stored message gets one row
                            // per target folder.
                            if (saveImapFolderList != "")
                            {
                                foreach (string eachSaveFolderId in saveImapFolderList.Split(','))
                                {

                                    #region 保存到数据库

                                    // The row gets the local account, the folder, the filtered
                                    // sender, date and subject, the UID, a fixed file path,
                                    // imap_flag 2, and the settings row id in imapsmtp_settid.
                                    string insetIntoDBSqlRemark = "insert into hm_messages (messageaccountid,messagefolderid,messagefilename,messagetype,messagefrom,messagesize,messagecurnooftries,messagenexttrytime,messageflags,messagecreatetime,messagelocked,messageuid,update_Message,Message_Subject,Message_From,receiver_to,receiver_cc,Message_content,Attachments,cs_remark,email_code,rec_times,return_mail_c_flow_id,return_mail_address,return_mail_status,total_clickmail_times,cCompany,client_flow_id,email_template_name,receiver_to_name,attached_folder,attached_name,cs_email_flag,imap_flag,imap_email_addr,imapsmtp_settid) values ('" + SqlText(accountid) + "','" + SqlText(eachSaveFolderId) + "','" + "D:\\hMailServer\\Data\\jalnevik.eml" + "',2,'" + SqlText(email_from_addr) + "',0,0,'1901/1/1 0:00:00',0,'" + SqlText(receiveTime) + "',0," + uid + ",1,N'" + SqlText(subject) + "','" + SqlText(email_from_name) + "','','','',0,'','',0,'','',0,0,'','','','','','',1,2,'" + SqlText(email_from_addr) + "','" + SqlText(rowid) + "');";
                                    newmailsql += insetIntoDBSqlRemark;


                                    // Each stored copy is reported with its folder, UID and the
                                    // UID list read at the start for this user.
                                    JObject jo = new JObject(
                                        new JProperty("emailSubject", subject),
                                        new JProperty("emailDate", receiveTime),
                                        new JProperty("folderId", eachSaveFolderId),
                                        new JProperty("emailUid", uid),
                                        new JProperty("luidlist", last_update_uidlist)
                                    );


                                    json_arr.Add(jo);

                                    #endregion
                                }
                            }



                            //需要转发
                            if (zhuanfaAccIDList != "")
                            {
                                //加上[转发：]标识
                                subject = "转发：" + subject;

                                // checkRuleMactch appends to the three lists together, so index k
                                // refers to the same forward target in each.
                                string[] zhuanfaAccIDTempAlist = zhuanfaAccIDList.Split(',');

                                string[] zhuanfaFolderTempAlist = zhuanfaFolderList.Split(',');

                                string[] zhuanfaAddrTempAlist = zhuanfaAddrList.Split(',');

                                for (int k = 0; k < zhuanfaAccIDTempAlist.Length; k++)
                                {
                                    string zhuanfaAccIDTemp = zhuanfaAccIDTempAlist[k];
                                    string zhuanfaFolderTemp = zhuanfaFolderTempAlist[k];
                                    string zhuanfaAddrTemp = zhuanfaAddrTempAlist[k];

                                    // Forwarded copies go straight into the colleague's account
                                    // and INBOX. They carry this user's local address and display
                                    // name as sender, the current time, imap_flag 3, and this
                                    // user's name in zhuanfa_username.
                                    string insetIntoDBSqlRemark = "insert into hm_messages (messageaccountid,messagefolderid,messagefilename,messagetype,messagefrom,messagesize,messagecurnooftries,messagenexttrytime,messageflags,messagecreatetime,messagelocked,messageuid,update_Message,Message_Subject,Message_From,receiver_to,receiver_cc,Message_content,Attachments,cs_remark,email_code,rec_times,return_mail_c_flow_id,return_mail_address,return_mail_status,total_clickmail_times,cCompany,client_flow_id,email_template_name,receiver_to_name,attached_folder,attached_name,cs_email_flag,imap_flag,imap_email_addr,imapsmtp_settid,zhuanfa_username) values ('" + SqlText(zhuanfaAccIDTemp) + "','" + SqlText(zhuanfaFolderTemp) + "','" + "D:\\hMailServer\\Data\\jalnevik.eml" + "',2,'" + SqlText(temp_email) + "',0,0,'1901/1/1 0:00:00',0,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0," + uid + ",1,N'" + SqlText(subject) + "','" + SqlText(user_cn_name) + "','','','',0,'','',0,'','',0,0,'','','','','','',1,3,'" + SqlText(zhuanfaAddrTemp) + "','" + SqlText(rowid) + "','"+SqlText(username_i)+"');";


                                    newmailsql += insetIntoDBSqlRemark;




                                    // Forward entries report the subject with its forward prefix
                                    // and the literal folder "INBOX", without a UID or UID list.
                                    JObject jo = new JObject(
                                        new JProperty("emailSubject", subject),
                                        new JProperty("emailDate", receiveTime),
                                        new JProperty("folderId", "INBOX")
                                    );


                                    json_arr.Add(jo);
                                }
                            }
                             
                        }
                    }
                    catch (Exception exFetch)
                    {
                        // The error item carries the exception message, source and stack trace
                        // joined by line breaks.
                        JObject joErr = new JObject(
                            new JProperty("errinf", exFetch.Message + "\r\n" + exFetch.Source + "\r\n" + exFetch.StackTrace)
                        );
                        json_arr.Add(joErr);
                    }

                };


                          
                    
                //最近30天
                DateTime historyDT = DateTime.Now.AddDays(-30);
                // Searches INBOX by UID for messages since 30 days ago, with the search text
                // encoded as gb2312. thisnewuid ends as the largest UID found, or 0 when there are
                // none.
                int[] uid_fetched = c.Search(true, Encoding.GetEncoding("gb2312"), new IMAP_Search_Key_Since(historyDT));
                foreach (int each_uid in uid_fetched)
                {
                    if (each_uid > thisnewuid)
                    {
                        thisnewuid = each_uid;
                    }
                }
                // Kept unchanged for the bookkeeping update, while emailUidStr is whittled down to
                // the new UIDs.
                string fetchedUidStr = string.Join<int>(",", uid_fetched);
                // Wrapping the list in commas lets every UID, the first and last included, be
                // removed by replacing ",uid," with ",".
                string emailUidStr = "," + fetchedUidStr + ",";

                //替换里面的空格
                emailUidStr = emailUidStr.Replace(" ", "");
                last_update_uidlist = last_update_uidlist.Replace(" ", "");
                if (last_update_uidlist + "CS" != "CS")
                {
                    string[] tempalist = last_update_uidlist.Split(',');
                    for (int k = 0; k < tempalist.Length; k++)
                    {
                        // Example: fetched 5,7,9 with a previous list "5,7" gives ",5,7,9,", then
                        // ",7,9,", then ",9,", which trims to "9".
                        emailUidStr = emailUidStr.Replace("," + tempalist[k] + ",", ",");

                    }

                }
                // With no previous list, the database is checked instead, and UIDs already stored
                // for this local account are removed.
                if (last_update_uidlist + "CS" == "CS")
                {
                    //检查数据库内是否有漏网之物，剔除数据库内存在的邮件
                    string sqlcheck = "select messageuid from hm_messages where (messageuid='" + fetchedUidStr.Replace(",", "' or messageuid='") + "') and messageaccountid='" + SqlText(accountid) + "'";

                    // When nothing was fetched, the query compares messageuid against an empty
                    // string once.
                    DataTable dtcc = dbc.GetDataSet(sqlcheck,"dtcc").Tables["dtcc"];
                    if (dtcc != null && dtcc.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtcc.Rows.Count; i++)
                        {
                            emailUidStr = emailUidStr.Replace("," + dtcc.Rows[i]["messageuid"].ToString() + ",", ",");

                        }

                    }

                }

                
                char[] SplitD = new char[] { ',' };
                // Trimming the wrapper commas leaves either a plain list such as "7,9" or an empty
                // string.
                emailUidStrSep = emailUidStr.Trim(SplitD);

                // Nothing is new, so the code disconnects and skips this user, leaving the stored
                // UID bookkeeping unchanged.
                if(emailUidStrSep + "CS" == "CS")
                {
                    c.Disconnect();
                    continue;
                }


                //更新查阅指标
                string uplastupdateuidsql = "update hm_outemail_setting set last_update_uid='" + thisnewuid + "',last_update_uidlist='" + fetchedUidStr + "', last_update_time=getdate() where id='" + SqlText(rowid) + "';";

                // The remaining list is parsed as a UID sequence set. Only RFC822 headers and UIDs
                // are requested, so bodies and attachments are not downloaded.
                IMAP_t_SeqSet imapUidSetCurrent = IMAP_t_SeqSet.Parse(emailUidStrSep);
                IMAP_t_Fetch_i[] items1 = new IMAP_t_Fetch_i[2];
                items1[0] = new IMAP_t_Fetch_i_Rfc822Header();
                items1[1] = new IMAP_t_Fetch_i_Uid();

                try
                {
                    // The first argument makes this a UID fetch, and the handler runs for each
                    // returned message during this call.
                    c.Fetch(true, imapUidSetCurrent, items1, fetchHandler);
                }
                catch (Exception)
                {
                    // A failed fetch discards every statement built so far and skips the
                    // bookkeeping update, so the same UIDs are tried again on the next run.
                    newmailsql = "";
                    c.Dispose();
                    continue;
                }

                // last_update_uidlist becomes every UID seen in the 30-day window, not only the
                // new ones, because that full list is what the next run subtracts.
                dbc.ExecSQL(uplastupdateuidsql);

                

                
                c.Disconnect();
                if (newmailsql != "")
                {
                    // All inserts for this user run as one batch, and the buffer is cleared before
                    // the next user.
                    dbc.ExecSQL(newmailsql);
                    newmailsql="";
                }

            }

        }

        // Notices are sent once, after all users are processed, one per user in the order users
        // were first added.
        if (noticeUserList.Count > 0)
        {

            send_msg_Namespace.send_msg sending_msg = new send_msg_Namespace.send_msg();

            for (int i = 0; i < noticeUserList.Count; i++)
            {
                // The text names the first stored subject and the UID count recorded with it.
                string detailinf = "您收到了新邮件“" + noticeUserList[i].firstEmlSubject + "”等共" + noticeUserList[i].emlCount + "封。";
                sending_msg.Send_mail(noticeUserList[i].username, detailinf, detailinf + "邮件有查看期限，请尽快查看。");            
            }

        }








        // The response is the JSON array of stored items, forwarded items and errinf items, or an
        // empty array when nothing happened.
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(json_arr));

    }

    /// <summary>
    /// Comma lists of forward targets for the current message: account ids, INBOX folder ids and
    /// addresses, kept in step by index.
    /// </summary>
    protected string zhuanfaAccIDList = "";
    protected string zhuanfaFolderList = "";
    protected string zhuanfaAddrList = "";

    

    /// <summary>
    /// Set from hm_domains at the start of each request. Every local address and the same-domain
    /// check for forwarding rely on it.
    /// </summary>
    protected string company_domain_name = "";
    /// <summary>
    /// Previous run's UID list for the user being processed; it is also echoed in each stored
    /// item's JSON.
    /// </summary>
    protected string last_update_uidlist = "";
    private bool checkRuleMactch(string subject, string emailAddrFrom, List<recMailRule> rclist,List<userImapFolder> fdlist)
    {
        bool match_result = false;
        // The folder list is reset here, but the forward lists are reset by the caller before each
        // call.
        saveImapFolderList = "";


        for (int i = 0; i < rclist.Count; i++)
        {
            
            string match1 = rclist[i].match1;
            
           
            string match2 = rclist[i].match2;
            string match_type = rclist[i].match_type;
            string match_action = rclist[i].match_action;
            string match_move_folder = rclist[i].match_move_folder;
            string match_zhuanfa_to_addr = rclist[i].zhuanfa_addr;
            string match_zhuanfa_to_accid = rclist[i].zhuanfa_addr_accid;
            string match_zhuanfa_to_folderid = rclist[i].zhuanfa_folderid;
           
            // This switch handles the sender criteria. It tests the raw From text, not the parsed
            // address, so display names and brackets take part in the comparison.
            switch (match_type + "CS")
            {
               
                case "2CS":
                    //包含
                    if (match1 + "CS" == "1CS")//发件人
                    {

                        if (emailAddrFrom.Contains(match2))
                        {
                            match_result = true;

                        }
                    }
                    break;
                case "1CS":
                    //等于
                    if (match1 + "CS" == "1CS")//发件人
                    {

                        if (emailAddrFrom == match2)
                        {
                            match_result = true;

                        }

                    }
                    break;
                case "7CS":
                    //不等于
                    if (match1 + "CS" == "1CS")//发件人
                    {

                        if (emailAddrFrom != match2)
                        {
                            match_result = true;

                        }

                    }
                    break;


                case "6CS":
                    //不包含
                    if (match1 + "CS" == "1CS")//发件人
                    {

                        if (!emailAddrFrom.Contains(match2))
                        {
                            match_result = true;

                        }
                    }
                    break;
                case "8CS":
                    //正则表达
                    if (match1 + "CS" == "1CS")//发件人
                    {

                        // The pattern is compiled on each call. An invalid pattern throws, and the
                        // fetch callback records it as an errinf item.
                        Regex re = new Regex(match2, RegexOptions.IgnoreCase);
                        if (re.IsMatch(emailAddrFrom))
                        {
                            match_result = true;

                        }
                    }

                    break;
            }






            // Both switches run for every rule, but each acts only when match1 is its own field
            // code, so one rule tests at most one field.
            switch (match_type + "CS")
            {
                case "2CS":
                    //包含
                    if (match1 + "CS" == "4CS")//主题
                    {

                        if (subject.Contains(match2))
                        {
                            match_result = true;

                        }
                    }
                    break;
                case "1CS":
                    //等于
                    if (match1 + "CS" == "4CS")//主题
                    {

                        if (subject == match2)
                        {
                            match_result = true;

                        }
                    }
                    break;
                case "7CS":
                    //不等于
                    if (match1 + "CS" == "4CS")//主题
                    {

                        if (subject != match2)
                        {
                            match_result = true;

                        }
                    }
                    break;


                case "6CS":
                    //不包含
                    if (match1 + "CS" == "4CS")//主题
                    {

                        if (!subject.Contains(match2))
                        {
                            match_result = true;

                        }
                    }
                    break;
                case "8CS":
                    //正则表达
                    if (match1 + "CS" == "4CS")//主题
                    {

                        Regex re = new Regex(match2, RegexOptions.IgnoreCase);
                        if (re.IsMatch(subject))
                        {
                            match_result = true;

                        }
                    }

                    break;
            }






            //然后判断动作是什么
            if (match_result)
            {
                //match_action
                switch (match_action + "CS")
                {
                    case "2CS":
                        //转发到本域同事账户的收件箱
                        if (match_zhuanfa_to_folderid != "" && match_zhuanfa_to_addr.Contains("@"+company_domain_name))
                        {
                                zhuanfaAccIDList = zhuanfaAccIDList + "," + match_zhuanfa_to_accid;

                                zhuanfaFolderList = zhuanfaFolderList + "," + match_zhuanfa_to_folderid;

                                zhuanfaAddrList = zhuanfaAddrList + "," + match_zhuanfa_to_addr;
                        }
                        match_result = false;
                        break;

                    case "4CS":
                        //移动到指定的文件夹
                        int tempfolderid=fdlist.FindIndex(tmpobj => tmpobj.folder_name == match_move_folder);

                        if (tempfolderid >= 0)
                        {
                            saveImapFolderList = saveImapFolderList + "," + fdlist[tempfolderid].foler_id;
                        }
                        match_result = false;

                        break;

                    case "6CS":
                        //不再处理后面的规则
                        match_result = false;
                        break;
                }

                // Action 6 leaves the loop, so later rules cannot add folders or forward targets.
                if(match_action + "CS" == "6CS")
                {
                    break;
                }
            }




        }

        // The lists are built with leading commas, which are trimmed here; for example, ",12,15"
        // becomes "12,15".
        saveImapFolderList = saveImapFolderList.Trim(',');
        zhuanfaAccIDList = zhuanfaAccIDList.Trim(',');//这个accid是转发到的对段同事账户acc的accoutnid，一个转发可以对应多个acc
        zhuanfaFolderList = zhuanfaFolderList.Trim(',');
        zhuanfaAddrList = zhuanfaAddrList.Trim(',');

        // A message no rule filed goes to this user's INBOX folder.
        if (saveImapFolderList+"CS" =="CS") {
        int folderid= fdlist.FindIndex(tmpobj => tmpobj.folder_name == "INBOX");
            saveImapFolderList = fdlist[folderid].foler_id;
        }


        // The returned flag is whatever match_result holds after the last rule examined.
        return match_result;


    }





    /// <summary>
    /// 检查目录
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private string checkPath(string path)
    {
        // Strips leading slashes, creates the matching directory under the application root if it
        // is missing, and returns the relative path; for example, "/a/b" yields "a/b".
        string objKey = "";
        path = path.TrimStart('/');
        string DepotRoot = hc.Server.MapPath("~") + path.Replace("/", "\\");
        if (!Directory.Exists(DepotRoot))
        {
            Directory.CreateDirectory(DepotRoot);
        }
        objKey = path;
        return objKey;
    }

    /// <summary>
    /// 创建随机的字符串ID
    /// </summary>
    /// <returns></returns>
    private string GenerateStringID()
    {
        // Multiplies each GUID byte plus one into a long, which wraps on overflow in the default
        // unchecked context, then subtracts the current ticks and formats the result as lowercase
        // hex.
        long i = 1;
        foreach (byte b in Guid.NewGuid().ToByteArray())
            i *= (b + 1);
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }

    /// <summary>
    /// stream类型转字节
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    private byte[] StreamToBytes(Stream stream)
    {
        // Allocates Length bytes, reads from the current position, then rewinds the stream to its
        // start.
        byte[] bytes = new byte[stream.Length];
        stream.Read(bytes, 0, bytes.Length);
        // 设置当前流的位置为流的开始
        stream.Seek(0, SeekOrigin.Begin);
        return bytes;
    }

    /// <summary>
    /// 字节转字符
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    private string ByteToString(byte[] bytes)
    {
        // Maps each byte to the char with the same code, so 0x41 becomes 'A'; multi-byte encodings
        // are not decoded.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < bytes.Length; i++)
        {
            sb.Append(Convert.ToChar(bytes[i]));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Reads the user's personal setting N100438. It returns true only when the first row's N_value
    /// is exactly "1", and an empty username returns false without a query.
    /// </summary>
    private bool enableRule(string username)
    {
        bool rulEnable = false;
        if (username != "")
        {
            DbConn dbc_rule = new DbConn();
            string scsl_rule = "select N_value from all_personal_value where info_code='N100438' and username='" + SqlText(username) + "'";
            DataTable dt_rule = dbc_rule.GetDataSet(scsl_rule, "dtrule").Tables["dtrule"];
            if (dt_rule != null && dt_rule.Rows.Count > 0)
            {
                string tempEnable = dt_rule.Rows[0]["N_value"].ToString();
                if (tempEnable + "CS" == "1CS")
                {
                    rulEnable = true;
                }
            }
        }

        return rulEnable;
    }




    /// <summary>
    /// False tells ASP.NET not to reuse this instance across requests, which matters because the
    /// per-user state lives in instance fields.
    /// </summary>
    public bool IsReusable {
        get {
           return false;
        }
    }


    /// <summary>
    /// Doubles single quotes for use inside SQL string literals; null becomes an empty string.
    /// </summary>
    private string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Replaces =, +, ", !, ', ; and backslash with full-width counterparts, so "it's" becomes
    /// "it’s". Null and empty input are returned unchanged.
    /// </summary>
    private string FilterWord(string info)
    {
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
    /// One pending notification: the user, the subject of that user's first stored message, and the
    /// UID count captured with it.
    /// </summary>
    protected class noticeUser
    {
        public string username { get; set; }
        public string firstEmlSubject { get; set; }
        public int emlCount { get; set; }

        public noticeUser(string username, string firstEmlSubject, int emlCount)
        {
            this.username = username;
            this.firstEmlSubject = firstEmlSubject;
            this.emlCount=emlCount;

        }
    }
}
