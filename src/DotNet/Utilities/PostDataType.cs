using System;

namespace DotNet.Utilities
{
    /// <summary>提交类型(枚举)
    /// </summary>
    public enum PostDataType
    {
        /// <summary>字符串类型,这时编码必须——相同
        /// </summary>
        String,
        /// <summary>Byte类型
        /// </summary>
        Byte,
        /// <summary>传文件，Postdata必须为文件路径,绝对路径
        /// </summary>
        FilePath,
    }
}
