/*
 * Normalises a numeric string: it checks the string with a regex, rounds to 8 decimal places and
 * prints it in the invariant culture. Scientific notation is expanded and a bare leading "." gets
 * a 0 in front. Input that fails the check, including null and "", becomes "0".
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZeroFormatNamespace
{
    public class ZeroFormat
    {
        public ZeroFormat() { }
        /// <summary>
        /// 把数值四舍五入到8位小数并格式化，非数值返回0
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string GetZeroFormat(string info)
        {
            if (IsNumeric2(info))
            {

                // The regex accepts a trailing dot such as "12.", so it is removed before parsing
                // to give "12".
                if (Right(info, 1) == ".")
                {
                    info = Left(info, info.Length - 1);
                }

                double a = double.Parse(info, System.Globalization.CultureInfo.InvariantCulture);
                // Scaling by 1e8, rounding and scaling back keeps 8 decimals: 1.123456789 becomes
                // 112345678.9, then 112345679, then 1.12345679. Math.Round here rounds exact
                // halves to the even neighbour.
                a = Math.Round(a * 100000000) / 100000000;
                info = a.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // A small result such as 1E-05 prints in exponent form. Parsing it as a Decimal
                // with NumberStyles.Float and printing again gives "0.00001".
                if (info.Contains("E"))
                {
                    info = Decimal.Parse(info, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);//科学计数法转换20141022
                }
                if (Left(info, 1) == ".")
                {
                    info = "0" + info;
                }
                // Appending "CS" lets Left take two characters safely from a one-character string
                // such as "5".
                if (Left(info + "CS", 2) == "-.")
                {
                    info = "-0." + info.Replace("-.", "");
                }
            }
            else
            {
                info = "0";
            }
           
            return info;
        }
        private bool IsNumeric2(String value)
        {
            bool IsNumeric = false;
            // A null value also produces "CS" here, so both null and "" return false without
            // reaching Regex.IsMatch.
            if (value + "CS" != "CS")
            {
                // Allows an optional sign, then either digits with an optional dot and fraction or
                // a dot with digits. So "+.5", "3." and "-0.25" pass, while "1e5", "1,000" and "
                // 5" fail.
                IsNumeric = Regex.IsMatch(value, @"^[+-]?(\d+[.]?\d*|[.]\d+)$");
            }
            return IsNumeric;
        }
        private string Left(string param, int length)
        {
            string result = param.Substring(0, length);
            //return the result of the operation
            return result;
        }
        private string Right(string param, int length)
        {
            //get Right some chars
            //create a new string
            string result = param.Substring(param.Length - length, length);
            //return the result of the operation
            return result;
        }
    }
}
