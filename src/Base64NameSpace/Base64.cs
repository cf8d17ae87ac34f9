using System;
using System.Text;

namespace Base64NameSpace
{
    /// <summary>
    /// Base64 编码、解码（UTF-8）
    /// </summary>
    public class Base64
    {
        public Base64()
        {
        }
        public string enCode_base64(string info)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(info ?? ""));
        }
        /// <summary>
        /// 解码，不是合法的Base64时返回""
        /// </summary>
        public string deCode_base64(string info)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(info ?? ""));
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
