/*
 * Loads the external API signing settings from appSettings into the shared static signConst
 * instance, whose public fields callers read directly.
 */
using System.Configuration;

namespace Calvovik.Api
{
    /// <summary>
    /// 外部签名接口的全局参数（appKey、版本、公司编码、签名密钥），取自 Web.config 的 appSettings
    /// </summary>
    public class ApiGlobal
    {
        /// <summary>
        /// 签名常量
        /// </summary>
        public static SignConst signConst = new SignConst();

        /// <summary>
        /// Each new instance reads the configuration again, so the values reflect appSettings at
        /// the time that instance is created.
        /// </summary>
        public class SignConst
        {
            /// <summary>
            /// A missing key yields an empty string rather than null, so callers must treat empty
            /// as unset.
            /// </summary>
            public string appKey = ConfigurationManager.AppSettings["ApiAppKey"] ?? "";
            public string version = ConfigurationManager.AppSettings["ApiVersion"] ?? "";
            public string operateCompanyCode = ConfigurationManager.AppSettings["ApiOperateCompanyCode"] ?? "";
            public string ownerCompanyCode = ConfigurationManager.AppSettings["ApiOwnerCompanyCode"] ?? "";
            public string appSecret = ConfigurationManager.AppSettings["ApiAppSecret"] ?? "";
        }
    }
}
