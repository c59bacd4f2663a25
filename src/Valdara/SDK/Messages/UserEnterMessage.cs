namespace Valdara.SDK.Messages
{
    //用户进入 
    /// <summary>
    /// 用户进入
    /// </summary>
    public class UserEnterMessage : BaseMessage
    {
        /// <summary>
        /// Fields are read from the data on every access and are not cached.
        /// </summary>
        public UserEnterMessage(BaseMessage msg) : base(msg) { }
        /// <summary>
        /// 直播间Id
        /// </summary>
        public int rid => GetValue("rid", 0);
        /// <summary>
        /// 直播间分组ID
        /// </summary>
        public int gid => GetValue("gid", 0);
        /// <summary>
        /// 用户进入的用户Id
        /// </summary>
        public int uid => GetValue("uid", 0);
        /// <summary>
        /// 用户进入的用户昵称
        /// </summary>
        public string nn => GetValue("nn", string.Empty);
        /// <summary>
        /// 男女标识
        /// </summary>
        public int str => GetValue("str", 0);
        /// <summary>
        /// 用户进入的用户级别
        /// </summary>
        public int level => GetValue("level", 0);
    }
}
