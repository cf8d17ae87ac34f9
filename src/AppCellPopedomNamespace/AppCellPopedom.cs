using System;

namespace AppCellPopedomNamespace
{
    /// <summary>
    /// 产品注册（授权模块）校验。
    /// cell_id 为授权模块编号（如 100177 手机办公管理），username 为使用人。
    /// 返回 0：注册有效，且该模块、该用户在授权范围（人数、期限）内；
    /// 返回大于0：注册码过期或者超出人数（模块未授权同样处理），调用方据此拒绝访问。
    /// 注册码由厂商签发，它的校验程序不在本源码中；本系统无法确认任何一份注册有效，
    /// 因此按"没有有效注册"处理，一律返回1。不得以设置、日期或数据行代替注册。
    /// </summary>
    public class AppCellPopedom
    {
        public AppCellPopedom()
        {
        }

        public int GetCell(string cell_id, string username)
        {
            //没有可校验的有效注册：注册码过期或者超出人数
            return 1;
        }
    }
}
