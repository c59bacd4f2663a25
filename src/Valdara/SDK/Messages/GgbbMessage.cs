/*
 * Retypes a parsed message as its own class with no extra accessors.
 */
namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 礼物广播/节日飘屏
    /// </summary>
    public class GgbbMessage : BaseMessage
    {
        public GgbbMessage(BaseMessage msg) : base(msg) { }
    }
}
