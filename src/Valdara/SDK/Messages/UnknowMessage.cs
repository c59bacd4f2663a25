/*
 * Wraps a parsed message under this type with no typed fields.
 */
namespace Valdara.SDK.Messages
{
    public class UnknowMessage : BaseMessage
    {
        public UnknowMessage(BaseMessage msg) : base(msg) { }
    }
}
