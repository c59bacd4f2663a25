using UnityEngine;


namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 房间权限组
    /// </summary>
    public enum RoomGroupType
    {
        UnKnow=-1,
        Guest, //游客
        Normal, //普通
        TempAdmin, //副管
        RoomAdmin, //管理
        SuperAdmin, //超管
        Owner, //主播
        /// <summary>
        /// Alias of Owner with value 5, so both names compare equal.
        /// </summary>
        Creator = Owner, //创建者，同主播
    } 
}
