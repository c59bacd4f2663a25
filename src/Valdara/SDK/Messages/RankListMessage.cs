namespace Valdara.SDK.Messages
{
    //打赏排行榜
    /// <summary>
    /// 打赏排行榜
    /// </summary>
    public class RankListMessage : BaseMessage
    {
        /// <summary>
        /// Wraps the decoded message with no typed fields of its own.
        /// </summary>
        public RankListMessage(BaseMessage msg) : base(msg) { }
    }
}
