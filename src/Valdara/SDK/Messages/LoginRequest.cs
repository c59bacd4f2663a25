/*
 * Builds an outgoing loginreq message; assigning roomid stores it in the key-value data that
 * STTSerializer turns into roomid@=…/ text, and an unset roomid reads as 0.
 */
namespace Valdara.SDK.Messages
{
    //登录请求
    /// <summary>
    /// 登录信息(客户端到服务器）
    /// </summary>
    public class LoginRequest : BaseMessage
    {
        public LoginRequest() : base("loginreq", MsgType.ClientToServer) { }
        /// <summary>
        /// 代表直播间的ID,可通过直播间接口获取到
        /// </summary>
        public int roomid
        {
            get
            {
                return GetValue("roomid", 0);
            }
            set
            {
                SetValue("roomid", value);
            }
        }
    }
}
