using System;

namespace FilterWordNameSpace
{
    /// <summary>
    /// 过滤非法字符（与 Common.FilterWord 相同）
    /// </summary>
    public class FilterWord
    {
        public FilterWord()
        {
        }
        public string GetFilterWord(string info)
        {
            return Common.FilterWord(info);
        }
    }
}
