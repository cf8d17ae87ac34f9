/*
 * Computes request signatures and converts between DateTime and Unix timestamps. buildCurrentSign
 * orders the parameters by ordinal key and skips the sign, reserver and empty keys. It joins the
 * remaining values with colons, appends a colon and the secret, and hashes the text with
 * MD5Encrypt32 into 32 lowercase hex characters. For {b:"2", a:"1", sign:"x"} and secret s, the
 * hashed text is 1:2:s.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Security.Cryptography;
using System.Xml.Serialization;

using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calvovik.Api.Helper
{
    public class SignUtils
    {
        /// <summary>
        ///计算摘要
        /// </summary>
        /// <param name="parameters">
        ///参数
        /// </param>
        /// <param name="appSecret"
        /// >
        ///对应的appSecret
        /// </param>
        public static string buildCurrentSign(IDictionary<string, string> parameters, string appSecret)
        {
            try
            {
                string appSecretON = ":" + appSecret;
                // Ordinal ordering compares UTF-16 code units, so uppercase keys sort before
                // lowercase ones, for example Zone before appKey.
                IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
                IEnumerator<KeyValuePair<string, string>> dem = sortedParams.GetEnumerator();
                StringBuilder query = new StringBuilder();


                while (dem.MoveNext())
                {
                    string key = dem.Current.Key;
                    string value = dem.Current.Value;
                    if (key == "sign" || key == "reserver" || String.IsNullOrEmpty(key))
                    {
                        continue;
                    }
                    else
                    {
                        query.Append(value).Append(":");
                    }
                }

                // TrimEnd removes every trailing colon, so trailing empty values vanish. {a:"1",
                // b:""} builds 1:: and trims to 1, which signs the same text as {a:"1"}.
                string signValue = query.ToString().TrimEnd(new char[] { ':' }) + appSecretON;

                return MD5Encrypt32(signValue);

            }
            catch (Exception ex)
            {
                // Any failure, null parameters included, is rethrown as a plain Exception with
                // this message, and the original exception is not attached.
                throw new Exception("签名异常!");
            }
        }

        /// <summary>
        /// 32位MD5加密
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string MD5Encrypt32(string text)
        {
            string passwordMD5 = "";
            byte[] t;
            using (MD5 hasher = MD5.Create())
            {
                t = hasher.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32 characters.
            for (int i = 0; i < t.Length; i++)
            {
                passwordMD5 += t[i].ToString("x2");
            }
            return passwordMD5.ToString().ToLower();
        }

        public static MD5 md5 = MD5.Create();


        /// <summary> 
        /// DateTime时间格式转换为Unix时间戳格式 
        /// System.DateTime.Now.AddHours(-8) 为本地时间 
        /// </summary> 
        /// <param name="d"> DateTime时间格式</param> 
        /// <returns>Unix时间戳格式</returns> 
        public static long GetTimestamp(DateTime d)
        {
            // Local and unspecified times are converted to UTC first, and the cast truncates the
            // fraction, so a UTC time 90.7 seconds after the epoch yields 90.
            return (long)(d.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary> 
        /// DateTime时间格式转换为Unix时间戳格式（毫秒级） 
        /// System.DateTime.Now.AddHours(-8) 为本地时间 
        /// </summary> 
        /// <param name="d"> DateTime时间格式</param> 
        /// <returns>Unix时间戳格式</returns> 
        public static long GetTimestampMilli(DateTime d)
        {
            return (long)(d.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary> 
        /// Unix时间戳格式(毫秒级)转换为DateTime时间格式 
        /// </summary> 
        /// <param name="timestamp">Unix时间戳格式</param> 
        /// <returns>DateTime时间格式</returns> 
        public static DateTime GetDateTimeMilliseconds(long timestamp)
        {
            // Milliseconds times 10,000 gives ticks of 100 ns. The base is the epoch plus a fixed
            // 8 hours, not the machine's zone, so 1000 returns 08:00:01 on the epoch day with an
            // unspecified Kind.
            long LongStamp = timestamp * 10000;
            DateTime dtStart = new DateTime(1970, 1, 1, 8, 0, 0);
            long lTime = dtStart.Ticks + LongStamp;
            return new DateTime(lTime);
        }
    }
}
