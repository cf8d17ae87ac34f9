/*
 * Static helpers shared by the pages of a classic ASP.NET site. They cover string trimming and
 * number and date formatting, HTML stripping, symbol filtering and a reversible token encoding,
 * client alerts that can end the response, client IP lookup, cookie and session access, and a few
 * database writes through DbConnNameSpace.DbConn. Most methods treat null and empty alike by
 * testing x + "CS" against "CS", which is equal only when x is null or "". Request input flows
 * through getReqValue into getCheckValue, which validates by declared field type and maps many
 * ASCII symbols to fullwidth lookalikes. For ntext fields it also encodes the value with HtmToTxt,
 * and TextToHtml and TxtToHtm later decode that form for display while turning script and iframe
 * tags into literal text. Methods that touch the request, response or session need a live
 * HttpContext.Current.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Collections;

public class Common
{    
    public static string ixlarel_HttpPost_username = "YOUR_USERNAME";
    public static string ixlarel_HttpPost_password = "YOUR_PASSWORD";
    public static string new_ixlarel_HttpPost_username = "YOUR_USERNAME";
    public static string new_ixlarel_HttpPost_password = "YOUR_PASSWORD";

    /// <summary>
    /// Returns the first length characters, or the whole string when it is no longer than length,
    /// and "" for null or empty input; e.g. Left("abcdef", 3) is "abc" and Left("ab", 3) is "ab".
    /// </summary>
    public static string Left(string param, int length)
    {
        string result = "";
        // The + "CS" comparison is true only when param is neither null nor "", so Substring never
        // sees a null string.
        if (param + "CS" != "CS")
        {
            if (param.Length > length)
            {
                result = param.Substring(0, length);
            }
            else
            {
                result = param;
            }
        }
        return result;
    }

	/// <summary>
	/// Mirror of Left taking characters from the end: Right("abcdef", 2) is "ef"; null or empty
	/// input gives "".
	/// </summary>
	public static string Right(string param,int length)
	{
        string result = "";
        if (param + "CS" != "CS") 
        {
            if (param.Length > length)
            {
                // Start index is Length - length: for "abcdef" and 2 that is 4, which takes "ef".
                result = param.Substring(param.Length - length, length);
            }
            else
            {
                result = param;
            }
        }
        return result;
	}

    /// <summary>   
    /// 判断一个字符串是否为合法数字   
    /// </summary>   
    /// <param name="value">数字字符串</param>   
    public static bool IsNumeric(string value)
    {
        bool result = false;
        decimal trans_number;
        // Parses into decimal with the current culture's number rules, so null or "" gives false
        // and values beyond decimal's range fail too; the parsed number itself is discarded.
        result = decimal.TryParse(value, out trans_number);
        return result;
    }
    /// <summary>
    /// True only for 1 to 9 characters that are all digits; (str + "CS").Length &lt;= 11 allows at
    /// most 9 characters, which keeps any all-digit value below int's maximum.
    /// </summary>
    public static bool checkDigit(string str_value)
    {
        bool result = false;
        if (str_value + "CS" != "CS" && (str_value + "CS").Length <= 11)
        {
            char tmp_value;
            foreach (char ch in str_value)
            {
                tmp_value = (char)ch;
                // Char.IsDigit accepts any Unicode decimal digit, not only 0-9; the first
                // non-digit sets false and stops the loop, otherwise each digit leaves result
                // true.
                if (!(Char.IsDigit(tmp_value)))
                {
                    result = false;
                    break;
                }
                result = true;
            }
        }
        return result;
    }

    public static bool IsDate(string inputTime)
    {
        bool result = false;
        if (inputTime + "CS" != "CS")
        {
            DateTime output_time;
            output_time = default(DateTime);
            // Uses DateTime.TryParse with the current culture; only success matters, the parsed
            // value is thrown away.
            result = DateTime.TryParse(inputTime, out output_time);
        }
        return result;
    }
    /// <summary>
    /// Normalizes a numeric string: it strips a trailing ".", drops a ".000001" tail, rounds to 8
    /// decimals and expands exponent form. For example "3." gives "3", "5.000001" gives "5" and
    /// "0.123456789" gives "0.12345679".
    /// </summary>
    public static string ZeroFormat(string info) 
    {
        if (info + "CS" == "CS")
        {
            info = "0";
        }
        if (IsNumeric(info))
        {
            if (Right(info, 1) == ".")
            {
                info = Left(info, info.Length - 1);
            }
            if (info.Length > 6)
            {
                // A number holds at most one ".", so ".000001" can occur only once, and Replace
                // removes just this tail.
                if (Right(info, 7) == ".000001")
                {
                    info = info.Replace(".000001", "");
                }
            }
            double montantsTotal = double.Parse(info);
            // Multiplying by 1e8, rounding to a whole number and dividing back keeps 8 decimals:
            // 0.123456789 becomes 12345678.9, rounds to 12345679, and comes back as 0.12345679.
            montantsTotal = Math.Round(montantsTotal * 100000000) / 100000000;//保留8位小数
            info = montantsTotal.ToString();
            // double.ToString uses exponent form for small values such as 1E-05; reparsing as
            // decimal with NumberStyles.Float writes them out as plain digits (0.00001).
            if (info.Contains("E"))
            {
                info = (decimal.Parse(info, System.Globalization.NumberStyles.Float)).ToString();
            }
            // These two steps put a zero before a bare leading decimal point, for positive and
            // negative values alike.
            if (Left(info, 1) == ".")
            {
                info = "0" + info;
            }
            if (Left(info + "CS", 2) == "-.")
            {
                info = "-0." + info.Replace("-.", "");
            }
        }
        else
        {
            // Non-numeric input writes a client alert into the response, which keeps running, and
            // the method returns "0".
            Alert(info + "不是数字，逻辑错误，请检查！!");
            info = "0";
        }
        return info;
    }
    /// <summary>
    /// Formats a parseable date as "yyyy-MM-dd HH:mm:ss", so a time of 8:05 becomes 08:05:00; input
    /// that is not a date, including null, comes back unchanged.
    /// </summary>
    public static string TimeFormat(string info_time)
    {
        if (IsDate(info_time) == true)
        {
            // A value on this sentinel day, at any time of day, is treated as blank and returns
            // "".
            if (Convert.ToDateTime(info_time).ToString("yyyy-MM-dd") == "1900-01-01")
            {
                info_time = "";
            }
            else
            {
                DateTime myDate = Convert.ToDateTime(info_time);
                info_time = myDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        return info_time;
    }
    /// <summary>
    /// Same rules as TimeFormat but keeps only the "yyyy-MM-dd" part.
    /// </summary>
    public static string DateFormat(string info_time)
    {
        if (IsDate(info_time) == true)
        {
            if (Convert.ToDateTime(info_time).ToString("yyyy-MM-dd") == "1900-01-01")
            {
                info_time = "";
            }
            else
            {
                DateTime myDate = Convert.ToDateTime(info_time);
                info_time = myDate.ToString("yyyy-MM-dd");
            }
        }
        return info_time;
    }

    /// <summary>
    /// Returns the year of a parseable date as plain digits; non-dates, including null and "", come
    /// back unchanged.
    /// </summary>
    public static string return_year(string info_time)
    {
        if (IsDate(info_time) == true)
        {
            info_time = Convert.ToDateTime(info_time).Year.ToString();
        }
        return info_time;
    }
    /// <summary>
    /// Month without a leading zero, e.g. March gives "3"; non-dates come back unchanged.
    /// </summary>
    public static string return_month(string info_time)
    {
        if (IsDate(info_time) == true)
        {
            info_time = Convert.ToDateTime(info_time).Month.ToString();
        }
        return info_time;
    }
    /// <summary>
    /// Day of month without a leading zero; non-dates come back unchanged.
    /// </summary>
    public static string return_day(string info_time)
    {
        if (IsDate(info_time) == true)
        {
            info_time = Convert.ToDateTime(info_time).Day.ToString();
        }
        return info_time;
    }
    public static bool CheckChinese(string text)
    {
        bool result = false;
        if (text + "CS" != "CS")
        {
            char[] c = text.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // The range runs from U+4E00 to U+9FBB in the CJK Unified Ideographs block; one
                // such character anywhere makes the result true.
                if (c[i] >= '一' && c[i] <= '\u9fbb')
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// 去除HTML标记
    /// </summary>
    /// <param name="html">包括HTML的源码 </param>
    /// <returns>已经去除后的文字</returns>
    public static string ClearHtml(string html)
    {
        // Strips markup down to plain text; for example "<p>Hi<br>there</p>" becomes "Hi there".
        if (html + "CS" != "CS") 
        {
            // "<br>" becomes a space before the generic pattern removes every <...> tag, so the
            // words on either side stay apart.
            html = html.Replace("<br>", " ");
                //删除所有的<>内的数据
            html = System.Text.RegularExpressions.Regex.Replace(html, "<[^>]*>", "");
                //删除所有的{}内的数据
            html = System.Text.RegularExpressions.Regex.Replace(html, "{[^}]*}", "");
                //删除所有的//内的数据
            html = System.Text.RegularExpressions.Regex.Replace(html, "/[^/]*/", "");
                //删除所有的&#;内的数据
            html = System.Text.RegularExpressions.Regex.Replace(html, "&#[^>]*;", "");
                //针对部分脚本文本，可将其他标签放在‘<>’里，以达到屏蔽的效果
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?marquee[^>]*>", "");
            // Earlier passes also cut any text between two slashes, slashes included, so "a/b/c"
            // becomes "ac", and any {...} block. These tag patterns carry no RegexOptions, so they
            // match only the lowercase names written here.
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?object[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?param[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?embed[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?table[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "&nbsp;", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?tr[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?th[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?p[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?a[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?img[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?tbody[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?li[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?span[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?div[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?th[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?td[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?script[^>]*>", "");
            // Removes script URL prefixes and the start of event attribute names, so "onclick=x"
            // is left as "=x".
            html = System.Text.RegularExpressions.Regex.Replace(html, "(javascript|jscript|vbscript|vbs):", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "on(mouse|exit|error|click|key)", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "<\\?xml[^>]*>", "");
            // Matches namespaced tags such as <o:p>, whose name is lowercase letters followed by a
            // colon.
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?[a-z]+:[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?font[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?b[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?u[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?i[^>]*>", "");
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?strong[^>]*>", "");
            // Double quotes are removed last, after all tag patterns have run.
            html = html.Replace("\"", "");
        }
        return html;
    }

    /// <summary>
    /// Turns absolute links on the current host into relative ones and removes the
    /// "/mis/simple_editor/" prefix while leaving emoticon paths intact; reads the http_host server
    /// variable, so a live request is needed.
    /// </summary>
    public static string ClearHttp(string info)
    {
        if (info + "CS" != "CS")
        {
            info = info.Replace("http://" + HttpContext.Current.Request.ServerVariables["http_host"], "");
            info = info.Replace("https://" + HttpContext.Current.Request.ServerVariables["http_host"], "");

            // These three steps must stay in this order. Emoticon paths first move to
            // "/mis_bak/..." so the general removal skips them, then move back.
            // "/mis/simple_editor/x.jpg" becomes "x.jpg", while "/mis/simple_editor/emot/1.gif" is
            // unchanged. Any "/mis_bak/simple_editor/emot/" already in the input also ends up as
            // "/mis/simple_editor/emot/".
            info = info.Replace("/mis/simple_editor/emot/", "/mis_bak/simple_editor/emot/");
            info = info.Replace("/mis/simple_editor/", "");
            info = info.Replace("/mis_bak/simple_editor/emot/", "/mis/simple_editor/emot/");
        }
        return info;
    }
    /// <summary>
    /// Removes one leading comma only: ",a,b" gives "a,b" and ",,a" gives ",a".
    /// </summary>
    public static string ClearLeftComma(string info)
    {
        if (info + "CS" != "CS")
        {
            if (Left(info, 1) == ",")
            {
                info = Right(info, info.Length - 1);
            }
        }
        return info;
    }
    /// <summary>
    /// Removes one trailing comma only, as ClearLeftComma does at the front.
    /// </summary>
    public static string ClearRightComma(string info)
    {
        if (info + "CS" != "CS")
        {
            if (Right(info, 1) == ",")
            {
                info = Left(info, info.Length - 1);
            }
        }
        return info;
    }
    /// <summary>
    /// Swaps each listed ASCII symbol for its fullwidth lookalike one for one, so the length is
    /// unchanged; e.g. "a=1;" becomes "a＝1；". GetCookie, SetSession and GetSession pass values
    /// through it.
    /// </summary>
    public static string FilterWord(string info)
    {
        if (info + "CS" != "CS")
        {
            info = info.Replace("%", "％");
            info = info.Replace("\"", "＂");
            info = info.Replace("'", "’");
            info = info.Replace("=", "＝");
            info = info.Replace("&", "＆");
            info = info.Replace("#", "＃");
            info = info.Replace("*", "＊");

            info = info.Replace(":", "：");
            info = info.Replace(";", "；");
            info = info.Replace("\\", "＼");
            info = info.Replace("(", "（");
            info = info.Replace(")", "）");
            info = info.Replace(">", "＞");
            info = info.Replace("<", "＜");
            info = info.Replace("+", "＋");
            info = info.Replace("{", "｛");
            info = info.Replace("}", "｝");
            info = info.Replace(",", "，");
            info = info.Replace("!", "！");

            // Runs after the symbol mapping, which leaves "." and "/" alone; "../" goes before
            // "./" so a parent reference is removed whole rather than leaving a stray ".".
            info = info.Replace("../", "");
            info = info.Replace("./", "");

        }
        return info;
    }
    /// <summary>
    /// Writes a script that shows info and steps the browser back one page, then ends the response
    /// so nothing after the call runs; null or empty info writes nothing and lets the request
    /// continue.
    /// </summary>
    public static void HtmEnd(string info)
    {
        if (info + "CS" != "CS")
        {
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert('" + info + "');history.back();</script>");
            HttpContext.Current.Response.End();
        }
    }
    //页面弹出信息
    public static void AlertEnd(string info)
    {
        // Same as HtmEnd without history.back: the browser stays on the page after the message,
        // and the response still ends.
        if (info + "CS" != "CS")
        {
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert('" + info + "');</script>");
            HttpContext.Current.Response.End();
        }
    }
    //页面弹出信息
    public static void Alert(string info)
    {
        // The response is not ended here, so the page keeps rendering after the script; ZeroFormat
        // relies on this to return "0" after alerting.
        if (info + "CS" != "CS")
        {
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert('" + info + "');</script>");
        }
    }
    /// <summary>
    /// Shows info, then sends the browser to url and ends the response; when info is null or empty
    /// nothing is written and no redirect happens, even if url is set.
    /// </summary>
    public static void AlertUrl(string info, string url)
    {
        if (info + "CS" != "CS")
        {
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert('" + info + "');document.location.href='" + url + "';</script>");
            HttpContext.Current.Response.End();
        }
    }
    /// <summary>
    /// Same result as HtmToTxt; getCheckValue calls it for ntext fields.
    /// </summary>
    public static string HtmlToText(string info)
    {
        return HtmToTxt(info);
    }
    /// <summary>
    /// Decodes stored text for display in three stages. Fullwidth "＆￥n￥＆" tokens and
    /// fullwidth-letter keywords go back to ASCII, HtmToTxt's "$nn@" tokens go through TxtToHtm,
    /// and script and iframe tags become literal text.
    /// </summary>
    public static string TextToHtml(string info)
    {
        if (info + "CS" != "CS")
        {
            //SQL，XSS特征
            if (info.IndexOf("＆") > -1 && info.IndexOf("￥") > -1)
            {
                // This stage runs only when both ＆ and ￥ occur. "＆￥1￥＆" cannot match inside
                // "＆￥10￥＆", because only the former has ￥ right after the 1, so the order of these
                // replacements does not matter.
                info = info.Replace("＆￥1￥＆", "=");
                info = info.Replace("＆￥2￥＆", "&");
                info = info.Replace("＆￥3￥＆", "%");
                info = info.Replace("＆￥4￥＆", "(");
                info = info.Replace("＆￥5￥＆", ")");
                info = info.Replace("＆￥6￥＆", ">");
                info = info.Replace("＆￥7￥＆", "<");
                info = info.Replace("＆￥8￥＆", "{");
                info = info.Replace("＆￥9￥＆", "}");
                info = info.Replace("＆￥10￥＆", ",");
                info = info.Replace("＆￥11￥＆", "+");
                info = info.Replace("＆￥12￥＆", "\"");
                info = info.Replace("＆￥13￥＆", "!");
                info = info.Replace("＆￥14￥＆", "'");
                info = info.Replace("＆￥15￥＆", ";");
                info = info.Replace("＆￥16￥＆", "/");
                info = info.Replace("＆￥17￥＆", "-");
                info = info.Replace("＆￥18￥＆", "#");
                info = info.Replace("＆￥19￥＆", Convert.ToChar(32).ToString());
                info = info.Replace("＆￥20￥＆", Convert.ToChar(9).ToString());
                info = info.Replace("＆￥21￥＆", Convert.ToChar(34).ToString());
                info = info.Replace("＆￥22￥＆", Convert.ToChar(39).ToString());
                info = info.Replace("＆￥23￥＆", Convert.ToChar(13).ToString());
                info = info.Replace("＆￥24￥＆", Convert.ToChar(10).ToString());
                info = info.Replace("＆￥25￥＆", "\n");
                info = info.Replace("＆￥26￥＆", " ");
                // Only the first letter of "ｓcript" is fullwidth in this pattern, while the other
                // keywords are fully fullwidth.
                info = info.Replace("ｓcript", "script");
                info = info.Replace("ｓｅｌｅｃｔ", "select");
                info = info.Replace("ｕｐｄａｔｅ", "update");
                info = info.Replace("ｄｅｌｅｔｅ", "delete");
                info = info.Replace("ｆｒｏｍ", "from");
                info = info.Replace("ｗｈｅｒｅ", "where");
                info = info.Replace("ｃｒｅａｔｅ", "create");
                info = info.Replace("ａｌｔｅｒ", "alter");
                info = info.Replace("ｄｒｏｐ", "drop");
                info = info.Replace("ｔｒｕｎｃａｔｅ", "truncate");
                info = info.Replace("ｉｎｓｅｒｔ", "insert");
                info = info.Replace("ｕｎｉｏｎ", "union");
                info = info.Replace("ｅｘｅｃ", "exec");
            }
            // Runs only when both "$" and "@" occur; TxtToHtm then also escapes script and iframe
            // tags.
            if (info.IndexOf("$") > -1 && info.IndexOf("@") > -1)
            {
                info = TxtToHtm(info);
            }
            if (info.IndexOf("<") > -1)
            {
                // Matching ignores case but the replacement is lowercase, so "<SCRIPT>" becomes
                // "&lt;script>" and the browser shows it as text; other tags pass through.
                info = Regex.Replace(info, "<script", "&lt;script", RegexOptions.IgnoreCase);
                info = Regex.Replace(info, "</script>", "&lt;/script&gt;", RegexOptions.IgnoreCase);
                info = Regex.Replace(info, "<iframe", "&lt;iframe", RegexOptions.IgnoreCase);
                info = Regex.Replace(info, "</iframe>", "&lt;/iframe&gt;", RegexOptions.IgnoreCase);
            }
        }
        return info;
    }
    /// <summary>
    /// Maps each listed symbol and lowercase keyword to a "$nn@" token; e.g. "a=b" becomes "a$01@b"
    /// and "select x" becomes "$28@$26@x". TxtToHtm maps the tokens back.
    /// </summary>
    public static string HtmToTxt(string info)
    {
        string result = info;
        if (result + "CS" != "CS")
        {
            // Tokens consist only of "$", two digits and "@", none of which is replaced later, so
            // no later line alters a token an earlier one wrote.
            result = result.Replace("=", "$01@");
            result = result.Replace("&", "$02@");
            result = result.Replace("%", "$03@");
            result = result.Replace("(", "$04@");
            result = result.Replace(")", "$05@");
            result = result.Replace(">", "$06@");
            result = result.Replace("<", "$07@");
            result = result.Replace("{", "$08@");
            result = result.Replace("}", "$09@");
            result = result.Replace(",", "$10@");
            result = result.Replace("+", "$11@");
            result = result.Replace("\"", "$12@");
            result = result.Replace("!", "$13@");
            result = result.Replace("'", "$14@");
            result = result.Replace(";", "$15@");
            result = result.Replace("/", "$16@");
            result = result.Replace("-", "$17@");
            result = result.Replace("#", "$18@");
            // Spaces go before line breaks, and "\r\n" goes before "\n" so a Windows line break
            // becomes a single $25@; TxtToHtm turns $25@ into "\n", so a round trip leaves bare
            // line feeds.
            result = result.Replace(" ", "$26@");
            result = result.Replace("\r\n", "$25@");
            result = result.Replace("\n", "$25@");
            // IndexOf ignores case, but string.Replace here is ordinal and case-sensitive, so only
            // lowercase "script" becomes $27@ and "SCRIPT" stays as typed; the same holds for
            // every keyword below.
            if (result.IndexOf("script", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("script", "$27@");
            }
            if (result.IndexOf("select", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("select", "$28@");
            }
            if (result.IndexOf("update", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("update", "$29@");
            }
            if (result.IndexOf("delete", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("delete", "$30@");
            }
            if (result.IndexOf("from", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("from", "$31@");
            }
            if (result.IndexOf("where", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("where", "$32@");
            }
            if (result.IndexOf("create", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("create", "$33@");
            }
            if (result.IndexOf("alter", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("alter", "$34@");
            }
            if (result.IndexOf("drop", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("drop", "$35@");
            }
            if (result.IndexOf("truncate", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("truncate", "$36@");
            }
            if (result.IndexOf("insert", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("insert", "$37@");
            }
            if (result.IndexOf("union", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("union", "$38@");
            }
            if (result.IndexOf("exec", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("exec", "$39@");
            }
            // "?", "[" and "]" are encoded after the keywords, and ":" last; tokens contain none
            // of them, so this order leaves earlier tokens intact.
            result = result.Replace("?", "$40@");
            result = result.Replace("[", "$41@");
            result = result.Replace("]", "$42@");
            if (result.IndexOf("confirm", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("confirm", "$43@");
            }
            if (result.IndexOf("alert", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("alert", "$44@");
            }
            if (result.IndexOf("prompt", StringComparison.OrdinalIgnoreCase) > -1)
            {
                result = result.Replace("prompt", "$45@");
            }
            result = result.Replace(":", "$46@");
        }
        return result;
    }
    /// <summary>
    /// Reverses HtmToTxt token by token, e.g. "a$01@b" back to "a=b". It also maps $19@ to $24@ to
    /// space, tab, double quote, single quote, CR and LF, which HtmToTxt does not write.
    /// </summary>
    public static string TxtToHtm(string info)
    {
        string result = info;
        if (result + "CS" != "CS")
        {
            result = result.Replace("$01@", "=");
            result = result.Replace("$02@", "&");
            result = result.Replace("$03@", "%");
            result = result.Replace("$04@", "(");
            result = result.Replace("$05@", ")");
            result = result.Replace("$06@", ">");
            result = result.Replace("$07@", "<");
            result = result.Replace("$08@", "{");
            result = result.Replace("$09@", "}");
            result = result.Replace("$10@", ",");
            result = result.Replace("$11@", "+");
            result = result.Replace("$12@", "\"");
            result = result.Replace("$13@", "!");
            result = result.Replace("$14@", "'");
            result = result.Replace("$15@", ";");
            result = result.Replace("$16@", "/");
            result = result.Replace("$17@", "-");
            result = result.Replace("$18@", "#");
            result = result.Replace("$19@", Convert.ToChar(32).ToString());
            result = result.Replace("$20@", Convert.ToChar(9).ToString());
            result = result.Replace("$21@", Convert.ToChar(34).ToString());
            result = result.Replace("$22@", Convert.ToChar(39).ToString());
            result = result.Replace("$23@", Convert.ToChar(13).ToString());
            result = result.Replace("$24@", Convert.ToChar(10).ToString());
            result = result.Replace("$25@", "\n");
            result = result.Replace("$26@", " ");
            result = result.Replace("$27@", "script");
            result = result.Replace("$28@", "select");
            result = result.Replace("$29@", "update");
            result = result.Replace("$30@", "delete");
            result = result.Replace("$31@", "from");
            result = result.Replace("$32@", "where");
            result = result.Replace("$33@", "create");
            result = result.Replace("$34@", "alter");
            result = result.Replace("$35@", "drop");
            result = result.Replace("$36@", "truncate");
            result = result.Replace("$37@", "insert");
            result = result.Replace("$38@", "union");
            result = result.Replace("$39@", "exec");
            result = result.Replace("$40@", "?");
            result = result.Replace("$41@", "[");
            result = result.Replace("$42@", "]");
            result = result.Replace("$43@", "confirm");
            result = result.Replace("$44@", "alert");
            result = result.Replace("$45@", "prompt");
            result = result.Replace("$46@", ":");
        }
        // Runs after decoding, so a tag written as "$07@$27@" is restored to "<script" and then
        // becomes "&lt;script".
        if (result.IndexOf("<") > -1)
        {
            result = Regex.Replace(result, "<script", "&lt;script", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, "</script>", "&lt;/script&gt;", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, "<iframe", "&lt;iframe", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, "</iframe>", "&lt;/iframe&gt;", RegexOptions.IgnoreCase);
        }
        return result;
    }
    public static string GetIP()
    {
        // Missing server variables read as "" rather than null.
        string IpList = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null ? HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString() : "";
        string otherIp = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"] != null ? HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString() : "";
        System.Net.IPAddress peer;
        // From a forwarded list "A, B" the last entry, trimmed, is taken, giving "B"; with an
        // empty header, or a REMOTE_ADDR that is not loopback or does not parse, REMOTE_ADDR is
        // used as is.
        string FinalIP = (IpList + "CS" == "CS" || !System.Net.IPAddress.TryParse(otherIp, out peer) || !System.Net.IPAddress.IsLoopback(peer) ? otherIp : IpList.Substring(IpList.LastIndexOf(',') + 1).Trim());
        if (FinalIP == "::1")
        {
            FinalIP = "127.0.0.1";
        }
        if (IsIP(FinalIP) == true)
        {
            return FinalIP;
        }
        return "127.0.0.1";
    }
    public static bool IsIP(string ip)
    {
        // Matches four dot-separated parts each from 0 to 255, allowing leading zeros such as
        // "010" and no surrounding spaces.
        return Regex.IsMatch(ip, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
    }
    /// <summary>
    /// Turns a byte count into a rounded size with unit, dividing by 1024 while the value is at
    /// least 1024. "1536" gives 1.5, which Math.Round (half to even) makes 2, so "2KB"; "500" gives
    /// "500B".
    /// </summary>
    public static string getFileSize(string bytesize)
    {
        double length = Convert.ToDouble(bytesize);
        string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
        double mod = 1024;
        int i = 0;
        while (length >= mod)
        {
            length /= mod;
            i++;
        }
        return (Math.Round(length)) + units[i];
    }
    /// <summary>
    /// 从内容中自动获取缩略图
    /// </summary>
    /// <param name="str">要获取图片的字符串</param>
    /// <param name="result_type">结果类型，0值取第1个点,1值取所有的</param>
    /// <returns>图片文件名列表</returns>
    public static string getImg(string str, string result_type)
    {
        string str_img = "";
        // The whole input is lowercased first, so returned image paths are lowercase too.
        str = str.ToLower();
        // Captures the src value up to the first space, quote or angle bracket, whether it is
        // quoted with ' or " or bare.
        Regex reg = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>", RegexOptions.IgnoreCase);
        MatchCollection mc = reg.Matches(str);
        int j = 0;
        string[] imgArray = new string[mc.Count];
        foreach (Match m in mc)
        {
            imgArray[j++] = m.Groups["imgUrl"].Value;
        }
        if (imgArray.Length > 0)
        {
            // For "1" all sources are joined with a leading comma, e.g. ",a.jpg,b.png"; any other
            // value returns only the first source; no match returns "".
            if (result_type + "CS" == "1CS")
            {
                for (int i = 0; i < imgArray.Length; i++)
                {
                    str_img = str_img + "," + imgArray[i];
                }
            }
            else
            {
                str_img = imgArray[0];
            }
        }
        return str_img;
    }
    //保存COOKIE（浏览器会话期内有效）
    public static void SaveCookie(string CookieName, string CookieValue)
    {
        // Passing 0 days leaves Expires unset, so the browser drops the cookie when its session
        // ends.
        SaveCookie(CookieName, CookieValue, 0);
    }
    //保存COOKIE
    public static void SaveCookie(string CookieName, string CookieValue, double CookieTime)
    {
        HttpCookie mycookie = new HttpCookie(CookieName);
        DateTime dt = System.DateTime.Now;
        // The value is URL-encoded here and decoded again in GetCookie.
        mycookie.Value = HttpUtility.UrlEncode(CookieValue);

        // CookieTime counts days and may be fractional; a negative value puts Expires in the past,
        // which tells the browser to delete the cookie.
        if (CookieTime != 0)
        {
            mycookie.Expires = dt.AddDays(CookieTime);
            // A response cookie with this name is removed before adding, so the response carries
            // one cookie under the name; both branches differ only in Expires.
            if (HttpContext.Current.Response.Cookies[CookieName] != null)
            {
                HttpContext.Current.Response.Cookies.Remove(CookieName);
            }
            HttpContext.Current.Response.Cookies.Add(mycookie);
        }
        else
        {
            if (HttpContext.Current.Response.Cookies[CookieName] != null)
            {
                HttpContext.Current.Response.Cookies.Remove(CookieName);
            }
            HttpContext.Current.Response.Cookies.Add(mycookie);
        }
    }
    //读取COOKIE内容
    public static string GetCookie(string CookieName)
    {
        try
        {
            HttpCookie mycookie = new HttpCookie(CookieName);
            // Request.Cookies gives null for a missing cookie, which leads to "".
            mycookie = HttpContext.Current.Request.Cookies[CookieName];
            if (mycookie != null)
            {
                // The value is URL-decoded and then passed through FilterWord, so it can differ
                // from what SaveCookie stored: a saved "a=b" reads back as "a＝b". Any exception
                // also yields "".
                return Common.FilterWord(System.Web.HttpUtility.UrlDecode(mycookie.Value.ToString()));
            }
            else
            {
                return "";
            }
        }
        catch (Exception)
        {
            return "";
        }
    }
    //保存SESSION
    public static void SetSession(string SessionName, string SessionValue)
    {
        try
        {
            // Null becomes "" before filtering, and an empty name stores nothing. GetSession does
            // not filter the name, so a name like "a:b" is stored as "a：b" and must be read in
            // that form. Exceptions, such as when session state is off, are ignored.
            SessionName = FilterWord((SessionName) ?? "");
            SessionValue = FilterWord((SessionValue) ?? "");
            if (SessionName + "CS" != "CS")
            {
                HttpContext.Current.Session[SessionName] = SessionValue;
            }
        }
        catch (Exception)
        {
        }

    }
    //读取SESSION
    public static string GetSession(string SessionName)
    {
        try
        {
            // A missing key makes Session[...] null, so ToString throws and the catch returns "".
            string ret_value = HttpContext.Current.Session[SessionName].ToString();
            // UrlDecode then FilterWord, as in GetCookie.
            return Common.FilterWord(System.Web.HttpUtility.UrlDecode(ret_value));
        }
        catch (Exception)
        {
            return "";
        }
    }
    /// <summary>
    /// 正则表达式截取字符串--替代Replace
    /// </summary>
    /// <param name="sStr">源字符串</param>
    /// <param name="Patrn">截取格式</param>
    public static System.Collections.ArrayList CutStr(string sStr, string Patrn)
    {
        // Returns the full text of each match of Patrn in sStr, in order; an invalid pattern or
        // null input is caught and gives an empty list.
        System.Collections.ArrayList aStr = new System.Collections.ArrayList();
        try
        {
            Regex r = new Regex(Patrn, RegexOptions.Compiled);
            MatchCollection mc = r.Matches(sStr);
            if (mc.Count != 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    // Group 0 is the whole match; capture groups are not returned separately.
                    aStr.Add(mc[i].Groups[0].Value);
                }
            }

        }
        catch (Exception)
        {

        }
        return aStr;
    }


    /// <summary>
    /// 获取IP地址，不存在则给伪造地址
    /// </summary>
    public static string GetIp()
    {
        // Same result as GetIP.
        return GetIP();
    }


    //记录操作日志action_log
    public static int InsertActionLog(string log_source_sort, string log_source_id, string log_identify_info1, string log_inputor, string log_description, string log_description_more)
    {
        // Logs one row into mis_action_log, with the caller's IP from GetIP and the database
        // server's getdate() as input time; values go in as parameters, and the result is whatever
        // DbConn.ExecSQL returns.
        string login_ip_addr_log = GetIP();
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string sql = "insert mis_action_log (source_sort,source_id,identify_info1,inputor,input_time,user_IP,description,description_more) Values (@log_source_sort,@log_source_id,@log_identify_info1,@log_inputor,getdate(),@login_ip_addr_log,@log_description,@log_description_more)";
        // Each pair is a name and a value; the names omit the "@" that the SQL text uses.
        string[,] sqlParams = new string[,] { { "log_source_sort", log_source_sort }, { "log_source_id", log_source_id },{ "log_identify_info1", log_identify_info1 },
                                              { "log_inputor", log_inputor }, { "login_ip_addr_log", login_ip_addr_log},
                                              { "log_description", log_description }, { "log_description_more", log_description_more } };
        return conn.ExecSQL(sql, sqlParams);
    }


    /// <summary>
    /// /记录上传文件同步到生产服务器列表
    /// </summary>
    /// <param name="folder_year">年</param>
    /// <param name="folder_month">月</param>
    /// <param name="file_name">文件名</param>
    /// <param name="fileSize">文件大小</param>
    /// <returns>执行结果</returns>
    public static int InsertUploadFileBackupList(string folder_year, string folder_month, string file_name, string fileSize)
    {

        // Adds one row to upload_file_backup_list with act_sort 0, both flags 0, fixed literal
        // http_time and ftp_time values, and getdate() as LastWriteTime; fileSize is passed as
        // text.
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        string sql = "insert into upload_file_backup_list (act_sort,attmgn_year,attmgn_month,file_name,file_size,LastWriteTime,http_flag,ftp_flag,http_time,ftp_time) values (0,@attmgn_year,@attmgn_month,@file_name,@fileSize,getdate(),0,0,'2010-1-1','2010-1-1');";
        string[,] sqlParams = new string[,] { { "attmgn_year", folder_year }, { "attmgn_month", folder_month }, { "file_name", file_name }, { "fileSize", fileSize } };
        return conn.ExecSQL(sql, sqlParams);
    }

    /// <summary>
    /// 半角全角互转 （ 提示 ：可用于发送手机短信）
    /// </summary>
    /// <param name="input">任意字符串</param>
    /// <param name="changeType">1半角转全角，0全角转半角</param>
    /// <returns>转换后的字符串</returns>
    public static string DBC_SBC(string input, int changeType)
    {
        // Each character maps on its own, so the output has the input's length; a changeType other
        // than 0 or 1 returns the input unchanged.
        char[] tmpchar = input.ToCharArray();

        if (changeType == 1)
        {//半角转全角
            for (int i = 0; i < tmpchar.Length; i++)
            {
                // Space 32 becomes ideographic space 12288; other characters below 127 move up by
                // 65248, e.g. 'A' (65) becomes 'Ａ' (65313); characters from 127 up, such as
                // Chinese, stay.
                if (tmpchar[i] == 32)
                    tmpchar[i] = (char)12288;
                else if (tmpchar[i] < 127)
                {
                    tmpchar[i] = (char)((int)tmpchar[i] + 65248);
                }
            }
        }
        if (changeType == 0)
        {//全角转半角
            for (int i = 0; i < tmpchar.Length; i++)
            {
                if (tmpchar[i] == 12288)
                {
                    tmpchar[i] = (char)32;
                }
                else if (tmpchar[i] > 65280 && tmpchar[i] < 65375)
                {
                    // Only 65281 to 65374 map back, so 'Ａ' (65313) gives 'A' (65); fullwidth
                    // characters outside that range stay.
                    tmpchar[i] = (char)((int)tmpchar[i] - 65248);
                }
            }
        }
        return new string(tmpchar);
    }

    /// <summary>
    /// 根据产品生产时间和产品有效时间确定产品过期时间
    /// </summary>
    /// <param name="produce_time_cscs">产品生产时间(格式为：年-月-日，如：2010-03-16)</param>
    /// <param name="period_of_validity_cscs">产品有效期(根据封装日期计算,单位由字段data_sort类型确定)</param>
    /// <param name="type_of_validity_cscs">产品有效期单位(值为：0日，1月，2年)</param>
    /// <returns></returns>
    public static string period_of_validity_gettime(string produce_time_cscs, int period_of_validity_cscs, int type_of_validity_cscs)
    {
        string period_of_validity_time = "";
        period_of_validity_time = produce_time_cscs;
        // Type 0 adds days, 1 months and 2 years; any other type returns the input unchanged and
        // not reformatted. Comparing int + "CS" with "0CS" is the same as type == 0.
        if (type_of_validity_cscs + "CS" == "0CS")
        {
            // Convert.ToDateTime throws if the text is not a date; the result is rewritten as
            // "yyyy-MM-dd".
            DateTime parseDate = Convert.ToDateTime(produce_time_cscs);
            DateTime newDate = parseDate.AddDays(period_of_validity_cscs);
            produce_time_cscs = newDate.ToString("yyyy-MM-dd");
        }
        if (type_of_validity_cscs + "CS" == "1CS")
        {
            DateTime parseDate = Convert.ToDateTime(produce_time_cscs);
            // AddMonths keeps the day when it exists and otherwise clamps to the month's last day,
            // so a period counted from the 31st can land on the 28th, 29th or 30th.
            DateTime newDate = parseDate.AddMonths(period_of_validity_cscs);
            produce_time_cscs = newDate.ToString("yyyy-MM-dd");
        }
        if (type_of_validity_cscs + "CS" == "2CS")
        {
            DateTime parseDate = Convert.ToDateTime(produce_time_cscs);
            // AddYears from a leap day lands on the last day of February in a non-leap year.
            DateTime newDate = parseDate.AddYears(period_of_validity_cscs);
            produce_time_cscs = newDate.ToString("yyyy-MM-dd");
        }
        period_of_validity_time = produce_time_cscs;
        return period_of_validity_time;
    }
    /// <summary>
    /// 接收参数统一格式
    /// </summary>
    /// <param name="tmpFiledID">字段标识</param>
    /// <param name="tmpFiledType">字段类型</param>
    /// <param name="tmpFiledLength">字段长度</param>
    /// <param name="tmpJudgeBlank">是否判断为“”，1判断为空要拦截，2判断为空不拦截要赋默认值</param>
    /// <returns></returns>
    public static string getReqValue(string tmpFiledID, string tmpFiledType, int tmpFiledLength, int tmpJudgeBlank)
    {
        string tmpFiledValue = "";
        // Request[...] searches the query string, form, cookies and server variables in turn; a
        // missing field becomes "".
        string tmpXXX = HttpContext.Current.Request[tmpFiledID] ?? "";
        tmpFiledValue = getCheckValue(tmpFiledID, tmpXXX, tmpFiledType, tmpFiledLength, tmpJudgeBlank);
        return tmpFiledValue;
    }
    /// <summary>
    /// 接收参数统一格式
    /// </summary>
    /// <param name="tmpFiledID">字段标识</param>
    /// <param name="tmpFiledValue">字段值</param>
    /// <param name="tmpFiledType">字段类型</param>
    /// <param name="tmpFiledLength">字段长度</param>
    /// <param name="tmpJudgeBlank">是否判断为“”，1判断为空要拦截，2判断为空不拦截要赋默认值</param>
    /// <returns></returns>
    public static string getCheckValue(string tmpFiledID, string tmpFiledValue, string tmpFiledType, int tmpFiledLength, int tmpJudgeBlank)
    {
        // Validates and normalizes one field by type: "int" and "number" must be numeric, "time"
        // must be a date, "ntext" is encoded with HtmToTxt, "otext" is only length-checked, and
        // any other type, such as "text" or "cookies", gets symbol mapping. On failure AlertEnd
        // ends the response, so no later step runs.
        string tmpXXX = "";
        string chk_page_id = "";
        try
        {
            // The page URL, encoded by HtmToTxt, is quoted in every failure message; if it cannot
            // be read the messages show it empty.
            chk_page_id = HtmToTxt(HttpContext.Current.Request.ServerVariables["url"] ?? "");
        }
        catch
        { }
        try
        {
            tmpXXX = tmpFiledValue ?? "";
        }
        catch
        {
            AlertEnd("提交失败(" + chk_page_id + ")：字段" + tmpFiledID + "值读取失败，请检查！");
        }
        // With tmpJudgeBlank 1, a null or empty value stops the request.
        if (tmpJudgeBlank == 1 && tmpXXX + "CS" == "CS")
        {
            AlertEnd("提交失败(" + chk_page_id + ")：字段" + tmpFiledID + "值禁止为空，请检查！");
        }
        if (tmpFiledType == "cookies")
        {
            tmpFiledType = "text";
        }
        // "int" accepts only 1 to 9 digit characters (see checkDigit), then continues as "number"
        // with its 25-character and IsNumeric checks. An empty int stays "int", which is why the
        // default step below tests for "int" too.
        if (tmpFiledType == "int" && tmpXXX + "CS" != "CS")
        {
            if (!checkDigit(tmpXXX))
            {
                AlertEnd("提交失败(" + chk_page_id + ")：字段" + tmpFiledID + "值" + HtmToTxt(tmpXXX) + "非合法的int型，请检查！");
            }
            tmpFiledType = "number";
        }
        // ntext and time skip the mapping and the length check here.
        if (tmpXXX + "CS" != "CS" && tmpFiledType != "ntext" && tmpFiledType != "time")
        {
            if (tmpFiledType != "otext")
            {
                // Each replacement swaps one character for one, so the length test below measures
                // the original length. CR and LF each become "|", so "\r\n" becomes "||". "-" and
                // "." are untouched, so "-1.5" survives for number fields.
                tmpXXX = tmpXXX.Replace("\"", "＂");
                tmpXXX = tmpXXX.Replace("'", "’");
                tmpXXX = tmpXXX.Replace("%", "％");
                tmpXXX = tmpXXX.Replace("#", "＃");
                tmpXXX = tmpXXX.Replace("*", "＊");
                tmpXXX = tmpXXX.Replace("&", "＆");
                tmpXXX = tmpXXX.Replace(":", "：");
                tmpXXX = tmpXXX.Replace(";", "；");
                tmpXXX = tmpXXX.Replace("\\", "＼");
                tmpXXX = tmpXXX.Replace("<", "＜");
                tmpXXX = tmpXXX.Replace(">", "＞");
                tmpXXX = tmpXXX.Replace("(", "（");
                tmpXXX = tmpXXX.Replace(")", "）");
                tmpXXX = tmpXXX.Replace("=", "＝");
                tmpXXX = tmpXXX.Replace("+", "＋");
                tmpXXX = tmpXXX.Replace("!", "！");
                tmpXXX = tmpXXX.Replace(Convert.ToChar(10).ToString(), "|");
                tmpXXX = tmpXXX.Replace(Convert.ToChar(13).ToString(), "|");
            }
            // Number values are capped at 25 characters whatever length the caller gives: 40
            // becomes 25, while 10 stays 10.
            if (tmpFiledType == "number" && tmpFiledLength - 25 > 0)//处理对number型的值的处理
            {
                tmpFiledLength = 25;
            }
            if (tmpXXX.Length - tmpFiledLength > 0)
            {
                // The value appears in HtmToTxt form, so it adds no single quote to the quoted
                // alert text.
                AlertEnd("提交失败(" + chk_page_id + ")：字段" + tmpFiledID + "值" + HtmToTxt(tmpXXX) + "的长度超过设定值" + tmpFiledLength + "，请检查！");
            }
            if (tmpFiledType == "number")
            {
                if (!IsNumeric(tmpXXX))
                {
                    AlertEnd("提交失败(" + chk_page_id + ")：字段" + tmpFiledID + "值" + HtmToTxt(tmpXXX) + "非合法的数字类型，请检查！");
                }
                // Exponent form such as "1.5E3" passes IsNumeric and is rewritten as plain decimal
                // digits; Contains is case-sensitive, so a lowercase "e" is left as written.
                if (tmpXXX.Contains("E"))
                {
                    decimal montantsTotal = (decimal.Parse(tmpXXX, System.Globalization.NumberStyles.Float));
                    tmpXXX = montantsTotal.ToString();
                }
            }
        }
        if (tmpXXX + "CS" != "CS" && tmpFiledType == "time")
        {
            // Time values must be 8 to 19 characters long; "yyyy-MM-dd HH:mm:ss" is exactly 19.
            if (tmpXXX.Length - 8 < 0 || tmpXXX.Length - 19 > 0)
            {
                AlertEnd("提交失败(" + chk_page_id + ")：字段" + tmpFiledID + "值" + HtmToTxt(tmpXXX) + "的长度超过设定值8-19的长度范围，请检查！");
            }
            if (!IsDate(tmpXXX))
            {
                AlertEnd("提交失败(" + chk_page_id + ")：字段" + tmpFiledID + "值" + HtmToTxt(tmpXXX) + "非合法的时间类型，请检查！");
            }
        }
        // With tmpJudgeBlank 2, an empty time becomes the current server time and an empty int or
        // number becomes "0"; other types stay "".
        if (tmpJudgeBlank == 2 && tmpXXX + "CS" == "CS")
        {
            if (tmpFiledType == "time")
            {
                tmpXXX = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (tmpFiledType == "number" || tmpFiledType == "int")
            {
                tmpXXX = "0";
            }
        }
        //@处理在ntext块时进行转换掉字母特征
        if (tmpXXX + "CS" != "CS" && tmpFiledType == "ntext")
        {
            // ntext keeps its symbols but is returned in HtmToTxt token form; TextToHtml restores
            // it for display.
            tmpXXX = HtmlToText(tmpXXX);
        }
        return tmpXXX;
    }

    /// <summary>
    /// 获取personal_value的值，如果不存在，则新建后返回默认值
    /// </summary>
    /// <param name="info_code">通道代号</param>
    /// <param name="info_type">信息类型</param>
    /// <param name="moren_info_value">默认值</param>
    /// <param name="update_username">用户名</param>
    /// <returns></returns>
    public static string get_personal_value(string info_code, string info_type, string moren_info_value, string update_username)
    {
        // Reads one per-user value from all_personal_value, where info_type names the column; when
        // no row exists for the code and user it inserts one holding the default and returns the
        // default.
        string return_info_value = moren_info_value;
        string column_name = QuoteIdentifier(info_type);
        // The column name is bracket-quoted, and the two filter values go in as literals with each
        // ' doubled, so a'b becomes 'a''b'.
        string sql = "select " + column_name + " from all_personal_value where info_code='" + (info_code ?? "").Replace("'", "''") + "' and username='" + (update_username ?? "").Replace("'", "''") + "';";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(sql, "news_infoTable");
        DataTable news_infoTable = ds.Tables["news_infoTable"];
        if (news_infoTable != null && news_infoTable.Rows.Count > 0)
        {
            // The column is read from the row by its unquoted name; a NULL there gives "" because
            // DBNull.ToString() returns "".
            return_info_value = news_infoTable.Rows[0][info_type ?? ""].ToString();
        }
        else
        {
            string[,] sqlParams = new string[,] { { "info_code", info_code }, { "update_username", update_username }, { "moren_info_value", moren_info_value } };
            // The insert's row count is not checked; the default is returned either way.
            int execute_rows = conn.ExecSQL("insert into all_personal_value (info_code,username," + column_name + ") values (@info_code,@update_username,@moren_info_value);", sqlParams);
        }
        return return_info_value;
    }

    private static string QuoteIdentifier(string name)
    {
        // Wraps a name in brackets and doubles any "]", e.g. "a]b" gives "[a]]b]"; null gives
        // "[]".
        return "[" + (name ?? "").Replace("]", "]]") + "]";
    }




    /// <summary>
    /// 转全角的函数(SBC case)
    /// 任意字符串
    /// 全角字符串
    /// 全角空格为12288，半角空格为32
    /// 其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
    /// </summary>
    public static string ToSBC(string input)
    {
        //半角转全角： 
        char[] c = input.ToCharArray();
        // Same mapping as DBC_SBC with changeType 1; characters of 127 and above pass through
        // unchanged.
        for (int i = 0; i < c.Length; i++)
        {
            if (c[i] == 32)
            {
                c[i] = (char)12288;
                continue;
            }
            if (c[i] < 127)
                c[i] = (char)(c[i] + 65248);
        }
        return new string(c);
    }
    /// <summary>
    /// 转半角的函数(DBC case)
    /// 任意字符串
    /// 半角字符串
    /// 全角空格为12288，半角空格为32
    /// 其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
    /// </summary>
    public static string ToDBC(string input)
    {
        char[] c = input.ToCharArray();
        // Same mapping as DBC_SBC with changeType 0, e.g. '！' (65281) gives '!' (33).
        for (int i = 0; i < c.Length; i++)
        {
            if (c[i] == 12288)
            {
                c[i] = (char)32;
                continue;
            }
            if (c[i] > 65280 && c[i] < 65375)
                c[i] = (char)(c[i] - 65248);
        }
        return new string(c);
    }

}
