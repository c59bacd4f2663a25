/*
 * Wraps a parsed message under this type; data stays in the base dictionary.
 */
namespace Valdara.SDK.Messages
{
    //礼物清单通知
    public class GiftTitleMessage : BaseMessage
    {
        public GiftTitleMessage(BaseMessage msg) : base(msg) { }
    }
}
