using System;

namespace imap_client_mailkit
{
    /// <summary>
    /// 邮件服务器登录信息（IMAP/POP3/SMTP 共用：SmtpHost、SmtpPort 存放当前要连接的服务器）
    /// </summary>
    public class SendServerConfigurationEntity
    {
        /// <summary>服务器地址</summary>
        public string SmtpHost { get; set; }
        /// <summary>服务器端口</summary>
        public int SmtpPort { get; set; }
        /// <summary>是否SSL连接</summary>
        public bool IsSsl { get; set; }
        /// <summary>邮件编码，如 utf-8</summary>
        public string MailEncoding { get; set; }
        /// <summary>登录账号</summary>
        public string SenderAccount { get; set; }
        /// <summary>登录密码</summary>
        public string SenderPassword { get; set; }
    }
}
