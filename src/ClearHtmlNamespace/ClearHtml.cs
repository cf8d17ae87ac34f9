using System;

namespace ClearHtmlNamespace
{
    /// <summary>
    /// 去除HTML标记（与 Common.ClearHtml 相同）
    /// </summary>
    public class ClearHtml
    {
        public ClearHtml()
        {
        }
        public string GetClearHtml(string html)
        {
            return Common.ClearHtml(html);
        }
    }
}
