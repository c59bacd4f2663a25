/*
 * Wraps a parsed message under this type, exposing no fields of its own.
 */
namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 房间内弹窗内容被屏蔽通知
    /// </summary>
    public class SpbcMessage : BaseMessage
    {
        public SpbcMessage(BaseMessage msg) : base(msg) { }
    }
}
