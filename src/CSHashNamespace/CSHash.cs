using System;

namespace CSHashNamespace
{
    /// <summary>
    /// 用户密码的存储散列（SHA1，小写十六进制），userinf.password 保存的就是它
    /// </summary>
    public class CSHash
    {
        public CSHash()
        {
        }
        public string GetCSHash(string info)
        {
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(info ?? "", "SHA1").ToLower();
        }
    }
}
