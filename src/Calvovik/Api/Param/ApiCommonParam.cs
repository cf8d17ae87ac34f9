/*
 * Holds the common fields sent with each API request and builds a signed instance. NewApiCommon
 * fills the fields from ApiGlobal.signConst with the current timestamp in seconds. It round-trips
 * the object through JSON into a string dictionary so every property becomes a key, then stores
 * that dictionary's signature in sign.
 */
using Calvovik.Api.Helper;

namespace Calvovik.Api.Param
{
    public class ApiCommonParam
    {
        public ApiCommonParam() { }
        /// <summary>
        /// The argument order puts operateCompanyCode before ownerCompanyCode.
        /// </summary>
        public ApiCommonParam(string appKey, string version, string operateCompanyCode, string ownerCompanyCode, long timestamps)
        {
            this.appKey = appKey;
            this.version = version;
            this.operateCompanyCode = operateCompanyCode;
            this.ownerCompanyCode = ownerCompanyCode;
            this.timestamps = timestamps;
        }

        /// <summary>
        /// appKey
        /// </summary>
        public string appKey { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 契约订单创建者公司编码
        /// </summary>
        public string ownerCompanyCode { get; set; }

        /// <summary>
        /// 当前操作者公司
        /// </summary>
        public string operateCompanyCode { get; set; }

        /// <summary>
        /// 签名
        /// </summary>
        public string sign { get; set; }

        /// <summary>
        /// 当前请求时间戳
        /// </summary>
        public long timestamps { get; set; }

        public object reserver { get; set; }

        public static ApiCommonParam NewApiCommon()
        {
            ApiCommonParam apiCommon = new ApiCommonParam(
                ApiGlobal.signConst.appKey,
                ApiGlobal.signConst.version,
                ApiGlobal.signConst.operateCompanyCode,
                ApiGlobal.signConst.ownerCompanyCode,
                SignUtils.GetTimestamp(System.DateTime.Now));
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            string json = serializer.Serialize(apiCommon);
            // sign is still null here and, like reserver, is skipped by buildCurrentSign. By
            // ordinal key order the signed text is therefore
            // appKey:operateCompanyCode:ownerCompanyCode:timestamps:version, followed by a colon
            // and the secret.
            System.Collections.Generic.Dictionary<string, string> dictionary = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(json);

            apiCommon.sign = SignUtils.buildCurrentSign(dictionary, ApiGlobal.signConst.appSecret);
            return apiCommon;
        }
    }
}
