/*
 * Retypes a parsed message; its values are reached through inherited members such as Datas.
 */
namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 排行榜升级类消息
    /// </summary>
    public class RankUpMessage : BaseMessage
    {
        public RankUpMessage(BaseMessage msg) : base(msg) { }
    }
}
