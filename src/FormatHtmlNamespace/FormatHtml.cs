/*
 * Rewrites a string by replacing semicolons, single quotes, double dashes, "==", angle brackets,
 * braces and literal CHR(n) tokens with full-width or curly look-alikes or with nothing, applying
 * each replacement in a fixed order and returning the result.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace FormatHtmlNamespace
{
    public class FormatHtml
    {
        public FormatHtml()
        {
        }
        /// <summary>
        /// 转化HTM代码中的语句到看清模式
        /// </summary>
        /// <param name="info">待转化的语句</param>
        /// <returns>已经转化的语句</returns>
        public string GetFormatHtml(string info)
        {
            // Concatenating with "CS" makes null and empty both equal "CS", so either one is
            // returned exactly as passed.
            if (info + "CS" != "CS")
            {
                info = info.Replace(";", "；");//分号
                info = info.Replace("'", "’");//单引号
                info = info.Replace("--", "——");//双线
                // This removes the literal three-character text "%20", not a decoded space.
                info = info.Replace("%20", "");//空格

                info = info.Replace("==", "＝＝");//等号

                info = info.Replace(">", "＞");//大于号
                info = info.Replace("<", "＜");//小于号
                info = info.Replace("{", "｛");
                info = info.Replace("}", "｝");

                info = info.Replace("CHR(32)", "");//空格
                info = info.Replace("CHR(9)", "");//制表符
                info = info.Replace("CHR(34)", "“");//双引号
                info = info.Replace("CHR(39)", "‘");//单引号
                info = info.Replace("CHR(13)", "");//回车符
                info = info.Replace("CHR(10)", "");//换行符
            }
            return info;
        }
    }
}
