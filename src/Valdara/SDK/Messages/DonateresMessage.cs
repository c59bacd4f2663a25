/*
 * Retypes an already parsed message; no fields beyond the base ones are exposed.
 */
namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 赠送礼物响应
    /// </summary>
    public class DonateresMessage : BaseMessage
    {
        public DonateresMessage(BaseMessage msg) : base(msg) { }
    }
}
