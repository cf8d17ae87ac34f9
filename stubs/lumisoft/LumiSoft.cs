// Stand-in for the few members of LumiSoft.Net (its IMAP client and mail-message parser) that
// src/MIS/email/imap_get_list.ashx.cs calls; LumiSoft.Net is served by no package registry here.
// Own code: each call hands on to MailKit (ImapClient) and MimeKit (MimeMessage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace LumiSoft.Net
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; private set; }
    }
}

namespace LumiSoft.Net.IMAP
{
    public abstract class IMAP_Search_Key { }

    public class IMAP_Search_Key_Since : IMAP_Search_Key
    {
        public IMAP_Search_Key_Since(DateTime value) { Value = value; }
        public DateTime Value { get; private set; }
    }

    // A sequence/uid set such as "1,4,7:9".
    public class IMAP_t_SeqSet
    {
        public string Text { get; private set; }
        public static IMAP_t_SeqSet Parse(string value) { return new IMAP_t_SeqSet { Text = value }; }
        public override string ToString() { return Text; }
    }

    public abstract class IMAP_t_Fetch_i { }
    public class IMAP_t_Fetch_i_Rfc822Header : IMAP_t_Fetch_i { }
    public class IMAP_t_Fetch_i_Uid : IMAP_t_Fetch_i { }

    public class IMAP_t_Fetch_r_i_Rfc822Header
    {
        public IMAP_t_Fetch_r_i_Rfc822Header(Stream stream) { Stream = stream; }
        public Stream Stream { get; private set; }
    }

    public class IMAP_t_Fetch_r_i_Uid
    {
        public IMAP_t_Fetch_r_i_Uid(long uid) { UID = uid; }
        public long UID { get; private set; }
    }

    // An untagged server response.
    public abstract class IMAP_r_u { }

    // An untagged FETCH response: the items asked for (null when not asked).
    public class IMAP_r_u_Fetch : IMAP_r_u
    {
        public int SeqNo { get; internal set; }
        public IMAP_t_Fetch_r_i_Rfc822Header Rfc822Header { get; internal set; }
        public IMAP_t_Fetch_r_i_Uid UID { get; internal set; }
    }
}

namespace LumiSoft.Net.IMAP.Client
{
    public class IMAP_Client : IDisposable
    {
        readonly ImapClient client = new ImapClient();
        IMailFolder folder;

        public void Connect(string host, int port, bool ssl)
        {
            // As LumiSoft: SSL from the start when asked, else a plain session (no STARTTLS); any certificate.
            client.ServerCertificateValidationCallback = (s, c, h, e) => true;
            client.Connect(host, port, ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        public void Login(string user, string password)
        {
            client.AuthenticationMechanisms.Remove("XOAUTH2");
            client.Authenticate(user, password);
        }

        public void SelectFolder(string folderName)
        {
            folder = folderName.ToUpperInvariant() == "INBOX" ? client.Inbox : client.GetFolder(folderName);
            folder.Open(FolderAccess.ReadWrite);
        }

        // Returns UIDs (uid == true) or sequence numbers of the messages that match.
        public int[] Search(bool uid, Encoding charset, IMAP_Search_Key criteria)
        {
            SearchQuery query = SearchQuery.All;
            if (criteria is IMAP_Search_Key_Since) query = SearchQuery.DeliveredAfter(((IMAP_Search_Key_Since)criteria).Value);
            IList<UniqueId> uids = folder.Search(query);
            if (uid) return uids.Select(u => (int)u.Id).ToArray();
            var all = folder.Fetch(0, -1, MessageSummaryItems.UniqueId);
            var set = new HashSet<uint>(uids.Select(u => u.Id));
            return all.Where(m => set.Contains(m.UniqueId.Id)).Select(m => m.Index + 1).ToArray();
        }

        public void Fetch(bool uid, IMAP_t_SeqSet seqSet, IMAP_t_Fetch_i[] items, EventHandler<LumiSoft.Net.EventArgs<IMAP_r_u>> callback)
        {
            bool wantHeader = items.Any(i => i is IMAP_t_Fetch_i_Rfc822Header);
            bool wantUid = items.Any(i => i is IMAP_t_Fetch_i_Uid);
            var summaries = folder.Fetch(0, -1, MessageSummaryItems.UniqueId);
            var wanted = Numbers(seqSet.Text, uid ? (summaries.Count == 0 ? 0 : summaries.Max(m => m.UniqueId.Id)) : (uint)summaries.Count);
            foreach (var m in summaries)
            {
                uint key = uid ? m.UniqueId.Id : (uint)(m.Index + 1);
                if (!wanted(key)) continue;
                var r = new IMAP_r_u_Fetch { SeqNo = m.Index + 1 };
                if (wantUid) r.UID = new IMAP_t_Fetch_r_i_Uid(m.UniqueId.Id);
                if (wantHeader)
                {
                    var ms = new MemoryStream();
                    folder.GetHeaders(m.UniqueId).WriteTo(ms);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                    ms.Position = 0;
                    r.Rfc822Header = new IMAP_t_Fetch_r_i_Rfc822Header(ms);
                }
                if (callback != null) callback(this, new LumiSoft.Net.EventArgs<IMAP_r_u>(r));
            }
        }

        // Membership test for an IMAP set ("1,3:5,7:*").
        static Func<uint, bool> Numbers(string text, uint max)
        {
            var ranges = new List<uint[]>();
            foreach (string part in (text ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] ends = part.Trim().Split(':');
                uint a = ends[0] == "*" ? max : uint.Parse(ends[0]);
                uint b = ends.Length > 1 ? (ends[1] == "*" ? max : uint.Parse(ends[1])) : a;
                ranges.Add(new[] { Math.Min(a, b), Math.Max(a, b) });
            }
            return n => ranges.Any(r => n >= r[0] && n <= r[1]);
        }

        public void Disconnect()
        {
            if (client.IsConnected) client.Disconnect(true);
        }

        public void Dispose() { client.Dispose(); }
    }
}

namespace LumiSoft.Net.Mail
{
    public class Mail_t_Mailbox
    {
        public Mail_t_Mailbox(string displayName, string address) { DisplayName = displayName; Address = address; }
        public string DisplayName { get; private set; }
        public string Address { get; private set; }
        public override string ToString()
        {
            return string.IsNullOrEmpty(DisplayName) ? Address : "\"" + DisplayName + "\" <" + Address + ">";
        }
    }

    public class Mail_t_MailboxList : List<Mail_t_Mailbox>
    {
        public override string ToString() { return string.Join(",", this.Select(m => m.ToString())); }
    }

    public class Mail_Message
    {
        MimeMessage message;

        public static Mail_Message ParseFromStream(Stream stream)
        {
            return new Mail_Message { message = MimeMessage.Load(stream) };
        }

        // null when the message has no Subject header.
        public string Subject { get { return message.Headers[HeaderId.Subject] == null ? null : message.Subject; } }

        public Mail_t_MailboxList From
        {
            get
            {
                var list = new Mail_t_MailboxList();
                foreach (var m in message.From.Mailboxes) list.Add(new Mail_t_Mailbox(m.Name, m.Address));
                return list;
            }
        }

        // Local time; DateTime.MinValue when the message has no Date header.
        public DateTime Date
        {
            get { return message.Headers[HeaderId.Date] == null ? DateTime.MinValue : message.Date.LocalDateTime; }
        }
    }
}
