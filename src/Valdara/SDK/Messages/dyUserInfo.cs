namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 发消息者的详细信息
    /// </summary>
    public class dyUserInfo : SafeDictionary
    {
        /// <summary>
        /// Shares the same dictionary instance as the source, so writes through either are seen by
        /// both.
        /// </summary>
        public dyUserInfo(SafeDictionary info):base(info.Datas) { }
        /// <summary>
        /// 用户id
        /// </summary>
        public int id => GetValue("id", 0);
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string nick => GetValue("nick", string.Empty);
        /// <summary>
        /// 在直播间的权限分组
        /// </summary>
        public RoomGroupType rg => GetValue("rg", RoomGroupType.UnKnow);
        /// <summary>
        /// 用户等级
        /// </summary>
        public int cur_lv => GetValue("cur_lv", 0);
        /// <summary>
        /// 当酬勤生效中，且主播开启的情况，该字段为酬勤贡献点数，用于控制主播开始酬勤的金额
        /// </summary>
        public int cq_cnt => GetValue("cq_cnt", 0);
        /// <summary>
        /// 用户最高的酬勤等级
        /// </summary>
        public int best_dlev => GetValue("best_dlev", 0);
        /// <summary>
        /// 等级
        /// </summary>
        public int level => GetValue("level", 0);
        /// <summary>
        /// 词条用于客户端控制礼物特效和格式话聊天字体的颜色
        /// </summary>
        public int gt => GetValue("gt", 0);
    }
}
