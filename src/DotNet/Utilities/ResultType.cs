using System;

namespace DotNet.Utilities
{
    /// <summary>Http返回参数类型(枚举)
    /// </summary>
    public enum ResultType
    {
        /// <summary>表示HTTP返回值是String类型的。(大部分时候都是用这个的)
        /// </summary>
        String,
        /// <summary>表示HTTP返回值是Byte类型的。
        /// </summary>
        Byte
    }
}
