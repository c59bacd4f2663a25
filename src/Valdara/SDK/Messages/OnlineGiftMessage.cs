namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 直播间开宝箱
    /// </summary>
    public class OnlineGiftMessage : BaseMessage
    {
        public OnlineGiftMessage() : base("onlinegift", MsgType.ServerToClient) { }
        /// <summary>
        /// Wraps a decoded message; the parameterless constructor builds one locally with type
        /// "onlinegift".
        /// </summary>
        public OnlineGiftMessage(BaseMessage msg) : base(msg) { }
        /// <summary>
        /// 直播间Id
        /// </summary>
        public int rid => GetValue("rid", 0);
        /// <summary>
        /// 直播间分组ID
        /// </summary>
        public int gid => GetValue("gid", 0);
        /// <summary>
        /// 发送用户id
        /// </summary>
        public int uid => GetValue("uid", 0);
        /// <summary>
        /// 赠送的鱼丸数量
        /// </summary>
        public int sil => GetValue("sil", 0);
        /// <summary>
        /// 赠送的鱼翅数量
        /// </summary>
        public int @if => GetValue("if", 0);
        /// <summary>
        /// 礼物类型（48元礼物为5）
        /// </summary>
        public int ct => GetValue("ct", 0);
        /// <summary>
        /// 赠送用户的昵称
        /// </summary>
        public string nn => GetValue("nn", string.Empty);
    }
}
