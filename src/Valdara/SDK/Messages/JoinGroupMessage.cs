/*
 * Builds an outgoing joingroup message whose rid and gid read and write the base key-value data
 * directly, so values set before serializing appear as rid and gid entries in the STT text; an
 * unset key reads back as 0.
 */
namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 进入分组请求
    /// </summary>
    public class JoinGroupMessage : BaseMessage
    {
        public JoinGroupMessage() : base("joingroup", MsgType.ClientToServer) { }
        /// <summary>
        /// 代表直播间的ID
        /// </summary>
        public int rid
        {
            get
            {
                return GetValue("rid", 0);
            }
            set
            {
                SetValue("rid", value);
            }
        }
        /// <summary>
        /// 代表的是通过房间分组接口获取到的分组Id
        /// </summary>
        public int gid
        {
            get
            {
                return GetValue("gid", 0);
            }
            set
            {
                SetValue("gid", value);
            }
        }
    }
}
