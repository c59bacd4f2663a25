/*
 * Builds an outgoing message with type name logout, direction ClientToServer, and no fields.
 */
namespace Valdara.SDK.Messages
{
    //登出请求
    /// <summary>
    /// 退出登录
    /// </summary>
    public class LogoutMessage : BaseMessage
    {
        public LogoutMessage() : base("logout", MsgType.ClientToServer) { }
    }
}
