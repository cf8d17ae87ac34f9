using System;

namespace DateFormatNameSpace
{
    /// <summary>
    /// 日期格式化为 yyyy-MM-dd，1900-01-01 显示为空（与 Common.DateFormat 相同）
    /// </summary>
    public class DateFormat
    {
        public DateFormat()
        {
        }
        public string GetDateFormat(string info_time)
        {
            return Common.DateFormat(info_time);
        }
    }
}
