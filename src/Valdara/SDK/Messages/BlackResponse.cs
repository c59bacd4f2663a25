/*
 * Gives an already parsed message its own type without adding typed accessors.
 */
namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 关键词过滤等返回的消息
    /// </summary>
    public class BlackResponse : BaseMessage
    {
        public BlackResponse(BaseMessage msg) : base(msg) { }
    }
}
