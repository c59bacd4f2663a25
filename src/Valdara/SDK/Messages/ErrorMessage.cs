/*
 * Wraps a parsed message and reads "code" as an int, 0 when missing or unparsable.
 */
namespace Valdara.SDK.Messages
{
    public class ErrorMessage : BaseMessage
    {
        public ErrorMessage(BaseMessage msg) : base(msg) { }

        public int code => GetValue("code", 0);
    }
}
