using System;

namespace CellPopedomNameSpace
{
    /// <summary>
    /// 产品注册（授权模块）校验，PC端页面使用；与 AppCellPopedomNamespace.AppCellPopedom 是同一校验。
    /// 返回 0 为已授权，大于0 为注册码过期或者超出人数。
    /// </summary>
    public class CellPopedom
    {
        public CellPopedom()
        {
        }

        public int GetCell(string cell_id, string username)
        {
            return new AppCellPopedomNamespace.AppCellPopedom().GetCell(cell_id, username);
        }
    }
}
