/*
 * One class serves both for an outgoing keeplive, built with the parameterless constructor, and
 * for wrapping a received one; tick reads as -1 when the key is missing or unparsable.
 */
namespace Valdara.SDK.Messages
{
    //保活消息
    /// <summary>
    /// 在登录成功后，要向服务器发送保活消息，维持TCP连接
    /// </summary>
    public class KeepLiveMessage : BaseMessage
    {
        public KeepLiveMessage(BaseMessage msg) : base(msg) { }
        public KeepLiveMessage() : base("keeplive", MsgType.ClientToServer) { }
        /// <summary>
        /// 当值为-1时，不返回此字段
        /// </summary>
        public long tick
        {
            get
            {
                return GetValue("tick", -1L);
            }
            set
            {
                SetValue("tick", value);
            }
        }
    }
}
