namespace Valdara.SDK.Messages
{
    //等级升级
    /// <summary>
    /// 等级升级
    /// </summary>
    public class UpgradeMessage : BaseMessage
    {
        /// <summary>
        /// Fields are read from the data on every access and are not cached.
        /// </summary>
        public UpgradeMessage(BaseMessage msg) : base(msg) { }
        /// <summary>
        /// 赠送礼物的用户Id
        /// </summary>
        public int uid => GetValue("uid", 0);
        /// <summary>
        /// 直播间Id
        /// </summary>
        public int rid => GetValue("rid", 0);
        /// <summary>
        /// 直播间分组ID
        /// </summary>
        public int gid => GetValue("gid", 0);
        /// <summary>
        /// 赠送礼物的用户昵称
        /// </summary>
        public string nn => GetValue("nn", string.Empty);
        /// <summary>
        /// 赠送礼物的用户级别
        /// </summary>
        public int level => GetValue("level", 0);
    }
}
