/*
 * Reads a broadcast's fields from the parsed key-value data of the message it wraps, converting on
 * every access with 0 as the fallback.
 */
using System.Collections.Generic;

namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 购买酬勤通知
    /// </summary>
    public class BcBuyDeserveMessage : BaseMessage
    {
        public BcBuyDeserveMessage(BaseMessage msg) : base(msg) { }
        /// <summary>
        /// 直播间ID
        /// </summary>
        public int rid => GetValue("rid", 0);
        /// <summary>
        /// 分组ID
        /// </summary>
        public int gid => GetValue("gid", 0);
        /// <summary>
        /// 当前酬勤等级
        /// </summary>
        public int level => GetValue("level", 0);
        /// <summary>
        /// 当前累计酬勤人数
        /// </summary>
        public int cnt => GetValue("cnt", 0);
        /// <summary>
        /// 当前累计酬勤点数
        /// </summary>
        public int hits => GetValue("hits", 0);
        /// <summary>
        /// 购买用户的等级
        /// </summary>
        public int lev => GetValue("lev", 0);
        public dyUserInfo sui {
            get{
                // If "sui" is missing or holds plain text, the conversion fails to the empty
                // default, so sui is never null; each read wraps the dictionary in a new
                // dyUserInfo.
                var suiDatas = GetValue<Dictionary<string,object>>("sui",new Dictionary<string,object>());
                return new dyUserInfo(new SafeDictionary(suiDatas));
            }
        }
    }
}
