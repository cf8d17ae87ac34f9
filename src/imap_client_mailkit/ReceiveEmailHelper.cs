/*
 * Reads and deletes mail for one account over IMAP or POP3 through MailKit, and can also test SMTP
 * credentials. The account is copied into nowAccInf at construction, and its Smtp* fields serve as
 * host and port for whichever protocol is used. Once popLogin has set pop_connect to "1", all
 * later listing, lookup, fetch, delete and disconnect calls take the POP3 branch; otherwise the
 * IMAP branch runs. IMAP messages are named by numeric UIDs, while POP3 messages are named by
 * server UIDs that PopGetMail maps to zero-based indexes in listPopMessageUid. The expected order
 * is a login, then GetMailSrcId, then GetMailContentObj for each id, then delMail or
 * ClientDisconnect.
 */
using System;
using System.Collections.Generic;
using MailKit.Net.Pop3;
using MailKit.Net.Imap;
using MailKit.Net.Smtp;
using MailKit;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using MailKit.Net;

namespace imap_client_mailkit
{
    public class ReceiveEmailHelper
    {
        /// <summary>
        /// Pairs one POP3 server UID with its message index, both held as text. GetMailIndex,
        /// GetMailUid and delMailPop search a list of these pairs in either direction.
        /// </summary>
        private class popMessageUid
        {
            public popMessageUid(string uid, string index)
            {
                this.uid = uid;
                this.index = index;
            }
            public string uid
            {
                get;
                set;
            }
            public string index
            {
                get;
                set;
            }
        }

        /// <summary>
        /// 邮箱信息
        /// </summary>
        private SendServerConfigurationEntity nowAccInf { get; set; }
        
        /// <summary>
        /// imap客户端
        /// </summary>
        private ImapClient imap_client = new ImapClient();

        /// <summary>
        /// pop3客户端
        /// </summary>
        private Pop3Client pop_client = new Pop3Client();

        /// <summary>
        /// 邮件索引数组(imap是uid,pop是index)
        /// </summary>
        private string arrayUidOrIndex = "";

        /// <summary>
        /// 是否启用pop3收件(1启用 空不启用)
        /// </summary>
        private string pop_connect = "";

        /// <summary>
        /// pop3邮件uid与序号对照列表
        /// </summary>
        private List<popMessageUid> listPopMessageUid = new List<popMessageUid>();

        /// <summary>
        /// 客户端登陆账号
        /// </summary>
        /// <param name="ImapHost">服务器地址</param>
        /// <param name="ImapPort">端口</param>
        /// <param name="IsSsl">加密连接</param>
        /// <param name="LoginUsername">账号</param>
        /// <param name="LoginPwd">密码</param>
        public ReceiveEmailHelper(string ImapHost, int ImapPort, bool IsSsl, string LoginUsername, string LoginPwd)
        {
            // The IMAP or POP3 host and port go into the entity's Smtp* fields, which every login
            // method reads. The encoding is fixed to utf-8.
            SendServerConfigurationEntity entity = new SendServerConfigurationEntity { SmtpHost = ImapHost, SmtpPort = ImapPort, IsSsl = IsSsl, MailEncoding = "utf-8", SenderAccount = LoginUsername, SenderPassword = LoginPwd };
            nowAccInf = entity;
        }

        /// <summary>
        /// 客户端登陆账号
        /// </summary>
        /// <param name="AccountInf">账户信息</param>
        public ReceiveEmailHelper(SendServerConfigurationEntity AccountInf)
        {
            // Stores a copy made by SetAccInf, so later changes to the caller's entity do not
            // reach this helper.
            nowAccInf = SetAccInf(AccountInf);
        }

        /// <summary>
        /// 设置登录信息
        /// </summary>
        public SendServerConfigurationEntity SetAccInf(SendServerConfigurationEntity AccountInf)
        {
            // Copies only these six fields into a new entity; any other field on the source is not
            // carried over.
            return new SendServerConfigurationEntity { SmtpHost = AccountInf.SmtpHost, SmtpPort = AccountInf.SmtpPort, IsSsl = AccountInf.IsSsl, MailEncoding = AccountInf.MailEncoding, SenderAccount = AccountInf.SenderAccount, SenderPassword = AccountInf.SenderPassword };
        }

        #region 依据当前用户登录imap
        /// <summary>
        /// 依据当前用户登录imap
        /// </summary>
        public string imapLogin()
        {
            // Returns "" on success and a message naming this method on failure, so callers test
            // the string rather than catching exceptions. It does not touch pop_connect, so the
            // helper remains in IMAP mode.
            string result = "";
            SendServerConfigurationEntity accInf = nowAccInf;
            if (accInf == null)
            {
                result = "ReceiveEmailHelper.imapLogin accInf null";
                return result;
            }
            try
            {
                // The bool overload of Connect decides between SSL and a plain connection from
                // IsSsl.
                imap_client.Connect(accInf.SmtpHost, accInf.SmtpPort, accInf.IsSsl);
                //连接邮箱
                imap_client.Authenticate(accInf.SenderAccount, accInf.SenderPassword);
                //登陆邮箱
                if (HasImapCapabilitiesId(imap_client.Capabilities, ImapCapabilities.Id))
                {
                    // Some servers expect the client to identify itself with the IMAP ID command
                    // before they allow mailbox access. It is sent only when the capability check
                    // shows the server supports it.
                    var id = new ImapImplementation
                    {
                        Name = "MailKit",
                        Version = "2.10.1.0"
                    };
                    imap_client.Identify(id);
                }
                // A read-only open lets the listing and fetch calls work without changing message
                // flags.
                imap_client.Inbox.Open(FolderAccess.ReadOnly);
                //打开收件箱
            }
            catch (System.Exception ex)
            {
                result = "ReceiveEmailHelper.imapLogin " + ex.Message;
                return result;
            }
            return result;
        }
        #endregion

        #region 依据当前用户登录pop3
        /// <summary>
        /// 依据当前用户登录pop3
        /// </summary>
        public string popLogin()
        {
            string result = "";
            // The flag is set before the null check and before connecting, so even a failed POP3
            // login switches every later call to the POP3 branch.
            pop_connect = "1";
            SendServerConfigurationEntity accInf = nowAccInf;
            if (accInf == null)
            {
                result = "ReceiveEmailHelper.popLogin accInf null";
                return result;
            }
            try
            {
                pop_client.Connect(accInf.SmtpHost, accInf.SmtpPort, accInf.IsSsl);
                //连接邮箱
                pop_client.Authenticate(accInf.SenderAccount, accInf.SenderPassword);
                //登陆邮箱
            }
            catch (System.Exception ex)
            {
                result = "ReceiveEmailHelper.popLogin " + ex.Message;
                return result;
            }
            return result;
        }
        #endregion

        #region 检查邮箱登录imap(user,pwd)
        /// <summary>
        /// 检查邮箱登录imap(user,pwd)
        /// </summary>
        public string checkImapLogin()
        {
            string result = "";
            try
            {
                // imapLogin catches its own errors and returns them as text. An exception from
                // Disconnect would replace that text with its own message.
                result = imapLogin();
                imap_client.Disconnect(true);
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
                return result;
            }
            return result;
        }
        #endregion
        #region 检查邮箱登录pop(user,pwd)
        /// <summary>
        /// 检查邮箱登录pop(user,pwd)
        /// </summary>
        public string checkPopLogin()
        {
            string result = "";
            try
            {
                // This also switches the helper into POP3 mode, because popLogin sets pop_connect.
                result = popLogin();
                pop_client.Disconnect(true);
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
                return result;
            }
            return result;
        }
        #endregion

        #region imap搜索邮件
        /// <summary>
        /// 搜索邮件
        /// </summary>
        /// <param name="DeliveredAfter">发送时间之后</param>
        public string ImapSearchMail(DateTime DeliveredAfter)
        {
            // Searches the inbox by delivery date. Each UniqueId is joined as its numeric value,
            // which is the form GetMailObj later parses with uint.Parse.
            IList<UniqueId> uids = imap_client.Inbox.Search(SearchQuery.DeliveredAfter(DeliveredAfter)); //搜索邮件
            string resultUid = string.Join(",", uids);
            arrayUidOrIndex = resultUid;
            return resultUid;
        }
        #endregion

        #region pop3搜索邮件
        /// <summary>
        /// Lists every message on the server in index order. Example: three messages give uids
        /// "a,b,c" and arrayUidOrIndex "0,1,2". Both lists are rebuilt from the server on each
        /// call.
        /// </summary>
        public string PopGetMail()
        {
            string listUid = "";
            arrayUidOrIndex = "";
            listPopMessageUid.Clear();
            for (int i = 0; i < pop_client.Count; i++)
            {
                string uid = pop_client.GetMessageUid(i);
                listUid += "," + uid;
                arrayUidOrIndex += "," + i;
                // This mapping is the only link between POP3 UIDs and indexes, and every POP3
                // lookup method reads it.
                listPopMessageUid.Add(new popMessageUid(uid, i.ToString()));
            }
            listUid = listUid.Trim(',');
            arrayUidOrIndex = arrayUidOrIndex.Trim(',');
            return listUid;
        }
        #endregion
        #region 获取邮箱源ID列表
        public string GetMailSrcId()
        {
            string result = "";
            // This comparison is true only when pop_connect is exactly "1".
            if (pop_connect + "CS" == "1CS")
            {
                result = PopGetMail();
            }
            else
            {
                // In IMAP mode only mail from the last 30 days is listed.
                result = ImapSearchMail(DateTime.Now.AddDays(-30));
            }
            return result;
        }
        #endregion
        #region 获取邮件序号列表
        /// <summary>
        /// Converts a comma-separated UID list to indexes in POP3 mode, using the mapping from the
        /// most recent PopGetMail. Example: pairs (a,0), (b,1), (c,2) and input "c,x,a" give "2,0",
        /// because unknown UIDs are dropped. In IMAP mode the input is returned unchanged.
        /// </summary>
        public string GetMailIndex(string uidstring)
        {
            string result = "";
            if (pop_connect + "CS" == "1CS")
            {
                List<popMessageUid> list_popMessageUid = listPopMessageUid;
                string[] uidarr = uidstring.Split(',');
                for (var j = 0; j < uidarr.Length; j++)
                {
                    string item = uidarr[j];
                    int findint = list_popMessageUid.FindIndex(tmpuser => tmpuser.uid == item);
                    if (findint > -1)
                    {
                        result += "," + list_popMessageUid[findint].index;
                    }
                }
                result = result.Trim(',');
            }
            else
            {
                result = uidstring;
            }
            return result;
        }
        #endregion
        #region 根据邮件序号获取邮件uid
        public string GetMailUid(string index)
        {
            string result = "";
            if (pop_connect + "CS" == "1CS")
            {
                List<popMessageUid> list_popMessageUid = listPopMessageUid; 
                // This is the reverse lookup; it returns "" when no pair has the given index.
                int findint = list_popMessageUid.FindIndex(tmpuser => tmpuser.index == index); 
                if (findint > -1)
                {
                    result = list_popMessageUid[findint].uid; 
                }
            }
            else
            {
                result = index;
            }
            return result;
        }
        #endregion

        #region 获取邮件内容对象
        public MimeMessage GetMailObj(string uidOrIndex)
        {
            MimeMessage mimeMessage = new MimeMessage();
            if (pop_connect + "CS" == "1CS")
            {
                // In POP3 mode the argument must be a single zero-based index. int.Parse throws a
                // FormatException for "" or a list such as "2,0".
                int index = int.Parse(uidOrIndex);
                MimeMessage message = pop_client.GetMessage(index);
                mimeMessage = message;
            }
            else
            {
                string uidstring = uidOrIndex;
                uint incindex = uint.Parse(uidstring);
                UniqueId uid = new UniqueId(incindex);
                // Reconnects when the client is closed, for example after delMailImap disconnects.
                // The text imapLogin returns is ignored here, so a failed login surfaces as an
                // exception from the calls below.
                if (!imap_client.IsConnected)
                {
                    imapLogin();
                }
                if (!imap_client.Inbox.IsOpen)
                {
                    imap_client.Inbox.Open(FolderAccess.ReadOnly);
                }
                MimeMessage message = imap_client.Inbox.GetMessage(uid);
                mimeMessage = message;
            }
            return mimeMessage;
        }
        #endregion
        #region 获取邮寄内容对象(uid)
        public MimeMessage GetMailContentObj(string uid)
        {
            string tmpuid = uid;
            if (pop_connect + "CS" == "1CS")
            {
                // The list is rebuilt first so the UID maps to the index the server uses now.
                // Example: UID "b" at position 1 becomes "1", while an unknown UID gives "", which
                // GetMailObj cannot parse.
                PopGetMail();   //获得邮件列表
                tmpuid = GetMailIndex(uid); //获得邮件索引
            }
            MimeMessage result = GetMailObj(tmpuid); //获得邮件对象
            return result;
        }
        #endregion

        #region 结束接收
        /// <summary>
        /// 断开连接
        /// </summary>
        public void ClientDisconnect()
        {
            // Only the client for the current mode is closed. Disconnect(true) sends the
            // protocol's logout command, which for POP3 also commits any pending deletions.
            if (pop_connect + "CS" == "1CS")
            {
                pop_client.Disconnect(true);
                return;
            }
            imap_client.Disconnect(true);
        }
        #endregion

        /// <summary>
        /// 检查smtp邮箱登录(user,pwd)
        /// </summary>
        public string checkSmtpLogin()
        {
            string result = "";
            SendServerConfigurationEntity accInf = nowAccInf;
            if (accInf == null)
            {
                result = "ReceiveEmailHelper.checkSmtpLogin accInf null";
                return result;
            }
            try
            {
                // Uses a separate SmtpClient with the same host, port and credentials, and does
                // not change the IMAP or POP3 clients or the mode flag.
                using (SmtpClient smtpClient = new SmtpClient())
                {
                    smtpClient.Connect(accInf.SmtpHost, accInf.SmtpPort, accInf.IsSsl);
                    //连接邮箱
                    smtpClient.Authenticate(accInf.SenderAccount, accInf.SenderPassword);
                    //登陆邮箱
                    smtpClient.Disconnect(true);
                }
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
                return result;
            }
            return result;
        }
        #region 是否包含某功能
        /// <summary>
        /// 是否包含功能
        /// </summary>
        /// <param name="sourceFlag">原标识</param>
        /// <param name="targetFlag">目标标识</param>
        private static bool HasImapCapabilitiesId(ImapCapabilities sourceFlag, ImapCapabilities targetFlag)
        {
            // OR-ing in the target leaves the source unchanged only when every target bit is
            // already set. Example: source Id|Idle with target Id yields Id|Idle, so the result is
            // true.
            return (sourceFlag | targetFlag) == sourceFlag;
        }
        #endregion
        #region 删除邮件(根据邮箱uid列表,逗号分隔)
        /// <summary>
        /// 删除邮件(根据邮箱uid列表,逗号分隔)
        /// </summary>
        /// <param name="uidList">源ID列表</param>
        public string delMail(string uidList)
        {
            string result = "";
            // In POP3 mode the list is read as server UIDs, which delMailPop maps to indexes
            // itself.
            if (pop_connect + "CS" == "1CS")
            {
                result = delMailPop(uidList);
            }
            else
            {
                result = delMailImap(uidList);
            }
            return result;
        }
        #endregion        
        #region 删除邮件(根据imap邮箱uid列表,逗号分隔)
        /// <summary>
        /// 删除邮件(根据邮箱uid列表,逗号分隔)
        /// </summary>
        /// <param name="uidList">源ID列表</param>
        public string delMailImap(string uidList)
        {
            string result = "";
            SendServerConfigurationEntity accInf = nowAccInf;
            if (accInf == null)
            {
                result = "ReceiveEmailHelper.deleteMail accInf null";
                return result;
            }
            try
            {
                // Spaces are removed and entries that are not numbers are skipped. Example: "12,
                // x,15" deletes UIDs 12 and 15.
                string[] uidArr = uidList.Replace(" ", "").Split(',');
                List<UniqueId> uids = new List<UniqueId>();
                foreach (string uidItem in uidArr)
                {
                    uint incIndex = 0;
                    if (uint.TryParse(uidItem, out incIndex))
                    {
                        UniqueId uid = new UniqueId(incIndex);
                        uids.Add(uid);
                    }
                }
                imap_client.Inbox.Open(FolderAccess.ReadWrite);   // imapLogin opened it read-only
                imap_client.Inbox.SetFlags(uids, MessageFlags.Deleted, false);
                // Expunge permanently removes the messages flagged above.
                imap_client.Inbox.Expunge();
                // The session ends here, so a later GetMailObj call reconnects through imapLogin.
                imap_client.Disconnect(true);
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
                return result;
            }
            return result;
        }
        #endregion
        #region 删除邮件(根据pop3邮箱序号列表,逗号分隔)
        /// <summary>
        /// 删除邮件(根据邮箱序号列表,逗号分隔)
        /// </summary>
        /// <param name="uidList">源ID列表</param>
        public string delMailPop(string uidList)
        {
            string result = "";
            SendServerConfigurationEntity accInf = nowAccInf;
            if (accInf == null)
            {
                result = "ReceiveEmailHelper.delMailPop accInf null";
                return result;
            }
            try
            {
                // Rebuilds the UID-to-index mapping so the indexes match the current server state.
                PopGetMail();
                List<int> incIndexList = new List<int>();
                string[] uidArr = uidList.Replace(" ", "").Split(',');
                for (int j = 0; j < uidArr.Length; j++)
                {
                    string item = uidArr[j];
                    int findint = listPopMessageUid.FindIndex(tmpuser => tmpuser.uid == item);
                    if (findint > -1)
                    {
                        int incIndex = 0;
                        if (int.TryParse(listPopMessageUid[findint].index, out incIndex))
                        {
                            incIndexList.Add(incIndex);
                        }
                    }
                }
                // POP3 only marks these messages; the server removes them when the session ends
                // with QUIT.
                pop_client.DeleteMessages(incIndexList);
                // Disconnect(true) sends QUIT, which is the step that commits the deletions marked
                // above.
                pop_client.Disconnect(true);
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
                return result;
            }
            return result;
        }
        #endregion
    }
}
