using System;

namespace HtmlToNtextNameSpace
{
    /// <summary>
    /// HTML 与数据库 ntext 存储格式之间的转换（与 Common.HtmlToText / Common.TextToHtml 相同）
    /// </summary>
    public class HtmlToNtext
    {
        public HtmlToNtext()
        {
        }
        /// <summary>
        /// 存储格式转回HTML（用于显示）
        /// </summary>
        public string GetHtml(string info)
        {
            return Common.TextToHtml(info);
        }
        /// <summary>
        /// HTML转为存储格式（用于保存）
        /// </summary>
        public string GetNtext(string info)
        {
            return Common.HtmlToText(info);
        }
    }
}
